/*
 * A file-based string cache under persistentDataPath/HttpCache. Each key is written to its own
 * file, and an index file maps keys to expiry Unix timestamps. The lazy singleton's constructor
 * loads the index once, and every save rewrites it in full. Reads return null for keys that are
 * missing or past expiry. When the index holds more than MAX_CACHE_FILE entries, the entry
 * expiring soonest is evicted before a new save.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class SimpleCache
{
    private static SimpleCache instance;
    public static SimpleCache Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SimpleCache();
            }
            return instance;
        }
    }
    /// <summary>
    /// 2592000 seconds is 30 days (30 × 86400).
    /// </summary>
    public const int DEFAULT_CACHE_TIME = 2592000;
    public const string DIR = "HttpCache";
    public const string CACHE_FILE_DIC = "dic";
    public const int MAX_CACHE_FILE = 1000;

    private Dictionary<string, int> cacheFileDic = new Dictionary<string, int>();

    private bool isSaved = false;

    private SimpleCache()
    {
        var dicFile = new FileInfo(GetDicFile());
        if (dicFile.Exists)
        {
            JSONNode cacheJsonNode = JSONNode.LoadFromFile(dicFile.FullName)["caches"];
            if (cacheJsonNode != null)
            {
                foreach (var item in cacheJsonNode.AsObject)
                {
                    // Each value is the expiry timestamp, converted to int through SimpleJSON's
                    // implicit conversion.
                    cacheFileDic.Add(item.Key, item.Value);
                }
            }
        }
    }

    private static string GetDicFile()
    {
        return Application.persistentDataPath + "/HttpCache/" + CACHE_FILE_DIC;
    }

    public static string GetCacheFile(string key)
    {
        return Application.persistentDataPath + "/HttpCache/" + GetCacheFileName(key);
    }

    public static string GetCacheFileName(string key)
    {
        // Base64 of the UTF-8 key, so the same key always maps to the same file name; '/' becomes
        // '_' so the name stays inside the cache folder.
        return Convert.ToBase64String((Encoding.UTF8.GetBytes(key))).Replace('/', '_');
    }

    /// <summary>
    /// Writes the data file first and then rewrites the whole index from cacheFileDic, so the new
    /// key must already be in cacheFileDic.
    /// </summary>
    void Save(string key, string data)
    {
        {
            WriteString(GetCacheFile(key), data);
            JSONNode json = new JSONObject();
            JSONNode cacheJsonNode = new JSONObject();
            foreach (var keyVal in cacheFileDic)
            {
                cacheJsonNode.Add(keyVal.Key, keyVal.Value);
            }
            json.Add("caches", cacheJsonNode);
            json.SaveToFile(GetDicFile());
        }
    }

    public void SaveCache(string key, string data)
    {   //Default cache enpire time is 30 days
        SaveCache(key, data, DEFAULT_CACHE_TIME);
    }

    public void SaveCache(string key, string data, int expired)
    {
        isSaved = false;

        // Eviction runs before the key is added and removes at most one entry per save, so the
        // index can hold MAX_CACHE_FILE + 1 entries.
        LruClear();

        if (cacheFileDic.ContainsKey(key))
        {
            cacheFileDic.Remove(key);
        }
        // Example: saving at timestamp 1000 with the default gives an expiry of 1000 + 2592000 =
        // 2593000.
        cacheFileDic.Add(key, Utils.TimeUtil.GetCurrentUnixTimeStamp() + expired);
        Save(key, data);

        isSaved = true;
    }

    public string ReadCache(string key)
    {
        if (isCacheExpiredOrNotExit(key))
        {
            Debug.Log("Cache is expired or not exit!");
            return null;
        }
        var filePath = GetCacheFile(key);
        return ReadString(filePath);
    }

    public bool isCacheExpiredOrNotExit(string key)
    {
        if (!cacheFileDic.ContainsKey(key))
        {
            return true;
        }
        var expiredTimeStamp = cacheFileDic[key];
        // A read exactly at the expiry timestamp still succeeds; only later times count as
        // expired.
        return Utils.TimeUtil.GetCurrentUnixTimeStamp() > expiredTimeStamp;
    }

    public bool ClearCache(string key)
    {
        // Remove ignores a missing key, and FileInfo.Delete does nothing when the file is absent.
        // The index file is not rewritten here, so the removal reaches disk only with the next
        // SaveCache.
        cacheFileDic.Remove(key);
        var cacheFile = new FileInfo(GetCacheFile(key));
        cacheFile.Delete();
        return true;
    }

    void LruClear()
    {
        if (cacheFileDic.Count > MAX_CACHE_FILE)
        {
            // The entry with the smallest expiry is evicted; among equal expiries, the
            // dictionary's enumeration order decides.
            var key = cacheFileDic.OrderBy(x => x.Value).First().Key;
            cacheFileDic.Remove(key);
            var cacheFile = new FileInfo(GetCacheFile(key));
            cacheFile.Delete();
        }
    }

    void WriteString(string path, string data)
    {
        // Creates the HttpCache folder on first write, before Save writes the index file into it.
        var directory = new DirectoryInfo(Application.persistentDataPath + "/" + DIR);
        if (!directory.Exists)
        {
            directory.Create();
        }
        StreamWriter writer = new StreamWriter(path, false);
        // WriteLine appends a line terminator, so ReadCache returns the stored data followed by
        // that newline.
        writer.WriteLine(data);
        writer.Close();
    }

    string ReadString(string path)
    {
        FileInfo fileInfo = new FileInfo(path);
        if (!fileInfo.Exists)
        {
            return null;
        }
        var sr = new StreamReader(path);
        var fileContents = sr.ReadToEnd();
        sr.Close();

        Debug.Log(fileContents);
        return fileContents;
    }
}
