/*
 * Loads gameplay tuning once, from the Config/gameplay text resource in the singleton's
 * constructor, and answers scoring questions from it. The constructor copies JSON fields into a
 * private GameplayRuleConfig, then fills the public BonusItems and LevelsConfig arrays. The score
 * and coin helpers index their tables from three connected blocks upward. Combo count scales score
 * linearly, and experience comes from score bands.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class GameplayRules : Singleton<GameplayRules>
{
    private GameplayRuleConfig configs;

    public int Time => configs.Time;
    public int FeverTime => configs.FeverTime;
    public float FeverScoreMultiplier => configs.FeverScoreMultiplier;
    public float FeverSpeed => configs.FeverSpeed;
    public float ComboDuration => configs.ComboDuration;
    public BonusItem[] BonusItems { get; private set; }

    public int[] LevelsConfig { get; private set; }

    public GameplayRules()
    {
        // The TextAsset must exist at Config/gameplay under a Resources folder. If it is missing,
        // Load returns null and reading .text throws.
        JSONNode configJson = JSON.Parse(Resources.Load<TextAsset>("Config/gameplay").text);
        GameplayRuleConfig configs = new GameplayRuleConfig();
        configs.Time = configJson["time"].AsInt;
        configs.FeverTime = configJson["fever_time"].AsInt;
        configs.FeverScoreMultiplier = configJson["fever_score_multiplier"].AsFloat;
        configs.FeverExtraTime = configJson["fever_extra_time"].AsInt;
        configs.FeverSpeed = configJson["fever_speed"].AsFloat;
        configs.ComboDuration = configJson["combo_duration"].AsFloat;

        JSONArray arrScores = configJson["basic_scores"].AsArray;
        int[] basicScores = new int[arrScores.Count];
        for (int i = 0; i < basicScores.Length; ++i)
        {
            basicScores[i] = arrScores[i].AsInt;
        }

        configs.BasicScores = basicScores;
        configs.LargeScoreMultiplier = configJson["large_score_multiplier"].AsInt;
        configs.ComboDuration = configJson["combo_duration"].AsFloat;
        configs.ComboMultiplier = configJson["combo_multiplier"].AsFloat;
        configs.ComboBase = configJson["combo_base"].AsFloat;
        configs.ComboMax = configJson["combo_max"].AsInt;
        JSONArray arrCoins = configJson["basic_coins"].AsArray;
        int[] basicCoins = new int[arrCoins.Count];
        for (int i = 0; i < basicCoins.Length; ++i)
        {
            basicCoins[i] = arrCoins[i].AsInt;
        }

        configs.BasicCoins = basicCoins;
        configs.LargeCoinMultiplier = configJson["large_coin_multiplier"].AsInt;
        JSONArray arrExps = configJson["basic_exps"].AsArray;
        List<BasicExp> basicExps = new List<BasicExp>();
        for (int i = 0; i < arrExps.Count; ++i)
        {
            JSONNode single = arrExps[i];
            BasicExp exp = new BasicExp()
            {
                ScoreMin = single["score_min"].AsInt,
                ScoreMax = single["score_max"].AsInt,
                Exp = single["exp"].AsInt
            };
            basicExps.Add(exp);

        }

        configs.BasicExps = basicExps;
        configs.ExpAddValue = configJson["exp_add_value"].AsInt;
        configs.ExpAddInterval = configJson["exp_add_interval"].AsInt;
        configs.ExpBubble = configJson["exp_bubble"].AsInt;
        configs.ExpProp = configJson["exp_prop"].AsInt;

        this.configs = configs;

        JSONArray arrBonusItems = configJson["bonus_items"].AsArray;
        BonusItems = new BonusItem[arrBonusItems.Count];
        for (int i = 0; i < BonusItems.Length; ++i)
        {
            BonusItems[i] = BonusItem.Create(arrBonusItems[i]);
        }

        JSONArray levels = configJson["levels"].AsArray;
        int[] levelsConfig = new int[levels.Count];
        for (int i = 0; i < levelsConfig.Length; ++i)
        {
            levelsConfig[i] = levels[i].AsInt;
        }
        LevelsConfig = levelsConfig;
    }

    public void Init()
    {
    }

    public float GetComboMultiplier(int combo)
    {
        // The multiplier grows linearly with combo: with ComboBase 1 and ComboMultiplier 0.1,
        // combo 5 gives 1.5.
        return configs.ComboBase + configs.ComboMultiplier * combo;
    }

    private int GetConnectBasicScore(int count)
    {
        // BasicScores[0] is the score for three blocks, so four entries cover counts 3 to 6. Then
        // 8 blocks give the last entry plus 2 * LargeScoreMultiplier, 4 blocks give
        // BasicScores[1], and fewer than 3 give 0.
        int minConnectCount = 3;
        int maxConnectCount = minConnectCount + configs.BasicScores.Length - 1;
        if (count > maxConnectCount)
        {
            return configs.BasicScores.Last() + (count - maxConnectCount) * configs.LargeScoreMultiplier;
        }
        else if (count >= minConnectCount)
        {
            return configs.BasicScores[count - minConnectCount];
        }

        return 0;
    }

    public int GetConnectCoins(int count, bool isFever)
    {
        // Uses the same table rule as the score lookup, applied to BasicCoins and
        // LargeCoinMultiplier.
        int minConnectCount = 3;
        int maxConnectCount = minConnectCount + configs.BasicCoins.Length - 1;
        int coins = 0;
        if (count > maxConnectCount)
        {
            coins = configs.BasicCoins.Last() + (count - maxConnectCount) * configs.LargeCoinMultiplier;
        }
        else if (count >= minConnectCount)
        {
            coins = configs.BasicCoins[count - minConnectCount];
        }

        return coins;
    }

    public int GetConnectSingleCoins(int index, bool isFever)
    {
        // Gives the coins added by one more block: index i returns GetConnectCoins(i + 1) minus
        // GetConnectCoins(i) for i of 3 or more. With four BasicCoins entries, index 3 gives
        // BasicCoins[1] - BasicCoins[0], and index 6 or more gives LargeCoinMultiplier. Index 2 or
        // below gives 0.
        int minConnectCount = 2;
        int maxConnectCount = minConnectCount + configs.BasicCoins.Length - 1;
        int singleCount = 0;
        if (index > maxConnectCount)
        {
            singleCount = configs.LargeCoinMultiplier;
        }
        else if (index > minConnectCount)
        {
            singleCount = configs.BasicCoins[index - minConnectCount] - configs.BasicCoins[index - minConnectCount - 1];
        }

        return singleCount;
    }

    public int CalculateScore(List<Block> blocks, int combo, int connectCount, bool isFever, float extraMultiple)
    {
        // Sums the character scores of all blocks. Fever triples only the connection score, not
        // the character part. For example, basic 100, characters 50, combo multiplier 1.5 and
        // extraMultiple 1 give 225, truncated toward zero.
        int characterScore = 0;
        float comboMultiplier = GetComboMultiplier(combo);
        int basicScore = GetConnectBasicScore(connectCount);
        blocks.ForEach(x => { characterScore += x.GetCharacterScore(); });
        if (isFever)
        {
            basicScore *= 3;
        }

        return (int)((basicScore + characterScore) * comboMultiplier * extraMultiple);
    }

    public int CalculateExp(int scores, int expBubbleCount, bool isExpProp)
    {
        int baseExp;
        // Band limits are in units of 10000 score, and each band is half-open [ScoreMin,
        // ScoreMax). Find returns the first matching band in config order.
        BasicExp found = configs.BasicExps.Find(b => scores >= b.ScoreMin * 10000  && scores < b.ScoreMax * 10000);
        if (found != null)
        {
            baseExp = found.Exp;
        }
        else
        {
            // Last throws on an empty BasicExps list. Above the last band, each started million
            // points adds ExpAddValue: with last ScoreMax 50, a score of 1,700,000 gives
            // (1,700,000 - 500,000) / 1,000,000 + 1 = 2 steps. Scores below or between bands get
            // 100.
            BasicExp last = configs.BasicExps.Last();
            if (scores >= last.ScoreMax * 10000)
            {
                int multiple = (scores - last.ScoreMax * 10000) / 1000000 + 1;
                baseExp = last.Exp + configs.ExpAddValue * multiple;
            }
            else
            {
                baseExp = 100;
            }
        }

        int expBubbleExp = configs.ExpBubble * expBubbleCount;
        // The prop adds ExpProp percent of the base only, e.g. base 200 with ExpProp 20 adds 40.
        // The float total is truncated.
        float exchangeExp = isExpProp ? baseExp * configs.ExpProp / 100f : 0;
        return (int)(baseExp + expBubbleExp + exchangeExp);
    }
}

/// <summary>
/// Plain holder for the parsed config, filled once by the GameplayRules constructor.
/// </summary>
class GameplayRuleConfig
{
    public int Time { get; set; }
    public int FeverTime { get; set; }
    public float FeverScoreMultiplier { get; set; }
    public int FeverExtraTime { get; set; }
    public float FeverSpeed { get; set; }
    public int[] BasicScores { get; set; }
    public int LargeScoreMultiplier { get; set; }
    public float ComboDuration { get; set; }
    public float ComboMultiplier { get; set; }
    public float ComboBase { get; set; }
    public int ComboMax { get; set; }
    public int[] BasicCoins { get; set; }
    public int LargeCoinMultiplier { get; set; }

    public List<BasicExp> BasicExps { get; set; }

    public int ExpAddValue { get; set; }
    public int ExpAddInterval { get; set; }
    public int ExpBubble { get; set; }
    public int ExpProp { get; set; }
}

class BasicExp
{
    public int ScoreMin { get; set; }
    public int ScoreMax { get; set; }
    public int Exp { get; set; }
}
