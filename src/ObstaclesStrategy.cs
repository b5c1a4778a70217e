/*
 * Builds and drives the obstacles on a match board. OnInit reads the "Obstacle" and "Portal" map
 * layers and the Data/Obstacles XML into per-obstacle records. It then links board cells and areas
 * to each record, computes each record's center, places padlock markers and restores obstacles
 * saved as opened. After that, board values sent to OnSetValue drive the hover popup, the
 * move-to-area button and unlock requests, while Update advances the shared action worker, the
 * hover delay and the padlock blink. An unlock is a chain: CreateUnlockingSequence waits for the
 * duration PlayUnlockObstacleAnimation returns, then runs UnlockObstacle, then, for non-portals,
 * UnlockLockedArea. OnInit must run first because it sets _board and subscribes the handlers that
 * OnUnInit removes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using X_UniTMX;

public class ObstaclesStrategy : IBoardStrategy
{
	bool _popupVisible;
	/// <summary>
	/// Set when a popup is shown, so that the next BVT_MouseLeaveOnUI is swallowed once instead of
	/// closing the popup.
	/// </summary>
	bool _ignoreMouseEnterUI;
	/// <summary>
	/// Cell the pointer rests on; while it is set, Update counts _overTimer and shows the popup
	/// after 0.2 s.
	/// </summary>
	Cell _overCell;
	bool _moveButtonVisible;
	float _overTimer;
	/// <summary>
	/// Grows only while _blinkPadlock is true; every 5 s the blinking padlocks of the active area
	/// fade. Unlocks and camera moves reset it.
	/// </summary>
	float _lockedBlinkTimer;
	/// <summary>
	/// Seconds during which the move button stays hidden. Update clamps it to exactly 0, because
	/// OnSetValue shows the button only when it equals 0.0f.
	/// </summary>
	float _dontShowMoveButtonTimer;
	MatchBoard _board;
	/// <summary>
	/// Runs every delayed or chained step here; it is advanced only from Update.
	/// </summary>
	private ZActionWorker _actionWorker;
	private GameObject _boardGameObject;
	/// <summary>
	/// Set when an item is used or a non-portal unlock starts; EnablePopupShowing clears it 2 s
	/// after UnlockObstacle.
	/// </summary>
	private bool _popupBlocked;
	private bool _blinkPadlock;
	/// <summary>
	/// Keys are atlas frame names and values are atlas textures. SwapUnlockedTexture looks entries
	/// up by obstacle Type, so the frame names must match the type strings.
	/// </summary>
	private Dictionary<string, Texture2D> _openedObstaclesTextures;

	/// <summary>
	/// Only keeps the board GameObject; the MatchBoard itself arrives later through OnInit.
	/// </summary>
	public ObstaclesStrategy(GameObject boardObject)
	{
		this._popupBlocked = false;
		this._lockedBlinkTimer = 0.0f;
		this._overTimer = 0.0f;
		this._overCell = null;
		this._moveButtonVisible = false;
		this._boardGameObject = boardObject;
		this._openedObstaclesTextures = new Dictionary<string, Texture2D>();
		this._actionWorker = new ZActionWorker();
		this._popupVisible = false;
		this._ignoreMouseEnterUI = false;
		this._blinkPadlock = false;
		this._dontShowMoveButtonTimer = 0.0f;
	}

	public void OnUnInit()
	{
		// Removes the same five handlers that OnInit adds; the two lists must stay in step or
		// handlers stay attached.
		EventManager.OnObstacleItemUsedEvent -= this.OnObstacleItemUsedEvent;
		EventManager.OnHideObstaclePopupEvent -= this.OnHideObstaclePopupEvent;
		EventManager.OnPlayObstacleUnlockAnimEvent -= this.OnPlayObstacleUnlockAnimEvent;
		EventManager.OnObstacleMoveButtonClickedEvent -= this.OnObstacleMoveButtonClickedEvent;
		EventManager.OnShowLevelTilesClearedNotify -= this.OnShowLevelTilesClearedNotify;
	}

	public void OnInit(MatchBoard board)
	{
		EventManager.OnObstacleItemUsedEvent += this.OnObstacleItemUsedEvent;
		EventManager.OnHideObstaclePopupEvent += this.OnHideObstaclePopupEvent;
		EventManager.OnPlayObstacleUnlockAnimEvent += this.OnPlayObstacleUnlockAnimEvent;
		EventManager.OnObstacleMoveButtonClickedEvent += this.OnObstacleMoveButtonClickedEvent;
		EventManager.OnShowLevelTilesClearedNotify += this.OnShowLevelTilesClearedNotify;
		this._board = board;
		// Cleared so that a repeated init does not keep records from an earlier map.
		this._board.MatchBoardData.ObstaclesData.Clear();
		foreach(TileLayer layer in board.MapData.Layers)
		{
			// Each matching layer yields at most one record.
			if(layer.NameWithoutIndex == "Obstacle" || layer.NameWithoutIndex == "Portal")
			{
				ObstacleUnlockingData obstacle = new ObstacleUnlockingData();
				for(int x = 0; x < layer.Tiles.Width; ++x)
				{
					for(int y = 0; y < layer.Tiles.Height; ++y)
					{
						Tile tile = layer.Tiles[x, y];
						// If several tiles on a layer carry "obstacletype", the last one scanned
						// (highest x, then highest y) sets Type and CellPosWithType.
						if(tile != null && tile.HasProperty("obstacletype"))
						{
							obstacle.Type = tile.GetPropertyAsString("obstacletype");
							obstacle.CellPosWithType = new BoardPos(x, y);
						}
					}
				}
				// Non-portal ids are the layer index; portal ids are the gems area index plus
				// 1000, so area 2 gives id 1002. This keeps the two ranges apart while layer
				// indices stay below 1000.
				if(obstacle.Type != string.Empty)
				{
					if(obstacle.Type != "portal")
					{
						obstacle.Id = layer.Index;
					}
					else
					{
						obstacle.Id = layer.GetPropertyAsInt("gemsareaindex") + 1000;
					}
					// The layer's unlockaction is only a default; the XML pass below overwrites
					// Required for every record whose type it lists.
					obstacle.Required = layer.GetPropertyAsString("unlockaction");
					board.MatchBoardData.ObstaclesData[obstacle.Id] = obstacle;
				}
			}
		}
		TextAsset textAsset = (TextAsset)Resources.Load("Data/Obstacles");
		NanoXMLDocument xmlDocument = new NanoXMLDocument(textAsset.text);
		NanoXMLNode rootNode = xmlDocument.RootNode;
		foreach(NanoXMLNode obstacleNode in rootNode.SubNodes)
		{
			if(obstacleNode.Name.Equals("Obstacle"))
			{
				string type = obstacleNode.GetAttribute("type").Value;
				// Every record of the node's type gets the same required action, item name and
				// unlock sound.
				foreach(var pair in board.MatchBoardData.ObstaclesData)
				{
					ObstacleUnlockingData obstacle = pair.Value;
					if(obstacle.Type == type)
					{
						obstacle.Required = obstacleNode.GetAttribute("required").Value;
						obstacle.Item = obstacleNode.GetAttribute("itemName").Value;
						obstacle.UnlockSound = obstacleNode.GetAttribute("unlockSound").Value;
					}
				}
			}
		}
		// Preloads both obstacle atlases. A frame name present in both ends up mapped to the
		// second texture.
		for(int i = 1; i <= 2; ++i)
		{
			string atlasName = string.Format("art/match3/board/obstacles_sheet_{0}_fixed", i);
			Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(atlasName);
			AtlasData atlasData = Singleton<GameManager>.Instance.AtlasFramesCache.GetAtlas(atlasName);
			foreach(var pair in atlasData.frames)
			{
				this._openedObstaclesTextures[pair.Key] = atlasData.texture;
			}
		}
		for(int x = 0; x < this._board.BoardSize.x; ++x)
		{
			for(int y = 0; y < this._board.BoardSize.y; ++y)
			{
				Cell cell = board.GetCell(x, y);
				if(cell != null && cell.ContainsObstacleArt)
				{
					ObstacleUnlockingData obstacle = this._board.MatchBoardData.ObstaclesData[cell.Obstacleid];
					obstacle.Cells.Add(cell);
					// Cells that are not accessible and lie in an area connect the obstacle to
					// that area. UnlockedFromArea keeps the smallest such index, with -1 meaning
					// none yet; areas 3 then 1 give 1.
					if(!cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_Accessible) && cell.AreaIndex >= 0)
					{
						obstacle.ConnectedAreas.Add(cell.AreaIndex);
						if(cell.AreaIndex < obstacle.UnlockedFromArea || obstacle.UnlockedFromArea == -1)
						{
							obstacle.UnlockedFromArea = cell.AreaIndex;
						}
					}
				}
			}
		}
		foreach(var pair in this._board.MatchBoardData.ObstaclesData)
		{
			ObstacleUnlockingData obstacle = pair.Value;
			// Bounding box of the obstacle stored as x=minX, y=minY, z=maxX, w=maxY. The minimum
			// starts at the board size and the maximum at 0, so the first counted cell sets both.
			// For portals only the inaccessible cells count.
			Vector4 area = new Vector4(board.BoardSize.x, board.BoardSize.y, 0, 0);
			foreach(var cell in obstacle.Cells)
			{
				if((obstacle.Type == "portal" && !cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_Accessible)) || obstacle.Type != "portal")
				{
					if(cell.BoardPos.x < area.x)
					{
						area.x = cell.BoardPos.x;
					}
					if(cell.BoardPos.x > area.z)
					{
						area.z = cell.BoardPos.x;
					}
					if(cell.BoardPos.y < area.y)
					{
						area.y = cell.BoardPos.y;
					}
					if(cell.BoardPos.y > area.w)
					{
						area.w = cell.BoardPos.y;
					}
				}
			}
			// Midpoint of the box; columns 2..5 give x 3.5.
			Vector2 center = new Vector2(area.x + (area.z - area.x) / 2, area.y + (area.w - area.y) / 2);
			Cell cellToTest = this._board.GetCell(new BoardPos((int)Math.Ceiling(center.x), (int)Math.Ceiling(center.y)));
			// If the cell at the rounded-up center is drawn mirrored (negative x scale), the
			// center x is floored, otherwise ceiled; y is truncated. For 3.5 this gives 3 when
			// mirrored and 4 otherwise.
			if(cellToTest && cellToTest.CellGameObject && cellToTest.CellGameObject.transform.localScale.x < 0)
			{
				obstacle.Center = new BoardPos(Mathf.FloorToInt(center.x), (int)center.y);
			}
			else
			{
				obstacle.Center = new BoardPos(Mathf.CeilToInt(center.x), (int)center.y);
			}
			Cell prettyCell = this._board.GetCell(obstacle.Center);
			// When the center cell has no game object, Flipped is not set here; the unlock
			// animations later use Flipped to mirror themselves.
			if(prettyCell.CellGameObject == null)
			{
				Debug.LogWarning("Cant get OBSTACLE CellGameObject - " + prettyCell.BoardPos);
			}
			else
			{
				obstacle.Flipped = prettyCell.CellGameObject.transform.localScale.x < 0;
			}
			// Only item-locked obstacles get a padlock. It is placed relative to the center of the
			// area the obstacle is unlocked from, so such an obstacle needs at least one connected
			// area.
			if(obstacle.Required == "Item")
			{
				GameObject lockButtonObj = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/ObstacleLock", _board.EffectsContainer, true);
				BoardPos areaCenter = this._board.MatchBoardData.AreaData[obstacle.UnlockedFromArea].Center;
				lockButtonObj.transform.position = GetBestVisibleOBCell(board, obstacle.Id, areaCenter);
				obstacle.LockedButton = lockButtonObj;
			}
		}
		// Reveals the obstacle cells bordering area 0 before saved progress is applied.
		CheckUnlockedAreaForObstacles(0);
		if(Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
		{
			// Restores each saved opened obstacle without animation: opened texture, padlock
			// removed, cells shown. Its locked area is then unlocked with the obstacle id as the
			// area id, the same pairing CreateUnlockingSequence uses.
			foreach(int obstacleId in Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.OpenedObstacles)
			{
				ObstacleUnlockingData obstacle = board.MatchBoardData.ObstaclesData[obstacleId];
				this.SwapUnlockedTexture(obstacle, false);
				obstacle.Unlocked = true;
				UnityEngine.Object.Destroy(obstacle.LockedButton);
				foreach(var cell in obstacle.Cells)
				{
					cell.Visible = true;
					cell.UpdateVisible(false);
				}
				this.UnlockLockedArea(obstacleId, obstacleId, false);
			}
		}
	}

	public Vector2 GetBestVisibleOBCell(MatchBoard board, int obstacleId, BoardPos boardPos)
	{
		// Board positions become world units through cell size / 100 with y pointing down, shifted
		// by half a cell horizontally and a full cell vertically.
		Vector2 centerMarksSize = new Vector2(MatchConsts.CELL_SIZE.x / 100f, MatchConsts.CELL_SIZE.y / 100f);
		Vector2 cellMarkCenter = new Vector2(MatchConsts.HALF_CELL_SIZE.x / 100f, MatchConsts.CELL_SIZE.y / 100f);
		Vector2 areaCenter = new Vector2(boardPos.x * centerMarksSize.x, -boardPos.y * centerMarksSize.y) - cellMarkCenter;
		Vector2 obstacleCenter = new Vector2(board.MatchBoardData.ObstaclesData[obstacleId].Center.x * centerMarksSize.x, -board.MatchBoardData.ObstaclesData[obstacleId].Center.y * centerMarksSize.y) - cellMarkCenter;
		// Clamps the obstacle center into a window around the given area center: x within
		// -3.5..+3.9 and y within -2.8..+2.55 of it. With an area center x of 2 and an obstacle x
		// of 10, the result x is 5.9.
		Vector2 target = new Vector2(Mathf.Clamp(obstacleCenter.x, (-3.5f) + areaCenter.x, 3.9f + areaCenter.x), Mathf.Clamp(obstacleCenter.y, (-2.8f) + areaCenter.y, 2.55f + areaCenter.y));
		// Fixed horizontal shift of 1.7 for one hard-coded level, area and obstacle combination.
		if(Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 26)
		{
			if(board.MatchBoardData.ActiveArea == 2 || board.MatchBoardData.ActiveArea == 0)
			{
				if(obstacleId == 3)
				{
					target.x += 1.7f;
				}
			}
		}
		return target;
	}

	void ShowPopup(int obsctacleId)
	{
		ObstacleUnlockingData ob = this._board.MatchBoardData.ObstaclesData[obsctacleId];		
		// Portals never get a popup; the popup is anchored at the screen position of the cell
		// under the mouse.
		if(ob.Type != "portal")
		{
			Vector3 cellMousePos = _board.ConvertPositionFromLocalToScreenSpace(_board.CellOnMouse.transform.position);
			EventData data = new EventData("OnShowObstaclePopupEvent");
			data.Data["x"] = cellMousePos.x;
			data.Data["y"] = cellMousePos.y;
			data.Data["obstacleId"] = obsctacleId;
			Singleton<GameManager>.Instance.EventManager.CallOnShowObstaclePopupEvent(data);
			this._popupVisible = true;
			this._ignoreMouseEnterUI = true;		
		}
	}

	void ClosePopup()
	{
		// Raises the hide event even when no popup is shown, and clears _overCell so Update stops
		// counting toward a new popup.
		EventData data = new EventData("OnHideObstaclePopupEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnHideObstaclePopupEvent(data);
		this._popupVisible = false;
		this._overCell = null;
		if(this._moveButtonVisible)
		{
			EventData moveButtonHideData = new EventData("OnHideObstacleMoveButtonEvent");
			Singleton<GameManager>.Instance.EventManager.CallOnHideObstacleMoveButtonEvent(moveButtonHideData);
			this._moveButtonVisible = false;
		}
	}

	// Event Handlers

	void OnShowLevelTilesClearedNotify(EventData e)
	{
		// Only notices of Type 1 start padlock blinking, and only 3 s later through the action
		// worker.
		if((int)e.Data["Type"] == 1)
		{
			this._actionWorker.AddParalelAction(new ExecuteAction(() => { this.OnShowLevelTilesClearedNotifyDelayed(); }, 3.0f));
		}
	}

	void OnShowLevelTilesClearedNotifyDelayed()
	{
		HashSet<int> obstacleIds = GetObstaclesInArea(this._board.MatchBoardData.ActiveArea);
		foreach(int key in obstacleIds)
		{
			ObstacleUnlockingData obstacle = this._board.MatchBoardData.ObstaclesData[key];
			// Only locked obstacles of the active area that are not mid-unlock and report
			// CouldBeUnlocked start blinking. Once _blinkPadlock is set, this file never clears
			// it; UnlockObstacle clears each record's BlinkingLock instead.
			if(!obstacle.Unlocked && !obstacle.Unlocking && obstacle.CouldBeUnlocked())
			{
				obstacle.BlinkingLock = true;
				this._blinkPadlock = true;
			}
		}
	}

	void OnPlayObstacleUnlockAnimEvent(EventData e)
	{
		int obstacleId = (int)e.Data["obstacleId"];
		CreateUnlockingSequence(obstacleId);
	}

	void OnHideObstaclePopupEvent(EventData e)
	{
		this._popupVisible = false;
	}

	void OnObstacleItemUsedEvent(EventData e)
	{
		// Blocks popups until 2 s after UnlockObstacle runs. This handler only consumes the item
		// and pans the camera to the obstacle center; the unlock itself comes from
		// OnPlayObstacleUnlockAnimEvent or BVT_UnlockObstacle.
		this._popupBlocked = true;
		string itemName = (string)e.Data["itemName"];
		int obstacleId = (int)e.Data["obstacleId"];
		GameData.ItemType itemType = GameData.GetInventoryItemFromString(itemName);
		Singleton<GameManager>.Instance.Player.ObstacleItems.Remove(itemType);
		this.MoveBoardToObstacle(obstacleId);
	}

	void OnObstacleMoveButtonClickedEvent(EventData e)
	{
		int obstacleId = (int)e.Data["obstacleId"];
		var obstacle = this._board.MatchBoardData.ObstaclesData[obstacleId];
		// Forwarded as an eye-button press at the obstacle center, which OnSetValue maps back to
		// this obstacle. The move button then stays suppressed for 1 s.
		_board.SetBoardValue(BoardValueType.BVT_ObstacleEyeButtonPress, 0, 0, obstacle.Center);
		this.ClosePopup();
		this._dontShowMoveButtonTimer = 1.0f;
	}

	// End Event Handlers

	HashSet<int> GetObstaclesInArea(int areaIndex)
	{
		// Ids of every obstacle whose ConnectedAreas contains the area; the set is empty when none
		// do.
		HashSet<int> obstacleIds = new HashSet<int>();
		foreach(var pair in this._board.MatchBoardData.ObstaclesData)
		{
			var ob = pair.Value;
			if(ob.ConnectedAreas.Contains(areaIndex))
			{
				obstacleIds.Add(pair.Key);
			}
		}
		return obstacleIds;
	}

	void CheckUnlockedAreaForObstacles(int areaIndex)
	{
		// Activates every cell of each obstacle touching the area, but makes visible only the
		// cells that lie inside that area. Portals also request their slots 0.01 s later, which
		// runs on a later Update.
		HashSet<int> obstacleIds = GetObstaclesInArea(areaIndex);
		foreach(int obstacleId in obstacleIds)
		{
			for(int y = 0; y < this._board.BoardSize.y; ++y)
			{
				for(int x = 0; x < this._board.BoardSize.x; ++x)
				{
					Cell cell = this._board.GetCell(x, y);
					if(cell.Obstacleid == obstacleId)
					{
						cell.CellGameObject.SetActive(true);
						if(cell.AreaIndex == areaIndex)
						{
							cell.Visible = true;
							cell.UpdateVisible(false);
						}
					}
				}
			}
			if(this._board.MatchBoardData.ObstaclesData[obstacleId].Type == "portal")
			{
				this._actionWorker.AddParalelAction(new ExecuteAction(() =>
				{
					this._board.SetBoardValue(BoardValueType.BVT_ShowPortalSlots, obstacleId, 0, BoardPos.Zero);
				}, 0.01f));
			}
		}
	}

	/// <summary>
	/// Matches need no obstacle handling.
	/// </summary>
	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
	}

	public void Update(MatchBoard board, float dt)
	{
		// Runs before the state check, so queued actions advance in every board state.
		this._actionWorker.UpdateActions(dt);
		if(board.BoardState == GameBoardState.GBS_WaitingForTurn || board.BoardState == GameBoardState.GBS_LevelTilesCleared)
		{
			if(this._overCell && !this._popupVisible && !this._popupBlocked)
			{
				this._overTimer += dt;
				// The popup appears after 0.2 s of hover. The timer resets afterwards even when
				// the cell maps to no obstacle.
				if(this._overTimer >= 0.2f)
				{
					int obstacleId = this.GetObstacleIdByCell(this._overCell);
					if(obstacleId >= 0)
					{
						this.ShowPopup(obstacleId);
					}
					this._overTimer = 0.0f;
				}
			}
		}
		if(this._dontShowMoveButtonTimer > 0)
		{
			this._dontShowMoveButtonTimer -= dt;
			// Clamped to exactly 0 because the move-button check in OnSetValue compares for
			// equality.
			if(this._dontShowMoveButtonTimer < 0)
			{
				this._dontShowMoveButtonTimer = 0.0f;
			}
		}
		if(this._blinkPadlock)
		{
			this._lockedBlinkTimer += dt;
			// Every 5 s, each obstacle of the active area flagged BlinkingLock blinks its padlock.
			if(this._lockedBlinkTimer >= 5.0f)
			{
				this._lockedBlinkTimer = 0.0f;
				HashSet<int> obstacleIds = GetObstaclesInArea(this._board.MatchBoardData.ActiveArea);
				foreach(int key in obstacleIds)
				{
					ObstacleUnlockingData ob = this._board.MatchBoardData.ObstaclesData[key];
					if(ob.BlinkingLock)
					{						
						BlinkObstacleLockButton(ob);
					}
				}
			}
		}
	}

	void BlinkObstacleLockButton(ObstacleUnlockingData ob)
	{
		// Three fades to half alpha and back, each leg 0.25 s, starting at 0, 0.5 and 1.0 s, which
		// covers 1.5 s.
		for(var i = 0; i < 3; ++i)
		{
			var lockObj = ob.LockedButton;
			LeanTween.alpha(lockObj, 0.5f, 0.25f)
				.setOnComplete(() =>  {
					LeanTween.alpha(lockObj, 1f, 0.25f);
				})
				.setDelay(i / 2f);
		}
	}

	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		// Eye button: hides the tiles-cleared notice, then moves the camera to the first connected
		// area other than the active one. After 1 s it updates statistics and shines tiles. An
		// obstacle connected only to the active area moves nothing. Portals fly instead.
		if(type == BoardValueType.BVT_ObstacleEyeButtonPress)
		{
			int obstacleId = this.GetObstacleIdByCell(board.GetCell(boardPos.x, boardPos.y));
			if(obstacleId >= 0)
			{
				EventData tilesClearedData = new EventData("OnHideLevelTilesClearedNotify");
				Singleton<GameManager>.Instance.EventManager.CallOnHideLevelTilesClearedNotify(tilesClearedData);
				ObstacleUnlockingData obstacle = board.MatchBoardData.ObstaclesData[obstacleId];
				if(obstacle.Type != "portal")
				{
					List<int> areas = new List<int>();
					areas.AddRange(obstacle.ConnectedAreas);
					areas.Remove(board.MatchBoardData.ActiveArea);
					if(areas.Count > 0)
					{
						int areaId = areas[0];
						this._board.MoveCameraToArea(areaId, true, 1.0f);
						this._actionWorker.AddParalelAction(new ExecuteAction(() =>
						{ 
							this._board.UpdateBoardStatistic(true);
						}, 1.0f));
						this._actionWorker.AddParalelAction(new ExecuteAction(() =>
						{
							this._board.SetBoardValue(BoardValueType.BVT_ShineLevelTiles);
						}, 1.0f));
						this._board.SetBoardValue(BoardValueType.BVT_MovingToNewBoard);
						this._lockedBlinkTimer = 0.0f;
					}
				}
				else
				{
					board.SetBoardValue(BoardValueType.BVT_FlyUsingPortal, obstacleId, 0, BoardPos.Zero);
				}
			}
		}
		else if(type == BoardValueType.BVT_UnlockObstacle)
		{
			int obstacleId = id;
			// An id of -1 means the obstacle is found from boardPos.
			if(obstacleId == -1)
			{
				obstacleId = GetObstacleIdByCell(this._board.GetCell(boardPos));
			}
			if(obstacleId >= 0)
			{
				this.CreateUnlockingSequence(obstacleId);
			}
		}
		else if(type == BoardValueType.BVT_UnlockPortalLockedArea)
		{
			// Animation is requested by passing BoardPos.Zero; any other position unlocks
			// instantly.
			this.UnlockLockedArea(id, (int)value, boardPos == BoardPos.Zero);
		}
		else if(type == BoardValueType.BVT_OnCellMouseEnter)
		{
			// Over an unlocked lians obstacle, a cell holding a chip fails the checks below, so
			// hovering it closes the popup.
			bool isBonusWin = true;
			Cell mouseEnterCell = board.GetCell(boardPos.x, boardPos.y);
			if(mouseEnterCell != null)
			{
				int obstacleId = this.GetObstacleIdByCell(this._board.GetCell(boardPos));
				if(obstacleId >= 0)
				{
					ObstacleUnlockingData mouseObstacle = this._board.MatchBoardData.ObstaclesData[obstacleId];
					if(mouseObstacle.Type == "lians" && mouseObstacle.Unlocked)
					{
						isBonusWin = !mouseEnterCell.IsChip();
					}	
				}
			}
			// When any condition fails, the popup and move button are closed.
			if(mouseEnterCell != null &&
				MatchHelperTools.IsPointInRect(boardPos, board.ActiveRect) &&
			    mouseEnterCell.CellType == CellType.CT_Obstacle &&
			    !this._popupBlocked &&
			    mouseEnterCell.CellGameObject != null &&
			    mouseEnterCell.CellGameObject.activeSelf &&
			    !mouseEnterCell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_Accessible) &&
			    !mouseEnterCell.TileAttributes.ContainsAttr(CellAttribute.CA_NoPopup) && 
				isBonusWin)
			{
				int obstacleId = this.GetObstacleIdByCell(this._board.GetCell(boardPos));
				if(obstacleId >= 0)
				{
					ObstacleUnlockingData obstacle = this._board.MatchBoardData.ObstaclesData[obstacleId];
					if(!obstacle.Unlocked)
					{
						// A locked obstacle arms the hover timer only when every on-board cell of
						// the 3x3 block is also an obstacle, so cells on the obstacle's rim do not
						// trigger it.
						if(this.IsNeighbourCellsObstacles(board, mouseEnterCell))
						{
							this._overCell = mouseEnterCell;
							this._overTimer = 0.0f;
						}
					}
					else
					{
						// Unlocked obstacles: repaired cells close the popup, except for lians.
						// Otherwise the move button is shown once, outside the suppression window,
						// and never for portals.
						if(mouseEnterCell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_OpenOnRepair) && obstacle.Type != "lians")
						{
							this.ClosePopup();
						}
						else if(!this._moveButtonVisible && this._dontShowMoveButtonTimer == 0.0f && obstacle.Type != "portal")
						{							
							BoardPos areaCenter = this._board.MatchBoardData.ActiveAreaData.Center;							
							Vector2 target = this.GetBestVisibleOBCell(board, mouseEnterCell.Obstacleid, areaCenter);
							// Scaled to pixels to subtract the board offset, then back to units. A
							// target of (3,-2) with a board position of (50,20) gives (2.5,-2.2).
							Vector3 newOBMarkPos = target * 100;
							newOBMarkPos.x -= this._board.GetBoardPos().x;
							newOBMarkPos.y -= this._board.GetBoardPos().y;
							EventData moveButtonData = new EventData("OnShowObstacleMoveButtonEvent");
							moveButtonData.Data["x"] = newOBMarkPos.x/100;
							moveButtonData.Data["y"] = newOBMarkPos.y/100;
							moveButtonData.Data["obstacleId"] = obstacle.Id;
							Singleton<GameManager>.Instance.EventManager.CallOnShowObstacleMoveButtonEvent(moveButtonData);
							this._moveButtonVisible = true;
						}
					}
				}
			}
			else
			{
				this.ClosePopup();
			}
		}
		else if(type == BoardValueType.BVT_MouseLeaveOnUI)
		{
			// The first leave after ShowPopup is swallowed and only resets the flag; later leaves
			// drop the hover and close a visible popup.
			if(!this._ignoreMouseEnterUI)
			{
				this._overTimer = 0.0f;
				this._overCell = null;
				if(this._popupVisible)
				{
					this.ClosePopup();
				}
			}
			else
			{
				this._ignoreMouseEnterUI = false;
			}
		}
	}
	
	bool IsNeighbourCellsObstacles(MatchBoard board, Cell testCell)
	{
		// Checks the full 3x3 block including the cell itself; off-board positions return null and
		// do not fail the test.
		bool result = true;
		BoardPos cellPos = testCell.BoardPos;
		for(int x = -1; x <= 1; ++x)
		{
			for(int y = -1; y <= 1; ++y)
			{
				Cell cell = board.GetCell(cellPos.x + x, cellPos.y + y);
				if(cell != null && cell.CellType != CellType.CT_Obstacle)
				{
					result = false;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Nothing happens at level end.
	/// </summary>
	public void OnLevelComplete(MatchBoard board)
	{
	}

	// Other  Functions
	void UnlockLockedArea(int obstacleId, int areaId, bool animated = true)
	{
		// Two passes. First, the obstacle's repaired cells (OpenOnRepair, no border objects,
		// non-empty tile) are unlocked and shown; they are redrawn only outside the active area,
		// and blockers are disabled and typed as crates. Second, every cell of areaId is unlocked
		// and shown.
		ObstacleUnlockingData obstacle = this._board.MatchBoardData.ObstaclesData[obstacleId];
		foreach(var cell in obstacle.Cells)
		{
			if(cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_OpenOnRepair) && cell.BorderGameObjects.Count == 0 && cell.TileType > TileType.TT_Empty)
			{
				cell.Locked = false;
				cell.Enabled = true;
				cell.Visible = true;
				if(cell.AreaIndex != _board.MatchBoardData.ActiveArea)
				{
					cell.UpdateVisible(animated);
				}
				if(cell.IsBlocker())
				{
					cell.Enabled = false;
					cell.CellType = CellType.CT_Crate;
				}
			}
		}
		for(int y = 0; y < this._board.BoardSize.y; ++y)
		{
			for(int x = 0; x < this._board.BoardSize.x; ++x)
			{				
				Cell cell = this._board.GetCell(x, y);
				if(cell.AreaIndex == areaId)
				{
					cell.Locked = false;
					cell.Visible = true;
					float tutorialDelay = 1.0f;
					// Tutorials are queued with a 1 s delay only when not yet shown. One extra
					// tutorial is tied to a fixed level number.
					if(cell.CellType == CellType.CT_TreasureChest)
					{
						if(!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("10"))
						{
							Singleton<GameManager>.Instance.ShowTutorialDelayed("10", tutorialDelay, false);
						}
					}
					else if(cell.CellType == CellType.CT_ItemInRock)
					{
						if(!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("12"))
						{
							Singleton<GameManager>.Instance.ShowTutorialDelayed("12", tutorialDelay, false);
						}
						if(Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 5 &&
					   		!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("32"))
						{
							Singleton<GameManager>.Instance.ShowTutorialDelayed("32", tutorialDelay, false);
						}
					}
					cell.UpdateVisible(animated);
				}
			}
		}
		// After the cells change, the board is refreshed, obstacles bordering the new area are
		// revealed, and the new area is announced.
		this._board.SetMustRefresh(RefreshType.RT_Normal);
		this.CheckUnlockedAreaForObstacles(areaId);
		this._board.SetBoardValue(BoardValueType.BVT_NewAreaUnlocked, areaId, 0.0f, BoardPos.Zero);
	}

	void EnablePopupShowing()
	{
		this._popupBlocked = false;
	}

	void UnlockObstacle(int id)
	{
		this._lockedBlinkTimer = 0.0f;
		ObstacleUnlockingData obstacle = this._board.MatchBoardData.ObstaclesData[id];
		// Timeline for every unlock: popups allowed at 2 s, active rect set back to 1 at 10 s after
		// widening to 4 in CreateUnlockingSequence; item unlocks also move the camera at 0.5 s and
		// refresh at 0.51 s.
		this._actionWorker.AddParalelAction(new ExecuteAction(() =>
		{
			this.EnablePopupShowing();
		}, 2.0f));
		this._actionWorker.AddParalelAction(new ExecuteAction(() =>
		{
			_board.ActiveRectExtender = 1;
			_board.RecalcActiveArea();
		}, 10.0f));
		if(obstacle.Required == "Item")
		{
			this._actionWorker.AddParalelAction(new ExecuteAction(() =>
			{
				this._board.MoveCameraToArea(id, true, 1.0f);
			}, 0.5f));
			this._actionWorker.AddParalelAction(new ExecuteAction(() =>
			{
				this._board.SetMustRefresh(RefreshType.RT_Normal);
			}, 0.51f));
		}
		// Center moves down 2 rows for forest and 1 for rockpile; later camera moves and
		// move-button placement use this shifted center.
		if(obstacle.Type == "forest")
		{
			obstacle.Center.y += 2;
		}
		if(obstacle.Type == "rockpile")
		{
			obstacle.Center.y += 1;
		}
		obstacle.Unlocked = true;
		obstacle.Unlocking = false;
		obstacle.BlinkingLock = false;
		// Hides the move button for 0.5 s after the unlock.
		this._dontShowMoveButtonTimer = 0.5f;
		foreach(Cell cell in obstacle.Cells)
		{
			// A repaired cell with a blocker takes the blocker's tile type, and crate blockers
			// also make it a crate cell; a cell without one gets a falling chip.
			if(cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_OpenOnRepair) && cell.BorderGameObjects.Count == 0 && cell.TileType > TileType.TT_Empty)
			{
				if(cell.BlockerGameObject != null)
				{
					Blocker block = cell.BlockerGameObject.GetComponent<Blocker>();
					if(block.BlockerType == TileType.TT_Crate)
					{
						cell.CellType = CellType.CT_Crate;
					}
					cell.TileType = cell.BlockerGameObject.GetComponent<Blocker>().BlockerType;
				}
				else
				{
					this._board.MatchCore.InitChipAsFalling(_board, cell);
				}
			}
		}
		this.SwapUnlockedTexture(obstacle, true);
	}

	void SwapUnlockedTexture(ObstacleUnlockingData obstacle, bool animated)
	{
		// For each cell with a sprite, a clone copies position, scale, sprite and sorting so the
		// old look stays visible. The cell's renderer then gets a sprite cut from the opened
		// texture at the same rect, center pivot and same pixels per unit. Animated swaps fade the
		// clone over HIDE_TWEEN_TIME before destroying it; otherwise it is destroyed at once.
		foreach(Cell cell in obstacle.Cells)
		{
			if(cell.CellGameObject != null)
			{
				SpriteRenderer cellRenderer = cell.CellGameObject.GetComponent<SpriteRenderer>();
				if(cellRenderer != null && cellRenderer.sprite != null)
				{
					GameObject cloneObj = new GameObject();
					cloneObj.transform.position = cellRenderer.transform.position;
					cloneObj.transform.localScale = cellRenderer.transform.localScale;
					SpriteRenderer cloneRender = cloneObj.AddComponent<SpriteRenderer>();
					cloneRender.sprite = cellRenderer.sprite;
					cloneRender.sortingLayerName = cellRenderer.sortingLayerName;
					cloneRender.sortingOrder = cellRenderer.sortingOrder;
					// setting obstacle new texture
					cellRenderer.sprite = Sprite.Create(this._openedObstaclesTextures[obstacle.Type], cellRenderer.sprite.rect, new Vector2(0.5f, 0.5f), cellRenderer.sprite.pixelsPerUnit);
					// destroying clone sprite
					if(animated)
					{
						LeanTween.alpha(cloneObj, 0.0f, UIConsts.HIDE_TWEEN_TIME).setOnComplete(() =>
							{
								UnityEngine.Object.Destroy(cloneObj);
							});
					}
					else
					{
						UnityEngine.Object.Destroy(cloneObj);
					}
				}
			}
		}
	}

	int GetObstacleIdByCell(Cell cellToTest)
	{
		// Linear search of every obstacle's cells by board position. Returns the first matching
		// key, or -1 for null or no match; callers treat negative ids as none.
		if(cellToTest != null)
		{
			foreach(var pair in this._board.MatchBoardData.ObstaclesData)
			{
				ObstacleUnlockingData obstacle = pair.Value;
				foreach(Cell cell in obstacle.Cells)
				{
					if(cell.BoardPos == cellToTest.BoardPos)
					{
						return pair.Key;
					}
				}
			}
		}
		return -1;
	}

	void MoveBoardToObstacle(int id)
	{
		this._board.MoveCameraToPos(this._board.MatchBoardData.ObstaclesData[id].Center, true, Vector3.zero, 0.85f);
	}

	void CreateUnlockingSequence(int id)
	{
		// Widens the active rect to 4; UnlockObstacle sets it back to 1 after 10 s.
		_board.ActiveRectExtender = 4;
		ObstacleUnlockingData obstacle = this._board.MatchBoardData.ObstaclesData[id];		
		obstacle.Unlocking = true;
		// The animation starts as soon as its duration is computed; the wait then delays
		// UnlockObstacle by that duration. Portals return 0 and unlock at once. Non-portals also
		// unlock the area that has the obstacle's id and block popups meanwhile.
		ZAction action = this._actionWorker.AddParalelAction(new WaitAction(this.PlayUnlockObstacleAnimation(id)))
			.AddAction(new ExecuteAction(() => {
				this.UnlockObstacle(id);
			}));
		if(obstacle.Type != "portal")
		{
			this._popupBlocked = true;
			action.AddAction(new ExecuteAction(() => { this.UnlockLockedArea(id, id); }));
		}
	}

	void PlayUnlockObstacleSound(int id)
	{
		ObstacleUnlockingData obstacle = this._board.MatchBoardData.ObstaclesData[id];
		if(obstacle.UnlockSound != string.Empty)
		{
			MusicManager.playSound(obstacle.UnlockSound);
		}
	}

	float PlayUnlockObstacleAnimation(int id)
	{
		ObstacleUnlockingData obstacle = this._board.MatchBoardData.ObstaclesData[id];
		float itemFlyTime = 0.0f;
		float itemAnimTime = 0.5f;
		// Portals have no animation, and their padlock is left untouched.
		if(obstacle.Type == "portal")
		{
			return 0.0f;
		}
		this._lockedBlinkTimer = 0.0f;
		// Stops any blink tween before fading the padlock out over 0.2 s and destroying it.
		LeanTween.cancel(obstacle.LockedButton);
		LeanTween.alpha(obstacle.LockedButton, 0.0f, 0.2f).setDestroyOnComplete(true);
		string itemName = obstacle.Item;
		GameData.ItemType itemType = GameData.GetInventoryItemFromString(itemName);
		GameObject itemObj = MatchAnimFabrik.InstantiateInventoryItem(itemType, this._boardGameObject);
		itemObj.GetComponent<SpriteRenderer>().sortingLayerName = Consts.SORTING_LAYER_TOPEFFECTS;
		// The item appears at the board position converted to world units.
		itemObj.transform.position = this._board.GetBoardPos() / 100.0f;
		// Each type picks its animation prefab, when the sound plays (itemFlyTime) and the
		// returned duration (itemAnimTime). Unknown types only fade the item after 0.2 s and
		// return 0.5.
		switch(obstacle.Type)
		{
			case "lians":
				itemFlyTime = 0.6f;
				GameObject lians = MatchAnimFabrik.InstantiateObstacleUnlockAnim(obstacle.Type, this._boardGameObject);
				lians.transform.position = itemObj.transform.position;
				itemAnimTime = 2.7f;
				break;
			case "watermill":
				itemFlyTime = 0.3f;
				GameObject wather = MatchAnimFabrik.InstantiateObstacleUnlockAnim(obstacle.Type, this._boardGameObject);
				wather.transform.position = itemObj.transform.position;
				Vector3 watherPos = itemObj.transform.position;
				// Flipped obstacles rotate the prefab 180 degrees about Y and mirror the x offset;
				// after sliding, the prefab's controller plays.
				if(obstacle.Flipped)
				{
					wather.transform.Rotate(Vector3.up, 180.0f);
					watherPos += new Vector3(0.92f, -1.24f, 5);
				}
				else
				{
					watherPos += new Vector3(-0.92f, -1.24f, 0);
				}
				LeanTween.value(wather, wather.transform.position, watherPos, UIConsts.EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME)
				.setOnUpdate((Vector3 value) => 
				{
					wather.transform.position = value;
				}).setOnComplete(() => 
				{
					wather.transform.Find("crank").GetComponent<UnlockObstacleAnimController>().Play();
				});
				itemAnimTime = 1.1f;
				break;
			case "gate":
				itemFlyTime = 0.2f;
				GameObject gate = MatchAnimFabrik.InstantiateObstacleUnlockAnim(obstacle.Type, this._boardGameObject);
				gate.transform.position = itemObj.transform.position;
				Vector3 gatePos = itemObj.transform.position;
				if(obstacle.Flipped)
				{
					gate.transform.Rotate(Vector3.up, 180.0f);
					gatePos += new Vector3(0.63f, -1.49f, 5);
				}
				else
				{
					gatePos += new Vector3(-0.63f, -1.49f, 0);
				}
				LeanTween.value(gate, gate.transform.position, gatePos, UIConsts.EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME)
				.setOnUpdate((Vector3 value) => 
				{
					gate.transform.position = value;
				}).setOnComplete(() => 
				{
					gate.transform.Find("container").GetComponent<UnlockObstacleAnimController>().Play();
				});
				itemAnimTime = 1.55f;
				break;
			case "rockpile":
				itemFlyTime = 0.8f;
				GameObject rockpile = MatchAnimFabrik.InstantiateObstacleUnlockAnim(obstacle.Type, this._boardGameObject);
				rockpile.transform.position = itemObj.transform.position;
				itemAnimTime = 3.0f;
				break;
			case "forest":
				itemFlyTime = 0.6f;
				GameObject forest = MatchAnimFabrik.InstantiateObstacleUnlockAnim(obstacle.Type, this._boardGameObject);
				forest.transform.position = itemObj.transform.position;
				itemAnimTime = 2.8f;
				break;
			default:
				this._actionWorker.AddParalelAction(new ExecuteAction(() => { LeanTween.alpha(itemObj, 0.0f, 0.3f); }, 0.2f));
				break;
		}
		// The unlock sound plays itemFlyTime seconds after the animation starts.
		this._actionWorker.AddParalelAction(new WaitAction(itemFlyTime))
			.AddAction(new ExecuteAction(() =>
			{
				this.PlayUnlockObstacleSound(id);
			}));
		GameObject.Destroy(itemObj);
		return itemAnimTime;
	}
}
