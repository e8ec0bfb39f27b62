/*
 * Runs the end-of-game reward sequence with DOTween. GameFinish pops in the time-up image, hides
 * it after two seconds, and calls FinalReward 1.8 seconds later. FinalReward reads the score info
 * from ScoreManager and shows the last-bonus image when there is a bubble or a full skill. It then
 * chains the bubble reward, the skill selection and FinalFinish through event callbacks and timer
 * delays. FinalFinish computes the final data, records keys, and shows the character upgrade
 * dialog followed by the game-finish dialog.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameFinalReward: MonoBehaviour
{
    [SerializeField] private Image mask;
    [SerializeField] private Image lastBonus;
    [SerializeField] private Image timeUp;

    /// <summary>
    /// Length in seconds of each pop-in tween and each punch tween.
    /// </summary>
    private float duration = 0.25f;

    void Start()
    {
        mask.gameObject.SetActive(false);
        lastBonus.gameObject.SetActive(false);
        timeUp.gameObject.SetActive(false);
    }

    public void GameFinish(ScoreInfo scoreInfo)
    {
        mask.gameObject.SetActive(true);
        // Starting at zero scale lets the OutBack tween grow the image to full size with an
        // overshoot.
        timeUp.transform.localScale = Vector3.zero;
        timeUp.gameObject.SetActive(true);

        DOTween.Sequence()
            .Append(timeUp.transform.DOScale( 1f, duration).SetEase(Ease.OutBack))
            .Append(timeUp.transform.DOPunchScale(Vector2.one * .1f, duration, 20).SetEase(Ease.OutBack))
            .AppendInterval(2f)
            .AppendCallback(() => { timeUp.gameObject.SetActive(false); })
            .AppendInterval(1.8f)
            .AppendCallback(() => { FinalReward(); });
    }

    void FinalReward()
    {
        var scoreInfo = ScoreManager.Instance.GetScoreInfo();
        if (scoreInfo.IsHasBubble || scoreInfo.IsSkillFull)
        {
            lastBonus.transform.localScale = Vector3.zero;
            lastBonus.gameObject.SetActive(true);
            DOTween.Sequence()
                .Append(lastBonus.transform.DOScale(1f, duration).SetEase(Ease.OutBack))
                .Append(lastBonus.transform.DOPunchScale(Vector2.one * .1f, duration, 20).SetEase(Ease.OutBack));
        }

        if (scoreInfo.IsHasBubble)
        {
            GameEvents.FinalBubbleRewardEvent.Invoke(() =>
            {
                // Waits 1.5 seconds after the bubble reward handler calls back before moving to
                // the skill step.
                Timer.Schedule(1.5f, () => { CheckSkillFull(scoreInfo); }, this);
            });
        }
        else
        {
            CheckSkillFull(scoreInfo);
        }
    }

    private void CheckSkillFull(ScoreInfo scoreInfo)
    {
        if (scoreInfo.IsSkillFull)
        {
            GameEvents.FinalSkillSelectEvent.Invoke(scoreInfo, () =>
            {
                // Waits one second after skill selection completes before finishing.
                Timer.Schedule(1f, () => { FinalFinish(); }, this);
            });
        }
        else
        {
            FinalFinish();
        }
    }

    private void FinalFinish()
    {
        // Runs before the score info is read again; the closure below keeps both out flags for the
        // game-finish dialog.
        ScoreManager.Instance.CalculateFinalData(out bool isNewRecord, out bool isLevelUpgrade);
        var scoreInfo = ScoreManager.Instance.GetScoreInfo();
        RecordKey(scoreInfo);
        mask.gameObject.SetActive(false);
        CharacterUpgradeDialog.ShowDialog(scoreInfo, () =>
        {
            GameFinishDialog.ShowDialog(scoreInfo, isNewRecord, isLevelUpgrade);
        });
        lastBonus.gameObject.SetActive(false);
    }

    /// <summary>
    /// 记录获得的Key
    /// 确保Key计数收集正确，防止 游戏中途逃跑不计算Key
    /// </summary>
    private void RecordKey(ScoreInfo scoreInfo)
    {
        //Key 是放在本地，整个进度相关全都放在本地保存。
        UpgradeRewardManager.Instance.CollectKeys(scoreInfo.keyClearCount);
        //Key 领取任务放在队列任务中，多个队列任务排序，因此不需要确定时机调用。
        if (scoreInfo.keyClearCount > 0)
        {
            // Only a positive count queues a key task, while CollectKeys above runs even for zero.
            Singleton<MainGiftQueue>.Instance.AppendGiftTask(new RewardItem()
            {
                rewardType = RewardType.Key,
                count = scoreInfo.keyClearCount,
            });
        }
    }
}
