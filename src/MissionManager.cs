/*
 * Lazily created singleton that loads the missions config from Resources once. It builds a
 * per-type lookup of display text and the list of missions, and tracks the mission being played
 * together with its progress. Gameplay reports results through Win, which forwards them only when
 * they match the current target's type. ChangeMission starts or resumes a mission;
 * OnMissionComplete, called by MissionProgress, clears it. Target text is produced from the type
 * info's format strings.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;

public class MissionManager 
{
    private static MissionManager instance;
    public static MissionManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MissionManager();
            }

            return instance;
        }
    }

    private Dictionary<MissionType, MissionTypeInfo> missionInfos { get; set; }
    private List<Mission> allMissions;
    public Mission CurrentMission { get; private set; }
    public MissionProgress CurrentMissionProgress { get; private set; }
    /// <summary>
    /// Null when no mission is active or the active one is finished.
    /// </summary>
    public MissionTarget CurrentMissionTarget
    {
        get
        {
            return CurrentMissionProgress == null ? null : CurrentMissionProgress.CurrentTarget;
        }
    }
    /// <summary>
    /// Returns the internal list itself, so callers that change it change the manager's list.
    /// </summary>
    public List<Mission> AvailableMissions
    {
        get
        {
            return allMissions;
        }
    }

    private MissionManager()
    {
        var missionsTextAsset = Resources.Load<TextAsset>("Config/missions");
        JSONNode jsonNode = JSON.Parse(missionsTextAsset.text);
        JSONArray missionInfosJsonArray = jsonNode["target_types"].AsArray;
        this.missionInfos = this.ParseMissionInfos(missionInfosJsonArray);

        List<Mission> missions = new List<Mission>();
        JSONArray missionJSONArray = jsonNode["missions"].AsArray;
        for (int i = 0; i < missionJSONArray.Count; i++)
        {
            missions.Add(Mission.Parse(missionJSONArray[i]));
        }

        this.allMissions = missions;
    }

    private Dictionary<MissionType, MissionTypeInfo> ParseMissionInfos(JSONArray jsonArray)
    {
        Dictionary<MissionType, MissionTypeInfo> dict = new Dictionary<MissionType, MissionTypeInfo>();

        for (int i =0;i< jsonArray.Count; i++)
        {
            MissionTypeInfo info = MissionTypeInfo.Parse(jsonArray[i]);
            // Indexer assignment lets a later entry of the same type replace an earlier one.
            // Unrecognized keys all map to UseSkill, so they collide there too.
            dict[info.MissionType] = info;
        }

        return dict;
    }

    public void Win(MissionType missionType, int countThisPlay)
    {
        MissionTarget target = this.CurrentMissionTarget;
        // Results are dropped when no target is active or the reported type differs from the
        // current target's type.
        if (target == null || missionType != target.Type)
        {
            return;
        }

        this.CurrentMissionProgress.UpdateProgess(target, countThisPlay);
    }

    public void ChangeMission(Mission mission)
    {
        this.CurrentMission = mission;
        // MissionProgress loads the saved indexes stored under this mission's ID, so switching
        // back to a mission resumes where it stopped.
        this.CurrentMissionProgress = new MissionProgress(mission);
    }

    public void OnMissionComplete(Mission mission)
    {
        this.CurrentMission = null;
        // The argument is not used; whatever mission is current gets cleared.
        this.CurrentMissionProgress = null;
    }

    public string GetMissionTargetText(MissionTarget target)
    {
        if (!missionInfos.ContainsKey(target.Type))
        {
            return null;
        }

        MissionTypeInfo info = missionInfos[target.Type];

        // The chosen format string gets the target count as {0}. With a format such as "Get {0}
        // combos" and Count 5, the result is "Get 5 combos". Returns null when the type has no
        // info.
        string text = target.IsOnePlay ? info.OnePlayText : info.TotalText;

        return string.Format(text, target.Count);
    }

    public MissionTypeInfo GetMissionInfo(string typeKey)
    {
        MissionType type = this.GetMissionType(typeKey);
        if (!missionInfos.ContainsKey(type))
        {
            return null;
        }

        return missionInfos[type];
    }

    public MissionType GetMissionType(string typeKey)
    {
        // Any key not listed below, including null, falls back to UseSkill.
        MissionType type = MissionType.UseSkill;
        if (typeKey == "use_skill")
        {
            type = MissionType.UseSkill;
        } else if (typeKey == "start_fever")
        {
            type = MissionType.StartFever;
        } else if (typeKey == "get_chain")
        {
            type = MissionType.GetChain;
        } else if (typeKey == "get_combo")
        {
            type = MissionType.GetCombo;
        }else if (typeKey == "get_coins")
        {
            type = MissionType.GetCoins;
        }
        else if (typeKey == "get_score")
        {
            type = MissionType.GetScore;
        }
        else if (typeKey == "get_exp")
        {
            type = MissionType.GetExp;
        }
        else if (typeKey == "clear_tsum")
        {
            type = MissionType.ClearTsum;
        }
        else if (typeKey == "clear_my_tsum")
        {
            type = MissionType.ClearMyTsum;
        }
        else if (typeKey == "clear_big_tsum")
        {
            type = MissionType.ClearBigTsum;
        }
        else if (typeKey == "clear_bubble")
        {
            type = MissionType.ClearBubble;
        }

        return type;
    }
}
