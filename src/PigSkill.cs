/*
 * Splits a total near skillValue into three per-slot counts and sends a context asking for coin
 * bubbles. GetRandomCount reads back the count for a slot.
 */
using UnityEngine;

public class PigSkill : TsumSkillRandomSelect
{
    private int[] counts = new int[3];

    protected override void SetConfig()
    {
        for (int i = 0; i < counts.Length; i++)
        {
            counts[i] = 1;
        }
        int value = (int)skillValue;
        // On an odd skillLevel the total becomes value - 1 or value, because the int Random.Range
        // excludes the upper bound.
        bool isOdd = skillLevel % 2 == 1;
        if (isOdd)
        {
            value = Random.Range(value - 1, value + 1);
        } 
        // Each slot starts at 1, and the surplus over 3 adds one to the leading slots before
        // shuffling. For example, a value of 5 gives counts 2, 2 and 1 in random order.
        int remaining = value - 3;
        if (remaining > 0)
        {
            for (int i = 0; i < remaining; i++)
            {
                counts[i] += 1;
            }
        }
        counts.Shuffle();
    }

    protected override int GetRandomCount(int index = -1)
    {
        // Returns the shuffled count for slot index, which runs from 0 to 2.
        return counts[index];
    }

    protected override TsumSkillContext SetTsumSkillContext()
    {
        return new TsumSkillContext()
        {
            bubbleType = BubbleType.Coin
        };
    }
}
