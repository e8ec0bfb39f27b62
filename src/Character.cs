/*
 * Tracks one character's progress: its level, the Tsums collected toward the next level, its skill
 * level and the boxes collected toward the next skill level, with static data read from its
 * CharacterInfo. CollectTsum and CollectBox raise levels and write each counter to KVStorage under
 * per-ID keys, and ReadLocalRecord rebuilds a character from those same keys. Tsum progress stops
 * at the level just below the next upgrade stage, with the counter held at its requirement, and
 * UpGrade then moves past that stage. CollectTsum, CollectBox and SaveAll do not flush, so callers
 * flush after them, while UpGrade and UpGradeSkillLevel flush themselves.
 */
using SimpleJSON;
using UnityEngine;

public class Character
{
    /// <summary>
    /// Starts a fresh character at level 1 and skill level 1 with empty counters; ReadLocalRecord
    /// overwrites these through an object initializer, which runs after this body.
    /// </summary>
    public Character(CharacterInfo characterInfo)
    {
        info = characterInfo;
        Level = 1;
        CollectedTsumCount = 0;
        SkillLevel = 1;
        CollectedBoxCount = 0;
    }

    public void CollectBox()
    {
        // At the top skill level nothing changes and nothing is written.
        if (IsMaxSkillLevel)
            return;

        CollectedBoxCount++;
        // Example: with BoxesPerSkillLevel {0, 3, 5} at skill level 1, the third box meets the
        // requirement of 3, raising the skill level to 2 and resetting the count.
        if (CollectedBoxCount >= BoxesRequiredCurrentSkillLevel)
        {
            SkillLevel++;
            CollectedBoxCount = 0;
        }

        // Both values are written but not flushed; CharacterCollection.OpenBox flushes after
        // calling this.
        KVStorage.SetInt(GetSkillLevelKey(ID), SkillLevel);
        KVStorage.SetInt(GetBoxKey(ID), CollectedBoxCount);
    }

    public void CollectTsum(int count)
    {
        if (IsMaxCharacterLevel)
            return;

        // Surplus carries over across several levels in one call. Example, with the next stage at
        // level 10: at level 1, adding 300 meets the 80 needed, leaving 220 at level 2, which is
        // below the 280 needed there, so the loop stops.
        CollectedTsumCount += count;
        while (CollectedTsumCount >= TsumsRequiredCurrentLevel)
        {
            //目前等级是目前上限一的等级
            if (Level == CurrentStageLevel - 1)
            {
                // One level below the stage, the counter is pinned at exactly the requirement,
                // which makes IsCharacterLevelCap true and leaves the next step to UpGrade; extra
                // Tsums are dropped.
                CollectedTsumCount = TsumsRequiredCurrentLevel;
                break;
            }
            else if (Level < CurrentStageLevel - 1)
            {
                // Subtract before raising Level, because the requirement is computed from the
                // current Level.
                CollectedTsumCount -= TsumsRequiredCurrentLevel;
                Level++;
            }
        }
        KVStorage.SetInt(GetLevelKey(ID), Level);
        KVStorage.SetInt(GetTsumKey(ID), CollectedTsumCount);
    }

    public void UpGrade()
    {
        // This only passes while the counter sits exactly at the requirement, as CollectTsum
        // leaves it at a stage boundary; it then raises the level across the stage and flushes at
        // once.
        if(IsCharacterLevelCap)//get tsumcount to max
        {
            Level++;
            CollectedTsumCount = 0;
            KVStorage.SetInt(GetLevelKey(ID), Level);
            KVStorage.SetInt(GetTsumKey(ID), CollectedTsumCount);
            KVStorage.Flush();
        }
    }

    /// <summary>
    /// Writes all four counters without flushing; CharacterCollection uses it when a character is
    /// first collected and flushes afterwards.
    /// </summary>
    public void SaveAll()
    {
        KVStorage.SetInt(GetBoxKey(ID), CollectedBoxCount);
        KVStorage.SetInt(GetTsumKey(ID), CollectedTsumCount);
        KVStorage.SetInt(GetLevelKey(ID), Level);
        KVStorage.SetInt(GetSkillLevelKey(ID), SkillLevel);
    }
    private CharacterInfo info;
    private TsumAssetData tsumAssetData;

    #region Getters
    public int ID { get { return info.ID; } }

    public int CollectedBoxCount { get; private set; }
    public int CollectedTsumCount { get; private set; }
    public string Name { get { return info.Name; } }
    public string Description { get { return info.Description; } }
    public int Level { get; private set; }

    public int SkillLevel { get; private set; }

    public float SkillValue
    {
        get
        {
            return info.GetSkillValue(SkillLevel);
        }
    }

    public int ActivateCount
    {
        get { return info.GetSkillActivateCount(SkillLevel); }
    }

    public string SkillDetail
    {
        get
        {
            return info.GetSkillDetail(SkillLevel);
        }
    }

    /// <summary>
    /// Looked up from TsumAssetManager by ID and cached; while the cached value is null the lookup
    /// is repeated on each access.
    /// </summary>
    public TsumAssetData TsumAssetData
    {
        get
        {
            if (tsumAssetData == null)
                TsumAssetManager.Instance.TryGetValue(ID, out tsumAssetData);
            return tsumAssetData;
        }
    }

    /// <summary>
    /// 蒐集角色的進度(根據升級目標TSUM碰觸到的滿足百分比所定)
    /// </summary>

    public int LevelProgress
    {
        // Percent of the current level's requirement, clamped to 0–100. Example: 40 of 80 Tsums at
        // level 1 gives 50.
        get { return (int)(Mathf.Clamp((float)CollectedTsumCount / TsumsRequiredCurrentLevel, 0, 1) * 100); }
    }
    /// <summary>
    /// 技能升級進度
    /// </summary>

