/*
 * Each skill collider's circle radius is set to skillValue, the same for all.
 */
using UnityEngine;

public class HankSkill : TsumSkillColliderScan
{
    protected override void SetConfig()
    {
        foreach (var tsumSkillCollider in tsumSkillColliderArray)
        {
            tsumSkillCollider.SetCircleRadius(skillValue);
        }
    }
}
