/*
 * Shows one shared, looping ring effect. The first Show instantiates it from Resources, and later
 * calls reuse the static instance, moving it to the new parent's origin. Hide deactivates it,
 * resets its scale and alpha, kills the tween and clears the playing flag so the next Show starts
 * it again. OnDestroy clears the static reference, so a destroyed ring is recreated on the next
 * Show.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 气泡环效果
/// </summary>
public class BubbleRing : MonoBehaviour
{
    private static BubbleRing bubbleRing;

    Sequence sequence;

    private float duration = 0.3f;

    private bool isPlaying;

    [SerializeField] private SpriteRenderer spriteRenderer;

    public static void Show(Transform parent)
    {
        if (null == bubbleRing)
        {
            bubbleRing = GameObject.Instantiate(Resources.Load<BubbleRing>("Prefabs/Effects/BubbleRing"));
        }
        else
        {
            bubbleRing.gameObject.SetActive(true);
        }

        bubbleRing.transform.SetParent(parent);
        bubbleRing.transform.localPosition = Vector3.zero;
        bubbleRing.PlayAnim();
    }

    public static void Hide()
    {
        if (bubbleRing)
        {
            bubbleRing.gameObject.SetActive(false);
            bubbleRing.transform.localScale = Vector3.one;
            UnityUtil.SetAlpha(bubbleRing.spriteRenderer, 1f);
            bubbleRing.sequence?.Kill();
            bubbleRing.isPlaying = false;
        }
    }

    private void PlayAnim()
    {
        // Without this guard, a second Show before Hide would stack another looping sequence on
        // the same transform.
        if (isPlaying)
        {
            return;
        }

        isPlaying = true;
        bubbleRing.transform.localScale = Vector3.one;
        // Scales from 1 to 3 while fading to 0.5 over 0.3 s. With -1 loops it restarts forever
        // until Hide kills it.
        sequence = DOTween.Sequence()
            .Append(transform.DOScale(3f, duration))
            .Join(spriteRenderer.DOFade(0.5f, duration))
            .SetLoops(-1)
            .Play();
    }

    private void OnDestroy()
    {
        bubbleRing = null;
    }
}
