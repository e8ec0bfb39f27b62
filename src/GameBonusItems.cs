/*
 * Holds one flag per bonus item a player brings into a round. SetBonusItem switches on the flag
 * for the given type, and nothing here switches a flag off, so duplicate calls change nothing.
 */
using PublicSDK;

public class GameBonusItems
{
    public bool HasScoreBonus { get; set; }

    public bool HasCoinBonus { get; set; } 

    public bool HasTimeBonus { get; set; }

    public bool HasBubbleBonus { get; set;}
    public bool HasReduceBonus { get; set; } 
    public bool HasExpBonus { get; set; }
    /// <summary>
    /// No case sets HasExpBonus, and a type with no matching case falls through to default without
    /// changing any flag.
    /// </summary>
    public void SetBonusItem(BonusItemType type)
    {
        switch (type)
        {
            case BonusItemType.Score:
                HasScoreBonus = true;
                break;
            case BonusItemType.Coin:
                HasCoinBonus = true;
                break;
            case BonusItemType.Time:
                HasTimeBonus=true;
                break;
            case BonusItemType.Bubble:
                HasBubbleBonus=true;
                break;
            case BonusItemType.Reduce:
                HasReduceBonus=true;
                break;
            default: break;
        }
    }
}
