/*
 * Plays a pop-in effect for a bubble type on one shared instance. Show creates that instance from
 * a resource prefab on first use and parents it to that call's canvas. Each Show first hides every
 * effect and kills the running sequence, so a replaced playback never calls its onComplete. It
 * then moves the instance and starts PlayAnim, which picks the effect listed for the type, scales
 * it from 0 to 1, holds it, runs onComplete and hides again. OnDestroy clears the shared reference
 * so the next Show builds a fresh instance.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BubbleEffectPair
{
    public BubbleType BubbleType;
    public GameObject effect;
}

public class BubbleExplodAnim : MonoBehaviour
{
    /// <summary>
    /// Shared instance reused by every Show; later calls keep the parent canvas of the first call.
    /// </summary>
    static BubbleExplodAnim bubbleExplodAnim;
    [SerializeField] private Canvas canvas;
    [SerializeField] private List<BubbleEffectPair> bubbleEffectPairs;

    Sequence sequence;
    float dutation = 0.3f;


    public static void Show(Canvas canvas, Vector3 from, BubbleType type, Action onComplete = null, int? explodCount = null)
    {
        if (null == bubbleExplodAnim)
        {
            bubbleExplodAnim = Resources.Load<BubbleExplodAnim>("Prefabs/Effects/BubbleExplode");
            bubbleExplodAnim = Instantiate(bubbleExplodAnim, canvas.transform);
            bubbleExplodAnim.Init();
        }
        
        bubbleExplodAnim.Hide();
        
        bubbleExplodAnim.transform.localScale = Vector3.one;
        bubbleExplodAnim.transform.position = from;
        
        bubbleExplodAnim.PlayAnim(from, type, onComplete, explodCount);
    }

    public void PlayAnim(Vector2 from, BubbleType type, Action onComplete, int? explodCount = null)
    {
        canvas.overrideSorting = true;
        canvas.sortingLayerName = "Particle";
        canvas.sortingOrder = 1;

        // Uses the first pair whose type matches, so the list needs an entry for each type passed
        // in.
        var trans = bubbleEffectPairs.Find(p => p.BubbleType == type).effect.transform;

        if(trans)
        {
            // Only the Normal bubble type shows a count, and its effect object must carry a Text
            // component.
            if (type == BubbleType.Normal && explodCount.HasValue)
                trans.GetComponent<Text>().text = $"{explodCount.Value}";
            trans.gameObject.SetActive(true);
            trans.localScale = Vector3.zero;
            // A 0.3s OutBack scale-up plus a 1s hold, so onComplete fires about 1.3s after the
            // call.
            sequence = DOTween.Sequence()
                .Append(trans.transform.DOScale(1f, dutation).SetEase(Ease.OutBack))
                .AppendInterval(1f).OnComplete(
            () =>
            {
                onComplete?.Invoke();
                Hide();
            });
        }
    }

    void Init()
    {
        Hide();

    }

    void Hide()
    {
        bubbleEffectPairs.ForEach(p => p.effect.SetActive(false));
        sequence?.Kill();
    }

    void OnDestroy()
    {
        bubbleExplodAnim = null;
    }
}
