/*
 * Runs a timed round in its scene. Awake makes sure a session exists. Start shows the session's
 * game time, subscribes to the ready and guide game-over events, logs a play start and plays the
 * ready sound. One second later it plays the go sound and raises GameReady. GameOver reports score
 * data, stores Guide_step as 4 and flushes storage. OnDestroy stops the clock, resets scores,
 * kills every tween and unsubscribes both listeners.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GuideController : MonoBehaviour
{

    [SerializeField]
    Canvas canvas;
    
    [SerializeField]
    TextMeshProUGUI countDownText;

    [SerializeField]
    GameFinalReward gameFinalReward;
  
    int gameTime;

    Coroutine countDown;


    void Awake()
    {
        // Creates a session with default items when none exists, so Start can read GameTime.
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
        GameEvents.GuideGameOver.AddListener(GameOver);

        UserBehavior.Instance.PlayStart(AccountRecord.Instance.TotalPlayTimes + 1);
        SoundManager.ReadySound();
        GameEvents.GameStartReadyGo.Invoke();
        Timer.Schedule(1f, () => { SoundManager.GoSound(); GameEvents.GameReady.Invoke(); }, this);
    }

    void OnGameReady()
    {
        // The countdown only starts when the stored Guide_step is above zero; otherwise the round
        // ends only through the GuideGameOver event.
        if(KVStorage.GetInt("Guide_step")>0)
        countDown = StartCoroutine(CountDown());
    }
    IEnumerator CountDown()
    {
        var waitTime = new WaitForSeconds(1);
        while (true)
        {
            yield return waitTime;
            // The zero check comes before the decrement. Starting from 60, the display reaches 0
            // after 60 ticks, and the round ends on the 61st tick.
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
            gameTime--;
            countDownText.text = gameTime.ToString();
        }

    }

    void GameOver()
    {
        if (countDown != null)
        {
            StopCoroutine(countDown);
        }
        GameEvents.GameOver.Invoke();
        var scoreInfo = ScoreManager.Instance.GetScoreInfo();
        var playTimes = AccountRecord.Instance.TotalPlayTimes + 1;
        UserBehavior.Instance.PlayFinish(playTimes, scoreInfo.score, scoreInfo.coins, scoreInfo.maxCombo);

        KVStorage.SetInt("Guide_step",4);
        KVStorage.Flush();
    }
    void OnDestroy()
    {
        if (countDown != null)
        {
            StopCoroutine(countDown);
        }
        ScoreManager.Instance.Reset();
        DOTween.KillAll();
        GameEvents.GameReady.RemoveListener(OnGameReady);
        GameEvents.GuideGameOver.RemoveListener(GameOver);

    }
   
    public void OnPauseClick()
    {
        Time.timeScale = 0;
        PauseDialog.ShowDialog();
        UserBehavior.Instance.PlayPause();
    }
}
