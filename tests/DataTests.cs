/*
 * Each test changes state through the game's singletons, or writes KVStorage and PlayerPrefs keys
 * directly, and then calls FreshSingletons so that the next Instance reads everything back from
 * the saved data; the asserts therefore check what was persisted, not what is held in memory.
 * Where a test reads the Config JSON through Config and Ints, its expected values are worked out
 * from that file, so a config edit changes both sides. The literal numbers that remain in asserts
 * must be kept in step by hand. AssertShares supports the probability test by sampling a draw
 * function and comparing the counts with the weights.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Utils;
using Xunit;

/// <summary>
/// The saved data and the rules read from src/Resources/Config, through the game's own classes;
/// a restart is FreshSingletons over the same data folder.
/// </summary>
public class DataTests : TestGame
{
    /// <summary>
    /// The name is a Resources path below Config with no file extension, as Resources.Load expects;
    /// the whole asset text is parsed with SimpleJSON.
    /// </summary>
    static JSONNode Config(string name)
    {
        return JSON.Parse(Resources.Load<TextAsset>("Config/" + name).text);
    }

    static int[] Ints(JSONNode array)
    {
        // Reads the array by index into an int array so that asserts can use Length and Last; each
        // entry is taken through AsInt.
        return Enumerable.Range(0, array.Count).Select(i => array[i].AsInt).ToArray();
    }

    [Fact]
    public void CurrencyIsSpentAndKeptAndExpRaisesOneLevelACallByTheConfig()
    {
        // levels[i] is used as the exp needed to leave level index i. This matches the ExpPer
        // expectations below, where ExpPer is exp * 100 / levels[LevelIndex] with integer
        // division.
        int[] levels = Ints(Config("gameplay")["levels"]);
        AccountRecord account = AccountRecord.Instance;
        account.AddCoins(1000);
        account.ReduceCoins(400);
        account.AddDiamonds(10);
        account.ReduceDiamonds(3);
        account.AddExp(levels[0] - 1);
        // Integer division truncates: with levels[0] = 100, 99 exp gives 9900 / 100 = 99, and with
        // levels[0] = 30, 29 exp gives 2900 / 30 = 96.
        Assert.Equal((levels[0] - 1) * 100 / levels[0], account.ExpPer);
        // Enough for two levels still gains one; the surplus is kept.
        account.AddExp(1 + levels[1] + 5);

        // The restart makes the coin, diamond, level and exp checks below read the stored values
        // back.
        FreshSingletons();
        account = AccountRecord.Instance;
        // 1000 - 400 = 600 coins and 10 - 3 = 7 diamonds.
        Assert.Equal(600, account.Coins);
        Assert.Equal(7, account.Diamonds);
        Assert.Equal(1, account.LevelIndex);
        // Total exp is levels[0] + levels[1] + 5. One level takes levels[0], which leaves
        // levels[1] + 5 at index 1, more than that level needs, because a single AddExp raises at
        // most one level.
        Assert.Equal(levels[1] + 5, account.Exp);
        // Because the surplus is kept, ExpPer can pass 100: with levels[1] = 200, 205 * 100 / 200
        // = 102.
        Assert.Equal((levels[1] + 5) * 100 / levels[1], account.ExpPer);

        // Writing the raw "level" and "exp" keys places the account on the last level index with
        // no exp, without playing up to it.
        KVStorage.SetInt("level", levels.Length - 1);
        KVStorage.SetInt("exp", 0);
        FreshSingletons();
        AccountRecord.Instance.AddExp(levels.Last());
        // Enough exp to leave the last configured level is expected to give LevelIndex -1 rather
        // than an index past the table.
        Assert.Equal(-1, AccountRecord.Instance.LevelIndex);
        AccountRecord.Instance.AddExp(50);
        FreshSingletons();
        // Beyond the last level, ExpPer is expected to read exactly 100 after a restart, even with
        // 50 exp more.
        Assert.Equal(100, AccountRecord.Instance.ExpPer);
    }

    [Fact]
    public void HomeCountersEndOnTheBalanceAfterChangesInQuickSuccession()
    {
        Load("Home");
        AccountRecord.Instance.AddCoins(1000000);
        AccountRecord.Instance.AddDiamonds(1000000);
        // This wait is shorter than the 2 s the test allows the counters later, so the second pair
        // of additions arrives while the first change is still running. The asserts check that the
        // text ends on the newest balance, formatted with thousands separators.
        Wait(0.5f);
        AccountRecord.Instance.AddCoins(1);
        AccountRecord.Instance.AddDiamonds(1);
        Wait(2);
        Assert.Equal("1,000,001", TextOf("coinText"));
        Assert.Equal("1,000,001", TextOf("diamondText"));
        NoErrors();
    }

    [Fact]
    public void LivesRefillOnePerPeriodFromTheFirstSpendUpToFive()
    {
        // From full, this first spend stores the refill start time under wm_cdt.
        AccountRecord.Instance.ReduceEnergy(2);
        int start = KVStorage.GetInt("wm_cdt");
        Wait(450);
        AccountRecord.Instance.ReduceEnergy(1);
        // A spend while the countdown is already running keeps the original start time instead of
        // restarting it.
        Assert.Equal(start, KVStorage.GetInt("wm_cdt"));
        Wait(451);
        // 5 - 2 - 1 = 2 lives, plus one refill after 901 s of the 900 s period, gives 3.
        Assert.Equal(3, AccountRecord.Instance.Energy);
        // The stamp moves forward by exactly one period rather than to the current time, so the
        // remaining time toward the next life is kept.
        Assert.Equal(start + 900, KVStorage.GetInt("wm_cdt"));

        // Ten periods away credit only up to five, and the countdown stops.
        Player.Reset();
        // Moving the stamp ten periods into the past before the restart makes the game credit the
        // time away as it loads.
        KVStorage.SetInt("wm_cdt", TimeUtil.GetCurrentUnixTimeStamp() - 10 * 900);
        FreshSingletons();
        Assert.Equal(AccountRecord.InitEnergy, AccountRecord.Instance.Energy);
        // At the cap the stamp is cleared to 0, which stops the countdown.
        Assert.Equal(0, KVStorage.GetInt("wm_cdt"));
    }

    [Fact]
    public void TsumsRaiseTheOwnedCharacterToEachStageCapWhoseRaiseHasItsPrice()
    {
        CharacterCollection collection = CharacterCollection.Instance;
        // With no owned character, CurrentCharacter is null.
        Assert.Null(collection.CurrentCharacter);
        collection.OpenBox(1);
        collection.SetCurrentCharacter(1);
        // Level 1 needs 80 pieces, level 2 280; an unowned character gains nothing.
        collection.CollectTsums(new Dictionary<int, int> { { 1, 80 + 280 + 5 }, { 2, 1000 } });

        FreshSingletons();
        collection = CharacterCollection.Instance;
        Character character = collection.CurrentCharacter;
        // 365 pieces pay 80 for level 1 to 2 and 280 for level 2 to 3, which leaves 5 carried at
        // level 3.
        Assert.Equal(3, character.Level);
        Assert.Equal(5, character.CollectedTsumCount);
        // The 1000 pieces for character 2 neither grant the character nor are stored for it.
        Assert.False(collection.IsCharacterCollected(2));

        character.UpGrade();
        // The test expects UpGrade to change nothing here, before collecting has brought the
        // character to a stage cap.
        Assert.Equal(3, character.Level);
        JSONNode stages = Config("characters")["upgrade_stages"];
        for (int i = 0; i < stages.Count; i++)
        {
            // A million pieces is more than enough to fill up to the cap, yet collecting is
            // expected to stop one level below the stage level, so only UpGrade crosses it.
            collection.CollectTsums(new Dictionary<int, int> { { 1, 1000000 } });
            Assert.Equal(stages[i]["level"].AsInt - 1, character.Level);
            // Checks that the database's coin price for the current stage matches the stage's
            // coins entry in characters.json.
            Assert.Equal(stages[i]["coins"].AsInt, CharacterDatabase.Instance.GetCharacterUpgradeStage(character.CurrentStageLevel).Coins);
            if (character.IsMaxCharacterLevel)
            {
                break;
            }
            character.UpGrade();
            Assert.Equal(stages[i]["level"].AsInt, character.Level);
            // After a stage raise the piece count starts again from 0, even though a million were
            // offered.
            Assert.Equal(0, character.CollectedTsumCount);
        }
        // The loop stops at the first stage whose cap is the character's maximum, which leaves the
        // level at MaxLevel - 1.
        Assert.Equal(character.MaxLevel - 1, character.Level);
        Assert.True(character.IsMaxCharacterLevel);
    }

    [Fact]
    public void ChainScoreCoinsAndRoundExpFollowGameplayConfig()
    {
        JSONNode config = Config("gameplay");
        int[] scores = Ints(config["basic_scores"]);
        int[] coins = Ints(config["basic_coins"]);
        GameplayRules rules = Singleton<GameplayRules>.Instance;
        // The TsumAssetManager prefab is instantiated before any blocks, because SetContent on the
        // Block prefabs is expected to run with it in the scene.
        Object.Instantiate(Resources.Load<TsumAssetManager>("Prefabs/TsumAssetManager"));
        var blocks = new List<Block>();
        for (int i = 0; i < 3; i++)
        {
            blocks.Add(Object.Instantiate(Resources.Load<Block>("Prefabs/Block")));
            blocks[i].SetContent(1, new Character(1), false, false);
        }
        int characterScore = Config("characters")["characters"][0]["base_score"].AsInt;
        // basic_scores[0] is the score of a 3-block chain, and each block also adds its
        // character's base_score: for example 100 + 3 * 20 = 160.
        Assert.Equal(scores[0] + 3 * characterScore, rules.CalculateScore(blocks, 0, 3, false, 1));
        var none = new List<Block>();
        // basic_scores[k] covers a chain of k + 3 blocks, so the last entry covers scores.Length +
        // 2. A chain of scores.Length + 4 is two blocks past it and adds 2 *
        // large_score_multiplier.
        int longScore = scores.Last() + 2 * config["large_score_multiplier"].AsInt;
        float combo10 = config["combo_base"].AsFloat + 10 * config["combo_multiplier"].AsFloat;
        // A combo of 10 multiplies by combo_base + 10 * combo_multiplier, truncated to int: 1.0 +
        // 10 * 0.1 = 2.0.
        Assert.Equal((int)(longScore * combo10), rules.CalculateScore(none, 10, scores.Length + 4, false, 1));
        // With fever on and combo 0, fever_score_multiplier is used in place of the combo factor.
        Assert.Equal((int)(longScore * config["fever_score_multiplier"].AsFloat), rules.CalculateScore(none, 0, scores.Length + 4, true, 1));
        // A chain of 2 scores 0, and GetConnectCoins gives 0 for 2 below as well.
        Assert.Equal(0, rules.CalculateScore(none, 0, 2, false, 1));
        Assert.Equal(coins[0], rules.GetConnectCoins(3, false));
        // Coins follow the same layout as scores: basic_coins[0] is for 3 blocks, and each block
        // past the last entry adds large_coin_multiplier.
        Assert.Equal(coins.Last() + 2 * config["large_coin_multiplier"].AsInt, rules.GetConnectCoins(coins.Length + 4, false));
        Assert.Equal(0, rules.GetConnectCoins(2, false));

        // Bands are in units of 10000 points; past the last, exp_add_value per million more.
        JSONNode bands = config["basic_exps"];
        for (int i = 0; i < bands.Count; i++)
        {
            // A band covers scores from score_min * 10000 to score_max * 10000 - 1 inclusive, so
            // both ends are tested.
            Assert.Equal(bands[i]["exp"].AsInt, rules.CalculateExp(bands[i]["score_min"].AsInt * 10000, 0, false));
            Assert.Equal(bands[i]["exp"].AsInt, rules.CalculateExp(bands[i]["score_max"].AsInt * 10000 - 1, 0, false));
        }
        JSONNode top = bands[bands.Count - 1];
        // A score 1,000,000 above the top band's score_max * 10000 is expected to add 2 *
        // exp_add_value to the top band's exp.
        Assert.Equal(top["exp"].AsInt + 2 * config["exp_add_value"].AsInt, rules.CalculateExp(top["score_max"].AsInt * 10000 + 1000000, 0, false));
        int firstExp = bands[0]["exp"].AsInt;
        // Three bubbles and the prop flag add 3 * exp_bubble plus exp_prop percent of the band exp
        // with integer division: 50 + 3 * 5 + 50 * 20 / 100 = 75.
        Assert.Equal(firstExp + 3 * config["exp_bubble"].AsInt + firstExp * config["exp_prop"].AsInt / 100, rules.CalculateExp(0, 3, true));
    }

    /// <summary>Each index is drawn about as often as its share of the weights.</summary>
    static void AssertShares(float[] weights, System.Func<int> draw)
    {
        // draw must return an index within weights; any other value makes counts[...] throw.
        int[] counts = new int[weights.Length];
        for (int i = 0; i < 10000; i++)
        {
            counts[draw()]++;
        }
        for (int j = 0; j < weights.Length; j++)
        {
            // Each observed share must lie within 0.02 of weight / total weight. With 10000 draws
            // this allows about 200 draws either way.
            Assert.InRange(counts[j] / 10000f, weights[j] / weights.Sum() - 0.02f, weights[j] / weights.Sum() + 0.02f);
        }
    }

    [Fact]
    public void ProbabilityTablesPickTheRowByChainAndDrawByWeight()
    {
        JSONNode config = Config("probability_config");
        ProbabilityConfig tables = ProbabilityConfig.Instance;
        JSONNode big = config["big_tsum"];
        JSONNode last = big[big.Count - 1];
        for (int i = 0; i < big.Count; i++)
        {
            // Each big_tsum row is a [key, probability] pair, and an exact key returns its own
            // row.
            Assert.Equal(big[i][1].AsFloat, tables.GetBigTsumProbability(big[i][0].AsInt));
        }
        // Below the first key, the first row; between two keys, the row below; past the last
        // key, the last row.
        Assert.Equal(big[0][1].AsFloat, tables.GetBigTsumProbability(big[0][0].AsInt - 1));
        // One above the first key is expected to fall between the first two keys, so it still gets
        // the first row.
        Assert.Equal(big[0][1].AsFloat, tables.GetBigTsumProbability(big[0][0].AsInt + 1));
        Assert.Equal(big[big.Count - 2][1].AsFloat, tables.GetBigTsumProbability(last[0].AsInt - 1));
        Assert.Equal(last[1].AsFloat, tables.GetBigTsumProbability(last[0].AsInt + 1));

        // A fixed seed makes the 10000 draws the same on every run, so the tolerance check cannot
        // fail at random.
        Random.InitState(7);
        JSONNode row = config["bubbles"][0];
        // In a bubbles row, element 0 is the chain key and elements 1 onward are weights.
        // BubbleType cast to int is used as the index into those weights, so type 0 matches
        // row[1].
        AssertShares(Enumerable.Range(1, row.Count - 1).Select(j => row[j].AsFloat).ToArray(), () => (int)tables.GetConnectionProbability(row[0].AsInt).BubbleType);
        JSONNode multiples = config["coins_multiple"];
        float[] values = Enumerable.Range(0, multiples.Count).Select(j => multiples[j][0].AsFloat).ToArray();
        // Each coins_multiple row is [multiple, weight], and the drawn multiple is turned back
        // into its row index by value.
        AssertShares(Enumerable.Range(0, multiples.Count).Select(j => multiples[j][1].AsFloat).ToArray(), () => System.Array.IndexOf(values, tables.GetCoinMultiple()));
    }

    [Fact]
    public void LevelChestOpensEveryTenLevelsAndKeyChestAtTwentyKeys()
    {
        UpgradeRewardManager chests = UpgradeRewardManager.Instance;
        // Fresh data has no chest available, and opening it returns null rather than an empty
        // array.
        Assert.False(chests.IsLevelChestAvailable);
        Assert.Null(chests.OpenLevelChest());

        // Past the configured levels the last one is played again.
        JSONNode levels = Config("levels")["levels"];
        int target = levels[levels.Count - 1]["target_count"].AsInt;
        KVStorage.SetInt("cur_lvl", 9);
        FreshSingletons();
        // A score one short of the target does not complete level 9; reaching the target does, and
        // the stored level moves to 10.
        Assert.False(LevelManager.Instance.GameFinish(new ScoreInfo { score = target - 1 }));
        Assert.True(LevelManager.Instance.GameFinish(new ScoreInfo { score = target }));
        Assert.Equal(10, KVStorage.GetInt("cur_lvl"));
        chests = UpgradeRewardManager.Instance;
        RewardItem[] rewards = chests.OpenLevelChest();
        // The level-10 chest gives 1000, 5 and 1 in that order, and opening it spends it.
        Assert.Equal(new[] { 1000, 5, 1 }, rewards.Select(r => r.count));
        Assert.False(chests.IsLevelChestAvailable);

        // A chest skipped is still owed: at level 25 the level-20 chest opens, then none.
        KVStorage.SetInt("cur_lvl", 25);
        FreshSingletons();
        chests = UpgradeRewardManager.Instance;
        // At level 25 the level-20 chest gives 3000 first, and the next open returns null until
        // level 30.
        Assert.Equal(3000, chests.OpenLevelChest()[0].count);
        Assert.Null(chests.OpenLevelChest());
        Assert.Equal(5000, chests.GetLevelRewards(21)[0].count);

        // The negative amount must not lower the count: after it and NextChestKeys - 1 keys the
        // chest is one key short.
        chests.CollectKeys(-3);
        chests.CollectKeys(chests.NextChestKeys - 1);
        Assert.Null(chests.OpenCollectionChest());
        chests.CollectKeys(6);
        // From NextChestKeys - 1, adding 6 gives NextChestKeys + 5. Opening spends NextChestKeys,
        // and 5 carry over and are checked after the restart.
        rewards = chests.OpenCollectionChest();
        // The key chest's first two rewards are one of two combinations, so either pair is
        // accepted.
        Assert.Contains((rewards[0].count, rewards[1].count), new[] { (1000, 2), (2000, 1) });
        FreshSingletons();
        Assert.Equal(5, UpgradeRewardManager.Instance.CollectedKeys);
    }

    [Fact]
    public void TicketsOfEachKindAreGotUsedAndKept()
    {
        string[] kinds = { "Score", "Coin", "Time", "Bubble", "Reduce", "CharacterLevel", "CharacterSkill", "NormalChest", "PremiumChest" };
        for (int i = 0; i < kinds.Length; i++)
        {
            // The ticket kinds are reached by name through reflection. If a Get, Use or property
            // name changes, GetMethod or GetProperty returns null and the call throws.
            typeof(TicketManager).GetMethod("Get" + kinds[i] + "Ticket").Invoke(TicketManager.Instance, new object[] { i + 3 });
            typeof(TicketManager).GetMethod("Use" + kinds[i] + "Ticket").Invoke(TicketManager.Instance, new object[] { 1 });
        }
        FreshSingletons();
        // Kind i gets i + 3 tickets and uses 1, which leaves i + 2, so the counts must be 2, 3, …
        // in the order of kinds.
        Assert.Equal(Enumerable.Range(2, kinds.Length), kinds.Select(k => (int)typeof(TicketManager).GetProperty(k + "Ticket").GetValue(TicketManager.Instance)));
    }

    [Fact]
    public void AHeartGoesToEachFriendAtMostOncePerHour()
    {
        GiftManager gifts = GiftManager.Instance;
        Assert.True(gifts.CanSendHeart("a"));
        gifts.SaveSendHeartTime("a");
        // The send time is kept for each friend: sending to one friend blocks only that friend.
        Assert.False(gifts.CanSendHeart("a"));
        Assert.True(gifts.CanSendHeart("b"));

        int now = TimeUtil.GetCurrentUnixTimeStamp();
        // The stored list holds entries with id "i" and Unix time "t". An entry exactly TimeLimit
        // old still blocks, and one second older allows, so the limit is inclusive.
        PlayerPrefs.SetString(GiftManager.PrefsKey, "[{\"i\":\"a\",\"t\":" + (now - GiftManager.TimeLimit) + "},{\"i\":\"b\",\"t\":" + (now - GiftManager.TimeLimit - 1) + "}]");
        FreshSingletons();
        Assert.False(GiftManager.Instance.CanSendHeart("a"));
        Assert.True(GiftManager.Instance.CanSendHeart("b"));
    }
}
