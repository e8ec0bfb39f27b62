/// <summary>
/// 目标类型
/// </summary>
public enum LevelTargetType
{
    UseSkill,
    StartFever,
    GetCombo,
    GetChain,
    GetCoin,
    GetScore,
    GetExp,
    ClearPet,
    ClearBigPet,
    ClearBubble
}

/// <summary>
/// 任务类型
/// </summary>
public enum MissionType
{
    UseSkill,       //使用技能
    StartFever,     //连击到FeverLv 
    GetCombo,       //combo
    GetChain,       //单次消除加成
    GetCoins,       //金币
    GetScore,       //分数
    GetExp,         //经验
    ClearTsum,      //清除目标
    /// <summary>
    /// ClearMyTsum takes 8, so from here values stop matching LevelTargetType; casting between them
    /// shifts by one.
    /// </summary>
    ClearMyTsum,    //'宠物屋'消除目标
    ClearBigTsum,   //'大宠物'消除目标
    ClearBubble     //消除泡沫
}
