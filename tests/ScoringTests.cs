/*
 * Calls ScoreManager directly, without scenes or input, to pin down its numbers: GetScore for
 * chain length and combo, the fever path where UpdateScore's points wait for FeverExit and
 * UpdateNormalScore, the meters stepped by UpdateNumerical, and CalculateFinalData's totals and
 * record check. StartSession opens and selects character 1, starts a GameSession with the given
 * bonus items and resets the manager; tests that skip it rely on the singletons TestGame renews.
 * UpdateScore and UpdateNumerical return actions, so each call ends with an extra ().
 */
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The round's scoring rules as ScoreManager applies them with gameplay.json: chain length, combo,
/// fever, bonus items, and the final exp, coins and record.
/// </summary>
public class ScoringTests : TestGame
{
    /// <summary>
    /// An empty list makes GetScore add no character score, leaving only the chain-length and
    /// multiplier part.
    /// </summary>
    static readonly List<Block> NoCharacters = new List<Block>();

    static ScoreManager Scores
    {
        get { return ScoreManager.Instance; }
    }

    static ScoreInfo Info
    {
        get { return Scores.GetScoreInfo(); }
    }

    static void StartSession(params BonusItemType[] items)
    {
        CharacterCollection.Instance.OpenBox(1);
        CharacterCollection.Instance.SetCurrentCharacter(1);
        var bonus = new GameBonusItems();
        foreach (BonusItemType item in items)
        {
            bonus.SetBonusItem(item);
        }
        GameSession.StartSession(bonus);
        Scores.Reset();
    }

    [Fact]
    public void ChainLengthSetsTheBasicScoreAndACombo3SecondsLongRaisesIt()
    {
        // After the first UpdateCombo the combo is 1, and 3, 5 and 9 blocks score 330, 1100 and
        // 3410; a last argument of 2 doubles the result, so 3 blocks give 660.
        Scores.UpdateCombo();
        Assert.Equal(330, Scores.GetScore(NoCharacters, 3, 1));
        Assert.Equal(1100, Scores.GetScore(NoCharacters, 5, 1));
        Assert.Equal(3410, Scores.GetScore(NoCharacters, 9, 1));
        Assert.Equal(660, Scores.GetScore(NoCharacters, 3, 2));

        // 2.5 seconds is inside the 3-second window, so the combo rises to 2 and 3 blocks give
        // 360. 3.5 seconds is outside it, so the combo falls back to 1 while maxCombo keeps 2.
        Wait(2.5f);
        Scores.UpdateCombo();
        Assert.Equal(2, Info.combo);
        Assert.Equal(360, Scores.GetScore(NoCharacters, 3, 1));
        Wait(3.5f);
        Scores.UpdateCombo();
        Assert.Equal(1, Info.combo);
        Assert.Equal(2, Info.maxCombo);
    }

    [Fact]
    public void FeverTriplesTheBasicScoreIntoTheFeverBonusBankedAfterFever()
    {
        int entered = 0;
        UnityEngine.Events.UnityAction count = () => entered++;
        ScoreManager.FeverEnterEvent.AddListener(count);
        Scores.FeverEnter();
        Scores.UpdateCombo();
        // Fever triples the basic 330 into 990, and UpdateScore sends it to the fever bonus, not
        // the score.
        int score = Scores.GetScore(NoCharacters, 3, 1);
        Assert.Equal(990, score);
        Scores.UpdateScore(3, score)();
        Assert.Equal(0, Info.score);

        Scores.FeverExit();
        // The 990 reaches the score only when UpdateNormalScore runs after FeverExit.
        Scores.UpdateNormalScore();
        ScoreManager.FeverEnterEvent.RemoveListener(count);
        Assert.Equal(990, Info.score);
        Assert.Equal(1, entered);
        Assert.Equal(1, Info.feverCount);
        Assert.False(Info.isFever);
    }

    [Fact]
    public void OwnBlocksFillTheSkillMeterUntilFullOthersStepTheFever()
    {
        StartSession();
        var progress = new List<int>();
        int fever = 0;
        UnityEngine.Events.UnityAction step = () => fever++;
        ScoreManager.UpdateTsumProgressEvent.AddListener(progress.Add);
        ScoreManager.UpdateFeverProgressEvent.AddListener(step);
        // Progress 1 and 2 come from the two own blocks before TsumEnter; the three calls after it
        // add two fever steps between them, and the -1 call counts as a key clear.
        Scores.UpdateNumerical(1)();
        Scores.UpdateNumerical(1)();
        Scores.TsumEnter();
        Scores.UpdateNumerical(1)();
        Scores.UpdateNumerical(2)();
        Scores.UpdateNumerical(-1)();
        ScoreManager.UpdateTsumProgressEvent.RemoveListener(progress.Add);
        ScoreManager.UpdateFeverProgressEvent.RemoveListener(step);

        Assert.Equal(new[] { 1, 2 }, progress);
        Assert.Equal(2, fever);
        Assert.Equal(3, Info.characters[1]);
        Assert.Equal(1, Info.keyClearCount);
    }

    [Fact]
    public void FinalDataAddsTheScoreAndCoinBonusesAndExpWithoutCreditingThem()
    {
        StartSession(BonusItemType.Score, BonusItemType.Coin);
        // With the Score item, itemBonusScore is 10% of 150000, which is 15000, giving 165000 in
        // total.
        Scores.UpdateScore(3, 150000)();
        Scores.AddCoins(100);
        Scores.AddBubbleExp();

        Scores.CalculateFinalData(out bool isNewRecord, out bool isLevelUpgrade);
        Assert.Equal(15000, Info.itemBonusScore);
        Assert.Equal(165000, Info.score);
        // The Coin item's bonus varies, so the 100 coins can end as 110, 120 or 150.
        Assert.Contains(Info.coins, new[] { 110, 120, 150 });
        Assert.Equal(150 + 5, Info.exp);
        Assert.True(isNewRecord);
        Assert.True(isLevelUpgrade);
        // CalculateFinalData works out the totals and counts the play, but does not credit coins
        // or exp to the account.
        Assert.Equal(0, AccountRecord.Instance.Coins);
        Assert.Equal(0, AccountRecord.Instance.Exp);
        Assert.Equal(1, AccountRecord.Instance.TotalPlayTimes);
    }

    [Fact]
    public void ANewRecordNeedsAHigherScoreThanTheBest()
    {
        StartSession();
        var records = new List<bool>();
        // The first 1000 beats the empty best; an equal or lower score is not a record; 1001 is,
        // and becomes MaxScore.
        foreach (int score in new[] { 1000, 1000, 999, 1001 })
        {
            Scores.Reset();
            Scores.UpdateScore(3, score)();
            Scores.CalculateFinalData(out bool isNewRecord, out _);
            records.Add(isNewRecord);
        }
        Assert.Equal(new[] { true, false, false, true }, records);
        Assert.Equal(1001, AccountRecord.Instance.MaxScore);
    }
}
