/*
 * Position-based selection: every position point, or the indexed one, reports with a fresh context
 * from SetTsumSkillContext, and the index must lie within the array.
 */
using UnityEngine;

public class TsumSkillPositionSelect : TsumSkillAnimation
{
    [SerializeField]
    public TsumSkillPosition[] tsumSkillPositionArray;

    public virtual void PositionSelectBlockAll()
    {
        for (int i = 0; i < tsumSkillPositionArray.Length; i++)
        {
            tsumSkillPositionArray[i].SelectBlock(tsumSkillType, SetTsumSkillContext());
        }
    }

    public virtual void PositionSelectBlockIndex(int index)
    {
        tsumSkillPositionArray[index].SelectBlock(tsumSkillType, SetTsumSkillContext());
    }
}
