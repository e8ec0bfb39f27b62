using System;
using System.Collections.Generic;

/// <summary>
/// One round's results. Block id 0 is a bubble and -1 a key; other ids are characters.
/// </summary>
[Serializable]
public class ScoreInfo
{
    public int blockId;
    public int score;
    public int coins;
    public int exp;
    public int itemBonusScore;
    public int combo;
    public int maxCombo;
    public int maxChain;
    public bool isFever;
    public int feverCount;
    public int bubbleCount;
    public int bubbleClearCount;
    public int expBubbleCount;
    public int keyClearCount;
    public Dictionary<int, int> characters = new Dictionary<int, int>();

    /// <summary>
    /// Bubbles created in the round that have not been popped yet.
    /// </summary>
    public bool IsHasBubble => bubbleCount > bubbleClearCount;

    public bool IsSkillFull { get; set; }
}
