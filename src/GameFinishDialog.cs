/*
 * Presents the end-of-game results and drives what follows them. ShowDialog stores the score and
 * the new-record and level-up flags in the context. Show fills the labels, hides the buttons and
 * uploads the score for a logged-in user. Once the base show ends, the score counts up while two
 * fireworks fly to their targets, crediting exp and coins as each arrives. After the count, the
 * buttons reappear, and 0.2 s later NewRecordDialog opens or the level-up check runs. Input stays
 * off while a record or level-up is pending, until CheckUpGrade turns it back on.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameFinishDialogContext : DialogContext
{
    public ScoreInfo scoreInfo;
    public bool isNewRecord;
    public bool isLevelUpgrade;
}

public class GameFinishDialog : Dialog<GameFinishDialogContext>
{
    [SerializeField] private GraphicRaycaster raycaster;
    [SerializeField] private MButton closeBtn;
    [SerializeField] private MButton continueBtn;
    [SerializeField] private Text scoreText;

    [Header("Basic")]
    [SerializeField] private TextMeshProUGUI totalCoinText;
    [SerializeField] private TextMeshProUGUI coinText;
    [SerializeField] private TextMeshProUGUI expText;
    [SerializeField] private TextMeshProUGUI highScoreText;

    [Header("ItemBouns")]
    [SerializeField] private TextMeshProUGUI itemBounsPer;
    [SerializeField] private TextMeshProUGUI itemBounsScore;

    [Header("Animation")]
    [SerializeField] private Transform coinsFirework;
    [SerializeField] private Transform coinsFireworkTarget;
    [SerializeField] private Transform expFirework;
    [SerializeField] private Transform expFireworkTarget;
    [SerializeField] private Transform particleGroup;
    [SerializeField] private GameObject scoreParticle;

    List<MButton> buttons;

    public static void ShowDialog(ScoreInfo scoreInfo, bool isNewRecord, bool isLevelUpgrade)
    {
        DialogUtil.ShowDialogWithContext(nameof(GameFinishDialog), new GameFinishDialogContext()
        {
            scoreInfo = scoreInfo, 
            isNewRecord = isNewRecord,
            isLevelUpgrade = isLevelUpgrade,
        });
    }

    public override void Show()
    {
        // Init runs before the closing Show(callback), so the labels are filled and the buttons
        // hidden before the count starts.
        Init();
        UploadScore();
        SoundManager.PlayHomeMusic();
        // A plain finish enables input at once. If either flag is set, input stays off until
        // CheckUpGrade runs.
        raycaster.enabled = !dialogContext.isNewRecord && !dialogContext.isLevelUpgrade;
        Show(() =>
        {
            UpdateText(dialogContext.scoreInfo.score);
        });
    }

    private void Init()
    {
        scoreText.text = "0";
        // The list is rebuilt on each Show, so ForEach reaches exactly these two buttons.
        buttons = new List<MButton>();
        buttons.Add(closeBtn);
        buttons.Add(continueBtn);
        closeBtn.onClick.AddListener(OnCloseClick);
        continueBtn.onClick.AddListener(OnContinueClick);
        // The buttons start hidden and come back through PlayEnableAnimation when the score count
        // ends.
        buttons.ForEach(p => p.gameObject.SetActive(false));

        //coins, exp and score
        totalCoinText.text = AccountRecord.Instance.Coins.ToString();
        coinText.text = dialogContext.scoreInfo.coins.ToString();
        expText.text = dialogContext.scoreInfo.exp.ToString();
        // N0 gives a whole number with group separators, for example 12345 as 12,345 in an English
        // culture.
        highScoreText.text = AccountRecord.Instance.MaxScore.ToString("N0");

        //item boost
        float itemPer = (int)(GameSession.CurrentSession.BonusScore / 0.01f);
        // itemPer is BonusScore as a whole percent, with the cast cutting off any fraction. Values
        // under 10 get a leading space to line up with two digits; 0.25 gives 25 and "(25%)".
        itemBounsPer.text = string.Format("({0}%)", itemPer < 10 ? " " + itemPer : itemPer.ToString(""));
        itemBounsScore.text = dialogContext.scoreInfo.itemBonusScore.ToString("N0");
    }

    private void OnCloseClick()
    {
        closeBtn.PlayDisableAnimation(() =>
        {
            SceneNavigator.GoHome();
        }, true);
    }

    private void OnContinueClick()
    {
        DialogUtil.ShowDialog(nameof(PlayDialog));
    }

    public void UpdateText(float v)
    {
        // Counts scoreText up from 0 to the final score over 0.75 s. SetUpdate(true) makes the
        // tween ignore Time.timeScale, so it also runs while the game is paused.
        DOTween.To(value =>
        {
            // Flooring keeps fractions from showing between steps.
            scoreText.text = CustomUtil.ThousandSystem(Math.Floor(value));
        }, 0, v, 0.75f)
          .SetUpdate(true)
          .OnComplete(() =>
          {
              // With a new record, CheckUpGrade is handed to NewRecordDialog instead of being
              // called here.
              Timer.Schedule(0.2f, () =>
              {
                  if (dialogContext.isNewRecord)
                  {
                      NewRecordDialog.ShowDialog(dialogContext.scoreInfo, CheckUpGrade);
                  }
                  else
                  {
                      CheckUpGrade();
                  }
              }, this);
              // The buttons reappear as the 0.2 s wait starts, not after it.
              buttons.ForEach(p => p.PlayEnableAnimation());
          });

        PlayFireworks(() =>
        {
            // Exp and coins are credited to AccountRecord only when each firework reaches its
            // target.
            AccountRecord.Instance.AddExp(dialogContext.scoreInfo.exp);
        }, () =>
        {
            AccountRecord.Instance.AddCoins(dialogContext.scoreInfo.coins);
        });
    }

    private void PlayFireworks(Action onAddExpEvent, Action onAddCoinsEvent)
    {
        // Both flights last 0.75 s. The coin flight starts 0.15 s after the exp flight, so the exp
        // credit lands first.
        float moveDuration = 0.75f;
        SoundManager.FinishCollectSound();
        //Exp
        expFirework.gameObject.SetActive(true);
        Vector3[] path = { expFirework.transform.position, expFireworkTarget.position };
        expFirework.DOPath(path, moveDuration)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                onAddExpEvent?.Invoke();
                expFirework.gameObject.SetActive(false);
            });

        //Coins
        Timer.Schedule(0.15f, () =>
        {
            SoundManager.FinishCollectSound();
            coinsFirework.gameObject.SetActive(true);
            path = new Vector3[] { coinsFirework.transform.position, coinsFireworkTarget.position };
            coinsFirework.DOPath(path, moveDuration)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    onAddCoinsEvent?.Invoke();
                    coinsFirework.gameObject.SetActive(false);
                });
        }, this);

        //score particle
        PlayScoreParticle();
    }

    private void PlayScoreParticle()
    {
        // Spawns one fewer particle than the characters in the score's string form. For example,
        // 12345 spawns 4 and a single digit spawns none.
        int particleCount = dialogContext.scoreInfo.score.ToString().Length - 1;
        for (int i = 0; i < particleCount; i++)
        {
            Instantiate(scoreParticle, particleGroup);
        }
    }

    /// <summary>
    /// Turns input back on whatever the flags are. With a level-up, UpgradeDialog opens 0.2 s later
    /// and the method returns true.
    /// </summary>
    private bool CheckUpGrade()
    {
        raycaster.enabled = true;
        if (dialogContext.isLevelUpgrade)
        {
            Timer.Schedule(0.2f, () =>
            {
                UpgradeDialog.ShowDialog();
            }, this);
            return true;
        }
        return false;
    }

    protected override float GetAlpha()
    {
        // Returns a fixed 1.0 whatever the base class would give.
        return 1.0f;
    }

    private void UploadScore()
    {
        // Without a logged-in user nothing is sent. Upload errors are only logged.
        UserInfo info = LoginHelper.GetLoginUserInfo();
        if (info != null)
        {
            ApiUploadScore apiUpload = new ApiUploadScore(this.gameObject);
            apiUpload.OnError = OnUploadScoreError;
            apiUpload.Request(info, dialogContext.scoreInfo.score);
        }
    }

    private void OnUploadScoreError(string msg)
    {
        Debug.Log("upload score error:" + msg);
    }

    protected override bool HandleBackEvent()
    {
        // Back leads home only once input is enabled, and the method returns true either way.
        if (raycaster.enabled)
        {
            SceneNavigator.GoHome();
        }
        return true;
    }
}
