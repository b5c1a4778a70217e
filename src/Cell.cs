/*
 * Models one match-three board cell and two helpers. CellAttributes is a set of flags; CellTremble
 * is a timed random jitter; Cell holds the logical state and the scene objects that draw it.
 * Initialize must run first, because it allocates the attribute sets and border lists.
 * OnAddTileToCell then runs once per map tile and sets state by layer name. Later branches read
 * state left by earlier layers, so layer order changes the result. The Update* methods rebuild
 * visuals from the numeric state, Save and Load copy that state through CellSaveData,
 * UpdateAnimations drives the jitter, and UnInit stops tweens.
 */
using System.Collections.Generic;
using System;
using X_UniTMX;

public class CellAttributes
{
	/// <summary>
	/// A set stores presence only, so adding an attribute twice has no extra effect and one removal
	/// clears it.
	/// </summary>
	private HashSet<CellAttribute> _attrContainer = new HashSet<CellAttribute>();

	public CellAttributes()
	{
	}

	/// <summary>
	/// Builds a separate set from the other's contents, so later changes to either do not affect
	/// the other; SwapChip depends on this to keep a snapshot.
	/// </summary>
	public CellAttributes(CellAttributes other)
	{
		AddAttr(other);
	}

	public bool ContainsAttr(CellAttribute attr)
	{
		return _attrContainer.Contains(attr);
	}

	public void AddAttr(CellAttribute attr)
	{
		_attrContainer.Add(attr);
	}

	public void AddAttr(CellAttributes other)
	{
		_attrContainer.UnionWith(other._attrContainer);
	}

	public void RemAttr(CellAttribute attr)
	{
		_attrContainer.Remove(attr);
	}

	public void Reset()
	{
		_attrContainer.Clear();
	}
}

/// <summary>
/// Gives a random offset that is redrawn each time 0.02 seconds of updates build up. The caller
/// applies Offset to a transform and drops the instance once IsDone is true.
/// </summary>
public class CellTremble
{
	public UnityEngine.Vector2 Offset = new UnityEngine.Vector2();

	float _shakeStrength = 0;
	float _shakeTime = 0;
	/// <summary>
	/// Time gathered since the last redraw of Offset.
	/// </summary>
	float _shakeInTimer = 0;

	public CellTremble()
	{
	}

	/// <summary>
	/// Resets the redraw timer, so the old Offset stays until 0.02 seconds of updates have passed.
	/// </summary>
	public void StartTremble(float strength, float time)
	{
		_shakeStrength = strength;
		_shakeTime = time;
		_shakeInTimer = 0;
	}

	/// <summary>
	/// A fresh instance has a time of 0, so it counts as done before StartTremble is called.
	/// </summary>
	public bool IsDone()
	{
		return _shakeTime <= 0;
	}

	/// <summary>
	/// Later redraws are bounded by the new strength; the current Offset is kept until the next
	/// redraw.
	/// </summary>
	public void SetStrength(float newStrength)
	{
		_shakeStrength = newStrength;
		Update(0f);
	}

	/// <summary>
	/// Remaining time is clamped at 0. When a redraw is due, the timer is reset to 0 instead of
	/// subtracting 0.02. Example: with dt 0.016, the second call reaches 0.032 and redraws, and the
	/// extra 0.012 is lost.
	/// </summary>
	public void Update(float dt)
	{
		_shakeTime -= dt;
		if (_shakeTime < 0)
		{
			_shakeTime = 0;
		}
		_shakeInTimer += dt;
		if (_shakeInTimer >= 0.02f)
		{
			// Each axis is drawn within plus or minus the strength; a strength of 0 gives no
			// movement.
			Offset.x = UnityEngine.Random.Range(-_shakeStrength, _shakeStrength);
			Offset.y = UnityEngine.Random.Range(-_shakeStrength, _shakeStrength);
			_shakeInTimer = 0f;
		}
	}
}

