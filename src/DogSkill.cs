/*
 * Spreads collider radii evenly up to skillValue and sends a context whose blockId and
 * friendBlockId are both this skill's blockId.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class DogSkill : TsumSkillColliderSelect
{
    protected override void SetConfig()
    {
        // With skillValue 6 and three colliders the step is 2, giving radii 2, 4 and 6, so the
        // last collider reaches skillValue.
        float radiusStep = skillValue / tsumSkillColliderArray.Length;
        for (int i = 0; i < tsumSkillColliderArray.Length; i++)
        {
            tsumSkillColliderArray[i].SetCircleRadius(radiusStep * (i + 1));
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
