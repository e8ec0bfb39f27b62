/// <summary>
/// 宝箱类型
/// </summary>
public enum BoxType
{
    /// <summary>
    /// Implicit values follow order: Normal 0, Premium 1, Select 2.
    /// </summary>
    Normal,//普通宝箱
    Premium,//高级宝箱
    Select,
}
