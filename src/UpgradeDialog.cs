/*
 * Level-up celebration dialog. Show writes the account level, hides the background, the star
 * group, the light group and the panel, and schedules StartAnim after 0.5 s. StartAnim plays the
 * upgrade sound and reveals those elements. It then runs one master sequence: a white flash and an
 * upgrade badge pop with its shadow and particles. After that the top and bottom bars slide in,
 * the close button pops, and the bars bounce.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeDialogContext : DialogContext
{
}

public class UpgradeDialog : Dialog<UpgradeDialogContext>
{
    public Image bgImage;
    public RectTransform bgLightGroupRect;
    public RectTransform starGroupRect;
    public RectTransform upgradeRect;
    public RectTransform upgradeShadowRect;
    public RectTransform topRect;
    public RectTransform bottomRect_1;
    public RectTransform bottomRect_2;
    public RectTransform closeBtn;
    public Image starLight;
    public Image whiteMask;
    public RectTransform levelGroup;
    public Text levelText;
    public ParticleSystem[] particleArray;

    public static void ShowDialog()
    {
        DialogUtil.ShowDialogWithContext("UpgradeDialog", new UpgradeDialogContext());
    }

    public override void Show()
    {
        base.Show();

        levelText.text = string.Format("{0}", AccountRecord.Instance.LevelOrder);
        // Levels below 10 shift the group 12 units along x; for example level 7 sits at (12, 0)
        // and level 12 at (0, 0).
        if(AccountRecord.Instance.LevelOrder < 10)
        {
            levelGroup.anchoredPosition = new Vector2(12, 0);
        }
        else
        {
            levelGroup.anchoredPosition = Vector2.zero;
        }

        UnityUtil.SetAlpha(bgImage, 0);
        starGroupRect.GetComponent<CanvasGroup>().alpha = 0;
        bgLightGroupRect.GetComponent<CanvasGroup>().alpha = 0;
        panel.GetComponent<CanvasGroup>().alpha = 0;
        
        // Until this fires, the background, the groups and the panel stay at alpha 0.
        Timer.Schedule(0.5f, () =>
        {
            StartAnim();
        }, this);
    }

    private void StartAnim()
    {
        SoundManager.UpGradeSound();
        UnityUtil.SetAlpha(bgImage, 1);
        starGroupRect.GetComponent<CanvasGroup>().alpha = 1;
        bgLightGroupRect.GetComponent<CanvasGroup>().alpha = 1;
        panel.GetComponent<CanvasGroup>().alpha = 1;

        var whiteMaskSequence = DOTween.Sequence();
        // The flash waits 0.75 s, fades to 0.9 over 0.15 s and back again (yoyo, 2 loops), then
        // the mask is turned off.
        whiteMaskSequence.Append(whiteMask.DOFade(0.9f, 0.15f)
            .SetDelay(0.75f).SetLoops(2, LoopType.Yoyo).SetUpdate(true))
            .AppendCallback(() =>
            {
                whiteMask.gameObject.SetActive(false);
            });

        var shadowSequence = DOTween.Sequence();
        shadowSequence.Append(upgradeShadowRect.DOScale(1.25f, 0.2f))
            .AppendInterval(0.3f)
            .Append(upgradeShadowRect.GetComponent<Image>().DOFade(0, 0.15f));

        var upgradeSequence = DOTween.Sequence();
        // At 0.95 s the badge and its shadow are enabled. The badge then scales to 1.25 and back
        // over 0.4 s, while the shadow grows, waits and fades over 0.65 s. The particles start
        // when the longer of the two ends, about 1.6 s in.
        upgradeSequence.AppendInterval(0.95f)
            .AppendCallback(() =>
            {
                upgradeRect.gameObject.SetActive(true);
                upgradeShadowRect.gameObject.SetActive(true);
            })
            .Append(upgradeRect.DOScale(1.25f, 0.2f)
                .SetLoops(2, LoopType.Yoyo).SetUpdate(true))
            .Join(shadowSequence)
            .AppendCallback(() =>
            {
                foreach (var particle in particleArray)
                {
                    particle.gameObject.SetActive(true);
                }
            });

        var sequence = DOTween.Sequence();
        // Timeline: the stars pop to scale 1 in 0.4 s. The star light fade, its 1 s scale, the
        // flash and the badge sequence then start together, and the longest of them (the badge,
        // 1.6 s) sets when the bars slide in, about 2.1 s from the start. The close button and a
        // final 60-unit bounce of each bar follow.
        sequence.Append(starGroupRect.DOScale(1.0f, 0.4f).SetEase(Ease.OutBack, 5.0f))
            .Append(starLight.DOFade(0, 0.8f).SetDelay(0.1f).SetEase(Ease.InBack))
            .Join(starLight.GetComponent<RectTransform>().DOScale(2, 1).SetEase(Ease.InOutQuad))
            .Join(whiteMaskSequence)
            .Join(upgradeSequence)
            .AppendInterval(0.1f)
            .Append(bottomRect_1.DOAnchorPosY(0.0f, 0.3f).SetEase(Ease.OutBack))
            .Append(bottomRect_2.DOAnchorPosY(0.0f, 0.3f).SetEase(Ease.OutBack))
            .Join(topRect.DOAnchorPosY(0.0f, 0.3f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                closeBtn.gameObject.SetActive(true);
                // The scale is zeroed right after activation, so the button grows from nothing in
                // the next step.
                closeBtn.localScale = Vector3.zero;
            }).Append(closeBtn.DOScale(1.0f, 0.3f).SetEase(Ease.OutBack))
            .AppendInterval(0.3f)
            .Append(bottomRect_1.DOAnchorPosY(60.0f, 0.125f).SetLoops(2, LoopType.Yoyo).SetUpdate(true))
            .Append(bottomRect_2.DOAnchorPosY(60.0f, 0.125f).SetLoops(2, LoopType.Yoyo).SetUpdate(true))
            .Join(topRect.DOAnchorPosY(-60.0f, 0.125f).SetLoops(2, LoopType.Yoyo).SetUpdate(true))
            ;
    }

    protected override float GetAlpha()
    {
        return 1;
    }
}
