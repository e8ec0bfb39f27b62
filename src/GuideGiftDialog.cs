/*
 * Grants a fixed welcome reward once. The claim handler queues coins, gems and hearts on
 * MainGiftQueue, starts the queue and closes the dialog. The particle systems start playing in
 * Awake.
 */
using UnityEngine;

public class GuideGiftDialog : Dialog
{
    [SerializeField]
    private ParticleSystem[] particles;

    private bool isClick = false;

    private void Awake()
    {
        foreach (var item in particles)
        {
            item.Play();
        }
    }

    public override void Show()
    {
        base.Show();
    }

    public void OnCliamClick()
    {
        // isClick makes later clicks do nothing, so the rewards are queued only once per dialog
        // instance.
        if (!isClick)
        {
            Singleton<MainGiftQueue>.Instance.AppendGiftTask(new RewardItem
            {
                rewardType = RewardType.Coin,
                count = 2000
            });
            Singleton<MainGiftQueue>.Instance.AppendGiftTask(new RewardItem
            {
                rewardType = RewardType.Gem,
                count = 20
            });
            Singleton<MainGiftQueue>.Instance.AppendGiftTask(new RewardItem
            {
                rewardType = RewardType.Heart,
                count = 20
            });
            // All three tasks are queued before PerformGiftTask runs.
            Singleton<MainGiftQueue>.Instance.PerformGiftTask();
            Close();
            isClick = true;
        }
    }
}
