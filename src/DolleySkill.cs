/*
 * Picks three positions from tsumSkillPositionArray at random and selects blocks at each one,
 * tagging every context with its area index and blockId.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class DolleySkill : TsumSkillPositionSelect
{
    public override void PositionSelectBlockAll()
    {
        // Shuffling first makes the first three entries a random pick. Indexing 0 to 2 requires at
        // least three positions in the array.
        tsumSkillPositionArray.Shuffle();
        for (int i = 0; i < 3; i++)
        {
            tsumSkillPositionArray[i].SelectBlock(tsumSkillType, new TsumSkillContext() 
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
            blockId = blockId
        };
    }
}
