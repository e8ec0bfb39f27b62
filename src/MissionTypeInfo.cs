/*
 * Per-type display data. Parse maps the type key to a MissionType and keeps the one-play and total
 * format strings, which GetMissionTargetText fills with a target's count.
 */
using UnityEngine;
using SimpleJSON;

public class MissionTypeInfo
{
    public MissionType MissionType { get; set; }
    public string OnePlayText { get; set; }
    public string TotalText { get; set; }

    public static MissionTypeInfo Parse(JSONNode jsonNode)
    {
        JSONNode typeKeyJSON = jsonNode["type"];
        MissionType type = MissionManager.Instance.GetMissionType(typeKeyJSON);

        JSONNode onePlayText = jsonNode["one_play"];
        JSONNode totalText = jsonNode["total"];

        return new MissionTypeInfo
        {
            MissionType = type,
            OnePlayText = onePlayText,
            TotalText = totalText
        };
    }
}
