/*
 * Every collider in tsumSkillColliderArray gets a circle radius equal to skillValue, the same
 * value for each.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class AlienSkill : TsumSkillColliderScan
{
    protected override void SetConfig()
    {
        foreach (var tsumSkillCollider in tsumSkillColliderArray)
        {
            tsumSkillCollider.SetCircleRadius(skillValue);
        }
    }
}
