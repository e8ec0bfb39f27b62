/*
 * One-shot selection: ColliderSelectBlockAll runs SelectBlock on every collider and
 * ColliderSelectBlockIndex on one, each with a fresh context. The index must lie within the array.
 */
using UnityEngine;

public class TsumSkillColliderSelect : TsumSkillAnimation
{
    [SerializeField]
    public TsumSkillCollider[] tsumSkillColliderArray;

    public virtual void ColliderSelectBlockAll()
    {
        for (int i = 0; i < tsumSkillColliderArray.Length; i++)
        {
            tsumSkillColliderArray[i].SelectBlock(tsumSkillType, SetTsumSkillContext());
        }
    }

    public virtual void ColliderSelectBlockIndex(int index)
    {
        tsumSkillColliderArray[index].SelectBlock(tsumSkillType, SetTsumSkillContext());
    }
}
