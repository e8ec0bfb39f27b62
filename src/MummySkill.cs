/*
 * Gives each collider a random circle radius, then selects blocks through a random subset of
 * colliders. The context it sends carries blockId and the four sprites assigned in the inspector.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class MummySkill : TsumSkillColliderSelect
{
    public Sprite sprite;
    public Sprite halo;
    public Sprite outline;
    public Sprite shape;

    protected override void SetConfig()
    {
        float[] radiusArray = new float[] { 1.25F, 1.5F, 1.75F };
        foreach (var tsumSkillCollider in tsumSkillColliderArray)
        {
            // Random.Range with ints excludes the upper bound, so 0 to 3 picks one of the three
            // radii.
            tsumSkillCollider.SetCircleRadius(radiusArray[Random.Range(0, 3)]);
        }
    }

    public override void ColliderSelectBlockAll()
    {
        tsumSkillColliderArray.Shuffle();
        // Count is skillValue truncated, minus 0 or 1 at random, and capped at 7; a skillValue of
        // 5 gives 4 or 5. The array must hold at least count colliders.
        int count = (int)skillValue - Random.Range(0, 2);
        if (count > 7)
        {
            count = 7;
        }
        for (int i = 0; i < count; i++)
        {
            tsumSkillColliderArray[i].SelectBlock(tsumSkillType, new TsumSkillContext()
            {
                areaIndex = i,
                blockId = blockId
            });
        }
    }

    protected override TsumSkillContext SetTsumSkillContext()
    {
        return new TsumSkillContext()
        {
            blockId = blockId,
            sprite = sprite,
            halo = halo,
            outline = outline,
            shape = shape
        };
    }
}
