/*
 * Data handed to RaiseLevelCapDialog: the character to upgrade and a callback, which may be null,
 * run after the upgrade.
 */
using UnityEngine;
using System;

public class RaiseLevelCapDialogContext : DialogContext
{
    public Character character;
    public Action tsumRefreEvent;
}
