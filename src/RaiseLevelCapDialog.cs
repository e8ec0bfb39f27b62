/*
 * Dialog that raises a character's stage level for coins. ShowDialog packs the character and a
 * refresh callback into a context. Show then fills in the current level, the next level and the
 * price from the database entry for the current stage. Confirming deducts the coins if the account
 * has enough; otherwise it opens the coins dialog and this dialog stays open. After a successful
 * purchase the dialog closes, and only then is the character upgraded and the callback run.
 */
using UnityEngine;
using TMPro;

public class RaiseLevelCapDialog : Dialog<RaiseLevelCapDialogContext>
{
    [SerializeField]
    private TextMeshProUGUI currentTxt = null;
    [SerializeField]
    private TextMeshProUGUI targetLevelTxt = null;
    [SerializeField]
    private TextMeshProUGUI priceTxt = null;
    [SerializeField]
    private MButton okBtn = null;
    [SerializeField]
    private MButton closeBtn = null;
    private int price = 0;

    public static void ShowDialog(Character character, System.Action tsumRefreEvent)
    {
        RaiseLevelCapDialogContext context = new RaiseLevelCapDialogContext
        {
            character = character,
            tsumRefreEvent = tsumRefreEvent
        };
        DialogUtil.ShowDialogWithContext("RaiseLevelCapDialog", context);
    }

    public override void Show()
    {
        base.Show();
        Init();
    }

    private void Init()
    {
        var upgradeStage = CharacterDatabase.Instance.GetCharacterUpgradeStage(dialogContext.character.CurrentStageLevel);
        // The price is cached so that UpGradeEvent charges exactly the cost that was displayed.
        price = upgradeStage.Coins;

        currentTxt.text = dialogContext.character.CurrentStageLevel.ToString();
        targetLevelTxt.text = dialogContext.character.NextStageLevel.ToString();
        priceTxt.text = upgradeStage.Coins.ToString();

        okBtn.onClick.AddListener(OnOKClick);
        closeBtn.onClick.AddListener(OnCloseClick);
    }

    private void OnOKClick()
    {
        okBtn.PlayClickAnimation(() =>
        {
            if (UpGradeEvent())
            {
                // By the time this runs the coins are already deducted, so the upgrade and the
                // refresh happen inside the close callback, after the dialog is gone.
                Close(() =>
                {
                    dialogContext.character.UpGrade();
                    if (dialogContext.tsumRefreEvent != null) dialogContext.tsumRefreEvent();
                });
            }
        });
    }

    bool UpGradeEvent()
    {
        if (AccountRecord.Instance.Coins < price)
        {
            DialogUtil.ShowDialog("CoinsDialog") ;
            return false;
        }
        else
        {
            AccountRecord.Instance.ReduceCoins(price);
            return true;
        }
    }

    public void OnCloseClick()
    {
        closeBtn.PlayClickAnimation(() =>
        {
            Close();
        });
    }
}
