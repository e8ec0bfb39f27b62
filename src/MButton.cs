/*
 * Plays press, hide and show scale tweens on the button. Each method first kills the transform's
 * running tweens, so the newest animation wins, and each runs on unscaled time, so it still plays
 * while the game is paused.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button with press, hide and show animations; callbacks run when the animation ends.
/// </summary>
public class MButton : Button
{
    public void PlayClickAnimation(Action onComplete)
    {
        SoundManager.ClickSound();
        transform.DOKill();
        // Starting from scale one means a press during a show or hide still dips to 0.9 and
        // returns to 1, taking 0.16 s in all.
        transform.localScale = Vector3.one;
        DOTween.Sequence()
            .Append(transform.DOScale(0.9f, 0.08f))
            .Append(transform.DOScale(1f, 0.08f))
            .SetUpdate(true)
            .OnComplete(() => onComplete?.Invoke());
    }

    public void PlayDisableAnimation(Action onComplete, bool hide)
    {
        interactable = false;
        transform.DOKill();
        transform.DOScale(0, 0.15f).SetUpdate(true).OnComplete(() =>
        {
            if (hide)
            {
                gameObject.SetActive(false);
            }
            onComplete?.Invoke();
        });
    }

    public void PlayEnableAnimation()
    {
        interactable = true;
        gameObject.SetActive(true);
        transform.DOKill();
        transform.localScale = Vector3.zero;
        transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
    }
}
