/*
 * Keeps boolean and integer settings in one dictionary that is read lazily from a tab-separated
 * file. Each getter goes through Values, which reloads when the data folder differs from the one
 * last read. Each setter changes the dictionary, then writes every entry back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Small settings store of its own, kept apart from PlayerPrefs and KVStorage: one
/// "key&lt;TAB&gt;value" line per key in cplayerprefs.txt under persistentDataPath, rewritten on
/// every Set. The file is read again whenever persistentDataPath changes.
/// </summary>
public static class CPlayerPrefs
{
    private const string FileName = "cplayerprefs.txt";

    private static Dictionary<string, string> values;
    private static string loadedFolder;

    public static bool GetBool(string key, bool defaultValue = false)
    {
        string value;
        if (!Values.TryGetValue(key, out value))
            return defaultValue;
        // Only the exact text "1" reads as true; any other stored value, such as "0" or "yes",
        // gives false rather than the default.
        return value == "1";
    }

    public static void SetBool(string key, bool value)
    {
        Set(key, value ? "1" : "0");
    }

    public static int GetInt(string key, int defaultValue)
    {
        string value;
        int result;
        // A stored value that is not an invariant-culture integer, such as "1.5", falls back to
        // defaultValue as if the key were missing.
        if (Values.TryGetValue(key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            return result;
        return defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        Set(key, value.ToString(CultureInfo.InvariantCulture));
    }

    private static Dictionary<string, string> Values
    {
        get
        {
            string folder = Application.persistentDataPath;
            if (values == null || folder != loadedFolder)
            {
                Load(folder);
            }
            return values;
        }
    }

    private static void Load(string folder)
    {
        loadedFolder = folder;
        values = new Dictionary<string, string>();
        string path = Path.Combine(folder, FileName);
        if (!File.Exists(path))
            return;

        foreach (var line in File.ReadAllLines(path))
        {
            int tab = line.IndexOf('\t');
            // tab > 0 skips lines with no tab and lines whose key would be empty. The value keeps
            // everything after the first tab, and a repeated key keeps its last line.
            if (tab > 0)
            {
                values[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }
    }

    private static void Set(string key, string value)
    {
        // Going through Values first makes loadedFolder current before the write. Keys must hold
        // no tab, and neither keys nor values a line break, for the line to read back the same.
        Values[key] = value;
        var lines = new List<string>();
        foreach (var pair in values)
        {
            lines.Add(pair.Key + "\t" + pair.Value);
        }
        Directory.CreateDirectory(loadedFolder);
        File.WriteAllLines(Path.Combine(loadedFolder, FileName), lines);
    }
}
