/// <summary>
/// 棋盘上技能种类
/// </summary>
public enum TsumSkillType {
    /// <summary>
    /// Implicit values 0 to 4; append new skills to keep existing numbers.
    /// </summary>
    Explode,
    GenBubble,
    GenFriend,
    GenMummy,
    GenDolley,
}

/// <summary>
/// 检测类型 
/// </summary>
public enum TsumSkillColliderType {
    Circle,
    Box,
}
