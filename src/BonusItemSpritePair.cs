using UnityEngine;

/// <summary>
/// Serializable so lists of these pairs can be filled in the inspector, one sprite per bonus item
/// type.
/// </summary>
[System.Serializable]
public class BonusItemSpritePair
{
    public BonusItemType ItemType;
    public Sprite Sprite;
}
