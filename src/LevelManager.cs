/*
 * A lazily created singleton that loads all levels from Resources Config/levels on first access.
 * It tracks the current level by a 1-based order stored in KVStorage under cur_lvl and advances
 * that order when GameFinish finds the target met. Target-type info is parsed before the levels
 * because each Level.Parse looks up its type there.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelManager
{
    private static LevelManager instance;
    public static LevelManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LevelManager();
            }
            return instance;
        }
    }

    public Level CurrentLevel { get; private set; }

    /// <summary>
    /// 当前关卡序号（1开始）
    /// </summary>
    public int CurrentLevelOrder { get; private set; }

    private List<Level> levels;

    private Dictionary<string, LevelTypeInfo> levelTargetInfos { get; set; }

    private LevelManager()
    {
        // Resources.Load returns null for a missing asset, so the levels config must exist or
        // .text throws.
        var jsonText = Resources.Load<TextAsset>("Config/levels").text;
        var jsonData = JSON.Parse(jsonText);
        var levelTargetTypeArrayJsonNode = jsonData["target_types"].AsArray;
        levelTargetInfos = ParseMissionInfos(levelTargetTypeArrayJsonNode);
        List<Level> levelList = new List<Level>();
        var levelJsonNodeArray = jsonData["levels"].AsArray;
        for (int i = 0; i < levelJsonNodeArray.Count; i++)
        {
            var level = Level.Parse(levelJsonNodeArray[i], levelTargetInfos);
            levelList.Add(level);
        }
        levels = levelList;
        // Order 1 is used when nothing has been stored yet.
        SetCurrentLevelOrder(KVStorage.GetInt("cur_lvl", 1));
    }

    public void SaveUserRecord()
    {
        KVStorage.SetInt("cur_lvl", CurrentLevelOrder);
        KVStorage.Flush();
    }

    public bool GameFinish(ScoreInfo scoreInfo)
    {
        bool levelFinish = false;
        var level = CurrentLevel;
        // Compares the matching ScoreInfo counter with TargetCount. ClearPet, GetChain,
        // ClearBigPet, UseSkill and any other type leave levelFinish false, so those levels never
        // advance.
        switch (level.TargetType)
        {
            case LevelTargetType.StartFever:
                levelFinish = scoreInfo.feverCount >= level.TargetCount;
                break;
            case LevelTargetType.GetCombo:
                levelFinish = scoreInfo.maxCombo >= level.TargetCount;
                break;
            case LevelTargetType.GetCoin:
                levelFinish = scoreInfo.coins >= level.TargetCount;
                break;
            case LevelTargetType.GetScore:
                levelFinish = scoreInfo.score >= level.TargetCount;
                break;
            case LevelTargetType.GetExp:
                levelFinish = scoreInfo.exp >= level.TargetCount;
                break;
            case LevelTargetType.ClearBubble:
                levelFinish = scoreInfo.bubbleClearCount >= level.TargetCount;
                break;
            case LevelTargetType.ClearPet:
                break;
            case LevelTargetType.GetChain:
                break;
            case LevelTargetType.ClearBigPet:
                break;
            case LevelTargetType.UseSkill:
                break;
            default:
                break;
        }

        if (levelFinish)
        {
            // The order keeps growing past the level count, and SetCurrentLevelOrder maps it back
            // onto the last level.
            SetCurrentLevelOrder(CurrentLevelOrder + 1);
            SaveUserRecord();
        }

        return levelFinish;
    }

    /// <summary>
    /// Expects an order of at least 1. With 5 levels, order 3 selects levels[2], and orders 5 and 7
    /// both select the last level. An empty list gives null.
    /// </summary>
    private void SetCurrentLevelOrder(int levelOrder)
    {
        CurrentLevelOrder = levelOrder;
        if (CurrentLevelOrder < levels.Count)
        {
            CurrentLevel = levels[CurrentLevelOrder - 1];
        }
        else //到达最后一个关卡后，一直使用最后一个关卡
        {
            CurrentLevel = levels.LastOrDefault();
        }
    }

    private Dictionary<string, LevelTypeInfo> ParseMissionInfos(JSONArray jsonArray)
    {
        var missionInfos = new Dictionary<string, LevelTypeInfo>();
        for (int i = 0; i < jsonArray.Count; i++)
        {
            var missionInfo = LevelTypeInfo.Parse(jsonArray[i]);
            // A repeated type key overwrites the earlier entry, so the last one in the array wins.
            missionInfos[missionInfo.TypeKey] = missionInfo;
        }
        return missionInfos;
    }
}