/// <summary>
/// SelectionBase makes a scene-view click on any child sprite select this cell object.
/// </summary>
[UnityEngine.SelectionBase]
public class Cell : UnityEngine.MonoBehaviour
{
	public BoardPos         BoardPos                 { get; private set; }
	public bool             Visible;
	public bool             VisibleOnMiniMap;
	public CellType         CellType;
	/// <summary>
	/// -1 means no obstacle. Otherwise it holds the obstacle layer's index, or GemsAreaIndex plus
	/// 1000 for portals.
	/// </summary>
	public int              Obstacleid;
	/// <summary>
	/// -1 until a layer sets it. 0 is the main area. A value above 0 comes from a "New" layer
	/// index, and such cells start locked and hidden.
	/// </summary>
	public int              AreaIndex;
	/// <summary>
	/// 0 means nothing assigned and -1 marks crate or item-in-rock cells that take no chip. Enabled
	/// normal cells get MatchConsts.ChipAvailableValue. Only values from 1 to the summed chip
	/// maxima get a chip object.
	/// </summary>
	public int              ChipType;
	public int              Chain;
	public int              Ice;
	public bool             RemoveIceWithBomb;
	public TileType         TileType;
	public GameData.ItemType HiddenItem;
	public bool             ContainsUnderBlockerTile;
	public TileType         UnderBlockerTileType;
	public bool             Locked;
	public bool             Enabled;
	public bool             ContainsObstacleArt;
	public bool             Highlighted;
	public bool             FallingIntoThisCell;
	public ZAction          MouseOverAction;
	public ZAction          FallingAction;
	/// <summary>
	/// Set to x * 10000 + y in Initialize; for example, position (3, 42) gives 30042.
	/// </summary>
	private int             _uniqueID               = 0;
	/// <summary>
	/// Created only for "leveltile" cells when not in scripted play mode; Shine and InitShineDelay
	/// do nothing while it is null.
	/// </summary>
	private MatchBoardTilesShining _shine           = null;

	public bool             DestroyedWithBombOrPowerup;

	/// <summary>
	/// Cleared whenever the chip object is rebuilt, and swapped along with the chip in SwapChip.
	/// </summary>
	public CellAttributes  ChipAttributes            = null;
	public CellAttributes  TileAttributes            = null;

	public UnityEngine.GameObject   ChipGameObject             = null;
	public UnityEngine.GameObject   TileGameObject             = null;
	public UnityEngine.GameObject	BaseTileObject             = null;
	public UnityEngine.GameObject   CellGameObject               = null;
	public UnityEngine.GameObject   ChestGameObject              = null;
	public UnityEngine.GameObject   FixedCellGameObject          = null;
	public UnityEngine.GameObject   BlockerGameObject          = null;
	public UnityEngine.GameObject	ItemInRockGameObject	   = null;
	public List<UnityEngine.GameObject> RuneBordersObjects     = null;
	public List<UnityEngine.GameObject> BorderGameObjects      = null;
	public List<UnityEngine.GameObject> BorderEmbelishmentGameObjects   = null;
	
	/// <summary>
	/// Non-null only while a chip jitter is running; UpdateAnimations sets it back to null when the
	/// jitter ends.
	/// </summary>
	public CellTremble				ChipTremble = null;

	/// <summary>
	/// Resets every field to a neutral state. The attribute sets and border lists are created here;
	/// RuneBordersObjects stays null and is null-checked where it is used.
	/// </summary>
	public void Initialize(BoardPos boardPos)
	{
		ContainsObstacleArt = false;
		UnderBlockerTileType = TileType.TT_None;
		BoardPos = boardPos;
		Visible = false;
		VisibleOnMiniMap = false;
		CellType = CellType.CT_Empty;
		Obstacleid = -1;
		AreaIndex = -1;
		ChipType = 0;
		Chain = 0;
		Ice = 0;
		_uniqueID = boardPos.x * 10000 + boardPos.y;
		RemoveIceWithBomb = false;
		TileType = TileType.TT_None;
		HiddenItem = GameData.ItemType.None;
		ContainsUnderBlockerTile = false;
		Locked = false;
		Enabled = false;
		Highlighted = false;
		DestroyedWithBombOrPowerup = false;
		MouseOverAction = null;
		FallingAction = null;
		FallingIntoThisCell = false;
		TileAttributes = new CellAttributes();
		ChipAttributes = new CellAttributes();;
		ChipGameObject = null;
		BaseTileObject = null;
		TileGameObject = null;
		CellGameObject = null;
		ChestGameObject = null;
		FixedCellGameObject = null;
		BlockerGameObject = null;
		ItemInRockGameObject = null;
		BorderGameObjects = new List<UnityEngine.GameObject>();
		BorderEmbelishmentGameObjects = new List<UnityEngine.GameObject>();
		RuneBordersObjects = null;
		ChipTremble = null;
		_shine = null;
	}

	public int GetUniqueId()
	{
		return _uniqueID;
	}

	/// <summary>
	/// A tile without "accessible", or with "obstacletype", disables the cell and clears its chip;
	/// any other tile leaves the state unchanged.
	/// </summary>
	private void CheckCellAccessible(X_UniTMX.Tile tile)
	{
		if (!tile.HasProperty("accessible") || tile.HasProperty("obstacletype"))
		{
			ChipType = 0;
			Enabled = false;
		}
	}
	
