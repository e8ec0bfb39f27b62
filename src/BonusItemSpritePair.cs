/*
 * Serializable, read-only pairing of a bonus item type with its sprite, set in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class BonusItemSpritePair{
	[SerializeField]
	private BonusItemType itemType;
	[SerializeField]
	private Sprite sprite;

	public BonusItemType ItemType
	{
		get
		{
			return itemType;
		}
	}

	public Sprite Sprite
	{
		get
		{
			return sprite;
		}
	}
}
