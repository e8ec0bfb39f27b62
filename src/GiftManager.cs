/*
 * Remembers, per user id, the Unix time a heart was last sent, and allows a new send only after
 * more than TimeLimit seconds. The records live in a dictionary that the lazily created instance
 * loads from PlayerPrefs and that SaveSendHeartTime writes back as a JSON array of objects with
 * "i" holding the id and "t" the time.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Utils;

public class GiftManager
{
    /// <summary>
    /// 限制时间 1小时 = 60分钟=3600秒
    /// </summary>
    public const int TimeLimit = 3600;

    private static GiftManager instance;

    public static GiftManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GiftManager();
            }
            return instance;
        }
    }
    public Dictionary<string, int> SendTimeDic = new Dictionary<string, int>();

    public const string PrefsKey = "heart_send_dic";

    private GiftManager()
    {
        GetSendTime();
    }

    /// <summary>
    /// 获得心愿发送记录
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, int> GetSendTime()
    {
        // When nothing is stored, the current dictionary is kept and returned unchanged.
        string json = PlayerPrefs.GetString(PrefsKey, null);
        if (!string.IsNullOrEmpty(json))
        {
            SendTimeDic = Parse(json);
        }
        return SendTimeDic;
    }

    public void SaveSendHeartTime(string userId)
    {
        int now = TimeUtil.GetCurrentUnixTimeStamp();
        // Removing first turns this into an overwrite, so only the latest send time per user is
        // kept.
        if (SendTimeDic.ContainsKey(userId))
        {
            SendTimeDic.Remove(userId);
        }
        SendTimeDic.Add(userId, now);

        PlayerPrefs.SetString(PrefsKey, ConvertToJson());
    }

    /// <summary>
    /// 距离下次可以赠送心愿
    /// </summary>
    /// <param name="userId"></param>
    /// <returns></returns>
    public bool CanSendHeart(string userId)
    {
        bool hasSendTime = SendTimeDic.ContainsKey(userId);
        // Strictly greater: for a send at 1000 the check fails at 4600 (difference 3600) and
        // passes from 4601.
        return !hasSendTime || (hasSendTime && TimeUtil.GetCurrentUnixTimeStamp() - SendTimeDic[userId] > TimeLimit);
    }

    private string ConvertToJson()
    {
        JSONArray jsonArray = new JSONArray();
        foreach (var item in SendTimeDic)
        {
            JSONNode jsonNode = new JSONObject();
            jsonNode.Add("i", item.Key);
            jsonNode.Add("t", item.Value);
            jsonArray.Add(jsonNode);
        }

        return jsonArray.ToString();
    }
    private Dictionary<string, int> Parse(string jsonStr)
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();
        JSONArray jsonArray = JSONNode.Parse(jsonStr).AsArray;
        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONObject node = jsonArray[i].AsObject;
            // Dictionary.Add throws on a repeated id; data written by ConvertToJson has unique ids
            // because it comes from a dictionary.
            dic.Add(node["i"], node["t"]);
        }
        return dic;
    }
}
