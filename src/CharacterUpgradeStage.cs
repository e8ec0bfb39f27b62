/*
 * Holds one upgrade stage read from JSON: the level the stage sits at and its coin amount, both
 * parsed as integers.
 */
using SimpleJSON;

public class CharacterUpgradeStage
{
    public int Level { get; private set; }
    public int Coins { get; private set; }

    public static CharacterUpgradeStage Parse(JSONNode jsonNode)
    {
        return new CharacterUpgradeStage
        {
            Level = jsonNode["level"].AsInt,
            Coins = jsonNode["coins"].AsInt
        };
    }
}
