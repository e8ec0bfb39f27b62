/*
 * Runs the fever meter. Each progress event adds one step, the bar drains while not full, and
 * reaching GameData.ferverTriggerCount enters fever through ScoreManager; a tween then empties the
 * bar over GameData.feverDuration and exits fever. The progress value and the isFull and isEnd
 * flags are shared by Update, the event handler and the exit path, and gate both draining and new
 * steps. A highlight frame stays visible while steps keep coming and through fever. The bar is
 * drawn by sliding it left rather than by a fill amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FeverGroup : MonoBehaviour
{
    [SerializeField] Image feverProgressImg;
    [SerializeField] Image frameImg;
    [SerializeField] Sprite[] frameSprites;
    [SerializeField] Sprite[] progressSprites;
    int totalProgress;

    /// <summary>
    /// Taken every frame, so the drain per second depends on frame rate, e.g. 0.6 per second at 60
    /// fps.
    /// </summary>
    const float drainPerFrame = 0.01f;

    float hightLightTime = GameData.feverHightLightTime;

    float progress;
    float lastUpdateTime;

    bool isFull;
    bool isEnd;



    Coroutine feverProgressCor;
    Coroutine feverIngCor;
    Sprite progressBornSprite;

    RectTransform rect;

    Tweener tweener;
    void Start()
    {
        rect = feverProgressImg.rectTransform;
        progressBornSprite = feverProgressImg.sprite;
        totalProgress = GameData.ferverTriggerCount;
        // rect must be set before this call; at zero the bar sits a full width to the left.
        UpdatePorgressFillAmount(progress);
        Reset();
        GameEvents.GameOver.AddListener(GameOver);
        ScoreManager.UpdateFeverProgressEvent.AddListener(UpdateFeverProgressEvent);
    }
    private void OnDestroy()
    {
        GameEvents.GameOver.RemoveListener(GameOver);
        ScoreManager.UpdateFeverProgressEvent.RemoveListener(UpdateFeverProgressEvent);
    }

    void Update()
    {
        // Drains only above one step's worth, so progress here never goes below zero.
        if (progress > drainPerFrame && !isFull && !isEnd)
        {
            UpdatePorgressFillAmount(progress -= drainPerFrame);
        }
    }

    void UpdateFeverProgressEvent()
    {
        // Steps are ignored while full or after game over, and the total is the cap.
        if (progress < totalProgress && !isFull && !isEnd)
        {
            lastUpdateTime = Time.time;
            UpdatePorgressFillAmount(progress += 1);
            if (feverProgressCor == null)
            {
                feverProgressCor = StartCoroutine(AddProgress());
            }
        }
        CheckFull();
    }

    private void CheckFull()
    {
        if (progress >= totalProgress && !isFull)
        {
            isFull = true;
            FeverEnter();
        }
    }

    void FeverEnter()
    {
        ProgressCorExit();
        ScoreManager.Instance.FeverEnter();
        feverIngCor = StartCoroutine(FeverIng());
        // The tween only redraws the bar from full to empty; the progress field stays at the total
        // until OnComplete zeroes it and exits fever.
        tweener = DOTween.To((v) =>
        {
            UpdatePorgressFillAmount(v);
        }, totalProgress, 0, GameData.feverDuration).OnComplete(() =>
        {
            progress = 0;
            FeverExit();
        });
    }

    void FeverExit()
    {
        // A FeverIng handle means fever ran, so only then is the frame reset and isFull cleared;
        // ScoreManager.FeverExit is called either way.
        if (feverIngCor != null)
        {
            Reset();
            isFull = false;
            StopCoroutine(feverIngCor);
        }
        progress = 0;
        ScoreManager.Instance.FeverExit();
    }

    void UpdatePorgressFillAmount(float progress)
    {
        progress = Mathf.Max(0, Mathf.Min(progress, totalProgress));
        // e.g. total 10, progress 4, width 500: x = -(1 - 0.4) * 500 = -300.
        rect.anchoredPosition = new Vector2(-((1 - (progress / totalProgress)) * rect.sizeDelta.x), rect.anchoredPosition.y);
    }

    void Reset()
    {
        frameImg.SetAlpha(0);
        feverProgressImg.sprite = progressBornSprite;
    }

    void GameOver()
    {
        isEnd = true;
        if (tweener != null)
        {
            // Killing does not run OnComplete, so FeverExit is called directly below.
            tweener.Kill();
        }
        FeverExit();
    }

    void ProgressCorExit(System.Action onCompleted = null)
    {
        if (feverProgressCor != null)
        {
            StopCoroutine(feverProgressCor);
            feverProgressCor = null;
            onCompleted?.Invoke();
        }
    }

    IEnumerator AddProgress()
    {
        frameImg.SetAlpha(1);
        WaitForSeconds waitForSeconds = new WaitForSeconds(0.1f);
        while (true)
        {
            // If no step arrived within hightLightTime, the coroutine stops itself and Reset hides
            // the frame.
            if (Time.time - lastUpdateTime >= hightLightTime)
            {
                ProgressCorExit(Reset);
            }
            yield return waitForSeconds;
        }
    }


    IEnumerator FeverIng()
    {
        int index = -1;
        frameImg.SetAlpha(1);
        WaitForSeconds waitForSeconds = new WaitForSeconds(0.1f);
        while (true)
        {
            index++;
            yield return waitForSeconds;
        }
    }
}
