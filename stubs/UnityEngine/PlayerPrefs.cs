// Stand-in for Unity's UnityEngine.PlayerPrefs: typed key/value preferences kept in unity_prefs.txt under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly PrefsStore store = new PrefsStore("unity_prefs.txt");

        public static int GetInt(string key)
        {
            return store.Get(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return store.Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            store.Set(key, value);
            // Every setter, DeleteKey and DeleteAll rewrite the whole file at once here, whereas
            // Unity keeps changes in memory until Save is called or the application quits.
            store.Save();
        }

        public static float GetFloat(string key)
        {
            return store.Get(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return store.Get(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            store.Set(key, value);
            store.Save();
        }

        public static string GetString(string key)
        {
            return store.Get(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return store.Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            store.Set(key, value ?? "");
            store.Save();
        }

        public static bool HasKey(string key)
        {
            return store.HasKey(key);
        }

        public static void DeleteKey(string key)
        {
            store.Delete(key);
            store.Save();
        }

        public static void DeleteAll()
        {
            store.Clear();
            store.Save();
        }

        public static void Save()
        {
            store.Save();
        }
    }

    /// <summary>
    /// One preferences file under Application.persistentDataPath. It is read on first use and read
    /// again whenever persistentDataPath names another folder; Save writes every entry. A value of
    /// another type than the one asked for reads as the default.
    /// </summary>
    internal class PrefsStore
    {
        private readonly string fileName;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private bool loaded;
        private string loadedFolder;

        public PrefsStore(string fileName)
        {
            this.fileName = fileName;
        }

        public T Get<T>(string key, T defaultValue)
        {
            EnsureLoaded();
            object value;
            if (values.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }
            return defaultValue;
        }

        public void Set(string key, object value)
        {
            EnsureLoaded();
            values[key] = value;
        }

        public bool HasKey(string key)
        {
            EnsureLoaded();
            return values.ContainsKey(key);
        }

        public void Delete(string key)
        {
            EnsureLoaded();
            values.Remove(key);
        }

        public void Clear()
        {
            EnsureLoaded();
            values.Clear();
        }

        public void Save()
        {
            EnsureLoaded();
            if (string.IsNullOrEmpty(loadedFolder))
            {
                return;
            }
            var sb = new StringBuilder();
            foreach (var pair in values)
            {
                string type;
                string text;
                if (pair.Value is int)
                {
                    type = "i";
                    text = ((int)pair.Value).ToString(CultureInfo.InvariantCulture);
                }
                else if (pair.Value is float)
                {
                    type = "f";
                    text = ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture);
                }
                else if (pair.Value is bool)
                {
                    type = "b";
                    text = (bool)pair.Value ? "1" : "0";
                }
                else
                {
                    type = "s";
                    text = (string)pair.Value;
                }
                sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
            }
            Directory.CreateDirectory(loadedFolder);
            File.WriteAllText(Path.Combine(loadedFolder, fileName), sb.ToString(), new UTF8Encoding(false));
        }

        private void EnsureLoaded()
        {
            string folder = Application.persistentDataPath;
            if (loaded && folder == loadedFolder)
            {
                return;
            }
            loaded = true;
            loadedFolder = folder;
            values.Clear();
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }
            string path = Path.Combine(folder, fileName);
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string text = Unescape(parts[2]);
                switch (parts[0])
                {
                    case "i":
                        values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case "f":
                        values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case "b":
                        values[key] = text == "1";
                        break;
                    default:
                        values[key] = text;
                        break;
                }
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    i++;
                    switch (s[i])
                    {
                        case 't':
                            sb.Append('\t');
                            break;
                        case 'n':
                            sb.Append('\n');
                            break;
                        case 'r':
                            sb.Append('\r');
                            break;
                        default:
                            sb.Append(s[i]);
                            break;
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
