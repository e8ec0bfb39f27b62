/*
 * Builds a bonus item from a JSON node, reading type and cost as integers and text and detail as
 * strings.
 */
using UnityEngine;

using SimpleJSON;

public class BonusItem
{
    public BonusItemType ItemType { get; set; }
    public int Cost { get; set; }
    public string Text { get; set; }
    public string Detail { get; set; }

    public static BonusItem Create(JSONNode jsonNode)
    {
        // Missing or non-numeric values read as 0 through AsInt.
        var type = jsonNode["type"].AsInt;
        var cost = jsonNode["cost"].AsInt;
        var text = (string)jsonNode["text"];
        var detail = (string)jsonNode["detail"];

        return new BonusItem
        {
            ItemType = (BonusItemType)type,
            Cost = cost,
            Text = text,
            Detail = detail
        };
    }
}
