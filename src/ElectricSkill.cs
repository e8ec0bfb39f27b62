/*
 * Every skill collider becomes a box 16 wide and skillValue tall, sharing one size vector.
 */
using UnityEngine;

public class ElectricSkill : TsumSkillColliderSelect
{
    protected override void SetConfig()
    {
        Vector2 size = new Vector2(16, skillValue);
        foreach (var tsumSkillCollider in tsumSkillColliderArray)
        {
            tsumSkillCollider.SetBoxSize(size);
        }
    }
}
