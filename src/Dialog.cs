using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every dialog: the appear animation on panel over the dimmed background, the stack of
/// open dialogs for the back key, and closing with a callback once the close has finished.
/// </summary>
public class Dialog : MonoBehaviour
{
    private static readonly List<Dialog> openDialogs = new List<Dialog>();

    [SerializeField]
    protected GameObject panel;
    [SerializeField]
    private Image background;

    private bool isClosing;

    /// <summary>
    /// Alpha of the background dim.
    /// </summary>
    protected virtual float GetAlpha()
    {
        return 0.7f;
    }

    /// <summary>
    /// Duration of the appear animation.
    /// </summary>
    protected virtual float ApperTime
    {
        get
        {
            return 0.2f;
        }
    }

    public virtual void SetContext(DialogContext context)
    {
    }

    public virtual void Show()
    {
        Show(null);
    }

    public void Show(Action onComplete)
    {
        openDialogs.Remove(this);
        openDialogs.Add(this);
        gameObject.SetActive(true);
        if (ApperTime <= 0)
        {
            background.SetAlpha(GetAlpha());
            onComplete?.Invoke();
            return;
        }
        background.SetAlpha(0);
        panel.transform.localScale = Vector3.one * 0.8f;
        DOTween.Sequence()
            .Append(background.DOFade(GetAlpha(), ApperTime))
            .Join(panel.transform.DOScale(1, ApperTime).SetEase(Ease.OutBack))
            .SetUpdate(true)
            .OnComplete(() => onComplete?.Invoke());
    }

    public virtual void Close()
    {
        Close(null);
    }

    public void Close(Action onComplete)
    {
        if (isClosing)
        {
            return;
        }
        isClosing = true;
        openDialogs.Remove(this);
        DOTween.Sequence()
            .Append(background.DOFade(0, ApperTime))
            .Join(panel.transform.DOScale(0.8f, ApperTime))
            .SetUpdate(true)
            .OnComplete(() =>
            {
                Destroy(gameObject);
                onComplete?.Invoke();
            });
    }

    /// <summary>
    /// Returns true when the dialog handles the back key itself.
    /// </summary>
    protected virtual bool HandleBackEvent()
    {
        return false;
    }

    /// <summary>
    /// Back closes the top open dialog unless it handles the key; false when none is open.
    /// </summary>
    public static bool TryCloseDialog()
    {
        openDialogs.RemoveAll(d => d == null);
        if (openDialogs.Count == 0)
        {
            return false;
        }
        Dialog top = openDialogs[openDialogs.Count - 1];
        if (!top.HandleBackEvent())
        {
            top.Close();
        }
        return true;
    }
}

/// <summary>
/// A dialog whose context is set before Show runs.
/// </summary>
public class Dialog<T> : Dialog where T : DialogContext
{
    protected T dialogContext;

    public override void SetContext(DialogContext context)
    {
        dialogContext = (T)context;
    }
}
