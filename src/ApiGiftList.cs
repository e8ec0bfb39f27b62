/*
 * Fetches the logged-in user's received gifts from user/giftList and parses them into GiftItem
 * entries. Replies are marked for caching with a one-day expiry, while each Request call sets
 * ForceRequest from its argument.
 */
using System.Collections.Generic;
using UnityEngine;

public class ApiGiftList : BaseAPI
{
    public ApiGiftList(GameObject gameObject) : base(gameObject)
    {
        IsSaveCache = true;
        Expired = 24 * 3600; // 1 days
    }

    public void Request(bool isForceRequest = false)
    {
        // The flag is set before sending, so a value from an earlier call never carries over.
        // Without a login, "No login" goes to OnError and nothing is sent.
        this.ForceRequest = isForceRequest;
        UserInfo userInfo = LoginHelper.GetLoginUserInfo();
        if (userInfo != null)
        {
            HttpClientBuilder builder = new HttpClientBuilder().Path("user/giftList").Param("userId", userInfo != null ? userInfo.Id : "0").Method(HttpMethod.Get);
            SendRequest(builder);
        }
        else
        {
            OnError?.Invoke("No login");
        }
    }

    /// {
    ///    "code": 0,
    ///    "message": "OK",
    ///    "data": {
    ///      "lists": [
    ///      { "profileUrl": "...",
    ///        "giftCount": 2,
    ///        "giftType": 3,
    ///        "userId": "...",
    ///        "userName": "...",
    ///        "giftId": "1",
    ///        "time": 1549007300
    ///      }]
    ///    },
    ///    "timestamp": 1549007366
    ///  }
    /// <param name="data"></param>
    /// <returns></returns>
    public static List<GiftItem> ParseResponse(string data)
    {
        List<GiftItem> result = new List<GiftItem>();
        var jsonRoot = SimpleJSON.JSONNode.Parse(data);
        if (jsonRoot != null)
        {
            var jsonData = jsonRoot["data"];
            if (jsonData != null && jsonData["lists"] != null)
            {
                // Absent data or lists nodes leave the result empty. Otherwise each element maps
                // to one GiftItem, with giftType, giftCount and time read as integers; a time of
                // 1549007300, for example, is stored as that int in Timestamp.
                var jsonLists = jsonData["lists"].AsArray;
                if (jsonLists.Count > 0)
                {
                    for (int i = 0; i < jsonLists.Count; i++)
                    {
                        var item = jsonLists[i];
                        result.Add(new GiftItem()
                        {
                            UserId = item["userId"],
                            UserName = item["userName"],
                            UserPic = item["profileUrl"],
                            GiftId = item["giftId"],
                            GiftType = item["giftType"].AsInt,
                            GiftCount = item["giftCount"].AsInt,
                            Timestamp = item["time"].AsInt
                        });
                    }
                }
            }
        }
        return result;
    }
}
