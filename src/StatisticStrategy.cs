/*
 * Board strategy that reacts to the board values that end or save a level: win, out of moves, no
 * moves left and save. It copies the resources collected on the board into the player's data,
 * sends session statistics to the server, sets the board state and requests the matching window.
 * OnInit counts level tiles, ground tiles and crates for the board and for each area before play
 * starts. It also subscribes to the commit-resources event, which OnUnInit removes. A delayed
 * reshuffle runs through a ZActionWorker that Update advances every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatisticStrategy : IBoardStrategy
{
    private ZActionWorker _worker;
    private MatchBoard _board;
    /// <summary>
    /// Set once a win has been handled. It guards the win branch, so repeated finish values neither
    /// count the level twice nor reopen the statistic window.
    /// </summary>
    private bool _statisticWindowShowed;

    public StatisticStrategy()
    {
        _worker = new ZActionWorker();
        _statisticWindowShowed = false;
    }

    public void OnUnInit()
    {
        EventManager.OnCommitResourcesEvent -= OnCommitResourcesEvent;
    }

    public void OnInit(MatchBoard board)
    {
        // Counting uses the board parameter directly, so it does not depend on _board being
        // assigned yet.
        CalculateTilesToClearCount(board);
        _board = board;
        EventManager.OnCommitResourcesEvent += OnCommitResourcesEvent;
    }

    private void OnCommitResourcesEvent(EventData e)
    {
        CommitLevelResources();
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        // Advances the delayed reshuffle queued in OnSetValue; without this call the reshuffle
        // never runs.
        _worker.UpdateActions(dt);
    }

    private void HidePowerupCursor()
    {
        // Breaks every pending power-up action and detaches its cursor, so no power-up stays armed
        // once the level has ended or stalled.
        if (_board.ActivePowerUp != PowerupType.PT_None)
        {
            foreach (var z in _board.PowerUpWorker.GetAAction())
            {
                z.Break();
            }
            PowerUpsBase.DetachPowerUpCursor(_board.ActivePowerUp);
        }
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // Any of three finish types counts as a win, but only the first one handled has any
        // effect.
        if ((type == BoardValueType.BVT_AllLevelStuffCleared || type == BoardValueType.BVT_CaveLevelFinished || type == BoardValueType.BVT_AllChipsCleared) && !_statisticWindowShowed)
        {
            HidePowerupCursor();
            Debug.Log("Level finished!!!!!");
            BindStatisticToServerStats();
            Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "1");
            Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
            board.BoardState = GameBoardState.GBS_Win;

            // Resources are committed before the level counter rises and before the statistic
            // window is requested.
            CommitLevelResources();
            //increment level number if not in level list
            if (Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0)
            {
                Singleton<GameManager>.Instance.Settings.User.LevelsCompleted++;
            }
            TryAddShieldCraftItems();
            // The flag is set before TryOpenLevelStatistic, so a finish value that arrives during
            // its retries is ignored.
            _statisticWindowShowed = true;
            TryOpenLevelStatistic();
        }
        else if (type == BoardValueType.BVT_OutOfMoves)
        {
            HidePowerupCursor();
            // On failure the PhoenixFeather craft slot is enabled before the resurrect window is
            // requested.
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.PhoenixFeather);
            Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = false;
            Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "-1");
            BindStatisticToServerStats();
            CommitLevelResources();
            Debug.Log("You are out of moves!!!!!");
            board.BoardState = GameBoardState.GBS_Failed;
            EventData data = new EventData("OnOpenFormNeededEvent");
            data.Data["form"] = UIConsts.FORM_ID.RESURRECT_WINDOW;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
        }
        else if (type == BoardValueType.BVT_NoMoreMove)
        {
            HidePowerupCursor();
            // Challenge levels fail outright and show the no-move window. Other levels block
            // input, play the reshuffle animation and reshuffle the board 1 second later through
            // the worker.
            if (board.MatchBoardData.LevelType == LevelType.Challenge)
            {
                board.BoardState = GameBoardState.GBS_Failed;
                EventData data = new EventData("OnOpenFormNeededEvent");
                data.Data["form"] = UIConsts.FORM_ID.NOMOVE_WINDOW;
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
            }
            else
            {
                board.PauseType = BoardPauseType.BPT_Input;
                EventData data = new EventData("OnOpenFormNeededEvent");
                data.Data["form"] = UIConsts.FORM_ID.RESHUFFLE_ANIMATION;
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);

                _worker.AddParalelAction(new ExecuteAction(() =>
                {
                    board.Reshuffle();
                }, 1f));
            }
        }
        else if (type == BoardValueType.BVT_SaveLevel)
        {
            // Saving only commits resources; board state and statistics stay untouched.
            CommitLevelResources();
        }
    }

    private void TryOpenLevelStatistic()
    {
        // The window opens only when no other window is up and no item is flying to the inventory.
        // Otherwise it retries every 0.1 seconds through a delayed call on the main camera until
        // both conditions hold, with no retry limit.
        if (!Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() && !_board.MatchBoardData.FlyingItemToInventory)
        {
            EventData data;
            data = new EventData("OnOpenFormNeededEvent");
            // The window depends on the level type: Challenge and Cave each have their own, and
            // every other type uses the standard statistic window.
            if (_board.MatchBoardData.LevelType == LevelType.Challenge)
            {
                data.Data["form"] = UIConsts.FORM_ID.CHALLENGE_STATISTIC_WINDOW;
            }
            else if (_board.MatchBoardData.LevelType == LevelType.Cave)
            {
                data.Data["form"] = UIConsts.FORM_ID.CAVE_STATISTIC_WINDOW;
            }
            else
            {
                data.Data["form"] = UIConsts.FORM_ID.STATISTIC_WINDOW;
            }
            // giveMoveBonus is only passed along in the event data; the receiving window decides
            // what to do with it.
            data.Data["giveMoveBonus"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
            MusicManager.playSound("level_complete");
        }
        else
        {
            LeanTween.delayedCall(Camera.main.gameObject, 0.1f, () =>
            {
                TryOpenLevelStatistic();
            });
        }
    }

    /// <summary>
    /// Assignment replaces the stored Food, Wood, Stone and shield amounts with the board's
    /// collected values. Because nothing is added, calling this several times (win, failure, save,
    /// commit event) gives the same result.
    /// </summary>
    private void CommitLevelResources()
    {
        var userData = Singleton<GameManager>.Instance.Player;
        userData.Resources[ResourceType.Food] = userData.MatchBoardData.CollectedResources[ResourceType.Food];
        userData.Resources[ResourceType.Wood] = userData.MatchBoardData.CollectedResources[ResourceType.Wood];
        userData.Resources[ResourceType.Stone] = userData.MatchBoardData.CollectedResources[ResourceType.Stone];
        // The shield value is read as a float and stored in Settings.User, not in
        // Player.Resources.
        float shields = userData.MatchBoardData.CollectedResources[ResourceType.Shield];
        Singleton<GameManager>.Instance.Settings.User.Shields = shields;
    }

    private void CalculateTilesToClearCount(MatchBoard board)
    {
        // Visits every cell once and skips empty cells and cells whose AreaIndex is not in
        // AreaData. Each counted cell raises both the board total and its own area's total.
        for (int x = 0; x < board.BoardSize.x; x++)
            for (int y = 0; y < board.BoardSize.y; y++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && board.MatchBoardData.AreaData.ContainsKey(cell.AreaIndex))
                {
                    // A level tile counts whether it is the cell's own tile or the tile under a
                    // blocker. Since && binds tighter than ||, the under-blocker branch needs both
                    // of its conditions.
                    if (cell.TileType == TileType.TT_LevelTile || cell.ContainsUnderBlockerTile && cell.UnderBlockerTileType == TileType.TT_LevelTile)
                    {
                        board.MatchBoardData.BadgeStatistic.TotalLevelTiles++;
                        board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.TotalLevelTiles++;
                    }
                    // A cell can count in both totals. For example, a grass tile whose
                    // under-blocker tile is a level tile passes the level check above and the
                    // grass check here.
                    if (cell.TileType == TileType.TT_Ground || cell.TileType == TileType.TT_Sand || cell.TileType == TileType.TT_Grass || cell.ContainsUnderBlockerTile && cell.UnderBlockerTileType != TileType.TT_LevelTile)
                    {
                        board.MatchBoardData.BadgeStatistic.GroundTilesTotal++;
                        board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.GroundTilesTotal++;
                    }
                    if (cell.TileType == TileType.TT_Crate || cell.TileType == TileType.TT_Dirt || cell.TileType == TileType.TT_TopDirt)
                    {
                        if (cell.CellType == CellType.CT_Crate)
                        {
                            board.MatchBoardData.BadgeStatistic.TotalCrates++;
                            board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.TotalCrates++;
                            // continue skips the blocker check below, so a crate cell is not
                            // counted a second time through its blocker object.
                            continue;
                        }
                    }
                    if (cell.BlockerGameObject != null)
                    {
                        // Crates can also come from a blocker object, whose Blocker component
                        // gives the type. That component has to be present on every blocker
                        // object.
                        TileType blockerType = cell.BlockerGameObject.GetComponent<Blocker>().BlockerType;
                        if (blockerType == TileType.TT_Crate || blockerType == TileType.TT_Dirt || blockerType == TileType.TT_TopDirt)
                        {
                            board.MatchBoardData.BadgeStatistic.TotalCrates++;
                            board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.TotalCrates++;
                        }
                    }
                }
            }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    /// <summary>
    /// Sends the current level's statistics as string key/value pairs into the server session data.
    /// It reads Player.MatchBoardData rather than _board.
    /// </summary>
    private void BindStatisticToServerStats()
    {
        var md = Singleton<GameManager>.Instance.Player.MatchBoardData;
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("user", Singleton<GameManager>.Instance.Player.Name);
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttLeveltiles", md.BadgeStatistic.TotalLevelTiles.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctLeveltiles", md.BadgeStatistic.ClearedLevelTiles.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttTiles", md.BadgeStatistic.GroundTilesTotal.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctTiles", md.BadgeStatistic.GroundTilesCollected.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttItems", md.BadgeStatistic.TotalItems.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctItems", md.BadgeStatistic.CollectedItems.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttStoneItems", md.BadgeStatistic.ItemsInStonesTotal.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctStoneItems", md.BadgeStatistic.ItemsInStonesCollected.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("movesUsed", md.MovesUsed.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("scores", md.Scores.StarPoints.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttRV", md.BadgeStatistic.ResourceVeinsTotal.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctRV", md.BadgeStatistic.ResourceVeinsDepleted.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttTC", md.BadgeStatistic.TrasureChestsTotal.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctTC", md.BadgeStatistic.TrasureChestsOpened.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match3", md.Match3.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match4", md.Match4.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match5", md.Match5.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match6", md.Match6.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match7", md.Match7.ToString());
        // Only the number of power-ups used is sent, not which ones.
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("usedPowerup", md.UsedPowerupsHistory.Count.ToString());
    }

    /// <summary>
    /// A ShieldGamePieceTrigger of 3 or 4 unlocks the matching shield piece craft slot and resets
    /// the trigger to -1, so each unlock happens only once. Any other value does nothing. The first
    /// check resets the trigger to -1, so the second check cannot also fire in the same call.
    /// </summary>
    private void TryAddShieldCraftItems()
    {
        //shield progress with 3 level
        if (Singleton<GameManager>.Instance.Settings.User.ShieldGamePieceTrigger == 3)
        {
            Singleton<GameManager>.Instance.Settings.User.ShieldGamePieceTrigger = -1;
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.ShieldGamePiece3);
        }

        //shield progress with 4 level
        if (Singleton<GameManager>.Instance.Settings.User.ShieldGamePieceTrigger == 4)
        {
            Singleton<GameManager>.Instance.Settings.User.ShieldGamePieceTrigger = -1;
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.ShieldGamePiece4);
        }
    }
}
