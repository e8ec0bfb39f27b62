/*
 * Describes one level target type read from JSON: the raw type key, the enum value mapped from it,
 * and the format text that Level uses for its description.
 */
using SimpleJSON;
using UnityEngine;

public class LevelTypeInfo
{
    public string TypeKey { get; set; }
    public LevelTargetType LevelTargetType { get; set; }
    public string TargetFormatText { get; set; }

    public static LevelTypeInfo Parse(JSONNode jsonNode)
    {
        // LevelManager uses this key as the map key that levels look up through target_type.
        var typeKey = (string)jsonNode["type"];
        var levelTargetType = GetLevelTargetType(typeKey);
        // TargetFormatText is filled through SimpleJSON's implicit conversion of the node to
        // string.
        return new LevelTypeInfo
        {
            TypeKey = typeKey,
            LevelTargetType = levelTargetType,
            TargetFormatText = jsonNode["format"]
        };
    }

    private static LevelTargetType GetLevelTargetType(string typeKey)
    {
        // Any key not listed below, including a misspelled one, falls back to UseSkill, which
        // GameFinish never treats as finished.
        LevelTargetType levelTargetType = LevelTargetType.UseSkill;
        switch (typeKey)
        {
            case "use_skill":
                levelTargetType = LevelTargetType.UseSkill;
                break;
            case "start_fever":
                levelTargetType = LevelTargetType.StartFever;
                break;
            case "get_chain":
                levelTargetType = LevelTargetType.GetChain;
                break;
            case "get_combo":
                levelTargetType = LevelTargetType.GetCombo;
                break;
            case "get_coin":
                levelTargetType = LevelTargetType.GetCoin;
                break;
            case "get_score":
                levelTargetType = LevelTargetType.GetScore;
                break;
            case "get_exp":
                levelTargetType = LevelTargetType.GetExp;
                break;
            case "clear_pet":
                levelTargetType = LevelTargetType.ClearPet;
                break;
            case "clear_big_pet":
                levelTargetType = LevelTargetType.ClearBigPet;
                break;
            case "clear_bubble":
                levelTargetType = LevelTargetType.ClearBubble;
                break;
        }
        return levelTargetType;
    }
}
