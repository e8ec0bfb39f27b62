/*
 * Holds one level parsed from JSON: its target count, its star thresholds, and shared per-type
 * info that supplies the target type and the description format.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class Level
{
    /// <summary>
    /// 游戏结束条件类型
    /// </summary>
    public LevelTargetType TargetType
    {
        get
        {
            return info.LevelTargetType;
        }
    }

    /// <summary>
    /// 游戏结束条件
    /// </summary>
    public int TargetCount { get; set; }

    /// <summary>
    /// 描述游戏结束条件
    /// </summary>
    public string Description
    {
        get
        {
            // Example: with the format "Reach {0} points" and TargetCount 500, this gives "Reach
            // 500 points".
            return string.Format(info.TargetFormatText, TargetCount);
        }
    }

    public int ID { get; set; }

    private int[] starScores;

    private LevelTypeInfo info;

    /// <summary>
    /// Only the first three thresholds are checked, in order, and the star count is the index of
    /// the first threshold above the score. With thresholds 100, 200, 300, a score of 150 gives 1
    /// and a score of 300 gives 3. An empty array gives 3.
    /// </summary>
    public int GetStarCount(int score)
    {
        for (int i = 0; i < starScores.Length && i < 3; i++)
        {
            if (score < starScores[i])
            {
                return i;
            }
        }
        return 3;
    }

    public static Level Parse(JSONNode jsonNode, Dictionary<string, LevelTypeInfo> levelTypeInfos)
    {
        var targetType = (string)jsonNode["target_type"];
        // This stays null when target_type has no entry in the map, and TargetType and Description
        // then dereference null.
        LevelTypeInfo levelTypeInfo = null;
        if (levelTypeInfos.ContainsKey(targetType))
        {
            levelTypeInfo = levelTypeInfos[targetType];
        }
        JSONArray jsonArray = jsonNode["star_scores"].AsArray;
        int[] tmpStarScores = new int[jsonArray.Count];
        for (int i = 0; i < tmpStarScores.Length; i++)
        {
            JSONNode starScoreNode = jsonArray[i];
            tmpStarScores[i] = starScoreNode.AsInt;
        }

        return new Level
        {
            ID = jsonNode["id"].AsInt,
            TargetCount = jsonNode["target_count"].AsInt,
            starScores = tmpStarScores,
            info = levelTypeInfo
        };
    }
}
