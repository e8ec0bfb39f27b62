/*
 * Runs one timed game round. It starts a session if none exists, shows the starting time and plays
 * a ready sound; one second later it plays the go sound and fires GameReady, which starts a
 * once-per-second countdown coroutine. GameAddTime events extend the remaining time. When the
 * count reaches zero, the score is locked and its result passed to the final reward view.
 * OnDestroy stops the coroutine, resets scores, kills all tweens and unhooks the events.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameController : BaseController
{
    [SerializeField] private Canvas canvas;
    [SerializeField] private TextMeshProUGUI countDownText;
    [SerializeField] private GameFinalReward gameFinalReward;

    private int gameTime;

    private Coroutine countDown;

    private void Awake()
    {
        if (GameSession.CurrentSession == null)
        {
            GameSession.StartSession(null);
        }
    }

    void Start()
    {
        gameTime = GameSession.CurrentSession.GameTime;
        countDownText.text = gameTime.ToString();
        
        GameEvents.GameReady.AddListener(OnGameReady);
        GameEvents.GameAddTime.AddListener(OnAddTime);
        
        // 用户行为数据这里有些特殊
        UserBehavior.Instance.PlayStart(AccountRecord.Instance.TotalPlayTimes + 1);

        SoundManager.ReadySound();
        GameEvents.GameStartReadyGo.Invoke();
        Timer.Schedule(1f, () => { SoundManager.GoSound(); GameEvents.GameReady.Invoke(); }, this);
    }

    private void OnGameReady()
    {
        countDown = StartCoroutine(CountDown());
    }

    private void OnAddTime(int time)
    {
        gameTime += time;
        countDownText.text = gameTime.ToString();
        AddSecEffect.Show(canvas.transform, time);
    }

    IEnumerator CountDown()
    {
        WaitForSeconds waitDelay = new WaitForSeconds(1);
        while (true)
        {
            yield return waitDelay;

            // The check runs before the decrement, so 0 stays on screen for a full second before
            // the game ends; starting at 3, the game ends on the fourth tick.
            if (gameTime == 0)
            {
                if (countDown != null)
                {
                    StopCoroutine(countDown);
                }

                SoundManager.TimeupSound();

                GameOver();
                break;
            }

            --gameTime;
            countDownText.text = gameTime.ToString();
        }
    }

    private void GameOver()
    {
        GameEvents.GameOver.Invoke();
        ScoreManager.Instance.Locked();
        
        var scoreInfo = ScoreManager.Instance.GetScoreInfo();
        gameFinalReward.GameFinish(scoreInfo);
    }

    private void OnDestroy()
    {
        if (countDown != null)
        {
            StopCoroutine(countDown);
        }

        ScoreManager.Instance.Reset();
        DOTween.KillAll();

        GameEvents.GameReady.RemoveListener(OnGameReady);
        GameEvents.GameAddTime.RemoveListener(OnAddTime);
    }
    
    #region 按钮事件

    public void OnPauseClick()
    {
        // Freezing scaled time also halts the countdown's WaitForSeconds until the time scale is
        // restored.
        Time.timeScale = 0;
        PauseDialog.ShowDialog();
        
        UserBehavior.Instance.PlayPause();
    }

    #endregion

    protected override bool HandleBackEvent()
    {
        // The back key behaves like the pause button.
        OnPauseClick();
        return true;
    }
}
