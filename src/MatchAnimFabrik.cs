/*
 * Static helpers that create board, chip, tile, effect and UI GameObjects, mostly by loading a
 * Resources prefab from a path built from their arguments and placing it at the parent's position.
 * For regular chip types, chip prefabs and sprites pick a variant from the player's upgrade level.
 * Item and rock objects are built directly as sprite renderers from the atlas cache instead of
 * from prefabs.
 */
using UnityEngine;

public class MatchAnimFabrik
{
	/// <summary>
	/// Instantiates the named prefab at the parent's world position (the origin when parent is
	/// null) with the prefab's own rotation, then parents it, passing transformParent to SetParent
	/// as worldPositionStays.
	/// </summary>
	public static GameObject InstantiateObjectWithName(string name, GameObject parent, bool transformParent = true)
	{
		var parentPos = Vector3.zero;
		if (parent != null)
		{
			parentPos = parent.transform.position;
		}

		var resource = Resources.Load<GameObject>(name);
		var objectPrefab = Object.Instantiate(resource, parentPos, resource.transform.rotation) as GameObject;
		
		if (parent != null)
		{
			objectPrefab.transform.SetParent(parent.transform, transformParent);
		}
		
		return objectPrefab;		
	}
	
	public static GameObject InstantiateChipObject(int chipType, GameObject parent)
	{
		string chipName = string.Empty;

		// Types up to MaxChipsCount are upgradable; ChipUpgrades is zero-indexed while types start
		// at one, and the upgrade is shown one-based, so type 2 with upgrade 0 loads Chip_2_1.
		if (chipType <= MatchConsts.MaxChipsCount) 
		{
			var upgrade = GameManager.Instance.Player.ChipUpgrades [chipType - 1];
			chipName = string.Format ("Prefabs/Match3/Board/Chips/Chip_{0}_{1}", chipType, upgrade + 1);
		} 
		else 
		{
			chipName = string.Format ("Prefabs/Match3/Board/Chips/Chip_{0}", chipType);
		}

		var ob = InstantiateObjectWithName(chipName, parent);

		return ob;
	}
	
	public static GameObject InstantiateEmptyTileObject(BoardPos boardPos, GameObject parent)
	{
		// Checkerboard choice: b is true for even x and flipped for even y, so (0,0) and (1,1) use
		// BaseTile_1 while (1,0) uses BaseTile_2.
		bool b = boardPos.x % 2 == 0;
		if (boardPos.y % 2 == 0)
		{
			b = !b;
		}

		var tileName = string.Format("Prefabs/Match3/Board/Tiles/BaseTile_{0}", b ? 2 : 1);
		
		var ob = InstantiateObjectWithName(tileName, parent);
		ob.name = "BaseTile";
		
		return ob;
	}
	
	public static GameObject InstantiateIceObject(int ice, GameObject parent)
	{
		var tileName = string.Format("Prefabs/Match3/Board/Tiles/IceTile_{0}", ice);
		
		var ob = InstantiateObjectWithName(tileName, parent);
		
		return ob;
	}
	
	public static GameObject InstantiateChainObject(int ice, GameObject parent)
	{
		var tileName = string.Format("Prefabs/Match3/Board/Tiles/ChainTile_{0}", ice);
		
		var ob = InstantiateObjectWithName(tileName, parent);
		
		return ob;
	}
	
	public static GameObject InstantiateBackground(string backname, GameObject parent)
	{
		var name = string.Format("Prefabs/Match3/Board/Backgrounds/{0}", backname);
		
		var ob = InstantiateObjectWithName(name, parent);
		
		return ob;
	}

	public static GameObject InstantiateBoardEffect(string name, GameObject parent)
	{
		var url = string.Format("Prefabs/Match3/Board/Effects/{0}", name);
		
		var ob = InstantiateObjectWithName(url, parent);
		
		return ob;
	}

	public static GameObject InstantiateInventoryItem(GameData.ItemType item, GameObject parent)
	{
		var itemName = GameData.GetStringFromInventoryItem(item);
		var ob = new GameObject();
		ob.name = "Item:" + itemName;
		ob.transform.position = parent.transform.position;
		// Unlike the prefab helpers, this one and InstantiateRockItem read the parent's position,
		// so parent must not be null.
		ob.transform.parent = parent.transform;
		
		var spriteRenderer = ob.AddComponent<SpriteRenderer>();
		// Item atlas frame keys carry a .png suffix, while rock frames use itemName as given.
		itemName += ".png";
		var sprite = GameManager.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, itemName);
		spriteRenderer.sprite = sprite;
		
		return ob;
	}

	public static GameObject InstantiateRockItem(string itemName, GameObject parent)
	{
		var ob = new GameObject();
		ob.name = "Rock: " + itemName;
		ob.transform.position = parent.transform.position;
		ob.transform.parent = parent.transform;
		
		var spriteRenderer = ob.AddComponent<SpriteRenderer>();
		var sprite = GameManager.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.CELLS_ATLAS, itemName);
		spriteRenderer.sprite = sprite;
		
		return ob;
	}

	public static GameObject InstantiateObstacleUnlockAnim(string obName, GameObject parent)
	{
		var name = string.Format("Prefabs/Match3/ObstaclesAnims/{0}", obName);
		var ob = InstantiateObjectWithName(name, parent);

		return ob;
	}

	public static GameObject InstantiateLanternFader(int lanternUpgrade, GameObject parent)
	{
		var name = string.Format("Prefabs/UI/lanterns/lantern_{0}", lanternUpgrade);
		var ob = InstantiateObjectWithName(name, parent);
		// Resets the scale after parenting, because keeping the world position lets SetParent give
		// the object a compensating local scale.
		ob.transform.localScale = Vector3.one;
		
		return ob;		
	}


	public static Sprite GetChipSprite(int chipType)
	{
		string chipName = string.Empty;
		
		// Uses the same upgrade rule as InstantiateChipObject and yields atlas frame names such as
		// chip_2_1.
		if (chipType <= MatchConsts.MaxChipsCount) 
		{
			var upgrade = GameManager.Instance.Player.ChipUpgrades [chipType - 1];
			chipName = string.Format ("chip_{0}_{1}", chipType, upgrade + 1);
		} 
		else 
		{
			chipName = string.Format ("chip_{0}", chipType);
		}

		var sprite = GameManager.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.CHIPS_ATLAS, chipName);
		
		return sprite;
	}

}
