/*
 * A serializable pairing of a bubble type with the sprite used for it.
 */
using System;
using UnityEngine;


[Serializable]
public class BubbleSpritePair
{
    public BubbleType BubbleType;
    public Sprite Sprite;
}
