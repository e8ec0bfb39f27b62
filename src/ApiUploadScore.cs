/*
 * Posts a score for the given user to level/dataUpload as a JSON object holding only userId and
 * score, e.g. {"userId":"u","score":2020}.
 */
using UnityEngine;

public class ApiUploadScore : BaseAPI
{
    public ApiUploadScore(GameObject gameObject) : base(gameObject)
    {
    }

    public void Request(UserInfo userInfo, int score)
    {
        HttpClientBuilder builder = new HttpClientBuilder().Path("level/dataUpload").Body(ConvertBody(userInfo, score)).ContentType("application/json").Method(HttpMethod.Post);
        SendRequest(builder);
    }

    public static string ConvertBody(UserInfo userInfo, int score)
    {
        var jsonData = new SimpleJSON.JSONObject();
        jsonData.Add("userId", userInfo.Id);
        jsonData.Add("score", score);
        return jsonData.ToString();
    }
}
