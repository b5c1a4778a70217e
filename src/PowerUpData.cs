/*
 * Serializable settings for one power-up: its type, cursor icon, gold-bar cost and whether it runs
 * without a click.
 */
using System;
using UnityEngine;

[Serializable]
public class PowerUpData
{
    public GameData.PowerUpType Type;
    public bool AttachIconToCursor;
    public int GoldBarsCosts;
    public bool RunWithoutClick;

    public PowerUpData()
    {
        Type = GameData.PowerUpType.None;
        AttachIconToCursor = false;
        GoldBarsCosts = 0;
        RunWithoutClick = false;
    }
}
