/*
 * Character collection screen. Show prepares the info panel and the collection grid, passes
 * SelectTsumEvent as the callback for cell taps, and displays the current character. Picking a
 * cell highlights it, shows its details, and makes that character current in both
 * CharacterCollection and ScoreManager. It then runs the caller's refresh callback if one was
 * given. The shop button opens the character store, and the dialog opens with zero appearance
 * time.
 */
using UnityEngine;
using System;

public class TsumCollectionDialogContext : DialogContext
{
    public Action updateTsumImgEvent;
}


public class TsumCollectionDialog : Dialog<TsumCollectionDialogContext>
{
    [SerializeField]
    private TsumCollection tsumCollection = null;
    [SerializeField]
    private TsumInfoGroup tsumInfoGroup = null;
    [SerializeField]
    private MButton backBtn = null;
    [SerializeField]
    private MButton shopBtn = null;
    /// <summary>
    /// Starts null, so the first selection has no earlier cell to deselect.
    /// </summary>
    private TsumCell currentCell = null;

    public static void ShowDialog( Action updateTsumImgEvent)
    {
        TsumCollectionDialogContext context = new TsumCollectionDialogContext
        {
            updateTsumImgEvent = updateTsumImgEvent
        };
        DialogUtil.ShowDialogWithContext("TsumCollectionDialog", context);
    }

    public override void Show()
    {
        base.Show();
        OnStart();
    }

    void OnStart()
    {
        tsumInfoGroup.OnStart();
        tsumCollection.Init(SelectTsumEvent);
        // The first display passes no cell, so no cell is highlighted until the player picks one.
        tsumInfoGroup.Init(CharacterCollection.Instance.CurrentCharacter, null);
        backBtn.onClick.AddListener(OnBackClick);
        shopBtn.onClick.AddListener(OnShopClick);
    }

    void SelectTsumEvent(TsumCell cell, Character character)
    {
        SetSelectState(cell);
        tsumInfoGroup.Init(character, cell);
        CharacterCollection.Instance.SetCurrentCharacter(character.ID);
        ScoreManager.Instance.SetCurrentCharacter(character.ID);
        if (dialogContext.updateTsumImgEvent != null) dialogContext.updateTsumImgEvent();
        UserBehavior.Instance.CollectionSelect();
    }

    void SetSelectState(TsumCell cell)
    {
        // Only the earlier cell is deselected; picking the same cell again deselects it and then
        // selects it again.
        if (null != currentCell)
        {
            currentCell.Selected(false);
        }
        currentCell = cell;
        currentCell.Selected(true);

    }

    void OnBackClick()
    {
        backBtn.PlayClickAnimation(() =>
        {
            Close();
        });
    }

    void OnShopClick()
    {
        shopBtn.PlayClickAnimation(() =>
        {
            CharacterStoreDialog.ShowDialog();
        });

        UserBehavior.Instance.CollectionShop();
    }

    protected override float GetAlpha()
    {
        return 1;
    }

    protected override float ApperTime
    {
        get
        {
            //0 to open dialog immediately
            return 0;
        }
    }
}
