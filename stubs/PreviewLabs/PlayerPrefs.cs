// Stand-in for PreviewLabs.PlayerPrefs: typed preferences held in memory and written to previewlabs_prefs.txt under Application.persistentDataPath by Flush.
using UnityEngine;

namespace PreviewLabs
{
    public static class PlayerPrefs
    {
        private static readonly PrefsStore store = new PrefsStore("previewlabs_prefs.txt");

        private static bool encryptionEnabled;

        /// <summary>
        /// Only records the setting; values are stored as plain text.
        /// </summary>
        public static void EnableEncryption(bool enabled)
        {
            encryptionEnabled = enabled;
        }

        public static bool HasKey(string key)
        {
            return store.HasKey(key);
        }

        public static void DeleteKey(string key)
        {
            store.Delete(key);
        }

        public static void Flush()
        {
            store.Save();
        }

        public static bool GetBool(string key)
        {
            return store.Get(key, false);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            return store.Get(key, defaultValue);
        }

        public static void SetBool(string key, bool value)
        {
            store.Set(key, value);
        }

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
        }
    }
}
