/// <summary>
/// Mail gift types. The numbers are the ones GiftCell switches on; 1 is a friend's heart, sent by
/// the server as a plain number.
/// </summary>
public enum GiftType
{
    LevelTicket = 2,
    SkillTicket = 3,
    ScoreTicket = 4,
    CoinTicket = 5,
    TimeTicket = 6,
    BubbleTicket = 7,
    ReduceTicket = 8,
    NormalChestTicket = 9,
    PremiumChestTicket = 10,
}
