/*
 * Holds the character, a type number and a max-level flag for a ticket dialog.
 */
using System;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class LevelTicketDialogContext : DialogContext
{
    public Character Character { get; set; }
    public int Type { get; set; }
    public bool IsMaxLevel { get; set; }
}
