/*
 * Sets every collider's circle radius to skillValue and sends a context in which blockId and
 * friendBlockId both hold this skill's blockId.
 */
using UnityEngine;

public class WalkingdeadSkill : TsumSkillColliderSelect
{
    protected override void SetConfig()
    {
        foreach (var tsumSkillCollider in tsumSkillColliderArray)
        {
            tsumSkillCollider.SetCircleRadius(skillValue);
        }
    }

    protected override TsumSkillContext SetTsumSkillContext()
    {
        return new TsumSkillContext()
        {
            blockId = blockId,
            friendBlockId = blockId
        };
    }
}
