/*
 * Plays a one-shot light burst. Show loads the prefab from Resources, creates a new instance under
 * the given parent and starts its tweens. The outer light shrinks and flashes, and the center
 * light grows in partway through. When both finish, the caller's callback runs and the instance
 * destroys itself.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 气泡掉落光 DOTween
/// </summary>
public class BubbleGenLights : MonoBehaviour
{
    public SpriteRenderer lightSR;

    public SpriteRenderer centerLightSR;

    public static void Show(Transform parent, System.Action onComplete)
    {
        var prefab = Resources.Load<BubbleGenLights>("Prefabs/Effects/BubbleGenLight");
        var lights = GameObject.Instantiate(prefab, parent);
        lights.PlayAnim(onComplete);
    }

    private void PlayAnim(System.Action onComplete)
    {
        float duration = 0.28f;
        float centerDuration = 0.23f;
        UnityUtil.SetAlpha(lightSR, 0.1f);
        lightSR.transform.localScale = Vector3.one * 2.5f;
        // The outer light scales from 2.5 to 0 over 0.28 s and fades in to 1 by 0.21 s. It then
        // fades back to 0 over the last 0.07 s.
        var lightSeq = DOTween.Sequence()
            .Append(lightSR.transform.DOScale(0f, duration).SetEase(Ease.InQuint))
            .Join(lightSR.DOFade(1f, duration * 0.75f).SetEase(Ease.InQuint))
            .Insert(duration * 0.75f, lightSR.DOFade(0f, duration * 0.25f).SetEase(Ease.OutQuint));

        UnityUtil.SetAlpha(centerLightSR, 0f);
        centerLightSR.transform.localScale = Vector3.one * 2.2f;
        var centerLightSeq = DOTween.Sequence()
            .Append(centerLightSR.transform.DOScale(0.75f, centerDuration).SetEase(Ease.InOutExpo))
            .Join(centerLightSR.DOFade(0.9f, centerDuration).SetEase(Ease.InOutExpo));

        // The center sequence starts at 0.28 × 0.55 = 0.154 s and ends at 0.384 s. OnComplete
        // therefore fires after both lights, about 0.384 s in.
        DOTween.Sequence()
            .Append(lightSeq)
            .Insert(duration * 0.55f, centerLightSeq)
            .OnComplete(() =>
            {
                // The callback runs before Destroy is requested, so it can still read this object.
                onComplete?.Invoke();
                Hide();
            });
    }

    /// <summary>
    /// 销毁
    /// </summary>
    private void Hide()
    {
        Destroy(gameObject);
    }
}
