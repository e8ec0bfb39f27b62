using UnityEngine;

/// <summary>
/// Sets the circle radius of each skill collider to skillValue, the same value throughout.
/// </summary>
public class PolkSkill : TsumSkillColliderSelect
{
    protected override void SetConfig()
    {
        foreach (var tsumSkillCollider in tsumSkillColliderArray)
        {
            tsumSkillCollider.SetCircleRadius(skillValue);
        }
    }
}
