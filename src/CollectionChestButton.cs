/*
 * Shows progress toward the key-based collection chest and opens it once enough keys are
 * collected. Awake reads the counts from UpgradeRewardManager, draws them, and subscribes to key
 * changes and to the key animation events; OnDestroy removes those same listeners. While a key
 * animation runs, the display is rolled back by the animated keys and restored on exit. A click
 * either opens the chest and shows its rewards, or shows the reward info dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CollectionChestButton : ChestButton
{
    [SerializeField]
    private MButton collectionBtn;
    [SerializeField]
    private Image progressBar;
    [SerializeField]
    private Text progressText;

    /// <summary>
    /// Cached by UpdateContent so the animation handlers can redraw without asking the manager
    /// again.
    /// </summary>
    int collectedKeys;
    int totalNeededKeys;

    private void Awake()
    {
        this.UpdateContent();

        this.collectionBtn.onClick.AddListener(this.OnClick);
        UpgradeRewardManager.Instance.CollectedKeysChangedEvent.AddListener(this.OnKeysChanged);
        GameEvents.KeyAnimationEnter.AddListener(KeyAnimationEnter);
        GameEvents.KeyAnimationExit.AddListener(KeyAnimationExit);
    }

    void OnDestroy()
    {
        UpgradeRewardManager.Instance.CollectedKeysChangedEvent.RemoveListener(this.OnKeysChanged);
        GameEvents.KeyAnimationEnter.RemoveListener(KeyAnimationEnter);
        GameEvents.KeyAnimationExit.RemoveListener(KeyAnimationExit);
    }

    void KeyAnimationEnter(int key)
    {
        // Shows the count from before the animated keys arrived. For example, 12 collected with 3
        // animating displays 9/20.
        SetProgress(collectedKeys - key);
    }

    void KeyAnimationExit()
    {
        SetProgress(collectedKeys);
    }

    void SetProgress(int currentKey)
    {
        progressText.text = string.Format("{0}/{1}", currentKey, totalNeededKeys);
        // The ratio is capped at 1, so 25/20 draws a full bar while the text still reads 25/20.
        float p = (float)currentKey / totalNeededKeys;
        if(p > 1)
        {
            p = 1;
        }
        progressBar.fillAmount = p;
    }

    private void UpdateContent()
    {
        bool isAvailable = UpgradeRewardManager.Instance.IsCollectionChestAvailable;
        collectedKeys = UpgradeRewardManager.Instance.CollectedKeys;
        totalNeededKeys = UpgradeRewardManager.Instance.NextChestKeys;
        progressText.text = string.Format("{0}/{1}", collectedKeys, totalNeededKeys);
        float p = (float)collectedKeys / totalNeededKeys;
        if(p > 1)
        {
            p = 1;
        }
        progressBar.fillAmount = p;

        this.SetAvailable(isAvailable);
    }

    /// <summary>
    /// The new count is ignored; UpdateContent re-reads every value from the manager.
    /// </summary>
    void OnKeysChanged(int keyCount)
    {
        this.UpdateContent();
    }

    public void OnClick()
    {
        collectionBtn.PlayClickAnimation(() => 
        {
            // Availability is checked inside the callback passed to PlayClickAnimation.
            // OpenCollectionChest raises CollectedKeysChangedEvent, which refreshes this button
            // through OnKeysChanged.
            if (UpgradeRewardManager.Instance.IsCollectionChestAvailable)
            {
                var items = UpgradeRewardManager.Instance.OpenCollectionChest();
                OpenRewardsChestDialog.ShowDialog(2, items);
            }
            else
            {
                DialogUtil.ShowDialogWithContext<RewardInfoDialogContext>(
                "RewardInfoDialog",
                new RewardInfoDialogContext()
                {
                    IsLevelChest = false
                });
            }
        });

        // Runs on every click, outside the callback, whether or not the chest opens.
        UserBehavior.Instance.HomeStarChest();
    }
}
