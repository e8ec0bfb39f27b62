/*
 * Posts the ids of gifts to accept to user/giftReceive as JSON, tagged with the logged-in user's
 * id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ApiGiftCheck : BaseAPI
{
    public ApiGiftCheck(GameObject gameObject): base(gameObject)
    {
    }
    public void Request(List<string> giftList)
    {
        HttpClientBuilder builder = new HttpClientBuilder().Path("user/giftReceive").Body(ConvertBody(giftList)).ContentType("application/json").Method(HttpMethod.Post);
        SendRequest(builder);
    }
    public static string ConvertBody(List<string> giftList)
    {
        UserInfo userInfo = LoginHelper.GetLoginUserInfo();
        var jsonData = new SimpleJSON.JSONObject();
        // Reads the login user directly, so a login must exist before this is called. Each gift id
        // becomes a string in the data array, e.g. ["a","b"] gives
        // {"userId":...,"data":["a","b"]}.
        jsonData.Add("userId", userInfo.Id);
        SimpleJSON.JSONArray jsonGiftArrayData = new SimpleJSON.JSONArray();
        for(int i = 0; i < giftList.Count; i++)
        {
            jsonGiftArrayData.Add(giftList[i]);
        }
            jsonData.Add("data", jsonGiftArrayData);
        return jsonData.ToString();
    }
}
