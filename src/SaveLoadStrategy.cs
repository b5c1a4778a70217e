/*
 * Copies the board into the player's SavedLevelData on BVT_SaveLevel and writes it back on
 * BVT_RestoreLevel. Cells are saved and loaded by unique id across the whole BoardSize grid.
 * Saving also stores board-wide fields, opened chests, every vein's capacity and unlocked
 * obstacles, while restoring copies back only the cells and board-wide fields. On restore, a
 * Collect level whose areas hold no level tiles goes straight to the tiles-cleared state, and the
 * UI update waits 0.1 s in a worker driven by Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveLoadStrategy : IBoardStrategy
{
    private MatchBoard _board;
    private ZActionWorker _worker;
    /// <summary>
    /// Set during restore and read later by the delayed UpdateUI.
    /// </summary>
    private bool _allTilesCollected;

    public SaveLoadStrategy()
    {
        _worker = new ZActionWorker();
        _allTilesCollected = false;
    }

    public void OnUnInit()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        _worker.UpdateActions(dt);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_SaveLevel) {
            SavedLevelData data = Singleton<GameManager>.Instance.Player.SavedLevelData;
            for (int x = 0; x < _board.BoardSize.x; x++)
            {
                for (int y = 0; y < _board.BoardSize.y; y++)
                {
                    Cell cell = board.GetCell(x, y);
                    if (cell != null)
                    {
                        int uniqueId = cell.GetUniqueId();
                        // Creates a slot for any cell that has none; existing slots are written
                        // over by Save.
                        if (!data.Cells.ContainsKey(uniqueId))
                        {
                            data.Cells.Add(uniqueId, new CellSaveData());
                        }
                        cell.Save(data.Cells[uniqueId]);
                    }
                }
            }
            MatchBoardSaveData boardData = data.BoardData;
            // Each field copied here has a mirror in the restore branch below, so a new field
            // needs adding in both places.
            boardData.Scores    = board.MatchBoardData.Scores;
            boardData.MoveCount = board.MatchBoardData.MoveCount;
            boardData.ExtraMoveCount = board.MatchBoardData.ExtraMoveCount;
            boardData.MovesUsed = board.MatchBoardData.MovesUsed;
            boardData.ActiveArea = board.MatchBoardData.ActiveArea;
            boardData.GoldTreasureChestKeysAvailable = board.MatchBoardData.GoldTreasureChestKeysAvailable;
            boardData.SilverTreasureChestKeysAvailable = board.MatchBoardData.SilverTreasureChestKeysAvailable;
            boardData.BadgeStatistic = board.MatchBoardData.BadgeStatistic;
            boardData.Match3 = board.MatchBoardData.Match3;
            boardData.Match4 = board.MatchBoardData.Match4;
            boardData.Match5 = board.MatchBoardData.Match5;
            boardData.Match6 = board.MatchBoardData.Match6;
            boardData.Match7 = board.MatchBoardData.Match7;
            boardData.FewestMoves = board.MatchBoardData.FewestMoves;
            boardData.AreaData = board.MatchBoardData.AreaData;
            boardData.ActiveAreaIndex = board.MatchBoardData.ActiveArea;
            foreach (TreasureChest tc in board.MatchBoardData.TreasureChestsData)
            {
                if (tc.IsOpened)
                {
                    boardData.OpenedTreasureChests.Add(tc.Id);
                }
            }
            // Every vein is written whatever its state, with Id equal to its list index;
            // ResourceVeinStrategy.OnInit looks up these Ids to restore capacities.
            foreach (ResourceVein rv in board.MatchBoardData.ResourceVeinsData)
            {
                ResourceVeinSaveData rvs = new ResourceVeinSaveData();
                rvs.Id = rv.Id;
                rvs.Capacity = rv.Capacity;
                boardData.OpenedResourceVeins.Add(rvs);
            }
            foreach (KeyValuePair<int, ObstacleUnlockingData> kv in board.MatchBoardData.ObstaclesData)
            {
                if (kv.Value.Unlocked)
                {
                    boardData.OpenedObstacles.Add(kv.Value.Id);
                }
            }

            // Notifies listeners to save obstacle item state; the event carries only a Save flag.
            EventData ev = new EventData("OnObstacleItemSaveLoadEvent");
            ev.Data["Save"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemSaveLoadEvent(ev);
        }
        else if (type == BoardValueType.BVT_RestoreLevel) {
            // Set before anything else loads, so other code can tell that this board came from a
            // save.
            _board.MatchBoardData.RestoreLevelFromSavedState = true;
            SavedLevelData data = Singleton<GameManager>.Instance.Player.SavedLevelData;
            for (int x = 0; x < _board.BoardSize.x; x++)
            {
                for (int y = 0; y < _board.BoardSize.y; y++)
                {
                    Cell cell = board.GetCell(x, y);
                    if (cell != null)
                    {
                        int uniqueId = cell.GetUniqueId();
                        // A cell with no saved record gets an empty one, so Load always receives
                        // an object.
                        if (!data.Cells.ContainsKey(uniqueId))
                        {
                            data.Cells.Add(uniqueId, new CellSaveData());
                        }
                        cell.Load(data.Cells[uniqueId]);
                    }
                }
            }
            
            MatchBoardSaveData boardData = data.BoardData;
            board.MatchBoardData.Scores = boardData.Scores;
            board.MatchBoardData.MoveCount = boardData.MoveCount;
            board.MatchBoardData.ExtraMoveCount = boardData.ExtraMoveCount;
            board.MatchBoardData.MovesUsed = boardData.MovesUsed;
            board.MatchBoardData.ActiveArea = boardData.ActiveArea;
            board.MatchBoardData.GoldTreasureChestKeysAvailable = boardData.GoldTreasureChestKeysAvailable;
            board.MatchBoardData.SilverTreasureChestKeysAvailable = boardData.SilverTreasureChestKeysAvailable;
            board.MatchBoardData.BadgeStatistic = boardData.BadgeStatistic;
            board.MatchBoardData.Match3 = boardData.Match3;
            board.MatchBoardData.Match4 = boardData.Match4;
            board.MatchBoardData.Match5 = boardData.Match5;
            board.MatchBoardData.Match6 = boardData.Match6;
            board.MatchBoardData.Match7 = boardData.Match7;
            board.MatchBoardData.FewestMoves = boardData.FewestMoves;
            board.MatchBoardData.AreaData = boardData.AreaData;
            board.MatchBoardData.ActiveArea = boardData.ActiveAreaIndex;

            // For a Collect level, if no area's badge statistic still holds a level tile, the
            // board goes straight to GBS_LevelTilesCleared. StartEndSequenceStrategy's
            // InitBoardAfterStart leaves that state in place.
            if (Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType == MatchLevelType.Collect)
            {
                _allTilesCollected = true;
                foreach (KeyValuePair<int, FieldAreaData> kv in boardData.AreaData)
                {
                    FieldAreaData ad = kv.Value;
                    if (ad.BadgeStatistic.ContainsLevelTile())
                    {
                        _allTilesCollected = false;
                    }
                }
                if (_allTilesCollected)
                {
                    _board.BoardState = GameBoardState.GBS_LevelTilesCleared;
                }
            }

            _board.MoveCameraToArea(board.MatchBoardData.ActiveArea, false, 1f);
            // The UI work is delayed 0.1 s and runs from Update after the camera move has begun.
            _worker.AddParalelAction(new ExecuteAction(() =>
            {
                UpdateUI();
            }, 0.1f));
        }
    }

    /// <summary>
    /// When every tile was already collected, shows the goal popup without its animation. It then
    /// notifies listeners to load obstacle items and clears the saved level from the user settings.
    /// </summary>
    private void UpdateUI()
    {
        if (_allTilesCollected)
        {
            EventData ev2 = new EventData("OnShowGoalAchievedPopup");
            ev2.Data["ShowButtonWothoutAnim"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnShowGoalAchievedPopup(ev2);
        }
        EventData ev = new EventData("OnObstacleItemSaveLoadEvent");
        ev.Data["Load"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemSaveLoadEvent(ev);
        Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
