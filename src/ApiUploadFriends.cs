/*
 * Uploads a user's friend identifiers to user/friendUpload as JSON, tagged with the user's id and
 * their auth type as an integer.
 */
using System.Collections.Generic;
using UnityEngine;

public class ApiUploadFriends : BaseAPI
{
    public ApiUploadFriends(GameObject gameObject) : base(gameObject)
    {
    }

    public void Request(UserInfo userInfo, List<string> emails)
    {
        HttpClientBuilder builder = new HttpClientBuilder().Path("user/friendUpload").Body(ConvertBody(userInfo, emails)).ContentType("application/json").Method(HttpMethod.Post);
        SendRequest(builder);
    }

    /// <summary>
    /// {
    ///  "userId": "...",
    ///  "authType": 0,
    ///  "data":[
    ///    {"uniqId":"2312312"}   
    ///    ]
    /// }
    /// </summary>
    /// <returns></returns>
    public static string ConvertBody(UserInfo userInfo, List<string> friends)
    {
        var rootJson = new SimpleJSON.JSONObject();
        rootJson.Add("userId", userInfo.Id);
        rootJson.Add("authType", (int)userInfo.AuthType);
        var friendsJson = new SimpleJSON.JSONArray();
        // Each friend string is wrapped in its own object, so ["x","y"] becomes
        // [{"uniqId":"x"},{"uniqId":"y"}]. An empty list yields an empty data array.
        foreach (string friend in friends)
        {
            var friendJson = new SimpleJSON.JSONObject();
            friendJson.Add("uniqId", friend);
            friendsJson.Add(friendJson);
        }
        rootJson.Add("data", friendsJson);

        return rootJson.ToString();
    }

    //temp method for testing
    public static List<string> GetTestFriends(string mine)
    {
        List<string> friends = new List<string>();
        friends.Add("100000000000001");
        friends.Add("100000000000002");
        friends.Add("100000000000003");
        friends.Add("100000000000004");

        // Removes the caller's own id when it is one of the four fixed ids. Otherwise the list
        // comes back unchanged in the editor and as null elsewhere, so callers must handle null.
        if (friends.Contains(mine))
        {
            friends.Remove(mine);
        }
        else if(!UnityUtil.IsEditor())
        {
            return null;
        }
        return friends;
    }
}
