/*
 * Celebrates a new high score by showing the score, then playing a timed chain of fades, scales
 * and slides before its buttons appear. Show hides the score, light and panel groups, sets the
 * score text and schedules StartAnim half a second later, which makes them visible again and
 * builds the DOTween sequences. Closing calls checkUpGradeEvent, and on the close button path its
 * result decides whether the game returns home.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NewRecordDialogContext : DialogContext
{
    public ScoreInfo scoreInfo { get; set; }

    /// <summary>
    /// On the close button path, a false result sends the player home.
    /// </summary>
    public Func<bool> checkUpGradeEvent { get; set; }
}

public class NewRecordDialog : Dialog<NewRecordDialogContext>
{
    public MButton closeBtn;
    public MButton shareBtn;
    public RectTransform bgLightGroupRect;
    public RectTransform scoreLightRect;
    public RectTransform scoreGroupRect;
    public RectTransform highScoreRect;
    public RectTransform highScoreShadowRect;
    public RectTransform topRect;
    public RectTransform bottomRect_1;
    public RectTransform bottomRect_2;
    public Image whiteMask;
    public Text scoreText;
    public RectTransform buttonGroupRect;

    public ParticleSystem[] particleArray;

    public static void ShowDialog(ScoreInfo scoreInfo, Func<bool> checkUpGrade)
    {
        DialogUtil.ShowDialogWithContext<NewRecordDialogContext>("NewRecordDialog", new NewRecordDialogContext
        {
            scoreInfo = scoreInfo,
            checkUpGradeEvent = checkUpGrade
        });
    }
    
    public override void Show()
    {
        base.Show();
        // These listeners are added on each Show and removed only in OnDestroy.
        closeBtn.onClick.AddListener(OnCloseClick);
        shareBtn.onClick.AddListener(OnShareClick);
        FitScoreText();
        scoreText.text = dialogContext.scoreInfo.score.ToString("N0");
        scoreGroupRect.GetComponent<CanvasGroup>().alpha = 0;
        bgLightGroupRect.GetComponent<CanvasGroup>().alpha = 0;
        panel.GetComponent<CanvasGroup>().alpha = 0;
        // The groups stay at alpha 0 until StartAnim runs 0.5 s later, with the timer tied to this
        // dialog.
        Timer.Schedule(0.5f, StartAnim, this);
    }

    private void FitScoreText()
    {
        var rect = scoreText.GetComponent<RectTransform>();
        // Shrinks the text in steps as the score gains digits: full size below 1,000,000, then
        // 0.825, 0.725 and 0.67, so 12,345,678 falls in the third band and gets 0.725.
        if (dialogContext.scoreInfo.score < 1000000)
        {
            rect.localScale = Vector2.one;
        }
        else if (dialogContext.scoreInfo.score < 10000000)
        {
            rect.localScale = Vector2.one * 0.825f;
        }
        else if (dialogContext.scoreInfo.score < 100000000)
        {
            rect.localScale = Vector2.one * 0.725f;
        }
        else
        {
            rect.localScale = Vector2.one * 0.67f;
        }
    }

    private void StartAnim()
    {
        SoundManager.NewRecordSound();
        scoreGroupRect.GetComponent<CanvasGroup>().alpha = 1;
        bgLightGroupRect.GetComponent<CanvasGroup>().alpha = 1;
        panel.GetComponent<CanvasGroup>().alpha = 1;
        Sequence showSeq = DOTween.Sequence();
        // The white mask waits 0.75 s, fades to 0.9 and back over 0.15 s each way, then is turned
        // off.
        showSeq.Append(whiteMask.DOFade(0.9f, 0.15f).SetDelay(0.75f).SetLoops(2, LoopType.Yoyo).SetUpdate(true))
            .AppendCallback(() => { whiteMask.gameObject.SetActive(false); });

        Sequence highScoreShaSeq = DOTween.Sequence();
        highScoreShaSeq.Append(highScoreShadowRect.DOScale(1.25f, 0.2f)).AppendInterval(0.3f)
            .Append(highScoreShadowRect.GetComponent<Image>().DOFade(0, 0.15f));

        Sequence highScoreTextSeq = DOTween.Sequence();
        // The high-score label appears 0.95 s in and pulses to 1.25 and back while its shadow
        // grows and fades; the particles start when that finishes.
        highScoreTextSeq.AppendInterval(0.95f)
            .AppendCallback(() =>
            {
                highScoreRect.gameObject.SetActive(true);
                highScoreShadowRect.gameObject.SetActive(true);
            })
            .Append(highScoreRect.DOScale(1.25f, 0.2f).SetLoops(2, LoopType.Yoyo).SetUpdate(true))
            .Join(highScoreShaSeq)
            .AppendCallback(() =>
            {
                foreach (var particle in particleArray)
                {
                    particle.gameObject.SetActive(true);
                }
            });

        // Join starts a tween together with the step before it, so showSeq and highScoreTextSeq
        // run alongside the 1 s light scale; after that the bars slide to y 0, the buttons appear
        // and punch, and the bars bounce 60 units and back.
        DOTween.Sequence().Append(scoreGroupRect.DOScale(1, 0.4f).SetEase(Ease.OutBack, 5))
            .Append(scoreLightRect.GetComponent<RectTransform>().DOScale(1.75f, 1).SetEase(Ease.OutBack, 3))
            .Join(showSeq).Join(highScoreTextSeq).AppendInterval(0.1f)
            .Append(bottomRect_1.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutBack))
            .Append(bottomRect_2.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutBack)).Join(topRect.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                buttonGroupRect.gameObject.SetActive(true);
            }).Append(closeBtn.GetComponent<RectTransform>().DOPunchScale(Vector2.one * 0.25f, 0.5f, 10, 0.5f).SetEase(Ease.OutElastic))
            .Join(shareBtn.GetComponent<RectTransform>().DOPunchScale(Vector2.one * 0.25f, 0.5f, 10, 0.5f).SetEase(Ease.OutElastic))
            .AppendInterval(0.3f)
            .Append(bottomRect_1.DOAnchorPosY(60, 0.125f).SetLoops(2, LoopType.Yoyo).SetUpdate(true)).Append(bottomRect_2.DOAnchorPosY(60, 0.125f).SetLoops(2, LoopType.Yoyo).SetUpdate(true)).Join(topRect.DOAnchorPosY(-60,0.125f).SetLoops(2, LoopType.Yoyo).SetUpdate(true));
    }

    private void OnShareClick()
    {
        shareBtn.PlayClickAnimation(() =>
        {
        });
    }

    private void OnCloseClick()
    {
        closeBtn.PlayDisableAnimation(() =>
        {
            // base.Close skips this class's Close override, so checkUpGradeEvent runs once on this
            // path.
            if (dialogContext.checkUpGradeEvent.Invoke() == false)
            {
                SceneNavigator.GoHome();
            }

            base.Close();
        },true);
    }

    private void OnDestroy()
    {
        closeBtn.onClick.RemoveListener(OnCloseClick);
        shareBtn.onClick.RemoveListener(OnShareClick);
    }

    protected override float GetAlpha()
    {
        return 1f;
    }

    public override void Close()
    {
        base.Close();
        // On other close paths checkUpGradeEvent still runs, but its result is ignored.
        dialogContext.checkUpGradeEvent?.Invoke();
    }
}
