/*
 * Keeps the player's collected characters and the selected current character, loaded from
 * KVStorage when the static instance is created. The list of collected IDs sits under "ids", and
 * each character's counters sit under its own keys, which Character.ReadLocalRecord reads. OpenBox
 * adds a new character on its first box and feeds later boxes into skill progress, while
 * CollectTsums spreads Tsum counts over collected characters; both end with a flush.
 * GetGameFixedIDs and GetGameCharacters pick up to five characters for a game from color tags,
 * putting the current character in the first slot.
 */
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using UnityEngine;
using System;

public class CharacterCollection
{
    public static CharacterCollection Instance { get { return instance; } }
    public GameEvent<Character> NewCharacterCollectedEvent
    {
        get
        {
            // Created on first access; OpenBox raises the event only once this getter has created
            // it.
            if (newCollectedEvent == null)
                newCollectedEvent = new GameEvent<Character>();
            return newCollectedEvent;
        }
    }

    public GameEvent<Character> CharacterSkillUpgradedEvent
    {
        get
        {
            if (skillUpgradedEvent == null)
                skillUpgradedEvent = new GameEvent<Character>();
            return skillUpgradedEvent;
        }
    }

    private CharacterCollection()
    {
        LoadCollectedCharacters();
    }

    private void LoadCollectedCharacters()
    {
        // A missing list becomes empty. An ID whose box key is absent gets null from
        // ReadLocalRecord and is skipped, but it stays in collectedCharacterIDs.
        collectedCharacterIDs = (KVStorage.GetIntList("ids") ?? new List<int>());
        CollectedCharacters = new List<Character>();
        foreach (var id in collectedCharacterIDs)
        {
            var character = Character.ReadLocalRecord(id);
            if(character != null)
                CollectedCharacters.Add(character);
        }

        // The stored ID is matched against collected characters; with no match the first one
        // becomes current, and with none collected CurrentCharacter stays null.
        var currentCharacterID = KVStorage.GetInt("cur_char");
        CurrentCharacter = (from c in CollectedCharacters where c.ID == currentCharacterID select c).FirstOrDefault();
        if(CurrentCharacter == null && CollectedCharacters.Count > 0)
            CurrentCharacter = CollectedCharacters[0];

    }

    private void SaveCollectedCharacters()
    {
        // Only the ID list is written here; each character's counters are saved through Character.
        KVStorage.SetIntList("ids", collectedCharacterIDs);
        KVStorage.Flush();
    }

    public bool IsCharacterCollected(int characterID)
    {
        return (from c in CollectedCharacters where c.ID == characterID select c).Any();
    }

    /// <summary>
    /// Gets the known character by ID.
    /// </summary>
    /// <returns>The collected character.</returns>
    /// <param name="characterID">Character ID.</param>
    public Character GetCollectedCharacter(int characterID)
    {
        return (from c in CollectedCharacters where c.ID == characterID select c).FirstOrDefault();
    }

    /// <summary>
    /// Gets the current character index.
    /// </summary>
    /// <returns>The current character index.</returns>
    public int GetCurrentCharacterIndex()
    {
        return CollectedCharacters.IndexOf(CurrentCharacter);
    }

    public void OpenBox(int characterID)
    {
        // A repeat box goes to skill progress; the first box for an ID collects the character at
        // level 1 and skill level 1.
        var character = (from c in CollectedCharacters where c.ID == characterID select c).FirstOrDefault();
        if(character == null)
        {
            character = new Character(characterID);
            character.IsCollected = true;
            character.SaveAll();
            // Saving the counters first means ReadLocalRecord finds the box key for this ID on the
            // next load.
            collectedCharacterIDs.Add(characterID);
            CollectedCharacters.Add(character);
            SaveCollectedCharacters();

            if(newCollectedEvent != null)
                newCollectedEvent.Invoke(character);
        }
        else
        {
            // The skill event fires for every repeat box, whether or not the skill level changed.
            character.CollectBox();
            if(skillUpgradedEvent != null)
                skillUpgradedEvent.Invoke(character);
        }

        // Flushes the counters that CollectBox wrote without flushing.
        Flush();
    }

    public void SetCurrentCharacter(int characterID)
    {
        // CurrentCharacter becomes null when the ID is not collected; the ID is stored either way,
        // and on the next load the fallback to the first character applies.
        CurrentCharacter = (from c in CollectedCharacters where c.ID == characterID select c).FirstOrDefault();
        KVStorage.SetInt("cur_char", characterID);
        KVStorage.Flush();
    }

