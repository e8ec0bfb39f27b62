/// <summary>
/// Explicit values pin each member's integer, so reordering members keeps them.
/// </summary>
public enum ParticleMoveType
{
    LeftUp = 0,
    LeftUpSmall = 1,
    RightUpSmall = 2,
    Circle = 3,
    径左下方直线移动 = 4,
    径右下方直线移动 = 5,
}
