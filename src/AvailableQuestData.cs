/*
 * Serializable record of a quest id and whether that quest is locked.
 */
using System;
using UnityEngine;

[Serializable]
public class AvailableQuestData
{
    public string Id;
    public bool Locked;
}
