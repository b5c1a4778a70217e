/*
 * Serializable craft item record: its id, count, required materials, slot and start flag.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CraftItemData
{
	public GameData.CraftItemType Id;
	public int Count;
	public List<QuestItemData>	RequiredItems = new List<QuestItemData>();
	
	public int Slot;
	public bool AtStart;
}
