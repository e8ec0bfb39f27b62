/*
 * Logs a user in by posting their identity, taken from UserInfo, to user/login as JSON.
 */
using UnityEngine;

public class ApiUserLogin :BaseAPI
{
    public ApiUserLogin(GameObject gameObject) : base(gameObject)
    {
    }

    public void Request(UserInfo userInfo)
    {
        HttpClientBuilder builder = new HttpClientBuilder().Method(HttpMethod.Post).Path("user/login").Body(ConvertBody(userInfo)).ContentType("application/json");
        SendRequest(builder);
    }
    /// <summary>
    /// {"uniqId":9999, "authType":0, "firstName":"", "lastName":"", "profileUrl":"https://profile.example/photo", "email":"profile@mail.example"}
    /// </summary>
    /// <param name="userInfo"></param>
    /// <returns></returns>
    public static string ConvertBody(UserInfo userInfo)
    {
        var jsonData = new SimpleJSON.JSONObject();
        jsonData.Add("authType", (int)userInfo.AuthType);
        // Guest logins send only authType. Every other auth type also sends the third-party id,
        // first and last names, picture URL and email. The full body is written to the Unity log
        // before it is returned.
        if (userInfo.AuthType != AuthType.Guest)
        {
            jsonData.Add("uniqId", userInfo.ThirdPartyUserId);
            jsonData.Add("firstName", userInfo.FirstName);
            jsonData.Add("lastName", userInfo.LastName);
            jsonData.Add("profileUrl", userInfo.Picture);
            jsonData.Add("email", userInfo.Email);
        }
        Debug.Log("Upload body:" + jsonData.ToString());
        return jsonData.ToString();
    }
}
