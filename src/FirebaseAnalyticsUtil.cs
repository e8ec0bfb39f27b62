//firebase上传，不需要提审
public static class FirebaseAnalyticsUtil
{
    /// <summary>
    /// Forwards a caller-built JSON payload unchanged, without the level field that
    /// RecordUserBehavior adds.
    /// </summary>
    public static void SendEvent(string eventName, string json)
    {
        PlatformUtils.ReportEventByFireBase(eventName, json);
    }

    public static void RecordUserBehavior(string eventOrFormat, params object[] args)
    {
        // Formats only when arguments are given, so ("BonusItems_{0}", "coin") gives
        // "BonusItems_coin" and a bare name is passed through as it is.
        string eventName = args.Length > 0 ? string.Format(eventOrFormat, args) : eventOrFormat;
        SimpleJSON.JSONObject jSONObject = new SimpleJSON.JSONObject();
        jSONObject.Add("info", string.Format("{0}", AccountRecord.Instance.LevelOrder));
        PlatformUtils.ReportEventByFireBase(eventName, jSONObject.ToString());
    }
}
