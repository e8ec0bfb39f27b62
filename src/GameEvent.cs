/*
 * Generic UnityEvent subclasses for one, two and three arguments, giving concrete event types.
 */
using UnityEngine.Events;

/// <summary>
/// 游戏通用事件类
/// </summary>
public class GameEvent<T> : UnityEvent<T>
{
}

public class GameEvent<T, Y> : UnityEvent<T, Y>
{
}

public class GameEvent<T, Y, Z> : UnityEvent<T, Y, Z>
{
}