	/// <summary>
	/// Acts only on cells that are already disabled and have a crate, dirt or top-dirt tile type.
	/// An accessible, non-obstacle tile turns the cell into a crate with no chip; any other tile
	/// downgrades the tile type to TT_Normal_2.
	/// </summary>
	private void CheckForCrate(X_UniTMX.Tile tile)
	{
		if (!Enabled)
		{
			if (TileType == TileType.TT_Crate || TileType == TileType.TT_Dirt  || TileType == TileType.TT_TopDirt )
			{
				//test property to make chip and tile dissapear for better crate illusion
				
				if (tile.HasProperty("accessible") && !tile.HasProperty("obstacletype"))
				{
					CellType = CellType.CT_Crate;
					Enabled = false;
					ChipType = -1;
				}
				else
				{
					TileType = TileType.TT_Normal_2;
				}
			}
		}
	}

	public void Shine()
	{
		if(_shine != null)
			_shine.Shine();
	}
	/// <summary>
	/// The delay grows along the diagonal from the area's top-left corner. For example, local
	/// offset (6, 9) gives (6 + 9) / 15 = 1.0.
	/// </summary>
	public void InitShineDelay(FieldAreaData area)
	{
		if(_shine != null)
		{
			int localX = BoardPos.x - area.BoundRectTL.x;
			int localY = BoardPos.y - area.BoundRectTL.y;
			_shine.Delay = (localX + localY)/15.0f;
		}
			
	}
	/// <summary>
	/// Dispatches on the layer name without its index; any other layer name is ignored.
	/// </summary>
	public void OnAddTileToCell(X_UniTMX.Tile tile, X_UniTMX.TileLayer layer)
	{
		string layerName = layer.NameWithoutIndex;
		int layerIndex = layer.Index;

		if (layerName == "Blockers")
		{
			// Relies on enum order: tile types after TT_Normal_2 up to TT_Sand, plus level tiles,
			// are remembered if a crate covers them.
			bool containsUnderBlockerTile = (TileType > TileType.TT_Normal_2 && TileType <= TileType.TT_Sand) || TileType == TileType.TT_LevelTile;
			// Saved before the cell_type checks overwrite TileType, so a crate can record the tile
			// it covers.
			TileType oldTileType = TileType;

			string cellType = tile.GetPropertyAsString("cell_type");

			bool isCrate = false;

			// "crate", "ground" and "topground" each become a crate-like blocker with its own tile
			// type.
			if (cellType == "crate")
			{
				TileType = TileType.TT_Crate;
				isCrate = true;
			}

			if (cellType == "ground")
			{
				TileType = TileType.TT_Dirt;
				isCrate = true;
			}
			
			if (cellType == "topground")
			{
				TileType = TileType.TT_TopDirt;
				isCrate = true;
			}

			// A crate cell is disabled and gets ChipType -1, so no chip is placed in it.
			if (isCrate)
			{
				CellType = CellType.CT_Crate;
				Enabled = false;
				ChipType = -1;
				
				//if there was a tile under the crate we need to save that tile.
				if (containsUnderBlockerTile)
				{
					ContainsUnderBlockerTile = containsUnderBlockerTile;
					UnderBlockerTileType = oldTileType;
				}
			}
			else if (!GameManager.Instance.ScriptedPlayMode)
			{
				// Non-crate blockers such as ice and chains are drawn on the "IceChain" sorting
				// layer.
				tile.TileGameObject.GetComponent<UnityEngine.SpriteRenderer>().sortingLayerName = "IceChain";
			}

			if (cellType == "ice")
			{
				Ice = tile.GetPropertyAsInt("broken");
			}

			if (cellType == "chain")
			{
				string chainType = tile.GetPropertyAsString("type");

				// Any other chain type leaves Chain unchanged.
				if (chainType == "single")
				{
					Chain = 1;
				}

				if (chainType == "double")
				{
					Chain = 2;
				}
			}

			BlockerGameObject = tile.TileGameObject;
			// For ice and chains, TileType is still the tile type beneath, so that is what the
			// Blocker records.
			var blocker = BlockerGameObject.AddComponent<Blocker>();
			blocker.BlockerType = TileType;
			// Only main-area cells show the blocker; AreaIndex -1 (unset) also counts as main.
			BlockerGameObject.SetActive(AreaIndex <= 0);
		}
		else if (layerName == "Main" || layerName == "New" || layerName == "HiddenArea")
		{
			// "Main" and "HiddenArea" tiles belong to area 0; "New" tiles take their layer index
			// as the area.
			var newAreaIndex = 0;
			if (layerName == "New")
			{
				newAreaIndex = layerIndex;
			}

			if (tile.HasProperty("cell_type"))
			{
				Enabled = true;
				AreaIndex = newAreaIndex;

				string propertyValue = tile.GetPropertyAsString("cell_type");

				// An "empty" cell uses the map tile itself as its base tile and keeps the plain
				// tile type.
				if (propertyValue == "empty" || !Enabled)
				{
					TileType = TileType.TT_Normal_2;
					BaseTileObject = tile.TileGameObject;

					BaseTileObject.name = "BaseTile";
				}
				else
				{
					// Decorated cells get a generated empty base tile beneath, and the map tile
					// becomes the decoration.
					if(!GameManager.Instance.ScriptedPlayMode)
						BaseTileObject = MatchAnimFabrik.InstantiateEmptyTileObject(BoardPos, gameObject);

					TileGameObject = tile.TileGameObject;
					if (propertyValue == "dirt")
					{
						TileType = TileType.TT_Ground;
					}
					else if (propertyValue == "grass")
					{
						TileType = TileType.TT_Grass;
					}
					else if (propertyValue == "sand")
					{
						TileType = TileType.TT_Sand;
					}
					else if (propertyValue == "leveltile")
					{
						TileType = TileType.TT_LevelTile;

						if (!GameManager.Instance.ScriptedPlayMode)
						{
							var sprRend = TileGameObject.GetComponent<UnityEngine.SpriteRenderer>();
							// A material copy per cell lets each tile's shine change without
							// affecting others that share ShiningMaterial.
							sprRend.material = new UnityEngine.Material(layer.BaseMap.ShiningMaterial);

							_shine = gameObject.AddComponent<MatchBoardTilesShining>();
							_shine.Material = sprRend.material;
						}
						

					}
				}
				
				// Any tile with a cell_type makes the cell normal. Only a ChipType of 0 becomes
				// the available placeholder, so -1 or a chip already set by "Game Pieces" is kept.
				CellType = CellType.CT_Normal;
				if (ChipType == 0)
				{
					ChipType = MatchConsts.ChipAvailableValue;
				}
			}
			else
			{
				// A tile without cell_type leaves the cell disabled.
				Enabled = false;
			}
			
			// Cells in later areas start locked and hidden until something unlocks them.
			if (newAreaIndex > 0)
			{
				Locked = true;
				Visible = false;
			}
			else
			{
				Visible = true;
			}
			if (TileGameObject != null)
			{
				TileGameObject.SetActive(Visible);
			}
			if (BaseTileObject != null)
			{
				BaseTileObject.SetActive(Visible);
			}
		}
		else if (layerName == "Obstacle" || layerName == "Portal")
		{
			// An accessible obstacle tile over a cell already marked item-in-rock is ignored, so
			// the rune cell keeps its type.
			if (tile.HasProperty("Accessible") && CellType == CellType.CT_ItemInRock)
			{
				return;
			}
			
			ContainsObstacleArt = true;
			
			CellGameObject = tile.TileGameObject;
			CheckCellAccessible(tile);
			CellType = CellType.CT_Obstacle;
			var obstacleTypeIndex = layerIndex;
			
			if (layerName == "Portal")
			{
				// Portal ids are GemsAreaIndex plus 1000; for example, index 2 gives 1002.
				obstacleTypeIndex = layer.GetPropertyAsInt("GemsAreaIndex") + 1000;
			}
			
			if (CellGameObject != null)
			{
				// Obstacle art starts hidden. UpdateVisible later shows it without a fade, because
				// ContainsObstacleArt is set.
				CellGameObject.SetActive(false);
			}
			
			Obstacleid = obstacleTypeIndex;
			
			if (tile.HasProperty("Unlockable"))
			{
				TileAttributes.AddAttr(CellAttribute.CA_OB_OpenOnRepair);
			}
			if (tile.HasProperty("Accessible"))
			{
				TileAttributes.AddAttr(CellAttribute.CA_OB_Accessible);
			}
			if (tile.HasProperty("NoPopup"))
			{
				TileAttributes.AddAttr(CellAttribute.CA_NoPopup);
			}
			CheckForCrate(tile);
			
		}
		else if (layerName == "Resource veins")
		{
			CellGameObject = tile.TileGameObject;
			CheckCellAccessible(tile);
			CellType = CellType.CT_ResourceVein;
			CheckForCrate(tile);

			// Builds a hidden "depleted" sprite from the same tileset at OriginalID + 6. It copies
			// the sorting layer and order so it draws in the same place in the draw order.
			if (!GameManager.Instance.ScriptedPlayMode)
			{
				FixedCellGameObject = new UnityEngine.GameObject("RV-depleted");
				// Until it is parented, the object is a root, so its local position is the cell's
				// world position. Setting the parent keeps that world position, which centres it
				// on the cell.
				FixedCellGameObject.transform.localPosition = transform.position;
				FixedCellGameObject.transform.parent = transform;
				var sprRend = FixedCellGameObject.AddComponent<UnityEngine.SpriteRenderer>();
				var origRend = CellGameObject.GetComponent<UnityEngine.SpriteRenderer>();
				sprRend.sortingLayerName = origRend.sortingLayerName;
				sprRend.sortingOrder = origRend.sortingOrder;
				sprRend.sprite = tile.TileSet.Tiles[tile.OriginalID + 6].TileSprite;
				FixedCellGameObject.SetActive(false);
			}
			

			if (tile.HasProperty("accessible"))
			{
				TileAttributes.AddAttr(CellAttribute.CA_RV_Accessible);
			}
		}
		else if (layerName == "TreasureChests")
		{
			ChestGameObject = tile.TileGameObject;
			if (tile.HasProperty("ChestType"))
			{
				TileAttributes.AddAttr(CellAttribute.CA_TC_Start);
			}
			CheckCellAccessible(tile);
			CellType = CellType.CT_TreasureChest;
			CheckForCrate(tile);
		}
		else if (layerName == "Grid Embellishments")
		{
			AreaIndex = layerIndex;
			if (tile.HasProperty("LayerSubIndex"))
			{
				AreaIndex = layerIndex;
			}
			
			BorderEmbelishmentGameObjects.Add(tile.TileGameObject);
			// Embellishments outside the main area start hidden.
			tile.TileGameObject.SetActive(AreaIndex <= 0);
			
			CheckCellAccessible(tile);
			CellType = CellType.CT_Embelishment;
			CheckForCrate(tile);
		}
		else if (layerName == "Edges" || layerName == "Edges Overlay" || layerName == "Edges Embelishments")
		{
			// Only the "Edges" layer feeds BorderGameObjects, which IsBorder and IsEdge check;
			// overlays and embellishments go to the other list.
			AreaIndex = layerIndex;
			tile.TileGameObject.SetActive(AreaIndex <= 0);
			
			if (layerName == "Edges")
			{
				BorderGameObjects.Add(tile.TileGameObject);
			}
			else
			{
				BorderEmbelishmentGameObjects.Add(tile.TileGameObject);
			}
		}
		else if (layerName == "Items")
		{
			// A rune item marks the cell as item-in-rock with no chip. The map object is always
			// destroyed, because the item art comes from UpdateItemInRock.
			if (tile.HasProperty("isRune"))
			{
				CellType = CellType.CT_ItemInRock;
				TileType = TileType.TT_Normal_2;
				ChipType = -1;
			}
			
			UnityEngine.Object.Destroy(tile.TileGameObject);
		}
		else if (layerName == "Game Pieces")
		{
			if (tile.HasProperty("chip_type"))
			{
				// The map's chip type replaces any value set before, and UpdateChipObject builds
				// its sprite; the map's own object is destroyed.
				ChipType = tile.GetPropertyAsInt("chip_type");
				UpdateChipObject();
			}
			
			UnityEngine.Object.Destroy(tile.TileGameObject);
		}
	}
	
