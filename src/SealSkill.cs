using UnityEngine;

/// <summary>
/// Gives every skill collider a circle radius matching skillValue, unchanged from one collider to
/// the next.
/// </summary>
public class SealSkill : TsumSkillColliderScan
{
    protected override void SetConfig()
    {
        foreach (var tsumSkillCollider in tsumSkillColliderArray)
        {
            tsumSkillCollider.SetCircleRadius(skillValue);
        }
    }
}
