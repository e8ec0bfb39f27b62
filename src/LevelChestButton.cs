/*
 * Shows the next reward level and opens the level chest once the player reaches it. Start draws
 * the current state and routes both the account level event and the next-reward-level event to a
 * refresh; OnDestroy unsubscribes both. A click either opens the chest and shows its rewards, or
 * shows the reward info dialog for the level chest.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelChestButton : ChestButton
{
    [SerializeField]
    private MButton levelBtn;
    [SerializeField]
    private TextMeshProUGUI levelText;

    private void Start()
    {
        UpdateContent();

        levelBtn.onClick.AddListener(OnClick);
        AccountRecord.Instance.LevelChangedEvent.AddListener(CheckIfAvailable);
        UpgradeRewardManager.Instance.NextRewardLevelChangedEvent.AddListener(CheckIfAvailable);
    }

    private void OnDestroy()
    {
        AccountRecord.Instance.LevelChangedEvent.RemoveListener(CheckIfAvailable);
        UpgradeRewardManager.Instance.NextRewardLevelChangedEvent.RemoveListener(CheckIfAvailable);
    }

    private void UpdateContent()
    {
        bool isAvailable = UpgradeRewardManager.Instance.IsLevelChestAvailable;
        levelText.text = string.Format("LEVEL {0}", UpgradeRewardManager.Instance.NextRewardLevel);
        SetAvailable(isAvailable);
    }

    /// <summary>
    /// The level argument is ignored; all state is re-read from the manager.
    /// </summary>
    private void CheckIfAvailable(int level)
    {
        this.UpdateContent();
    }

    public void OnClick()
    {
        levelBtn.PlayClickAnimation(() => 
        {
            // OpenLevelChest raises NextRewardLevelChangedEvent, which reaches CheckIfAvailable,
            // so the label moves to the next reward level.
            if (UpgradeRewardManager.Instance.IsLevelChestAvailable)
            {
                var items = UpgradeRewardManager.Instance.OpenLevelChest();
                print(items);
                OpenRewardsChestDialog.ShowDialog(1, items);
            }
            else
            {
                DialogUtil.ShowDialogWithContext<RewardInfoDialogContext>(
                "RewardInfoDialog",
                new RewardInfoDialogContext()
                {
                    IsLevelChest = true
                });
            }
        });

        UserBehavior.Instance.HomeLevelChest();
    }
}
