/*
 * Serializable pair of a block id and its skill sound clip, so lists of them can be edited in the
 * Unity Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillSound
{
    public int blockId;
    public AudioClip skillSound;
}
