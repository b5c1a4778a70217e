/*
 * Serializable quest definitions. QuestData holds the giver, the reward type and info, a map
 * upgrade, the required items, two coordinate pairs, After and two flags. QuestItemData is one
 * required item as a type and count pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuestItemData
{
    public GameData.ItemType Id;
    public int Count;
}

[Serializable]
public class QuestData
{
    public string Id;
    public string Giver;
    public GameData.RewardType Reward;
    public string RewardInfo;
    public string MapUpgrade;
    public List<QuestItemData> RequiredItems = new List<QuestItemData>();
    public float X;
    public float Y;
    public float X2;
    public float Y2;
    public int After;
    public bool Promoted;
    public bool Flip;
}
