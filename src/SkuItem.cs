/*
 * A store item read from one JSON SKU entry: its id, price text and diamond counts. TotalCount is
 * read from its own field, not computed from base plus bonus, and is the amount a purchase
 * credits.
 */
using UnityEngine;
using SimpleJSON;

public class SkuItem
{
    public string Sku { get; private set; }
    public string Price { get; private set; }
    public int TotalCount { get; private set; }
    public int BaseCount { get; private set; }
    public int BonusCount { get; private set; }

    public static SkuItem Parse(JSONNode jsonNode)
    {
        return new SkuItem
        {
            Sku = jsonNode["sku"],
            Price = jsonNode["price"],
            TotalCount = jsonNode["total"].AsInt,
            BaseCount = jsonNode["base"].AsInt,
            BonusCount = jsonNode["bonus"].AsInt
        };
    }
}
