/*
 * A mission card is a named list of targets. Parse keeps the order of the "targets" array, and
 * MissionProgress completes the targets in that order.
 */
using UnityEngine;
using SimpleJSON;

public class MissionCard
{
    public string Name { get; set; }
    public MissionTarget[] MissionTargets { get; set; }

    public static MissionCard Parse(JSONNode jsonNode)
    {
        JSONArray targetJSONArray = jsonNode["targets"].AsArray;
        MissionTarget[] targets = new MissionTarget[targetJSONArray.Count];
        for (int i = 0; i < targetJSONArray.Count; i++)
        {
            targets[i] = MissionTarget.Parse(targetJSONArray[i]);
        }

        var card = new MissionCard
        {
            Name = jsonNode["name"],
            MissionTargets = targets
        };

        return card;
    }
}
