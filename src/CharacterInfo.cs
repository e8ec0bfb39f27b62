/*
 * Holds one character's static definition parsed from a JSON node: identity, score growth,
 * per-skill-level tables and tags. The skill value, description and activation tables are indexed
 * by skill level minus one, while Character indexes BoxesPerSkillLevel by skill level itself; the
 * Tsum requirement comes from a formula rather than from data. Parse leaves
 * ActivateCountsPerSkillLevel null when a positive fixed count is given, and Tags null when tags
 * is not a string.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class CharacterInfo
{
    public int ID { get; private set; }
    public string Name { get; private set; }
    public string Description { get; private set; }
    public int BaseScore { get; private set; }
    public int ScoreIncreaseStep { get; private set; }
    /// <summary>
    /// 當前角色等級上限
    /// </summary>
    public int MaxLevel { get { return 50;  } }

    /// <summary>
    /// 當前技能等級上限
    /// </summary>
    public int MaxSkillLevel { get; private set; }

    /// <summary>
    /// 現階段達到的技能等級的盒子數
    /// </summary>
    public int[] BoxesPerSkillLevel { get; private set; }

    /// <summary>
    /// 每個技能等級的值 ->int or float
    /// </summary>
    public float[] SkillLevelValues { get; private set; }
    /// <summary>
    /// 每個技能等級的描述值 -> string
    /// </summary>
    public string[] SkillDescriptionValues { get; private set; }
    /// <summary>
    /// 技能描述的格式字串
    /// </summary>
    public string SkillDescriptionFormat { get; private set; }
    /// <summary>
    /// 固定發動次數. Zero or a negative value like -1 means the count depends on the skill level.
    /// </summary>
    public int ActivateCount { get; private set; }
    /// <summary>
    /// 每技能等級 發動幾次
    /// </summary>
    public int[] ActivateCountsPerSkillLevel { get; private set; }
    /// <summary>
    /// 角色標籤   split(',')
    /// </summary>
    public string[] Tags { get; private set; }
    
    public int GetSkillActivateCount(int skillLevel)
    {
        // A positive fixed count wins; otherwise the per-level table is indexed by skill level
        // minus one, so skill level 1 reads entry 0.
        if(ActivateCount > 0)
            return ActivateCount;

        return ActivateCountsPerSkillLevel[skillLevel - 1];
    }

    public int GetNextLevelTsumCount(int currentLevel)
    {
        // Example: level 1 needs 80 Tsums, level 2 needs 280 and level 3 needs 480; each level
        // adds 200.
        return (currentLevel -1)* 200 + 80;
    }

    public float GetSkillValue(int level)
    {
        return SkillLevelValues[level-1];
    }

    public string GetSkillDetail(int level)
    {
        // The level's description value fills {0} in the format string.
        return string.Format(SkillDescriptionFormat, SkillDescriptionValues[level-1]);
    }

    public static CharacterInfo Parse(JSONNode jsonNode)
    {
        var ret = new CharacterInfo();
        ret.ID = jsonNode["id"].AsInt;
        ret.Name = jsonNode["name"];
        ret.Description = jsonNode["desc"];
        ret.BaseScore = jsonNode["base_score"].AsInt;
        ret.ScoreIncreaseStep = jsonNode["score_increase"].AsInt;

        var boxesArray = jsonNode["boxes_per_lvl"].AsArray;
        // The skill level ceiling is the length of boxes_per_lvl, so a three-entry array allows
        // skill levels 1 to 3.
        ret.MaxSkillLevel = boxesArray.Count;
        ret.BoxesPerSkillLevel = new int[boxesArray.Count];
        for (int i = 0; i < ret.BoxesPerSkillLevel.Length; i++)
        {
            ret.BoxesPerSkillLevel[i] = boxesArray[i].AsInt;
        }

        var skillValuesArray = jsonNode["skill_per_lvl"].AsArray;
        ret.SkillLevelValues = new float[skillValuesArray.Count];
        for (int i = 0; i < ret.SkillLevelValues.Length; i++)
        {
            ret.SkillLevelValues[i] = skillValuesArray[i];
        }

        var skillDescArray = jsonNode["skill_desc_per_lvl"].AsArray;
        ret.SkillDescriptionValues = new string[skillDescArray.Count];
        for (int i = 0; i < ret.SkillDescriptionValues.Length; i++)
        {
            ret.SkillDescriptionValues[i] = skillDescArray[i];
        }

        ret.SkillDescriptionFormat = jsonNode["skill_desc_format"];

        // An absent or non-numeric activate leaves ActivateCount at 0, so the per-level table is
        // read below.
        if(jsonNode["activate"].IsNumber)
            ret.ActivateCount = jsonNode["activate"].AsInt;

        if(ret.ActivateCount <= 0)
        {
            var skillActivateCountsArray = jsonNode["activate_per_lvl"].AsArray;
            ret.ActivateCountsPerSkillLevel = new int[skillActivateCountsArray.Count];
            for (int i = 0; i < ret.ActivateCountsPerSkillLevel.Length; i++)
            {
                ret.ActivateCountsPerSkillLevel[i] = skillActivateCountsArray[i].AsInt;
            }
        }

        if(jsonNode["tags"].IsString)
        {
            string tagsStr = jsonNode["tags"];
            // Splits on commas only and keeps surrounding spaces, so "blue, red" yields "blue" and
            // " red", and the second would not match an exact tag check.
            ret.Tags = tagsStr.Split(',');
        }

        return ret;
    }

}
