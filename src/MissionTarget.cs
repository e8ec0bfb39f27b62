/*
 * One goal within a card: a mission type, a count to reach, and whether that count must be reached
 * in a single play. Its description is built by MissionManager from the type's format strings.
 */
using UnityEngine;
using SimpleJSON;

public class MissionTarget
{
    public MissionType Type { get; set; }
    public int Count { get; set; }
    public bool IsOnePlay { get; set; }
    public string Description
    {
        get
        {
            return MissionManager.Instance.GetMissionTargetText(this);
        }
    }

    public static MissionTarget Parse(JSONNode jsonNode)
    {
        var typeKey = jsonNode["type"];
        var info = MissionManager.Instance.GetMissionInfo(typeKey);

        var target = new MissionTarget
        {
            Type = info.MissionType,
            Count = jsonNode["count"].AsInt,
            IsOnePlay = jsonNode["one_play"].AsBool
        };

        return target;
    }
}
