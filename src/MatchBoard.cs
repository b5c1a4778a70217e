/*
 * Runs a match-three board. Init reads the tile map, seeds chips, builds a bounding rectangle for
 * each area, works out the move count and places the camera. Update tracks the hovered cell, runs
 * Refresh while a refresh is flagged or cells are falling, and advances the queued actions.
 * SwapCell tests a swap on a trial exchange of chip types, spends a move and queues a swap action.
 * Matches go through OnMatch and the cascade counter until Refresh finds none and decides between
 * win, out of moves or play on. Registered IBoardStrategy objects get each lifecycle hook and
 * every SetBoardValue broadcast.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Queued actions run through members not declared here, such as AddParalelAction, UpdateActions
/// and ResetActions.
/// </summary>
public class MatchBoard : ZActionWorker
{
	/// <summary>
	/// Duration in seconds of the camera moves started by Init and GoToNextArea.
	/// </summary>
	public const float BOARD_MOVE_TIME = 1f;
	private Camera _camera;
	private ZAction _selectAction;
	/// <summary>
	/// OnMatch increments this on each match. Refresh resets it to zero after broadcasting
	/// BVT_CascadesFinished, so it counts the matches in the current chain.
	/// </summary>
	private int _cascadeCounter;
	/// <summary>
	/// SetMustRefresh sets this flag. Update clears it after calling Refresh once.
	/// </summary>
	private bool _mustRefresh;
	public GameBoardState BoardState;
	private List<IBoardStrategy> _strategiesList;
	/// <summary>
	/// Stores the command last passed to FinishLevel, so Refresh can resume the finish once the
	/// pre-finish bombs have blown.
	/// </summary>
	private BoardValueType _finishBoardCommand;
	public int RemovedChipsCount;
	public MatchStrategy MatchCore;
	public bool MousePressed;
	public RefreshType RefreshType;
	public Vector3 MousePos;
	public X_UniTMX.Map MapData;
	public bool MatchHandled;
	/// <summary>
	/// Multiplier on the half area size in RecalcActiveArea; a value of 2 doubles the active
	/// rectangle around the same center.
	/// </summary>
	public int ActiveRectExtender;
	public BoardMouseStateBase MouseState;
	public BoardPauseType PauseType;
	/// <summary>
	/// Holds left, top, right and bottom as x, y, z and w in board cells, centered on the active
	/// area.
	/// </summary>
	public Vector4 ActiveRect;
	public Cell CellOnMouse;
	public List<Cell> JustSwapedCells;
	public GameObject EffectsContainer;
	public GameData.PowerUpType ActivePowerUp;
	public ZActionWorker PowerUpWorker;
	public MatchBoardShaker BoardShaker;
	public bool ClearSwappedCells = false;
	public Vector2 BoardSize { get; private set; }
	/// <summary>
	/// Reads and writes the player's data through the GameManager singleton, so the board keeps no
	/// copy of its own.
	/// </summary>
	public MatchBoardData MatchBoardData
	{
		get
		{
			return Singleton<GameManager>.Instance.Player.MatchBoardData;
		}
		set
		{
			Singleton<GameManager>.Instance.Player.MatchBoardData = value;
		}
	}
	private Cell _selCell = null;
	private BoardPos _lastSelCel;

	/// <summary>
	/// Assigning MatchBoardData here replaces the data stored on the player. The named GameObject
	/// created here holds board effects, and UnInit destroys it.
	/// </summary>
	public MatchBoard()
	{
		this.ActiveRectExtender = 1;
		this.MatchBoardData = new MatchBoardData();
		this.MatchCore = new MatchStrategy();
		this._selCell = null;
		this._cascadeCounter = 0;
		this.RefreshType = global::RefreshType.RT_None;
		this._mustRefresh = false;
		this._strategiesList = new List<IBoardStrategy>();
		this.BoardState = GameBoardState.GBS_StartLevelAnimation;
		this.JustSwapedCells = new List<Cell>();
		this.MouseState = new BoardMouseMatchingState(this);
		this.PauseType = BoardPauseType.BPT_None;
		this.MousePressed = false;
		this.EffectsContainer = new GameObject();
		this.EffectsContainer.name = "BoardEffectsAndIcons";
		this.PowerUpWorker = new ZActionWorker();
		this.MatchHandled = false;
		this._finishBoardCommand = BoardValueType.BVT_AllLevelStuffCleared;
		this.RemovedChipsCount = 0;
		this.ClearSwappedCells = false;
	}

	/// <summary>
	/// Converts the cell's world position to design-resolution screen pixels, truncates them to
	/// integers and raises OnAddScorePoints with the point count.
	/// </summary>
	public void AddScorePoints(Cell cell, int points, bool useOffset = false)
	{
		Vector3 position = cell.transform.position;
		position = this.ConvertPositionFromLocalToScreenSpace(position);
		EventData eventData = new EventData("OnAddScorePoints");
		eventData.Data["x"] = (int)position.x;
		eventData.Data["y"] = (int)position.y;
		eventData.Data["points"] = points;
		eventData.Data["useOffset"] = useOffset;
		Singleton<GameManager>.Instance.EventManager.CallOnAddScorePoints(eventData);
	}

	/// <summary>
	/// Used only for challenge levels: a cell whose chip type equals ChipAvailableValue is set to
	/// -1. Null cells are skipped.
	/// </summary>
	private void InitChipForChallenge(Cell cell)
	{
		if (cell != null && cell.ChipType == MatchConsts.ChipAvailableValue)
		{
			cell.ChipType = -1;
		}
	}

	/// <summary>
	/// Clears CA_SpecialChecked and adds the cell to JustSwapedCells, then drops any selection. The
	/// requested normal refresh makes the next Update call Refresh.
	/// </summary>
	public void BlowSpecialChip(Cell bomb)
	{
		bomb.ChipAttributes.RemAttr(CellAttribute.CA_SpecialChecked);
		this.JustSwapedCells.Add(bomb);
		this.SetSelectCell(null);
		this.SetMustRefresh(global::RefreshType.RT_Normal);
	}

	/// <summary>
	/// Strategies must be registered with AddBoardStrategy before this runs, because OnInit is sent
	/// only to the strategies already in the list.
	/// </summary>
	public void Init(X_UniTMX.Map mapData, Camera camera, LevelType levelType)
	{
		this._camera = camera;
		this.MapData = mapData;
		this.BoardSize = new Vector2((float)this.MapData.Width, (float)this.MapData.Height);
		this.MatchBoardData.InitData(mapData.GetPropertyAsInt("scores"));
		Singleton<GameManager>.Instance.Player.ObstacleItems.Clear();
		Singleton<GameManager>.Instance.ServerStatistic.StartLevelSession();
		Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("levelname", mapData.MapObject.name);
		Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("levelnumber", Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString());
		Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "0");
		this.MatchBoardData.LevelType = levelType;
		
		// Rows are scanned outer and columns inner. The cell is used without a null check, so
		// every position inside the map size must yield a cell.
		for (int i = 0; i < this.BoardSize.y; i++)
		{
			for (int j = 0; j < this.BoardSize.x; j++)
			{
				Cell cell = this.MapData.GetCell(j, i);
				if (levelType != LevelType.Challenge)
				{
					this.MatchCore.InitChipAsFalling(this, cell);
				}
				else
				{
					this.InitChipForChallenge(cell);
				}
				
				// Only cells with a nonnegative area index that hold a chip, a blocker or a tile
				// widen their area's rectangle. For example, cells at (2,3) and (7,9) give TL
				// (2,3) and RB (7,9). The center is recomputed after each cell.
				if (cell.AreaIndex >= 0)
				{
					if (cell.IsChip() || cell.IsBlocker() || cell.TileType != TileType.TT_None)
					{
						if (!this.MatchBoardData.AreaData.ContainsKey(cell.AreaIndex))
						{
							this.MatchBoardData.AreaData[cell.AreaIndex] = new FieldAreaData();
						}
						FieldAreaData fieldAreaData = this.MatchBoardData.AreaData[cell.AreaIndex];
						fieldAreaData.Index = cell.AreaIndex;
						fieldAreaData.BoundRectTL.x = Mathf.Min(cell.BoardPos.x, fieldAreaData.BoundRectTL.x);
						fieldAreaData.BoundRectTL.y = Mathf.Min(cell.BoardPos.y, fieldAreaData.BoundRectTL.y);
						fieldAreaData.BoundRectRB.x = Mathf.Max(cell.BoardPos.x, fieldAreaData.BoundRectRB.x);
						fieldAreaData.BoundRectRB.y = Mathf.Max(cell.BoardPos.y, fieldAreaData.BoundRectRB.y);
						fieldAreaData.CalcCenter();
					}
				}
			}
		}
		EventData eventData = new EventData("OnChangeMovesEvent");
		eventData.Data["start"] = true;
		
		// In relaxed mode, classic levels add RELAXED_MODE_EXTRA_MOVES once per area, so three
		// areas add three times that constant. Cave levels add one flat amount instead.
		int moves = mapData.GetPropertyAsInt("moveslimit");
		if (Singleton<GameManager>.Instance.Player.RelaxedMode)
		{
			if (levelType == LevelType.Classic)
			{
				moves += Consts.RELAXED_MODE_EXTRA_MOVES * this.MatchBoardData.AreaData.Count;
			}
			else if (levelType == LevelType.Cave)
			{
				moves += Consts.RELAXED_MODE_CAVE_EXTRA_MOVES;
			}
		}
		
		eventData.Data["start_moves"] = moves;
		int extraMoves = 0;
		// Bonus moves apply only to a fresh start. For a saved level, the stored counts travel in
		// loaded_moves and loaded_extramoves instead.
		if (!Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
		{
			extraMoves = this.GetExtraMoves(levelType);
			this.MatchBoardData.ExtraMoveCount = extraMoves;
		}
		GameData.HorseState hs = Singleton<GameManager>.Instance.Settings.User.HorseCurrentState;
		eventData.Data["horse_state"] = hs;
		eventData.Data["extra_moves"] = extraMoves;
		eventData.Data["level_type"] = levelType;
		this.MatchBoardData.MoveCount = moves + extraMoves;
		// Challenge levels ignore the computed count and use 1. They also skip the moves counter,
		// and UseMove never decrements it for them.
		if (levelType == LevelType.Challenge)
		{
			this.MatchBoardData.MoveCount = 1;
			this.MatchBoardData.FewestMoves = mapData.GetPropertyAsInt("FewestMoves");
		}
		else if (!Singleton<GameManager>.Instance.ScriptedPlayMode)
		{
			// In scripted play mode the moves counter is not initialized.
			if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
			{
				eventData.Data["loaded_moves"] = Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.MoveCount;
				eventData.Data["loaded_extramoves"] = Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.ExtraMoveCount;
			}
			this.TryInitMovesCounter(eventData);
		}
		
		foreach (IBoardStrategy current in this._strategiesList)
		{
			current.OnInit(this);
		}
		
		// The camera moves only on a fresh start. Classic levels first jump straight to cell (6,0)
		// and then animate to area 0, so the first area slides into view.
		if (!Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
		{
			if (levelType != LevelType.Classic)
			{
				this.MoveCameraToArea(0, false, BOARD_MOVE_TIME);
			}
			else
			{
				this.MoveCameraToPos(new BoardPos(6, 0), false, default(Vector3), BOARD_MOVE_TIME);
				this.MoveCameraToArea(0, true, BOARD_MOVE_TIME);
			}
		}
		
		// Sent last, after the strategies are initialized and the camera is placed.
		this.SetBoardValue(BoardValueType.BVT_CheckLevel);
	}

	/// <summary>
	/// If the main menu form does not exist yet, this reschedules itself every 0.1 seconds until it
	/// does. It then hands the event data to the form's MovesCounter child.
	/// </summary>
	private void TryInitMovesCounter(EventData eData)
	{
		GameObject formFromID = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
		if (formFromID)
		{
			formFromID.transform.Find("MovesCounter").GetComponent<MovesCounter>().StartInit(eData);
			return;
		}
		LeanTween.delayedCall(0.1f, delegate
		{
			this.TryInitMovesCounter(eData);
		});
	}

	/// <summary>
	/// Classic levels with a HorseType of 0 or more get a bonus by horse state, and any state other
	/// than Healthy, Normal or Malnourished gets the dying bonus. Cave levels get
	/// OIL_CAN_MOVES_BONUS per oil can, so two cans give double. Every other case returns 0.
	/// </summary>
	public int GetExtraMoves(LevelType levelType)
	{
		if (levelType == LevelType.Classic)
		{
			if (Singleton<GameManager>.Instance.Settings.User.HorseType >= 0)
			{
				if (Singleton<GameManager>.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Healthy)
				{
					return MatchConsts.HORSE_HEALTHY_MOVES_BONUS;
				}
				if (Singleton<GameManager>.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Normal)
				{
					return MatchConsts.HORSE_NORMAL_MOVES_BONUS;
				}
				if (Singleton<GameManager>.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Malnourished)
				{
					return MatchConsts.HORSE_MALNOURISHED_MOVES_BONUS;
				}
				return MatchConsts.HORSE_DYING_MOVES_BONUS;
			}
		}
		else if (levelType == LevelType.Cave)
		{
			int itemsCount = Singleton<GameManager>.Instance.Settings.User.GetItemsCount(GameData.ItemType.OilCan);
			if (itemsCount > 0)
			{
				return MatchConsts.OIL_CAN_MOVES_BONUS * itemsCount;
			}
		}
		return 0;
	}

	public void QuickRestart()
	{
	}

	/// <summary>
	/// Asks MatchCore for matchable cells in the active rectangle and swaps the first two when more
	/// than two come back. The swap goes through SwapCell, so the pause and move checks still
	/// apply.
	/// </summary>
	public void MatchOnCheat()
	{
		List<Cell> matchableCells = new List<Cell>();
		this.MatchCore.GetCanMatch(this, matchableCells, this.ActiveRect, false);
		if (matchableCells.Count > 2)
		{
			this.SwapCell(matchableCells[0], matchableCells[1]);
		}
	}

	/// <summary>
	/// The state is set to unloading and the action queue is reset before BVT_UnloadLevel reaches
	/// the strategies. Afterwards the map, core and mouse state are null; Refresh checks MatchCore,
	/// but most other members use MapData unchecked, so Init must run again before further use.
	/// </summary>
	public void UnInit()
	{
		this.BoardState = GameBoardState.GBS_Unloading;
		base.ResetActions();
		this.SetBoardValue(BoardValueType.BVT_UnloadLevel);
		foreach (IBoardStrategy current in this._strategiesList)
		{
			current.OnUnInit();
		}
		this._camera = null;
		this._selectAction = null;
		this._selCell = null;
		this.MatchCore = null;
		this.MapData = null;
		this.MouseState = null;
		this.JustSwapedCells.Clear();
		this._strategiesList.Clear();
		GameObject.Destroy(this.EffectsContainer);
		this.EffectsContainer = null;
	}

    /// <summary>
    /// Does anything only on classic levels. It refreshes the active area's badge and then picks at
    /// most one notification.
    /// </summary>
    public void UpdateBoardStatistic(bool checkLevelTileOnly = false)
    {
        if (this.MatchBoardData.LevelType == LevelType.Classic)
        {
            BadgeStatistic badgeStatistic = this.MatchBoardData.ActiveAreaData.BadgeStatistic;
            badgeStatistic.CheckBadge();
            // unclearedLevelTiles counts the level tiles still uncleared across all areas.
            // allAreasHaveBadge stays true only if every area already has its badge.
            int unclearedLevelTiles = 0;
            bool allAreasHaveBadge = true;
			foreach (KeyValuePair<int, FieldAreaData> current in this.MatchBoardData.AreaData)
			{
				if (!current.Value.BadgeStatistic.Badge)
				{
					allAreasHaveBadge = false;
				}
				unclearedLevelTiles += current.Value.BadgeStatistic.TotalLevelTiles - current.Value.BadgeStatistic.ClearedLevelTiles;
			}
            // The board-cleared notice needs all four: the active area has its badge, no portal
            // gems remain, some other area still lacks its badge, and moves remain. The refresh is
            // delayed 2 seconds, and the per-area flag plays the sound only once.
            if (badgeStatistic.Badge && !this.MatchCore.IsFieldContainsPortalGems(this) && !allAreasHaveBadge && this.MatchBoardData.MoveCount > 0)
            {
                EventData eventData = new EventData("OnShowLevelTilesClearedNotify");
                eventData.Data["Type"] = ClearedTilesNotification.NotifyType.BoardCleared;
                Singleton<GameManager>.Instance.EventManager.CallOnShowLevelTilesClearedNotify(eventData);
				this.PreRefresh();
                this.AddParalelAction(new ExecuteAction(delegate
				{
					this.Refresh();
				}, 2f));
                if (!this.MatchBoardData.ActiveAreaData.PlayedBoardClearedSound)
                {
                    MusicManager.playSound("board_cleared");
                    this.MatchBoardData.ActiveAreaData.PlayedBoardClearedSound = true;
                }
            }
            else if (!badgeStatistic.ContainsLevelTile() && checkLevelTileOnly && !allAreasHaveBadge && this.MatchBoardData.MoveCount > 0)
            {
                EventData tilesClearedData = new EventData("OnShowLevelTilesClearedNotify");
                tilesClearedData.Data["Type"] = ClearedTilesNotification.NotifyType.LevelTilesCleared;
                Singleton<GameManager>.Instance.EventManager.CallOnShowLevelTilesClearedNotify(tilesClearedData);
                if (!this.MatchBoardData.ActiveAreaData.PlayedLevelTilesClearedSound)
                {
                    MusicManager.playSound("all_red_tiles_cleared");
                    this.MatchBoardData.ActiveAreaData.PlayedLevelTilesClearedSound = true;
                }
            }
            // When 3 or fewer level tiles remain uncleared across all areas, every remaining level
            // tile on the whole board gets a particle spawner. The AddedLastLevelTilesHint flag
            // makes this happen once per level.
            if (checkLevelTileOnly && unclearedLevelTiles <= 3 && this.MatchBoardData.LevelType == LevelType.Classic && !this.MatchBoardData.AddedLastLevelTilesHint)
            {
                this.MatchBoardData.AddedLastLevelTilesHint = true;
                for (int i = 0; i < this.BoardSize.x; i++)
                {
                    for (int j = 0; j < this.BoardSize.y; j++)
                    {
                        Cell cell = this.GetCell(i, j);
                        if (cell.TileType == TileType.TT_LevelTile)
                        {
                            cell.TileGameObject.AddComponent<LastLevelTilesParticleSpawner>();
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Builds the rectangle from the area center plus and minus the scaled half size. With center
	/// (10,8), extender 1 and a half size of (4,5), it becomes x 6, y 3, z 14, w 13.
	/// </summary>
	public void RecalcActiveArea()
	{
		FieldAreaData activeAreaData = this.MatchBoardData.ActiveAreaData;
		this.ActiveRect = new Vector4(activeAreaData.Center.x - MatchConsts.HALF_AREA_SIZE.x * this.ActiveRectExtender, activeAreaData.Center.y - MatchConsts.HALF_AREA_SIZE.y * this.ActiveRectExtender, activeAreaData.Center.x + MatchConsts.HALF_AREA_SIZE.x * this.ActiveRectExtender, activeAreaData.Center.y + MatchConsts.HALF_AREA_SIZE.y * this.ActiveRectExtender);
	}

	/// <summary>
	/// Sets the active area and recalculates the rectangle before moving the camera. Areas with an
	/// odd row count (for example rows 2 to 10, which is 9 rows) are shifted half a cell
	/// vertically, except on cave levels. Division by 100 turns pixel sizes into world units,
	/// matching the ×100 in GetBoardPos.
	/// </summary>
	public void MoveCameraToArea(int area, bool animated = true, float moveTime = 1f)
	{
		Vector3 offset = Vector3.zero;
		FieldAreaData fieldAreaData = this.MatchBoardData.AreaData[area];
		this.MatchBoardData.ActiveArea = area;
		this.RecalcActiveArea();
		if (this.MatchBoardData.LevelType != LevelType.Cave && (fieldAreaData.BoundRectRB.y + 1 - fieldAreaData.BoundRectTL.y) % 2 != 0)
		{
			offset.y = MatchConsts.HALF_CELL_SIZE.y / 100f;
		}
		if (this.MatchBoardData.LevelType != LevelType.Challenge)
		{
			offset.x -= MatchConsts.HALF_CELL_SIZE.x / 100f;
		}
		else
		{
			offset.x += MatchConsts.HALF_CELL_SIZE.x / 100f;
		}
		this.MoveCameraToPos(fieldAreaData.Center, animated, offset, moveTime);
	}

	/// <summary>
	/// Does nothing when no camera is set. The target is rounded to 0.01 world units and z is fixed
	/// at -5. An animated move first cancels any tween already running on the camera.
	/// </summary>
	public void MoveCameraToPos(BoardPos pos, bool animated = true, Vector3 offset = default(Vector3), float moveTime = 1f)
	{
		if (this._camera != null)
		{
			Cell cell = this.MapData.GetCell(pos);
			Vector3 posVec = cell.transform.position + offset;
			posVec.x = Mathf.Round(posVec.x * 100f) / 100f;
			posVec.y = Mathf.Round(posVec.y * 100f) / 100f;
			posVec.z = -5f;
			if (animated)
			{
				LeanTween.cancel(this._camera.gameObject);
				LeanTween.move(this._camera.gameObject, posVec, moveTime).setEase(LeanTweenType.easeInOutSine);
			}
			else
			{
				this._camera.transform.position = posVec;
			}
			// Strategies learn of the move with id 1 for animated and 0 for instant, plus the move
			// time and target cell.
			this.SetBoardValue(BoardValueType.BVT_CameraMoves, animated ? 1 : 0, moveTime, pos);
		}
	}

	/// <summary>
	/// Wraps to area 0 after the last one, so the area keys are expected to run from 0 to Count-1.
	/// </summary>
	public void GoToNextArea()
	{
		this.MatchBoardData.ActiveArea++;
		if (this.MatchBoardData.ActiveArea >= this.MatchBoardData.AreaData.Count)
		{
			this.MatchBoardData.ActiveArea = 0;
		}
		this.MoveCameraToArea(this.MatchBoardData.ActiveArea, true, BOARD_MOVE_TIME);
	}

	/// <summary>
	/// Returns false when the board is paused, when MatchCore rejects the pair, or when no moves
	/// remain outside challenge levels. Any other swap returns true, even one that makes no match.
	/// </summary>
	public bool SwapCell(Cell cell1, Cell cell2)
	{
		if (this.PauseType != BoardPauseType.BPT_None)
		{
			return false;
		}
		if (this.MatchCore.CanSwap(this, cell1, cell2))
		{
			if (this.MatchBoardData.MoveCount > 0 || this.MatchBoardData.LevelType == LevelType.Challenge)
			{
				this._lastSelCel = cell1.BoardPos;
				// The chip types are swapped only long enough to ask MatchCore what would match,
				// then restored. The queued swap action therefore starts from the original layout.
				int chipType = cell1.ChipType;
				cell1.ChipType = cell2.ChipType;
				cell2.ChipType = chipType;
				List<Cell> matchedCells = new List<Cell>();
				this.MatchCore.GetMachedCells(this, matchedCells, true);
				chipType = cell1.ChipType;
				cell1.ChipType = cell2.ChipType;
				cell2.ChipType = chipType;
				// A swap counts when either swapped cell is among the matched cells, or when
				// either cell is a glowing chip. A glowing chip that also matches is added to
				// JustSwapedCells twice.
				bool swappedCellMatches = matchedCells.Exists((Cell c) => c.GetUniqueId() == cell1.GetUniqueId()) || matchedCells.Exists((Cell c) => c.GetUniqueId() == cell2.GetUniqueId());
				bool hasGlowingChip = cell1.IsGlowingChip() || cell2.IsGlowingChip();
				if (hasGlowingChip)
				{
					if (cell1.IsGlowingChip())
					{
						this.JustSwapedCells.Add(cell1);
					}
					if (cell2.IsGlowingChip())
					{
						this.JustSwapedCells.Add(cell2);
					}
				}
				CCellSwapAction action;
				// A swap that doesn't count spends no move and builds the action with a third
				// argument of true. A counting swap resets MatchHandled and uses a move.
				if ((matchedCells.Count == 0 || !swappedCellMatches) && !hasGlowingChip)
				{
					action = new CCellSwapAction(this, cell1, cell2, true, true);
				}
				else
				{
					this.MatchHandled = false;
					this.UseMove();
					action = new CCellSwapAction(this, cell1, cell2, false, true);
					if (matchedCells.Contains(cell1))
					{
						this.JustSwapedCells.Add(cell1);
					}
					if (matchedCells.Contains(cell2))
					{
						this.JustSwapedCells.Add(cell2);
					}
				}
				this.AddParalelAction(action);
				this._selCell = null;
				if (this._selectAction != null)
				{
					this._selectAction.SetComplete();
					this._selectAction = null;
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Challenge levels only add to MovesUsed. The remaining count and the moves event are left
	/// untouched.
	/// </summary>
	public void UseMove()
	{
		if (this.MatchBoardData.LevelType != LevelType.Challenge)
		{
			this.MatchBoardData.MoveCount--;
			Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(new EventData("OnChangeMovesEvent"));
		}
		this.MatchBoardData.MovesUsed++;
	}

	public void ResetCascadeCounter()
	{
		this._cascadeCounter = 0;
	}

	/// <summary>
	/// Strategies see the match before the counter rises. The third match in a chain plays
	/// match_create_3, and the eighth and later all play match_create_8.
	/// </summary>
	public void OnMatch(RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		foreach (IBoardStrategy current in this._strategiesList)
		{
			current.OnMatch(this, type, lastCell, aDellCell);
		}
		this._cascadeCounter++;
		MusicManager.playSound("match_create_" + Mathf.Min(this._cascadeCounter, 8));
	}

	/// <summary>
	/// Works in two passes. The first pass enters GBS_BlowingAllBeforeFinish and locks input, then
	/// either has MatchCore blow the remaining bombs or amphoras (Refresh calls back here once none
	/// are left) or recurses straight away. In the second pass, only BVT_AllLevelStuffCleared sets
	/// Win and sends the command after 0.7 seconds; other commands just keep input locked.
	/// </summary>
	public void FinishLevel(BoardValueType finishCommand)
    {
        this.MouseState.MouseDown(Vector2.zero, 1);
        EventData eventData = new EventData("OnFreePowerUpClickedEvent");
        eventData.Data["FinishLevel"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent(eventData);
        if (finishCommand == BoardValueType.BVT_AllLevelStuffCleared)
        {
            EventData goalAchievedData = new EventData("OnShowGoalAchievedPopup");
            goalAchievedData.Data["HideButton"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnShowGoalAchievedPopup(goalAchievedData);
        }
        this._finishBoardCommand = finishCommand;
        bool hasBombsOrAmphoras = this.MatchCore.IsFieldContainsBombsOrAmphoras(this);
        bool alreadyBlowingAll = this.BoardState == GameBoardState.GBS_BlowingAllBeforeFinish;
        if (alreadyBlowingAll && !hasBombsOrAmphoras)
        {
            this.PauseType = BoardPauseType.BPT_Input;
            if (finishCommand == BoardValueType.BVT_AllLevelStuffCleared)
            {
                this.BoardState = GameBoardState.GBS_Win;
                Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
                this.AddParalelAction(new ExecuteAction(delegate
				{
					this.SetBoardValue(finishCommand);
				}, 0.7f));
            }
        }
        else
        {
            this.BoardState = GameBoardState.GBS_BlowingAllBeforeFinish;
            Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
            this.PauseType = BoardPauseType.BPT_Input;
            if (hasBombsOrAmphoras)
            {
                this.MatchCore.BlowAllBombsBeforeFinish(this);
            }
            else
            {
                this.FinishLevel(this._finishBoardCommand);
            }
        }
    }

	/// <summary>
	/// Classic levels regenerate only the active rectangle, with the right and bottom edges
	/// excluded. Other level types regenerate the whole board.
	/// </summary>
	private void ReshuffleChips()
	{
		if (this.MatchBoardData.LevelType == LevelType.Classic)
		{
			for (int i = (int)this.ActiveRect.x; i < this.ActiveRect.z; i++)
			{
				for (int j = (int)this.ActiveRect.y; j < this.ActiveRect.w; j++)
				{
					this.GenerateNewChipForReshuffle(i, j);
				}
			}
		}
		else
		{
			for (int k = 0; k < this.BoardSize.y; k++)
			{
				for (int l = 0; l < this.BoardSize.x; l++)
				{
					this.GenerateNewChipForReshuffle(l, k);
				}
			}
		}
	}

	/// <summary>
	/// Regenerates up to 5 times until at least 2 matchable cells exist. After the fifth try the
	/// layout is kept even if it still has fewer. Each attempt passes MatchCore a copy of the
	/// active rectangle.
	/// </summary>
	public void Reshuffle()
	{
		bool tooFewMatches = false;
		int attempts = 0;
		Vector4 aRect;
		do
		{
			this.ReshuffleChips();
			List<Cell> matchableCells = new List<Cell>();
			aRect = new Vector4();
			aRect.x = this.ActiveRect.x;
			aRect.y = this.ActiveRect.y;
			aRect.w = this.ActiveRect.w;
			aRect.z = this.ActiveRect.z;
			this.MatchCore.GetCanMatch(this, matchableCells, aRect, false);
			tooFewMatches = matchableCells.Count < 2;
			attempts++;
		}
		while (tooFewMatches && attempts < 5);
		// New-chip animations are queued only for cells inside the active rectangle, using the
		// same filter as GenerateNewChipForReshuffle, and the board is then unpaused.
		for (int i = (int)this.ActiveRect.y; i < this.ActiveRect.w; i++)
		{
			for (int j = (int)this.ActiveRect.x; j < this.ActiveRect.z; j++)
			{
				Cell cell = this.GetCell(j, i);
				if (cell != null && cell.IsChip())
				{
					if (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle)
					{
						if (!cell.IsGem())
						{
							if (cell.ChipGameObject != null)
							{
								this.AddParalelAction(new NewCellAction(this, cell.ChipType, cell, MatchConsts.NewCellOffset.y, false));
							}
						}
					}
				}
			}
		}
		this.PauseType = BoardPauseType.BPT_None;
	}

	/// <summary>
	/// Only normal or obstacle cells holding a non-gem chip with a game object get a new id from
	/// MatchCore and a visual update.
	/// </summary>
	private void GenerateNewChipForReshuffle(int col, int row)
	{
		Cell cell = this.GetCell(col, row);
		if (cell != null && cell.IsChip())
		{
			if (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle)
			{
				if (!cell.IsGem())
				{
					if (cell.ChipGameObject != null)
					{
						cell.ChipType = this.MatchCore.GetNextChipId(this, col, row);
						cell.UpdateChipObject();
					}
				}
			}
		}
	}

	/// <summary>
	/// Update calls this every frame while cells are falling or a refresh is flagged. New matches
	/// always come first; the end-of-level checks below run only when nothing is falling.
	/// </summary>
	public void Refresh()
	{
		List<Cell> matchedCells = new List<Cell>();
		if (this.MatchCore != null)
		{
			this.MatchCore.CheckBoard(this, matchedCells);
		}
		if (matchedCells.Count > 0)
		{
			// Reports the match with the first cell of the last accepted swap. A human-caused
			// refresh also marks the match as handled.
			this.OnMatch(this.RefreshType, this._lastSelCel, matchedCells);
			if (this.RefreshType == global::RefreshType.RT_Humman)
			{
				this.MatchHandled = true;
			}
		}
		else if (FallCellAction.FallCount == 0)
		{
			// The badge is read before CheckBadge, so only a change from false to true finishes a
			// classic level.
			bool badge = this.MatchBoardData.BadgeStatistic.Badge;
			this.MatchBoardData.CheckBadge();
			if (this.BoardState == GameBoardState.GBS_BlowingAllBeforeFinish)
			{
				if (!this.MatchCore.IsFieldContainsBombsOrAmphoras(this))
				{
					this.FinishLevel(this._finishBoardCommand);
				}
				else
				{
					this.MatchCore.BlowAllBombsBeforeFinish(this);
				}
			}
			else if (this.MatchBoardData.BadgeStatistic.Badge && !badge)
			{
				if (this.MatchBoardData.LevelType == LevelType.Classic)
				{
					this.FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
				}
			}
			else if (this.MatchBoardData.BadgeStatistic.ClearedLevelTiles >= this.MatchBoardData.BadgeStatistic.TotalLevelTiles && this.BoardState == GameBoardState.GBS_Play && this.MatchBoardData.LevelType == LevelType.Classic)
			{
				if (this.MatchBoardData.LevelType == LevelType.Classic)
				{
					this.BoardState = GameBoardState.GBS_LevelTilesCleared;
					if (this.MatchBoardData.MoveCount > 0)
					{
						this.SetBoardValue(BoardValueType.BVT_AllLevelTilesCleared);
					}
				}
			}
			else if (this._cascadeCounter > 0)
			{
				this.SetBoardValue(BoardValueType.BVT_CascadesFinished);
				if (this.MatchBoardData.MoveCount <= 0 && this.MatchBoardData.LevelType != LevelType.Challenge && (this.BoardState == GameBoardState.GBS_Play || this.BoardState == GameBoardState.GBS_LevelTilesCleared) && this.PauseType == BoardPauseType.BPT_None)
				{
					Debug.Log("BVT_OutOfMoves");
					if (this.BoardState == GameBoardState.GBS_Play)
					{
						this.MouseState.MouseDown(Vector2.zero, 1);
						EventData eventData = new EventData("OnFreePowerUpClickedEvent");
						eventData.Data["FinishLevel"] = true;
						Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent(eventData);
												
						MusicManager.playSound("ran_out_of_moves");
						this.BoardState = GameBoardState.GBS_Failed;
						this.AddParalelAction(new ExecuteAction(delegate
						{
							this.SetBoardValue(BoardValueType.BVT_OutOfMoves);
						}, 0.7f));
					}
					else if (this.BoardState == GameBoardState.GBS_LevelTilesCleared)
					{
						this.FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
					}
				}
				this._cascadeCounter = 0;
			}
			// Challenge levels scan the active rectangle, excluding its right and bottom edges,
			// and stop at the first chip. If no chip is found, the win is announced after 1
			// second.
			if (this.MatchBoardData.LevelType == LevelType.Challenge)
			{
				bool noChipsLeft = true;
				for (int i = (int)this.ActiveRect.x; i < this.ActiveRect.z && noChipsLeft; i++)
				{
					for (int j = (int)this.ActiveRect.y; j < this.ActiveRect.w && noChipsLeft; j++)
					{
						Cell cell = this.GetCell(i, j);
						if (cell != null && cell.IsChip())
						{
							noChipsLeft = false;
						}
					}
				}
				if (noChipsLeft)
				{
					this.PauseType = BoardPauseType.BPT_Input;
					this.BoardState = GameBoardState.GBS_Win;
					this.AddParalelAction(new ExecuteAction(delegate
					{
						this.SetBoardValue(BoardValueType.BVT_AllChipsCleared);
					}, 1f));
				}
			}
		}
		// Resetting here limits the RT_Humman priority in SetMustRefresh to one refresh.
		this.RefreshType = global::RefreshType.RT_None;
	}

	/// <summary>
	/// If CheckBadge has just granted the badge, this sets Badge back to false and raises the win
	/// trigger. A later Refresh compares Badge before and after its own CheckBadge, so it can still
	/// register the change.
	/// </summary>
	public void PreRefresh()
	{
		bool badge = this.MatchBoardData.BadgeStatistic.Badge;
		this.MatchBoardData.CheckBadge();
		if (this.MatchBoardData.BadgeStatistic.Badge && !badge)
		{
			this.MatchBoardData.BadgeStatistic.Badge = false;
			Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
		}
	}

	/// <summary>
	/// When the hovered cell changes, the old cell gets a leave broadcast and the new one an enter
	/// broadcast. Off-board positions report (-1,-1). Hover animations run only for unlocked,
	/// enabled chips that are not ice or chain, and only while the mouse is up; any pending
	/// MouseOverAction is completed first.
	/// </summary>
	public void Update(float dt)
	{
		Cell cellOnPoint = this.GetCellOnPoint(this.MousePos);
		if (cellOnPoint != this.CellOnMouse)
		{
			if (this.CellOnMouse != null && this.CellOnMouse != cellOnPoint)
			{
				this.SetBoardValue(BoardValueType.BVT_OnCellMouseLeave, 0, 0f, this.CellOnMouse.BoardPos);
				if (!this.CellOnMouse.Locked && this.CellOnMouse.Enabled && this.CellOnMouse.IsChip() && !this.CellOnMouse.IsIce() && !this.CellOnMouse.IsChain() && !this.MousePressed)
				{
					if (this.CellOnMouse.MouseOverAction != null)
					{
						this.CellOnMouse.MouseOverAction.SetComplete();
					}
					MouseLeaveCellAction action = new MouseLeaveCellAction(this.CellOnMouse);
					this.AddParalelAction(action);
				}
			}
			this.CellOnMouse = cellOnPoint;
			if (cellOnPoint != null)
			{
				if (!cellOnPoint.Locked && cellOnPoint.Enabled && cellOnPoint.IsChip() && !cellOnPoint.IsIce() && !cellOnPoint.IsChain() && !this.MousePressed)
				{
					if (cellOnPoint.MouseOverAction != null)
					{
						cellOnPoint.MouseOverAction.SetComplete();
					}
					if (!this.MousePressed)
					{
						MouseEnterCellAction enterAction = new MouseEnterCellAction(cellOnPoint);
						this.AddParalelAction(enterAction);
					}
				}
				this.SetBoardValue(BoardValueType.BVT_OnCellMouseEnter, 0, 0f, cellOnPoint.BoardPos);
			}
			else
			{
				this.SetBoardValue(BoardValueType.BVT_OnCellMouseEnter, 0, 0f, new BoardPos(-1, -1));
			}
		}
		// BPT_Strategys stops refresh, core and strategy updates and cell animations, while
		// actions keep running. BPT_Actions stops only the two action queues. Other pause types
		// such as BPT_Input stop neither block.
		if (this.PauseType != BoardPauseType.BPT_Strategys)
		{
			if (this._mustRefresh || FallCellAction.FallCount > 0)
			{
				this.Refresh();
				this._mustRefresh = false;
			}
			if (this.MatchCore != null)
			{
				this.MatchCore.Update(this, dt);
			}
			foreach (IBoardStrategy current in this._strategiesList)
			{
				current.Update(this, dt);
			}
			// Animates the active rectangle including its right and bottom edges, plus one extra
			// row above it. Cells that come back null are skipped.
			for (int i = (int)this.ActiveRect.x; i <= this.ActiveRect.z; i++)
			{
				for (int j = (int)this.ActiveRect.y - 1; j <= this.ActiveRect.w; j++)
				{
					Cell cell = this.GetCell(i, j);
					if (cell != null)
					{
						cell.UpdateAnimations(dt);
					}
				}
			}
		}
		if (this.PauseType != BoardPauseType.BPT_Actions)
		{
			base.UpdateActions(dt);
			this.PowerUpWorker.UpdateActions(dt);
		}
	}

	/// <summary>
	/// All four edges count as inside, unlike the loops in Reshuffle and Refresh, which leave out
	/// the right and bottom edges.
	/// </summary>
	public bool IsCellInActiveRect(Cell cell)
	{
		BoardPos boardPos = cell.BoardPos;
		return boardPos.x >= this.ActiveRect.x && boardPos.x <= this.ActiveRect.z && boardPos.y >= this.ActiveRect.y && boardPos.y <= this.ActiveRect.w;
	}

	public void AddBoardStrategy(IBoardStrategy strategy)
	{
		this._strategiesList.Add(strategy);
	}

	/// <summary>
	/// Scales world units by 100 into pixels, subtracts the camera's pixel position, shifts x by
	/// half the design width and mirrors y. With a design size of (800,1000) and both positions at
	/// zero, the result is (400, 500).
	/// </summary>
	public Vector3 ConvertPositionFromLocalToScreenSpace(Vector3 localPos)
	{
		Vector3 screenPos = localPos * 100f;
		screenPos.x -= this.GetBoardPos().x;
		screenPos.y -= this.GetBoardPos().y;
		screenPos.x += UIConsts.DESIGN_RESOLUTION.x / 2f;
		screenPos.y = Mathf.Abs(-UIConsts.DESIGN_RESOLUTION.y / 2f + screenPos.y);
		return screenPos;
	}

	/// <summary>
	/// Camera position scaled by 100 into pixel units, or zero when no camera is set.
	/// </summary>
	public Vector3 GetBoardPos()
	{
		if (this._camera != null)
		{
			return this._camera.transform.position * 100f;
		}
		return Vector3.zero;
	}

	public int GetRandomChipForCell(Cell cell)
	{
        return MatchCore.GetNextChipId(this, cell.BoardPos.x, cell.BoardPos.y);
	}

	/// <summary>
	/// Returns -1 for a missing cell or a cell without a chip. Unity's object truthiness also
	/// treats a destroyed cell as missing.
	/// </summary>
	public int GetCellId(int i1, int i2)
	{
		Cell cell = this.GetCell(i1, i2);
		if (cell && cell.IsChip())
		{
			return cell.ChipType;
		}
		return -1;
	}

	public Cell GetCell(int x, int y)
	{
		return this.MapData.GetCell(x, y);
	}

	public Cell GetCell(BoardPos pos)
	{
		return this.MapData.GetCell(pos);
	}

	/// <summary>
	/// Removes any letterbox offset, maps pointer pixels into design coordinates and adds the
	/// camera offset. It then flips y, recenters, divides by the cell size and shifts by (1,-1).
	/// The result is truncated to a cell index. It uses Camera.main rather than the stored camera.
	/// </summary>
	public Cell GetCellOnPoint(Vector2 pos)
	{
		float scaleX = Camera.main.pixelWidth / UIConsts.DESIGN_RESOLUTION.x;
		float scaleY = Camera.main.pixelHeight / UIConsts.DESIGN_RESOLUTION.y;
		pos.x -= (Screen.width - scaleX * UIConsts.DESIGN_RESOLUTION.x) / 2f;
		pos.y -= (Screen.height - scaleY * UIConsts.DESIGN_RESOLUTION.y) / 2f;
		Vector3 viewportPos = new Vector3(pos.x / (UIConsts.DESIGN_RESOLUTION.x * scaleX), pos.y / (UIConsts.DESIGN_RESOLUTION.y * scaleY), 1f);
		Vector3 designPos = new Vector3(viewportPos.x * UIConsts.DESIGN_RESOLUTION.x, viewportPos.y * UIConsts.DESIGN_RESOLUTION.y, 0f);
		Vector3 cellPos = designPos + this.GetBoardPos() - new Vector3(MatchConsts.HALF_CELL_SIZE.x, MatchConsts.HALF_CELL_SIZE.y, 0f);
		cellPos.y = UIConsts.DESIGN_RESOLUTION.y - cellPos.y;
		cellPos -= new Vector3(UIConsts.DESIGN_RESOLUTION.x, UIConsts.DESIGN_RESOLUTION.y, 0f) / 2f;
		cellPos.x = cellPos.x / MatchConsts.CELL_SIZE.x;
		cellPos.y = cellPos.y / MatchConsts.CELL_SIZE.y;
		cellPos += new Vector3(1f, -1f, 0f);
		return this.GetCell((int)cellPos.x, (int)cellPos.y);
	}

	public Cell GetSelectCell()
	{
		return this._selCell;
	}

	/// <summary>
	/// Once RT_Humman is set, other types cannot overwrite it until Refresh resets the refresh
	/// type. The refresh flag itself is always raised.
	/// </summary>
	public void SetMustRefresh(RefreshType type = global::RefreshType.RT_Normal)
	{
		if (this.RefreshType != global::RefreshType.RT_Humman)
		{
			this.RefreshType = type;
		}
		this._mustRefresh = true;
	}

	public void SetBoardValue(BoardValueType type)
	{
		this.SetBoardValue(type, 0, 0f, BoardPos.Zero);
	}

	/// <summary>
	/// Sends the value to every strategy in the order they were registered. The board itself does
	/// nothing with it.
	/// </summary>
	public void SetBoardValue(BoardValueType type, int id, float value, BoardPos boardPos)
	{
		foreach (IBoardStrategy current in this._strategiesList)
		{
			current.OnSetValue(this, type, id, value, boardPos);
		}
	}

	/// <summary>
	/// While paused, this returns false and leaves the selection alone. If MatchCore accepts the
	/// cell, the previous select action is completed and a new one is queued for a non-null cell.
	/// If it rejects the cell, the selection is cleared.
	/// </summary>
	public bool SetSelectCell(Cell cell)
	{
		if (this.PauseType != BoardPauseType.BPT_None)
		{
			return false;
		}
		if (this.MatchCore != null && this.MatchCore.CanSelect(this, cell))
		{
			this._selCell = cell;
			if (this._selectAction != null)
			{
				this._selectAction.SetComplete();
				this._selectAction = null;
			}
			if (this._selCell)
			{
				this._selectAction = new DefaultSelectCellAction(this._selCell);
				this.AddParalelAction(this._selectAction);
			}
			return true;
		}
		this._selCell = null;
		if (this._selectAction != null)
		{
			this._selectAction.SetComplete();
			this._selectAction = null;
		}
		return false;
	}

	/// <summary>
	/// Records the current level number and a fresh SavedLevelData, then broadcasts BVT_SaveLevel
	/// to the strategies.
	/// </summary>
	public void SaveCurrentLevel()
	{
		Singleton<GameManager>.Instance.Settings.User.SavedLevel = Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber;
		Singleton<GameManager>.Instance.Settings.User.SavedLevelData = new SavedLevelData();
		this.SetBoardValue(BoardValueType.BVT_SaveLevel);
	}

	/// <summary>
	/// A value of 1 shows the effect, and any other value removes it.
	/// </summary>
	public void ShowHintForTutor8(int show)
	{
		if (show == 1)
		{
			this.ShowHintForTutor8();
			return;
		}
		this.HideHintForTutor8();
	}

	/// <summary>
	/// The effect sits under the cell at column 12, row 17. Its fixed name lets HideHintForTutor8
	/// find it with transform.Find.
	/// </summary>
	private void ShowHintForTutor8()
	{
		Cell cell = this.GetCell(12, 17);
		GameObject gameObject = MatchAnimFabrik.InstantiateBoardEffect("BaseTile_tutor_8_outlinr", cell.gameObject);
		gameObject.name = "tutor_8_effect";
	}

	private void HideHintForTutor8()
	{
		Cell cell = this.GetCell(12, 17);
		Transform transform = cell.transform.Find("tutor_8_effect");
		if (transform != null)
		{
			GameObject.Destroy(transform.gameObject);
		}
	}
}
