/*
 * Registers collectible items by type. Each item is also listed under every source that can hold
 * it: silver or gold chests, ground tiles, rocks and crates. Callers can then pick from a
 * per-source list.
 */
using System.Collections.Generic;

public class CollectibleItemData
{
	public GameData.ItemType ItemType;
	public bool              InSilverTreasureChests;
	public bool              InGoldTreasureChests;
	public bool              InGroundTiles;
	public bool              InRocks;
	public bool              InCrates;
}

public class CollectibleItemsData
{
	public Dictionary<GameData.ItemType, CollectibleItemData> ItemsData;
	public List<GameData.ItemType> ItemsInSilverTreasureChest;
	public List<GameData.ItemType> ItemsInGoldTreasureChest;
	public List<GameData.ItemType> ItemsInGroundTiles;
	public List<GameData.ItemType> ItemsInRocks;
	public List<GameData.ItemType> ItemsInCrates;

	public CollectibleItemsData()
	{
		ItemsData = new Dictionary<GameData.ItemType, CollectibleItemData>();
		ItemsInSilverTreasureChest = new List<GameData.ItemType>();
		ItemsInGoldTreasureChest = new List<GameData.ItemType>();
		ItemsInGroundTiles = new List<GameData.ItemType>();
		ItemsInRocks = new List<GameData.ItemType>();
		ItemsInCrates = new List<GameData.ItemType>();
	}
	
	public void AddItem(CollectibleItemData itemData)
	{
		// Adding the same type again replaces its dictionary entry, but the source lists are only
		// appended to. The type then appears twice in each list, and earlier listings are never
		// removed.
		ItemsData[itemData.ItemType] = itemData;
		
		if (itemData.InSilverTreasureChests)
		{
			ItemsInSilverTreasureChest.Add(itemData.ItemType);
		}
		if (itemData.InGoldTreasureChests)
		{
			ItemsInGoldTreasureChest.Add(itemData.ItemType);
		}
		if (itemData.InGroundTiles)
		{
			ItemsInGroundTiles.Add(itemData.ItemType);
		}
		if (itemData.InRocks)
		{
			ItemsInRocks.Add(itemData.ItemType);
		}
		if (itemData.InCrates)
		{
			ItemsInCrates.Add(itemData.ItemType);
		}
	}
}