    public int SkillProgress
    {
        // The max-level check comes first because BoxesRequiredCurrentSkillLevel is 0 there.
        get { if (IsMaxSkillLevel) return 100; return (int)(Mathf.Clamp((float)CollectedBoxCount / BoxesRequiredCurrentSkillLevel, 0, 1) * 100); }
    }

    public int SkillProgressPerBox
    {
        // Example: 3 boxes required gives 1/3, shown as 33. When the requirement is 0 the float
        // division gives infinity, which the clamp turns into 100.
        get { return (int)(Mathf.Clamp((float)1 / BoxesRequiredCurrentSkillLevel, 0, 1) * 100); }
    }
    /// <summary>
    /// Tsums required to collect to level up
    /// </summary>
    public int TsumsRequiredCurrentLevel { get { return info.GetNextLevelTsumCount(Level); }  }
    /// <summary>
    /// Indexed by SkillLevel, not SkillLevel - 1: with {0, 3, 5}, skill level 1 needs 3 boxes,
    /// level 2 needs 5, and level 3 is the maximum, so 0 is returned.
    /// </summary>
    public int BoxesRequiredCurrentSkillLevel { get { if (SkillLevel >= info.MaxSkillLevel) return 0; return info.BoxesPerSkillLevel[SkillLevel]; } }

    public int CurrentStageLevel
    {
        get
        {
            // Returns the first stage level, in list order, that is above the current level, or
            // MaxLevel when there is none; CollectTsum treats the level just below it as a
            // ceiling.
            foreach (var item in CharacterDatabase.Instance.CharacterUpgradeStages)
            {
                if(Level < item.Level)
                    return item.Level;
            }
            return MaxLevel;
        }
    }
    public int NextStageLevel
    {
        get
        {
            foreach (var item in CharacterDatabase.Instance.CharacterUpgradeStages)
            {
                // Same search one level ahead: the first stage level above Level + 1.
                if(Level + 1 < item.Level)
                    return item.Level;
            }
            return MaxLevel;
        }
    }

    /// <summary>
    /// gets the top level according to the json
    /// </summary>
    public int MaxLevel { get { return info.MaxLevel; } }

    /// <summary>
    /// gets the top skill level according to the json
    /// </summary>

    public int MaxSkillLevel { get { return info.MaxSkillLevel; } }

    /// <summary>
    /// used to check if player is over the top level
    /// </summary>
    public bool IsMaxCharacterLevel
    {
        // With MaxLevel 50 this is true at level 49 or above once the counter equals the
        // requirement; CollectTsum then ignores new Tsums.
        get { return Level >= MaxLevel - 1 && IsCharacterLevelCap;}
    }

    /// <summary>
    /// used to check if player can upgrade his skill level
    /// </summary>
    public bool IsMaxSkillLevel
    {
        get { return SkillLevel >= MaxSkillLevel; }
    }

    public bool IsCharacterLevelCap
    {
        // Exact equality, which CollectTsum sets when it stops below an upgrade stage.
        get { return CollectedTsumCount == TsumsRequiredCurrentLevel; }
    }

    public int Score
    {
        get 
        {
            // Example: base 100 and step 10 at level 3 gives 120, and NextLevelScore gives 130.
            return info.BaseScore + info.ScoreIncreaseStep * (Level-1);
        }
    }

    public int NextLevelScore
    {
        get 
        {
            return info.BaseScore + info.ScoreIncreaseStep * (Level);
        }
    }

    public bool IsCollected { get; set; }

    #endregion

    public Character(int characterID) : this(CharacterDatabase.Instance.GetCharacterInfo(characterID))
    {

    }

    /// <summary>
    /// A saved record is recognised by its box key alone; without that key null is returned. The
    /// other keys are read with KVStorage.GetInt, and the initializer overrides the constructor's
    /// defaults.
    /// </summary>
    public static Character ReadLocalRecord(int characterID)
    {
        var key = GetBoxKey(characterID);
        if(!KVStorage.HasKey(key))
            return null;

        return new Character(characterID)
        {   
            CollectedBoxCount = KVStorage.GetInt(key), 
            CollectedTsumCount = KVStorage.GetInt(GetTsumKey(characterID)), 
            Level = KVStorage.GetInt(GetLevelKey(characterID)),
            SkillLevel = KVStorage.GetInt(GetSkillLevelKey(characterID)),
            IsCollected = true
        };
    }



    static string GetBoxKey(int characterID)
    {
        // Keys take the form ch_<id>_<field>, e.g. ch_7_boxes; every read and write of the
        // counters goes through these four builders, so they stay in step.
        return string.Format("ch_{0}_boxes", characterID);
    }

    static string GetTsumKey(int characterID)
    {
        return string.Format("ch_{0}_tsums", characterID);
    }

    static string GetLevelKey(int characterID)
    {
        return string.Format("ch_{0}_lvl", characterID);
    }

    static string GetSkillLevelKey(int characterID)
    {
        return string.Format("ch_{0}_sklvl", characterID);
    }

    /// <summary>
    /// Counts boxes the same way as CollectBox, but flushes storage itself.
    /// </summary>
    public void UpGradeSkillLevel()
    {
        if (IsMaxSkillLevel)
            return;

        CollectedBoxCount++;
        if (CollectedBoxCount >= BoxesRequiredCurrentSkillLevel)
        {
            SkillLevel++;
            CollectedBoxCount = 0;
        }
        KVStorage.SetInt(GetSkillLevelKey(ID), SkillLevel);
        KVStorage.SetInt(GetBoxKey(ID), CollectedBoxCount);
        KVStorage.Flush();
    }
}
