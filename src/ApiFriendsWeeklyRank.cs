/*
 * Fetches the logged-in player's weekly friend ranking from the level/weekHot endpoint and turns
 * the JSON reply into FriendItem entries. Request builds a GET carrying the user's id and passes
 * it to the BaseAPI send path. When no user is logged in, it reports "No login" through OnError
 * instead of sending. GetMyScoreItem builds the local player's own row from AccountRecord.
 * ClearCache rebuilds the same path and userId parameter that Request sends.
 */
using System.Collections.Generic;
using UnityEngine;

public class ApiFriendsWeeklyRank : BaseAPI
{
    public ApiFriendsWeeklyRank(GameObject gameObject) : base(gameObject)
    {
        // ForceRequest is fixed to true for the life of this instance, unlike ApiGiftList, which
        // sets it on each call.
        IsSaveCache = true;
        Expired = 24 * 3600; // 1 days
        ForceRequest = true;
    }

    public void Request()
    {
        UserInfo userInfo = LoginHelper.GetLoginUserInfo();
        if (userInfo != null)
        {
            HttpClientBuilder builder = new HttpClientBuilder().Path("level/weekHot").Param("userId", userInfo != null ? userInfo.Id : "0").Method(HttpMethod.Get);
            SendRequest(builder);
        }
        else
        {
            OnError?.Invoke("No login");
        }
    }

    /// <summary>
    /// {
    ///    "code": 0,
    ///    "message": "OK",
    ///    "data": {
    ///      "lists": [{
    ///        "profileUrl": "...",
    ///        "score": 2020,
    ///        "userId": "...",
    ///        "userName": "..."
    ///      }]
    ///    },
    ///    "timestamp": 1549002882
    /// }
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static List<FriendItem> ParseResponse(string data)
    {
        TestUserNames();
        List<FriendItem> result = new List<FriendItem>();
        var jsonRoot = SimpleJSON.JSONNode.Parse(data);
        // Missing data or lists nodes leave the result as an empty list; otherwise each array
        // element becomes one FriendItem, in the order the server sent them.
        if (jsonRoot != null)
        {
            var jsonData = jsonRoot["data"];
            if (jsonData != null && jsonData["lists"] != null)
            {
                var jsonLists = jsonData["lists"].AsArray;
                if (jsonLists.Count > 0)
                {
                    for (int i = 0; i < jsonLists.Count; i++)
                    {
                        var item = jsonLists[i];
                        result.Add(new FriendItem()
                        {
                            Id = item["userId"],
                            Name = item["userName"],
                            Pic = item["profileUrl"],
                            MaxScoreThisWeek = item["score"]
                        });
                    }
                }
            }
        }

        return result;
    }

    public static FriendItem GetMyScoreItem()
    {
        int maxScore = AccountRecord.Instance.MaxScore;
        UserInfo userInfo = LoginHelper.GetLoginUserInfo();
        FriendItem item = null;
        // The row is always named "You". Without a login it gets id "0" and no picture, but it
        // still carries the AccountRecord max score.
        if (userInfo != null)
        {
            item = new FriendItem() { Id = userInfo.Id, Name = "You", Pic = userInfo.Picture, MaxScoreThisWeek = maxScore };
        }
        else
        {
            item = new FriendItem() { Id = "0", Name = "You", MaxScoreThisWeek = maxScore };
        }

        return item;
    }

    public void ClearCache()
    {
        UserInfo userInfo = LoginHelper.GetLoginUserInfo();
        if (userInfo != null)
        {
            HttpClientBuilder builder = new HttpClientBuilder().Path("level/weekHot").Param("userId", userInfo.Id);
            ClearCache(builder);
        }
    }

    /// <summary>
    /// Builds a new six-name array on every call.
    /// </summary>
    public static string[] TestUserNames()
    {
        return new string[] { "Kevin", "Paladin", "Andy", "Vicky", "Friend 1", "Friend 2" };
    }
}
