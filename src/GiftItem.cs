/*
 * Plain data for one gift, with a converter to JSON.
 */
using System;
using SimpleJSON;

public class GiftItem
{
    public String UserId { get; set; }
    public String UserName { get; set; }
    public String UserPic { get; set; }
    public String GiftId { get; set; }
    public int GiftType { get; set; }
    public int GiftCount { get; set; }
    public int Timestamp { get; set; }

    /// <summary>
    /// Writes only the id, type and count, under the keys CheckLocalGiftSuccess reads back; the
    /// user fields and the timestamp are dropped.
    /// </summary>
    public static JSONObject ConvertToJson(GiftItem giftItem)
    {
        JSONObject jsonObject = new JSONObject();
        jsonObject.Add("gift_id", giftItem.GiftId);
        jsonObject.Add("gift_type", giftItem.GiftType);
        jsonObject.Add("gift_count", giftItem.GiftCount);
        return jsonObject;
    }
}
