/*
 * Sizes every skill collider as a box 16 wide and skillValue tall, all using one shared size
 * vector.
 */
using UnityEngine;

public class BooSkill : TsumSkillColliderSelect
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
