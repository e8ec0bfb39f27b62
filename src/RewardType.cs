/// <summary>
/// No explicit values, so each member's integer follows declaration order from zero.
/// </summary>
public enum RewardType {
    Coin,
    Gem,
    Heart,
    Key,
    BonusScoreTicket,
    BonusCoinTicket,
    BonusTimeTicket,
    BonusBubbleTicket,
    BonusReduceTicket,
    LevelTicket,
    SkillTicket,
    BoxTicket,
}
