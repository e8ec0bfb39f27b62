/*
 * Animates a row of letter images. Each letter starts hidden at 0.3 scale; letters then begin 0.1s
 * apart, and each runs five 0.15s scale and fade steps. The middle letter's end calls the stored
 * onComplete. The last letter's end fades every letter out and deactivates the object 0.2s later.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// 字体动画
public class FeverTitleAnim : MonoBehaviour
{
    [SerializeField] private Image[] feverTitle;

    /// <summary>
    /// Overwritten by each call, so only the latest caller's callback runs.
    /// </summary>
    private Action onComplete;

    public void ShowFeverTitleAnim(Action onComplete)
    {
        this.onComplete = onComplete;
        Init();
        // With an empty array no sequence starts and onComplete is never called.
        for (int i = 0; i < feverTitle.Length; i++)
        {
            Animation(i, feverTitle[i]);
        }

    }
    
    private void Init()
    {
        gameObject.SetActive(true);
        foreach (var letter in feverTitle)
        {
            UnityUtil.SetAlpha(letter, 0);
            letter.transform.localScale = Vector3.one * 0.3f;
        }
    }

    private void Animation(int index, Image item)
    {
        float during = 0.15f;
        Timer.Schedule(index * 0.1f, () =>
        {
            var sequence = DOTween.Sequence();
            sequence.Append(item.transform.DOScale(1.3f, during))
                .Join(item.DOFade(0.5f, during))
                .Append(item.DOFade(0.15f, during))
                .Join(item.transform.DOScale(0.6f, during))
                .Append(item.transform.DOScale(1.2f, during))
                .Join(item.DOFade(1f, during))
                .Append(item.transform.DOScale(0.8f, during))
                .Append(item.transform.DOScale(1f, during))
                .OnComplete(() =>
                {
                    // Middle index: 5 letters give 6/2-1 = 2, and 4 letters give 1. With one
                    // letter, this check and the last-letter check both match index 0, and the
                    // return skips the fade-out.
                    if (index == (feverTitle.Length + 1) / 2 - 1)
                    {
                        onComplete?.Invoke();
                        return;
                    }
                    if(index == feverTitle.Length - 1)
                    {
                        foreach (var img in feverTitle)
                        {
                            var feverTitleSeq = DOTween.Sequence();
                            feverTitleSeq.Append(img.DOFade(0, 0.2f));
                        }
                        Timer.Schedule(0.2f, () =>
                        {
                            gameObject.SetActive(false);
                        }, this);
                    }
                });

        }, this);
    }
    
    

}
