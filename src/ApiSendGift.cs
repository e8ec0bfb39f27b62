/*
 * Posts a gift from the logged-in user to a friend at user/sendGift, with the gift type and count
 * in the JSON body.
 */
using UnityEngine;

public class ApiSendGift : BaseAPI
{
    public ApiSendGift(GameObject gameObject) : base(gameObject)
    {
    }

    public void Request(string friendId, int type, int count, string testUserId = "")
    {
        UserInfo userInfo = LoginHelper.GetLoginUserInfo();
        // Without a login it returns silently, with no OnError call. A non-empty testUserId
        // replaces the sender id in the body.
        if (userInfo == null) return;
        HttpClientBuilder builder = new HttpClientBuilder().Path("user/sendGift").Body(ConvertBody(string.IsNullOrEmpty(testUserId) ? userInfo.Id : testUserId, friendId, type, count)).ContentType("application/json").Method(HttpMethod.Post);
        SendRequest(builder);
    }

    public static string ConvertBody(string userId, string friendId, int type, int count)
    {
        var jsonData = new SimpleJSON.JSONObject();
        jsonData.Add("fromUserId", userId);
        jsonData.Add("toUserId", friendId);
        jsonData.Add("giftType", type);
        jsonData.Add("giftCount", count);
        return jsonData.ToString();
    }
}
