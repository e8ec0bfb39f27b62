/*
 * One cell in the character grid. Init binds a Character; for null it hides the frame and clears
 * the binding so Refresh does nothing. SetTsumInfo chooses the collected or uncollected visuals.
 * Both Init and Refresh raise the select callback again when the bound character is the current
 * one, so the owner can mark it selected. Start wires the select button and subscribes Refresh to
 * UpGradeLevelTsumCell, which OnDestroy removes. TryRefresh, OpenNewTsum and GetTsumcell let a
 * caller find a cell by character ID.
 */
using System;

using GameEnums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TsumCell : MonoBehaviour
{
    [SerializeField]
    private Image frameBg;
    [SerializeField]
    private Image unHasTagImg;
    [SerializeField]
    private Image tsumImg;
    [SerializeField]
    private Image proImg;
    [SerializeField]
    private TextMeshProUGUI levelText;
    [SerializeField]
    private MButton selectBtn;
    [SerializeField]
    private Sprite selectedSprite;
    [SerializeField]
    private Sprite unSelectedSprite;
    [SerializeField]
    private Sprite lockSprite;
    [SerializeField]
    private GameObject proFrame;
    [SerializeField]
    private GameObject lockImg;
    private Character character;

    private Action<TsumCell, Character> selectTsumEvent;
    public void Init(Character character, Action<TsumCell, Character> selectTsumEvent)
    {
        if (character == null)
        {
            frameBg.gameObject.SetActive(false);
            this.character = null;
            return;
        }

        frameBg.gameObject.SetActive(true);
        this.character = character;
        // The callback is stored only on the non-null path, so a cell emptied by a null Init keeps
        // its earlier callback.
        this.selectTsumEvent = selectTsumEvent;
        SetTsumInfo(character.IsCollected);

        // Matching the current character re-raises selection on every Init, so the owner's
        // selected cell follows rebuilds.
        if (character.ID == CharacterCollection.Instance.CurrentCharacter.ID)
        {
            selectTsumEvent?.Invoke(this, character);
        }
    }

    private void SetTsumInfo(bool IsCollected)
    {
        if (IsCollected)
        {
            SetHasInfo();
        }
        else
        {
            SetUnHasInfo();
        }

        // Uncollected tsums are tinted with a dark colour parsed from hex, while collected ones
        // use white, which leaves the sprite unchanged.
        ColorUtility.TryParseHtmlString("#2c0e05", out Color uncollectedColor);
        tsumImg.color = IsCollected ? Color.white : uncollectedColor;
        unHasTagImg.gameObject.SetActive(!IsCollected);
        proFrame.gameObject.SetActive(IsCollected);
        levelText.gameObject.SetActive(IsCollected);
        // Disabling the button component stops uncollected cells from being selected.
        selectBtn.enabled = IsCollected;
        // The lock image follows the level cap whether or not the character is collected.
        lockImg.gameObject.SetActive(character.IsCharacterLevelCap);
    }

    /// <summary>
    /// 已解鎖的顯示內容
    /// </summary>
    private void SetHasInfo()
    {
        tsumImg.sprite = character.TsumAssetData.sprite;
        frameBg.sprite = unSelectedSprite;
        // At the cap the shown level is one ahead, e.g. level 3 with 5 of 5 tsums reads "Lv 4".
        var charLv = character.CollectedTsumCount == character.TsumsRequiredCurrentLevel ? character.Level + 1 : character.Level;
        levelText.text = "Lv " + charLv;
        // The percentage becomes a 0–1 fill, e.g. 75 gives 0.75.
        proImg.fillAmount = character.LevelProgress / 100f;
    }
    /// <summary>
    /// 未解鎖的顯示內容
    /// </summary>
    private void SetUnHasInfo()
    {
        // Uncollected cells use the asset's shape sprite instead of its full sprite.
        tsumImg.sprite = character.TsumAssetData.shape;

        frameBg.sprite = lockSprite;
    }

    private void Start()
    {
        selectBtn.onClick.AddListener(OnSelectClick);
        GameEvents.UpGradeLevelTsumCell.AddListener(Refresh);
    }

    private void OnDestroy()
    {
        GameEvents.UpGradeLevelTsumCell.RemoveListener(Refresh);
    }

    void OnSelectClick()
    {
        selectBtn.PlayClickAnimation(() =>
        {
            selectTsumEvent?.Invoke(this, character);
        });
    }

    public void Selected(bool isSelected)
    {
        // Only this cell's frame sprite changes, so the owner must deselect the previously
        // selected cell itself.
        frameBg.sprite = isSelected ? selectedSprite : unSelectedSprite;
    }

    /// <summary>
    /// 刷新所有
    /// </summary>
    public void Refresh()
    {
        if (character == null)
        {
            return;
        }
        SetTsumInfo(character.IsCollected);
        if (character.ID == CharacterCollection.Instance.CurrentCharacter.ID)
        {
            selectTsumEvent?.Invoke(this, character);
        }
    }

    /// <summary>
    /// 嘗試刷新(只有指定角色ID才刷新)
    /// </summary>
    public bool TryRefresh(int characterID)
    {
        // The null check means cells emptied by Init never match an ID.
        if (character != null && character.ID == characterID)
        {
            Refresh();

            return true;
        }

        return false;
    }

    /// <summary>
    /// 開啟(將cell指定為已擁有)
    /// </summary>
    /// <param name="characterID">角色Id</param>
    public bool OpenNewTsum(int characterID)
    {
        if (character.ID == characterID)
        {
            // SetTsumInfo is given true directly, so the visuals switch to collected whatever the
            // flag held before the next line sets it.
            SetTsumInfo(true);
            character.IsCollected = true;

            return true;
        }

        return false;
    }

    public TsumCell GetTsumcell(int characterID)
    {
        if (character.ID == characterID)
        {
            return this;
        }
        return null;
    }
}
