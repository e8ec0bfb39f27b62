/*
 * Loads every character's static data and the list of upgrade stages from the Config/characters
 * JSON resource when the static instance is created. Characters are keyed by ID for lookup, and
 * the stages stay in file order, which Character searches to find stage levels.
 */
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using UnityEngine;


public class CharacterDatabase
{
    public static CharacterDatabase Instance { get { return instance; } }

    public int CharacterCount { get; private set; }
    public Dictionary<int, CharacterInfo> GetCharacterInfos()
    {
        return characterInfos;
    }
    public CharacterInfo GetCharacterInfo(int characterID)
    {
        // An unknown ID gives null rather than throwing.
        if (!characterInfos.ContainsKey(characterID))
            return null;
        return characterInfos[characterID];
    }

    public List<CharacterUpgradeStage> CharacterUpgradeStages { get; private set; }

    public CharacterUpgradeStage GetCharacterUpgradeStage(int level)
    {
        // Exact level match; null when no stage sits at that level.
        return (from c in CharacterUpgradeStages where c.Level == level select c).FirstOrDefault();
    }

    private static CharacterDatabase instance = new CharacterDatabase();
    private Dictionary<int, CharacterInfo> characterInfos;

    private CharacterDatabase()
    {
        JSONNode node = JSON.Parse(Resources.Load<TextAsset>("Config/characters").text);
        LoadCharacterInfos(node);
        LoadCharacterUpgrades(node);
    }


    private void LoadCharacterInfos(JSONNode jsonNode)
    {
        var characterNodes = jsonNode["characters"].AsArray;
        // Counts array entries, so a duplicated ID counts twice while the dictionary keeps only
        // the later entry.
        CharacterCount = characterNodes.Count;
        characterInfos = new Dictionary<int, CharacterInfo>();
        for(int i = 0; i< CharacterCount; i++)
        {
            var character = CharacterInfo.Parse(characterNodes[i]);
            characterInfos[character.ID] = character;
        }
    }

    private void LoadCharacterUpgrades(JSONNode jsonNode)
    {
        var upgrades = jsonNode["upgrade_stages"].AsArray;
        CharacterUpgradeStages = new List<CharacterUpgradeStage>();
        for (int i = 0; i < upgrades.Count; i++)
        {
            CharacterUpgradeStages.Add(CharacterUpgradeStage.Parse(upgrades[i]));
        }
    }
}
