using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Keeps the current round's score, coins, combo, meters and counts. It lives for the whole app,
/// and Reset starts the next round.
/// </summary>
public class ScoreManager : Singleton<ScoreManager>
{
    public static readonly UnityEvent<int> UpdateTsumProgressEvent = new GameEvent<int>();
    public static readonly UnityEvent UpdateFeverProgressEvent = new UnityEvent();
    public static readonly UnityEvent FeverEnterEvent = new UnityEvent();
    public static readonly UnityEvent FeverExitEvent = new UnityEvent();

    private ScoreInfo scoreInfo;
    private int feverScore;
    private int tsumProgress;
    private float lastComboTime;
    private bool isLocked;

    public ScoreManager()
    {
        Reset();
    }

    public ScoreInfo GetScoreInfo()
    {
        return scoreInfo;
    }

    /// <summary>
    /// The block id is kept from the collection's current character, or from the last round.
    /// </summary>
    public void Reset()
    {
        var character = CharacterCollection.Instance.CurrentCharacter;
        scoreInfo = new ScoreInfo { blockId = character != null ? character.ID : scoreInfo?.blockId ?? 0 };
        feverScore = 0;
        tsumProgress = 0;
        lastComboTime = float.NegativeInfinity;
        isLocked = false;
    }

    public void SetCurrentCharacter(int characterId)
    {
        scoreInfo.blockId = characterId;
    }

    public bool IsTsumBlock(int blockId)
    {
        return blockId == scoreInfo.blockId;
    }

    /// <summary>
    /// Time-up: the skill and fever meters stop moving, so the final rewards see them as they were.
    /// Scores, coins and cleared blocks still count afterwards.
    /// </summary>
    public void Locked()
    {
        isLocked = true;
    }

    public void UpdateCombo()
    {
        scoreInfo.combo = Time.time - lastComboTime <= Singleton<GameplayRules>.Instance.ComboDuration ? scoreInfo.combo + 1 : 1;
        lastComboTime = Time.time;
        scoreInfo.maxCombo = Math.Max(scoreInfo.maxCombo, scoreInfo.combo);
    }

    public void UpdateSingleCount(int chainCount)
    {
        scoreInfo.maxChain = Math.Max(scoreInfo.maxChain, chainCount);
    }

    public int GetScore(List<Block> explodeBlocks, int chainCount, float multiplier)
    {
        return Singleton<GameplayRules>.Instance.CalculateScore(explodeBlocks, scoreInfo.combo, chainCount, scoreInfo.isFever, multiplier);
    }

    /// <summary>
    /// Runs when the score popup lands: into the fever bonus while fever is on, otherwise into the
    /// score.
    /// </summary>
    public Action UpdateScore(int chainCount, int score)
    {
        return () =>
        {
            if (!scoreInfo.isFever)
            {
                scoreInfo.score += score;
                return;
            }
            feverScore += score;
            var feverText = UnityEngine.Object.FindObjectOfType<FeverBounsText>();
            if (feverText != null)
            {
                feverText.UpdateText(feverScore);
            }
        };
    }

    public void UpdateNormalScore()
    {
        scoreInfo.score += feverScore;
        feverScore = 0;
    }

    /// <summary>
    /// Coins count at once; the returned Action refreshes the label and may run once per coin
    /// sprite.
    /// </summary>
    public Action AddCoins(int count)
    {
        scoreInfo.coins += count;
        return () =>
        {
            var coinsText = UnityEngine.Object.FindObjectOfType<CoinsText>();
            if (coinsText != null)
            {
                coinsText.UpdateText(scoreInfo.coins);
            }
        };
    }

    /// <summary>
    /// Runs when a cleared block reaches its meter: the current character's blocks fill the skill
    /// meter (held at full until TsumExit), all others step the fever meter.
    /// </summary>
    public Action UpdateNumerical(int characterId)
    {
        return () =>
        {
            if (characterId == -1)
            {
                scoreInfo.keyClearCount++;
            }
            else if (characterId == 0)
            {
                scoreInfo.bubbleClearCount++;
            }
            else
            {
                scoreInfo.characters.TryGetValue(characterId, out int count);
                scoreInfo.characters[characterId] = count + 1;
            }

            if (isLocked)
            {
                return;
            }
            if (!IsTsumBlock(characterId))
            {
                UpdateFeverProgressEvent.Invoke();
            }
            else if (!scoreInfo.IsSkillFull)
            {
                UpdateTsumProgressEvent.Invoke(++tsumProgress);
            }
        };
    }

    public void UpdateBubbleCount()
    {
        scoreInfo.bubbleCount++;
    }

    public void AddBubbleExp()
    {
        scoreInfo.expBubbleCount++;
    }

    public void TsumEnter()
    {
        scoreInfo.IsSkillFull = true;
    }

    public void TsumExit()
    {
        scoreInfo.IsSkillFull = false;
        tsumProgress = 0;
    }

    public void FeverEnter()
    {
        scoreInfo.isFever = true;
        scoreInfo.feverCount++;
        FeverEnterEvent.Invoke();
    }

    /// <summary>
    /// FeverGroup also calls this at game over; outside fever there is nothing to end.
    /// </summary>
    public void FeverExit()
    {
        if (!scoreInfo.isFever)
        {
            return;
        }
        scoreInfo.isFever = false;
        FeverExitEvent.Invoke();
    }

    /// <summary>
    /// Banks any fever bonus still pending, applies the Score and Coin bonus items and works out
    /// the exp. Exp and coins are credited later by GameFinishDialog.
    /// </summary>
    public void CalculateFinalData(out bool isNewRecord, out bool isLevelUpgrade)
    {
        var session = GameSession.CurrentSession;
        var account = AccountRecord.Instance;
        UpdateNormalScore();
        scoreInfo.itemBonusScore = (int)(scoreInfo.score * session.BonusScore);
        scoreInfo.score += scoreInfo.itemBonusScore;
        scoreInfo.coins += (int)(scoreInfo.coins * session.BonusCoin);
        scoreInfo.exp = Singleton<GameplayRules>.Instance.CalculateExp(scoreInfo.score, scoreInfo.expBubbleCount, session.HasExpBonus);

        isNewRecord = account.UpdateScore(scoreInfo.score);
        // LevelIndex -1 means the last level is passed.
        isLevelUpgrade = account.LevelIndex != -1 && account.IsLevelUpgrade(account.Exp + scoreInfo.exp);
        account.PlayFinish(scoreInfo.score, scoreInfo.coins);
        LevelManager.Instance.GameFinish(scoreInfo);
    }
}
