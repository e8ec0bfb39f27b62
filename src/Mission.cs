/*
 * Holds one mission read from the missions config: its id, name and ordered cards, each card built
 * by MissionCard.Parse in array order.
 */
using UnityEngine;
using SimpleJSON;

public class Mission
{
    public int ID { get; set; }
    public string Name { get; set; }
    public long StartTimestamp { get; set; }
    public long EndTimestamp { get; set; }
    public MissionCard[] MissionCards { get; set; }

    public static Mission Parse(JSONNode jsonNode)
    {
        JSONArray cardJsonArray = jsonNode["cards"].AsArray;
        MissionCard[] cards = new MissionCard[cardJsonArray.Count];
        for (int i = 0; i < cardJsonArray.Count; i++)
        {
            cards[i] = MissionCard.Parse(cardJsonArray[i]);
        }

        // Parse never sets StartTimestamp or EndTimestamp, so both stay 0.
        Mission mission = new Mission
        {
            ID = jsonNode["id"].AsInt,
            Name = jsonNode["name"],
            MissionCards = cards
        };

        return mission;
    }
}
