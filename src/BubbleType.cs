/// <summary>
/// 泡泡种类
/// </summary>
public enum BubbleType
{
    Normal = 0,
    Time = 1,
    Exp = 2,
    Coin = 3,
    Score = 4,
    /// <summary>
    /// TotalCount takes 5, the count of kinds above, so it must stay last.
    /// </summary>
    TotalCount,
}
