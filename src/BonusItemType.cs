/// <summary>
/// 道具类型
/// 分数 金币 时间 泡泡 缩小
/// </summary>
public enum BonusItemType
{
    /// <summary>
    /// Implicit values 0 to 4 follow declaration order; reordering changes the numbers.
    /// </summary>
    Score,
    Coin,
    Time,
    Bubble,
    Reduce,
}
