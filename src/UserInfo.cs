/*
 * Account profile with conversions to and from JSON using snake_case keys. Parse returns null for
 * null or empty input and otherwise reads every field, with auth_type read as an integer.
 * ConvertToJson writes the same keys back and turns null strings into empty ones, so every key is
 * present.
 */
using System;
using SimpleJSON;

public class UserInfo
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Picture { get; set; }
    public string Token { get; set; }
    public AuthType AuthType { get; set; }
    public string ThirdPartyUserId { get; set; }
    public string Email { get; set; }

    public static UserInfo Parse(string jsonStr)
    {
        if (String.IsNullOrEmpty(jsonStr))
        {
            return null;
        }

        JSONNode jsonNode = JSONNode.Parse(jsonStr);
        UserInfo userInfo = new UserInfo
        {
            Id = jsonNode["id"],
            Name = jsonNode["name"],
            FirstName = jsonNode["first_name"],
            LastName = jsonNode["last_name"],
            Picture = jsonNode["picture"],
            Token = jsonNode["token"],
            AuthType = (AuthType)jsonNode["auth_type"].AsInt,
            ThirdPartyUserId = jsonNode["third_party_user_id"],
            Email = jsonNode["email"]
        };

        return userInfo;
    }

    public static JSONNode ConvertToJson(UserInfo userInfo)
    {
        JSONObject jsonObject = new JSONObject();
        jsonObject.Add("id", GetNotNullValue(userInfo.Id));
        jsonObject.Add("name", GetNotNullValue(userInfo.Name));
        jsonObject.Add("first_name", GetNotNullValue(userInfo.FirstName));
        jsonObject.Add("last_name", GetNotNullValue(userInfo.LastName));
        jsonObject.Add("picture", GetNotNullValue(userInfo.Picture));
        jsonObject.Add("token", GetNotNullValue(userInfo.Token));
        // Written as an integer to match how Parse reads it.
        jsonObject.Add("auth_type", (int)userInfo.AuthType);
        jsonObject.Add("third_party_user_id", GetNotNullValue(userInfo.ThirdPartyUserId));
        jsonObject.Add("email", GetNotNullValue(userInfo.Email));

        return jsonObject;
    }

    /// <summary>
    /// Both null and empty become "", so a round trip does not tell them apart.
    /// </summary>
    public static string GetNotNullValue(string value)
    {
        if (!String.IsNullOrEmpty(value))
        {
            return value;
        }

        return "";
    }
}
