/*
 * Serializable records that describe the map: per-point progress, placed items, backgrounds,
 * zones, level-to-background links, boat data, and the map's size and start. MapData gathers them.
 * Once Items is filled, PrepareConnections turns each item's PrevId into a lookup from an item id
 * to the ids that follow it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class MapPointData
{
	public string Id;
	public int Stars;
	public int State;
	public bool Badge;
	public bool AnimationShowed;
	public int MaxPoints;

	public List<int> DepletedResourceVeins;
	public List<int> OpenedTreasureChests;
	public List<int> DestroyedRocks;

	public bool NormalModeEnded;

	/// <summary>
	/// The lists are created here so a new point starts with empty, non-null collections.
	/// </summary>
	public MapPointData()
	{
		DepletedResourceVeins = new List<int>();
		OpenedTreasureChests = new List<int>();
		DestroyedRocks = new List<int>();
		NormalModeEnded = false;
	}
}

[Serializable]
public class MapItemData
{
	public string PrevId;
	public string Id;
	public string Level;
	public string Type;
	public float X;
	public float Y;
	public int Stars;
	public int State;
	public float Dz;	
	public bool AnimationShowed;
}

[Serializable]
public class MapBackData
{
	public string Name;
	public float X;
	public float Y;
}

[Serializable]
public class MapZoneData
{
	public string Id;
	public int PointA;
	public int PointB;
	public int GateA;
	public int GateB;
}

[Serializable]
public class MapLevelsBackData
{
	public string Id;
	public int PointA;
	public int PointB;
	public string BackId;
}

[Serializable]
public class FakePointsData
{
	public int Top;
	public List<float> Percentages;
}

[Serializable]
public class MapBoatData
{
	public string BoatName;
	public int Dir;
	public float Dx;
	public float Dy;
}

[Serializable]
public class MapData
{
	public float Width;
	public float Height;
	public float StartX;
	public float StartY;	
	public List<MapItemData> Items = new List<MapItemData>();
	public List<MapBackData> Backs = new List<MapBackData>();
	public Dictionary<string, List<string>> Connections = new Dictionary<string, List<string>>();
	public List<MapZoneData> Zones = new List<MapZoneData>();
	public List<MapLevelsBackData> BacksData = new List<MapLevelsBackData>();
	
	public void AddItemData(MapItemData itemData)
	{
		Items.Add(itemData);
	}
	
	public void AddBackData(MapBackData backData)
	{	
		Backs.Add(backData);
	}	
	
	public void PrepareConnections()
	{
		for (int i = 0; i < Items.Count; ++i)
		{
			// The first pass gives every item an entry, so items with no successors map to an
			// empty list. Running the method again replaces the earlier lists instead of appending
			// duplicates.
			Connections[Items[i].Id] = new List<string>();
		}
		
		for (int i = 0; i < Items.Count; ++i)
		{
			MapItemData itemData = Items[i];
			// Root items need PrevId equal to the empty string; any other value must be an
			// existing item Id, or the dictionary lookup throws. For example, A with PrevId "" and
			// B, C with PrevId A give A → [B, C], B → [] and C → [].
			if (itemData.PrevId != string.Empty)
			{				
				Connections[itemData.PrevId].Add(itemData.Id);
			}
		}
	}
}