	/// <summary>
	/// Placeholder and crate values of 0 and -1 are not chips.
	/// </summary>
	public bool IsChip()
	{
		return ChipType > 0;
	}
	
	public bool IsIce()
	{
		return Ice > 0;
	}
	
	public bool IsChain()
	{
		return Chain > 0;
	}
	
	public bool IsGem()
	{
		// Gem types are numbered above the normal and special chip ranges.
		return ChipType > 0 && ChipType > (MatchConsts.MaxChipsCount + MatchConsts.MaxSpecialChips);
	}
	
	public bool IsBorder()
	{
		// True once at least one "Edges" tile has been added to this cell.
		return BorderGameObjects.Count > 0;
	}
	
	public bool IsEdge()
	{
		return BorderGameObjects.Count > 0;
	}
	
	public bool IsCellGeometry()
	{
		return CellGameObject != null;
	}
	
	public bool IsBlocker()
	{
		return TileType == TileType.TT_Crate || TileType == TileType.TT_Dirt 
		       || TileType == TileType.TT_TopDirt;
	}

	public bool IsGlowingChip() {
		return ChipType == 6 || ChipType == 7;
	}
	
	/// <summary>
	/// Called each frame. The jitter offset is applied as the chip's local position within the
	/// cell. When it ends, the chip is re-centred and the tremble is dropped.
	/// </summary>
	public void UpdateAnimations(float dt)
	{
		if (ChipTremble != null)
		{
			ChipTremble.Update(dt);
			if (ChipGameObject != null)
			{
				ChipGameObject.transform.localPosition = ChipTremble.Offset;
			}
			if (ChipTremble.IsDone())
			{
				if (ChipGameObject != null)
				{
					ChipGameObject.transform.localPosition = UnityEngine.Vector3.zero;
				}
				ChipTremble = null;
			}
		}
	}
	
