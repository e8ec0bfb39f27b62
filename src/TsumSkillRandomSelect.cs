/*
 * Requests random blocks through GameEvents.AddRandomBlockEvent, with the count from
 * GetRandomCount and a fresh context. The index is used only to choose the count, and this base
 * version ignores it.
 */
using UnityEngine;

public class TsumSkillRandomSelect : TsumSkillAnimation
{
    /// <summary>
    /// 取得亂數數量.
    /// </summary>
    /// <param name="index">-1為全場亂數 反之為指定方塊附近</param>
    /// <returns></returns>
    protected virtual int GetRandomCount(int index = -1)
    {
        // The integer overload of Random.Range excludes its upper bound, so this returns 10, 11 or
        // 12.
        return Random.Range(10, 13);
    }

    public void RandomSelectBlockAll()
    {
        GameEvents.AddRandomBlockEvent.Invoke(GetRandomCount(), tsumSkillType, SetTsumSkillContext());
    }

    public void RandomSelectBlockIndex(int index)
    {
        GameEvents.AddRandomBlockEvent.Invoke(GetRandomCount(index), tsumSkillType, SetTsumSkillContext());
    }
}
