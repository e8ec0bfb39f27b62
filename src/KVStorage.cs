using System;
using System.Collections.Generic;
using System.Linq;
using PreviewLabs;

/// <summary>
/// Static wrapper over PreviewLabs.PlayerPrefs; every read and write here goes through that
/// encrypted store rather than UnityEngine.PlayerPrefs.
/// </summary>
public static class KVStorage
{
    /// <summary>
    /// Runs before the first member access, so no value is ever read or written before encryption
    /// is switched on.
    /// </summary>
    static KVStorage()
    {
        PlayerPrefs.EnableEncryption(true);
    }
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
    
    /// <summary>
    /// Writes pending values to disk; callers that must survive a crash or kill should call this
    /// after their writes.
    /// </summary>
    public static void Flush()
    {
        PlayerPrefs.Flush();
    }
    
    /// <summary>
    /// 保存int数组
    /// </summary>
    /// <param name="key"></param>
    /// <param name="numbers"></param>
    public static void SetIntList(string key, List<int> numbers)
    {
        // A null list throws here; an empty list stores "" which reads back as an empty list, not
        // null.
        var data = string.Join(",", numbers);
        
        PlayerPrefs.SetString(key, data);
    }

    /// <summary>
    /// Returns null only when the key is absent; a non-numeric entry makes int.Parse throw
    /// FormatException.
    /// </summary>
    public static List<int> GetIntList(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return null;
        }

        // RemoveEmptyEntries drops blanks, so "1,,2" reads back as [1, 2].
        return PlayerPrefs.GetString(key).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
    }
    
    /// <summary>
    /// 保存bool值
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetBool(key, value);
    }

    /// <summary>
    /// 获取bool值
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetBool(key);
    }
    
    /// <summary>
    /// 保存int值
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    /// <summary>
    /// 获取int值，没有记录返回0
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    /// <summary>
    /// 获取int值
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue">不存在记录时的默认值</param>
    /// <returns></returns>
    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    /// <summary>
    /// 保存浮点值
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    /// <summary>
    /// 获取浮点值，没记录的时候返回0
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static float GetFloat(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }

    /// <summary>
    /// 保存字符串
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// 获取数据，没记录的时候返回""
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }
}
