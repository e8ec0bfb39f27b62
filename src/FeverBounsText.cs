/*
 * Animates the fever bonus counter. Show fades the group in from transparent with the number at
 * zero, UpdateText counts up from the previous target to the new one over 0.4 s, and Hide pops,
 * lifts, shrinks and fades both pieces, then calls Reset and the caller's callback. Start saves
 * the starting positions that Reset puts back, so it must run before any Hide finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FeverBounsText : MonoBehaviour
{
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] Text numberText;
    [SerializeField] Image tagText;
    [SerializeField] Sprite[] tagSprites;
    [SerializeField] Font[] fonts;

    float feverBouns;
    float fadeDuration = 0.3f;
    Color hightLightColor = Color.yellow;
    Color startColor;
    Vector3 tagTextbornPos;
    Vector3 numberTextbornPos;
    Tweener tweener;
    void Start()
    {
        tagTextbornPos = tagText.rectTransform.anchoredPosition;
        numberTextbornPos = numberText.rectTransform.anchoredPosition;
        Reset();
    }

    public void UpdateText(float v)
    {
        // The second sprite and font mark a count in progress; the first pair comes back when the
        // count finishes.
        tagText.sprite = tagSprites[1];
        numberText.font = fonts[1];
        tweener = DOTween.To((value) =>
        {
            numberText.text = CustomUtil.ThousandSystem(System.Math.Floor(value));
        },
        feverBouns, v, 0.4f).OnComplete(
        () =>
        {
            // The field holds the newest tween, so when UpdateText is called again mid-count only
            // the last count restores the normal sprite and font.
            if (tweener.IsComplete())
            {
                tagText.sprite = tagSprites[0];
                numberText.font = fonts[0];
            }
        }).SetUpdate(true);
        // Kept as the start value for the next count.
        feverBouns = v;
    }

    public void Show()
    {
        numberText.text = "0";
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, 0.3f);
    }
    public void Hide(System.Action onComplete = null)
    {
        float duration = 0.5f;
        tagText.sprite = tagSprites[1];
        numberText.font = fonts[1];

        // Two yoyo loops go to yellow and back to the original color.
        numberText.DOColor(hightLightColor, fadeDuration).SetLoops(2, LoopType.Yoyo);

        // In the first 0.5 s the number grows to 1.3 while the tag fades; the later joins start
        // with the interval, so the rise by 300, the shrink to 0.4 and the group fade run in the
        // next 0.5 s.
        DOTween.Sequence().Append(numberText.rectTransform.DOScale(1.3f, duration)).Join(tagText.DOFade(0, duration)).
        AppendInterval(duration).
        Join(numberText.rectTransform.DOAnchorPosY(numberText.rectTransform.anchoredPosition.y + 300, duration)).
        Join(numberText.rectTransform.DOScale(0.4f, duration)).
        Join(tagText.rectTransform.DOAnchorPosY(tagText.rectTransform.anchoredPosition.y + 300, duration)).
        Join(tagText.rectTransform.DOScale(0.4f, duration)).
        Join(canvasGroup.DOFade(0, duration))
        .OnComplete(() =>
        {
            Reset();
            onComplete?.Invoke();
        }).SetUpdate(true);
    }

    void Reset()
    {
        feverBouns = 0;
        numberText.text = "0";
        tagText.SetAlpha(1);
        startColor = tagText.color;
        numberText.transform.localScale = Vector3.one;
        tagText.transform.localScale = Vector3.one;
        tagText.rectTransform.anchoredPosition = tagTextbornPos;
        numberText.rectTransform.anchoredPosition = numberTextbornPos;
    }
}
