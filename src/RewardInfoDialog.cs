/*
 * Info popup for a locked chest. The context flag picks either the level chest, showing the next
 * reward level, or the key chest, showing the keys needed. Each choice sets its own title and
 * sprite, and both figures come from UpgradeRewardManager. The close and continue buttons both
 * just close the dialog after their click animation.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RewardInfoDialogContext : DialogContext
{
    /// <summary>
    /// Set by the caller: true shows the level chest text and sprite, false the key chest.
    /// </summary>
    public bool IsLevelChest { get; set; }
}

public class RewardInfoDialog : Dialog<RewardInfoDialogContext>
{
    [SerializeField]
    private MButton closeBtn = null;
    [SerializeField]
    private MButton continueBtn = null;
    [SerializeField]
    private Image chestImage = null;
    [SerializeField]
    private Sprite levelChest = null;
    [SerializeField]
    private Sprite keyChest = null;
    [SerializeField]
    private TextMeshProUGUI titleText = null;
    [SerializeField]
    private TextMeshProUGUI infoText = null;

    public override void Show()
    {
        base.Show();

        if (dialogContext.IsLevelChest)
        {
            titleText.text = "LEVEL CHEST";
            infoText.text = string.Format("Reach Level {0} to open!", UpgradeRewardManager.Instance.NextRewardLevel);

            chestImage.sprite = levelChest;
        }
        else
        {
            titleText.text = "KEY CHEST";
            infoText.text = string.Format("Collect {0} keys from game to open!", UpgradeRewardManager.Instance.NextChestKeys);

            chestImage.sprite = keyChest;
        }
        // Resizes the image to whichever chest sprite was just assigned.
        chestImage.SetNativeSize();

        closeBtn.onClick.AddListener(OnCloseClick);
        continueBtn.onClick.AddListener(OnContinueClick);
    }

    private void OnCloseClick()
    {
        closeBtn.PlayClickAnimation(() =>
        {
            Close();
        });
    }

    private void OnContinueClick()
    {
        continueBtn.PlayClickAnimation(() =>
        {
            Close();
        });
    }
}