	/// <summary>
	/// Only types 1 through the sum of the normal, special and gem maxima get a new object. It
	/// starts active only if the cell is visible. Attributes are always cleared, since they
	/// described the old chip.
	/// </summary>
	public  void UpdateChipObject()
	{
		UnityEngine.Object.Destroy(ChipGameObject);
		if (ChipType >= 1 && ChipType <= MatchConsts.MaxChipsCount + MatchConsts.MaxSpecialChips + MatchConsts.MaxGemsChipCount)
		{
			ChipGameObject = MatchAnimFabrik.InstantiateChipObject(ChipType, gameObject);
			ChipGameObject.SetActive(Visible);
		}
		ChipAttributes.Reset();
	}
	
	/// <summary>
	/// When the tile type has fallen back to none or plain, the decoration fades out over 0.2 and
	/// destroys itself. The reference is cleared at once so later calls leave it alone.
	/// </summary>
	public  void UpdateTileObject()
	{
		if (TileGameObject != null)
		{
			if (TileType == TileType.TT_None || TileType == TileType.TT_Normal_2)
			{
				LeanTween.alpha(TileGameObject, 0, 0.2f).setDestroyOnComplete(true);
				TileGameObject = null;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the ice blocker from the Ice count. The effect is parented to the cell and removed
	/// after 5 seconds. "ice_break" plays only when the last layer goes and a blocker existed, and
	/// that check must come before the blocker is destroyed; "ice_crack" plays while ice remains.
	/// </summary>
	public  void UpdateIceObject(bool playEffect = false)
	{
		if (playEffect)
		{
			var particleEffectObject = UnityEngine.Resources.Load("Prefabs/Match3/TilesAnims/ice_destroy_anim", typeof(UnityEngine.GameObject)) as UnityEngine.GameObject;
			var particleEffect = UnityEngine.Object.Instantiate(particleEffectObject, gameObject.transform.position, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
			
			particleEffect.transform.parent = gameObject.transform;
			UnityEngine.Object.Destroy(particleEffect, 5.0f);
		}
		
		if (Ice == 0 && BlockerGameObject != null && playEffect)
		{
			MusicManager.playSingleSound("ice_break");
		}
		
		UnityEngine.Object.Destroy(BlockerGameObject);
		BlockerGameObject = null;
		
		if (Ice > 0)
		{
			if (playEffect)
			{
				MusicManager.playSingleSound("ice_crack");
			}
			
			BlockerGameObject = MatchAnimFabrik.InstantiateIceObject(Ice, gameObject);
		}
		
		if (BlockerGameObject != null)
		{
			BlockerGameObject.SetActive(Visible);
		}
	}
	
	/// <summary>
	/// Rebuilds the chain blocker from the Chain count. With an effect, a Chain of 1 picks the
	/// Unlock_1 particle prefab and any other value picks Unlock_2.
	/// </summary>
	public  void UpdateChainObject(bool playEffect = false)
	{
		if (playEffect)
		{
			string prefabName = "Prefabs/Match3/Board/Effects/Unlock_2_particle";
			if (Chain == 1)
			{
				prefabName = "Prefabs/Match3/Board/Effects/Unlock_1_particle";
				UnityEngine.Debug.Log("Double chain particle");
			}
			
			var particleEffectObject = UnityEngine.Resources.Load(prefabName, typeof(UnityEngine.GameObject)) as UnityEngine.GameObject;
			var particleEffect = UnityEngine.Object.Instantiate(particleEffectObject, gameObject.transform.position, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
			
			particleEffect.transform.parent = gameObject.transform;
			UnityEngine.Object.Destroy(particleEffect, 5.0f);
			
			MusicManager.playSingleSound("chain_break");
		}
		
		UnityEngine.Object.Destroy(BlockerGameObject);
		BlockerGameObject = null;

		if (Chain > 0)
		{
			BlockerGameObject = MatchAnimFabrik.InstantiateChainObject(Chain, gameObject);
		}
		
		if (BlockerGameObject != null)
		{
			BlockerGameObject.SetActive(Visible);
		}
	}
	
	/// <summary>
	/// Rebuilds the hidden item's sprite on the "Blockers" sorting layer. Only item-in-rock cells
	/// get TileAreaClip.
	/// </summary>
	public  void UpdateItemInRock()
	{
		UnityEngine.Object.Destroy(ItemInRockGameObject);
		ItemInRockGameObject = null;

		if (HiddenItem != GameData.ItemType.None)
		{
			ItemInRockGameObject = MatchAnimFabrik.InstantiateInventoryItem(HiddenItem, gameObject);
			UnityEngine.SpriteRenderer sp = ItemInRockGameObject.GetComponent<UnityEngine.SpriteRenderer>();
			sp.sortingLayerName = "Blockers";
			
			if (CellType == CellType.CT_ItemInRock)
			{
				ItemInRockGameObject.AddComponent<TileAreaClip>();
			}
			
			ItemInRockGameObject.SetActive(Visible);
		}
	}
	
	/// <summary>
	/// Applies Visible to every object the cell owns, fading them in when animated.
	/// </summary>
	public void UpdateVisible(bool animated)
	{
		UpdateVisibleGameObject(ChipGameObject, animated);
		UpdateVisibleGameObject(BaseTileObject, animated);
		UpdateVisibleGameObject(TileGameObject, animated);
		// obstacle and portal can be animated manually, so no need to auto-animate them
		UpdateVisibleGameObject(CellGameObject, (ContainsObstacleArt ? false : animated));
		UpdateVisibleGameObject(BlockerGameObject, animated);
		UpdateVisibleGameObject(ItemInRockGameObject, animated);
		UpdateVisibleGameObject(ChestGameObject, animated);
		
		foreach (var borderGameObject in BorderGameObjects)
		{
			UpdateVisibleGameObject(borderGameObject, animated);
		}

		foreach (var borderEmblObject in BorderEmbelishmentGameObjects)
		{
			UpdateVisibleGameObject(borderEmblObject, animated);
		}
		
		if (RuneBordersObjects != null)
		{
			foreach (var runeBorderGameObject in RuneBordersObjects)
			{
				UpdateVisibleGameObject(runeBorderGameObject, animated);
			}
		}
	}
	
	/// <summary>
	/// Fades only objects with a sprite renderer whose alpha is above 0. It cancels any running
	/// tween, drops alpha to 0 and tweens it back to 1 over 0.7, so fully transparent objects stay
	/// transparent.
	/// </summary>
	private void UpdateVisibleGameObject(UnityEngine.GameObject obj, bool animated)
	{
		if (obj != null)
		{
			if (animated)
			{
				var spriteRenderer = obj.GetComponent<UnityEngine.SpriteRenderer>();
				if (spriteRenderer != null)
				{
					var color = spriteRenderer.color;
					if (color.a > 0.0f)
					{
						LeanTween.cancel(obj);
						
						color.a = 0.0f;
						spriteRenderer.color = color;
						
						LeanTween.alpha(obj, 1.0f, 0.7f);
					}
				}
			}
			
			obj.SetActive(Visible);
		}
	}
	
	/// <summary>
	/// Returns the first direct child whose name starts with layerName, or null. The match is by
	/// prefix, so "Edges" also matches a child named "Edges Overlay".
	/// </summary>
	public UnityEngine.GameObject GetGameObjectFromLayer(string layerName)
	{
		foreach (UnityEngine.Transform child in transform)
		{
			if (child.gameObject.name.StartsWith(layerName))
			{
				return child.gameObject;
			}
		}
		
		return null;
	}
	
	public UnityEngine.Vector2 GetScreenPosition()
	{
		// Board coordinates scaled by the cell size, with no origin offset.
		return new UnityEngine.Vector2(BoardPos.x * MatchConsts.CELL_SIZE.x, BoardPos.y * MatchConsts.CELL_SIZE.y);
	}
	
	/// <summary>
	/// Exchanges chip type, chip object (reparented to the other cell) and chip attributes. The
	/// tremble state is not exchanged.
	/// </summary>
	public void SwapChip(Cell otherCell)
	{
		int tmpChipType = ChipType;
		ChipType = otherCell.ChipType;
		otherCell.ChipType = tmpChipType;
		
		if (ChipGameObject != null)
		{
			ChipGameObject.transform.parent = otherCell.gameObject.transform;
		}
		if (otherCell.ChipGameObject != null)
		{
			otherCell.ChipGameObject.transform.parent = gameObject.transform;
		}
		
		var tmpGameObject = ChipGameObject;
		ChipGameObject = otherCell.ChipGameObject;
		otherCell.ChipGameObject = tmpGameObject;

		// A snapshot is needed because this cell's set is cleared before it takes the other cell's
		// attributes.
		var tmpAttrs = new CellAttributes(ChipAttributes);
		ChipAttributes.Reset();
		ChipAttributes.AddAttr(otherCell.ChipAttributes);
		otherCell.ChipAttributes.Reset();
		otherCell.ChipAttributes.AddAttr(tmpAttrs);

		// Both chips snap to the centre of their new cell.
		if (ChipGameObject)
		{
			ChipGameObject.transform.localPosition = UnityEngine.Vector3.zero;
		}
		if (otherCell.ChipGameObject)
		{
			otherCell.ChipGameObject.transform.localPosition = UnityEngine.Vector3.zero;
		}
	}

	public void PlayExplodeEffect()
	{
		var obj = MatchAnimFabrik.InstantiateBoardEffect("ChipExplosion_3", gameObject);
		// The explosion object is destroyed after 0.6 seconds.
		UnityEngine.Object.Destroy(obj, 0.6f);
	}

	/// <summary>
	/// A chip can appear only in an enabled, unlocked cell with no chain or ice, whose tile type
	/// lies from TT_None to TT_Sand in enum order or is a level tile.
	/// </summary>
	public bool WillHaveChip()
	{
		return Enabled && !Locked && !IsChain() && !IsIce() &&
		       (TileType >= TileType.TT_None && TileType <= TileType.TT_Sand || TileType == TileType.TT_LevelTile);
	}

	/// <summary>
	/// Copies only logical state; scene objects, attribute sets, actions and highlight flags are
	/// not saved. BoardPos is written, but Load does not restore it.
	/// </summary>
	public void Save(CellSaveData data)
	{
		data.Visible = Visible;
		data.CellType = CellType;
		data.Obstacleid = Obstacleid;
		data.AreaIndex = AreaIndex;
		data.ChipType = ChipType;
		data.Chain = Chain;
		data.Ice = Ice;
		data.TileType = TileType;
		data.HiddenItem = HiddenItem;
		data.ContainsUnderBlockerTile = ContainsUnderBlockerTile;
		data.UnderBlockerTileType = UnderBlockerTileType;
		data.Locked = Locked;
		data.Enabled = Enabled;
		data.ContainsObstacleArt = ContainsObstacleArt;
		data.BoardPos = BoardPos;
	}
	
	public void Load(CellSaveData data)
	{
		// The previous crate, ice and chain state is captured first, because the rebuild steps
		// below depend on what existed before loading.
		bool wasCrate  = (CellType == CellType.CT_Crate);
		bool wasIce    = (Ice > 0);
		bool wasChain  = (Chain > 0);
		
		Visible = data.Visible;
		CellType = data.CellType;
		Obstacleid = data.Obstacleid;
		AreaIndex = data.AreaIndex;
		ChipType = data.ChipType;
		Chain = data.Chain;
		Ice = data.Ice;
		TileType = data.TileType;
		HiddenItem = data.HiddenItem;
		ContainsUnderBlockerTile = data.ContainsUnderBlockerTile;
		UnderBlockerTileType = data.UnderBlockerTileType;
		Locked = data.Locked;
		Enabled = data.Enabled;
		ContainsObstacleArt = data.ContainsObstacleArt;
		
		UpdateChipObject();
		UpdateTileObject();
		
		// A saved normal cell means the rock was broken, so leftover item art is removed.
		if (CellType == CellType.CT_Normal && ItemInRockGameObject != null)
		{
			UnityEngine.Object.Destroy(ItemInRockGameObject);
			ItemInRockGameObject = null;
		}
		
		// Ice and chain objects are rebuilt only when the cell had them before loading; this also
		// removes them when the saved counts are zero.
		if (wasIce)
		{
			UpdateIceObject();
		}
		
		if (wasChain)
		{
			UpdateChainObject();
		}
		
		if (CellType == CellType.CT_ItemInRock)
		{
			UpdateItemInRock();
		}
		
		// A cell that is no longer a crate loses its crate blocker object.
		if (CellType != CellType.CT_Crate && wasCrate && BlockerGameObject != null)
		{
			UnityEngine.Object.Destroy(BlockerGameObject);
			BlockerGameObject = null;
		}

		// Only visible cells are refreshed, without animation; hidden cells keep the active states
		// set by the calls above.
		if (Visible)
		{
			UpdateVisible(false);
		}
	}
	
	private void TryToCancelTweenOnGameObject(UnityEngine.GameObject go)
	{
		if (go != null)
		{
			LeanTween.cancel(go);
		}
	}
	
	/// <summary>
	/// Cancels tweens on the cell and its main objects. The border, embellishment and rune lists
	/// are not included.
	/// </summary>
	public void UnInit()
	{
		TryToCancelTweenOnGameObject(gameObject);
		TryToCancelTweenOnGameObject(ChipGameObject);
		TryToCancelTweenOnGameObject(TileGameObject);
		TryToCancelTweenOnGameObject(BaseTileObject);
		TryToCancelTweenOnGameObject(CellGameObject);
		TryToCancelTweenOnGameObject(ChestGameObject);
		TryToCancelTweenOnGameObject(FixedCellGameObject);
		TryToCancelTweenOnGameObject(BlockerGameObject);
		TryToCancelTweenOnGameObject(ItemInRockGameObject);
	}
}