    /// <summary>
    /// Created when the class is first used; that loads from KVStorage and, through Character,
    /// reads CharacterDatabase.
    /// </summary>
    private static CharacterCollection instance = new CharacterCollection();

    public List<Character> CollectedCharacters { get; private set; }
    public Character CurrentCharacter { get; private set; }

    private GameEvent<Character> newCollectedEvent;
    private GameEvent<Character> skillUpgradedEvent;
    private List<int> collectedCharacterIDs;

    public List<Character> GetGameCharacters(int count)
    {
        // Stops at count or at the five fixed IDs, whichever is smaller. An uncollected ID gets a
        // fresh level-1 Character that is not added to the collection.
        List<Character> list = new List<Character>(count);
        var ids = GetGameFixedIDs();
        for (int i = 0; i < count; i++)
        {
            if(i >= ids.Length)
                break;

            var characterID = ids[i];
            var character = (from c in CollectedCharacters where c.ID == characterID select c).FirstOrDefault();
            if(character == null)
            {
                character = new Character(characterID);
            }
            list.Add(character);
        }
        return list;
    }

    public int[] GetGameFixedIDs()
    {
        // Requires CurrentCharacter to be set, since its ID is read below.
        var allCharacters = CharacterDatabase.Instance.GetCharacterInfos();
        string[] colors = new string[] { "blue", "red", "violet", "yellow", "green" };
        List<int> currentCharacterColorIDs = new List<int>();
        Dictionary<string, List<int>> tagCharacters = new Dictionary<string, List<int>>
        {
            {colors[0], new List<int>() },
            {colors[1], new List<int>()},
            {colors[2], new List<int>()},
            {colors[3], new List<int>()},
            {colors[4], new List<int>()}
        };
        foreach (var item in allCharacters.Values)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                // Each character joins only the first color tag it has, checked in the order of
                // colors, and a tag must match exactly.
                if(item.Tags.Contains(colors[i]))
                {
                    tagCharacters[colors[i]].Add(item.ID);
                    // Captures the group list itself, so the later check compares references; the
                    // initial empty list matches no group.
                    if(item.ID == CurrentCharacter.ID)
                        currentCharacterColorIDs = tagCharacters[colors[i]];
                    break;
                }
            }
        }
        // Slot 0 is the current character; each other color puts one random id in the next slot.
        // If the current character has none of the colors, the first four groups fill slots 1 to 4.
        int[] fixedIDs = new int[5];
        int count = 0;
        foreach (var colorIDs in tagCharacters.Values)
        {
            // Example: with the current character tagged red and groups yielded in the order blue,
            // red, violet, yellow, green, blue fills slot 1, red puts the current ID in slot 0,
            // and the rest fill slots 2 to 4.
            if(colorIDs == currentCharacterColorIDs)
                fixedIDs[0] = CurrentCharacter.ID;
            else if(count < fixedIDs.Length - 1)
                fixedIDs[++count] = CustomUtil.RandomValue<int>(colorIDs);
        }

        return fixedIDs;
    }

    public List<Character> GetSkillsMaxCharacters()
    {
        var list = new List<Character>();
        foreach (var item in CollectedCharacters)
        {
            // CharacterStoreDatabase leaves these characters out of box draws.
            if(item.IsMaxSkillLevel)
                list.Add(item);
        }
        return list;
    }

    public void CollectTsums(Dictionary<int, int> tsumCounts)
    {
        // A null map does nothing and skips the flush.
        if (tsumCounts == null)
            return;

        foreach (var item in tsumCounts)
        {
            // Each entry maps a character ID to a Tsum count; uncollected IDs are ignored by
            // CollectTsum below, and one flush follows all of them.
            CollectTsum(item.Key, item.Value);
        }
        Flush();
    }

    public bool IsHasCharacter(Character character)
    {
        // Matches by reference, so a Character built outside the collection with the same ID is
        // not counted.
        return CollectedCharacters.Contains(character);
    }

    private void CollectTsum(int characterID, int count)
    {
        var character = (from c in CollectedCharacters where c.ID == characterID select c).FirstOrDefault();
        if (character == null)
            return;
        character.CollectTsum(count);
    }

    private void Flush()
    {
        KVStorage.Flush();
    }
}
