/*
 * Pulses the alpha of an Image, or of a SpriteRenderer when no Image is set, back and forth
 * between start and end forever. Each leg lasts time seconds on unscaled time. StopAnim leaves the
 * alpha wherever it stopped.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FadeAnimation : MonoBehaviour
{
    public Image image;
    public SpriteRenderer spriteRenderer;

    //淡入开始的alpha
    public float start = 0.5f;
    
    //淡出结束的alpha
    public float end = 1f;

    public float time = 1.5f;

    Sequence _sequence;

    void Start()
    {
        if(image)
        {
            _sequence = DOTween.Sequence().SetUpdate(true);
            UnityUtil.SetAlpha(image, start);
            _sequence.Append(image.DOFade(end, time)).SetLoops(-1, LoopType.Yoyo);
        }
        else if(spriteRenderer)
        {
            _sequence = DOTween.Sequence().SetUpdate(true);
            UnityUtil.SetAlpha(spriteRenderer, start);
            _sequence.Append(spriteRenderer.DOFade(end, time)).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void StopAnim()
    {
        if(_sequence != null)
        {
            _sequence.Kill();
            // Clearing the reference makes repeat calls, including the one from OnDestroy, do
            // nothing.
            _sequence = null;
        }
    }

    void OnDestroy()
    {
        StopAnim();
    }
}
