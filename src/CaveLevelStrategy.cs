/*
 * Tracks how deep the player has dug through the ground rows of a cave level, scrolls the camera
 * down with that depth and finishes the level once the last ground row is reached. OnInit measures
 * the ground band from the first and last rows holding blocker cells and places the cave-bottom
 * object under the play area. Each dirt tile taken in OnSetValue may push the deepest line lower,
 * which moves the camera and the progress meter. Reaching the end queues the bottom camera move,
 * the plant animation and the win on the action worker, so Update must keep running for them to
 * fire.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaveLevelStrategy : IBoardStrategy {
    private MatchBoard _board;
    /// <summary>
    /// Camera centre row for area 0 at the start; camera rows are later derived as this value plus
    /// the dug depth.
    /// </summary>
    private int _cameraStartLine;
    /// <summary>
    /// Deepest row in which a dirt tile has been taken so far; it only grows, and it is saved and
    /// restored with the level.
    /// </summary>
    private int _lastBlowingLine;
    /// <summary>
    /// One row above the first row with a blocker cell, so a dirt tile taken in that first row
    /// already counts as depth 1.
    /// </summary>
    private int _groundStartLine;
    private int _groundEndLine;
    private int _totalLines;
    private ZActionWorker _actionWorker;
    private CaveBottomAnimator _caveBottom;

    public CaveLevelStrategy() : base() {
        _cameraStartLine = 0;
        _board = null;
        _groundStartLine = 0;
        _groundEndLine = 0;
        _actionWorker = new ZActionWorker();
    }

    public void OnUnInit() {
    }

    public void OnInit(MatchBoard board) {
        _board = board;
        // The camera centre is reset to a fixed row before it is recorded, so every cave level
        // starts its scroll from the same line.
        board.MatchBoardData.AreaData[0].Center.y = (int)MatchConsts.HALF_AREA_SIZE.y - 1;
        _cameraStartLine = board.MatchBoardData.AreaData[0].Center.y;
        Cell firstGroundCell = null;
        // Scans rows top-down and stops at the first blocker found; the inner break and both loop
        // conditions end the scan together.
        for (int j = 0; j < board.BoardSize.y && !firstGroundCell; j++) {
            for (int i = 0; i < board.BoardSize.x && !firstGroundCell; i++) {
                var bufferCell = board.GetCell(i, j);
                if (bufferCell) {
                    if (bufferCell.IsBlocker()) {
                        firstGroundCell = bufferCell;
                        break;
                    }
                }
            }
        }
        if (!firstGroundCell) {
            Debug.LogError("Error: Ground tiles are not found in Cave level type.");
        } else {
            Debug.Log("First ground cell = " + firstGroundCell.BoardPos);
            // Example: if the first blocker sits in row 10, the ground starts at row 9.
            _groundStartLine = firstGroundCell.BoardPos.y - 1;
        }  
        bool found = false;
        // A second scan runs bottom-up, so the first blocker it finds gives the deepest ground
        // row.
        for (int j = (int)board.BoardSize.y - 1; j >= 0 && !found; j--) {
            for (int i = 0; i < board.BoardSize.x && !found; i++) {
                var bufferCell = board.GetCell(i, j);
                if (bufferCell) {
                    if (bufferCell.IsBlocker()) {
                        _groundEndLine = bufferCell.BoardPos.y;
                        found = true;
                    }
                }
            }
        }
        // Example: ground starting at row 9 and ending at row 50 gives 41 lines for the meter.
        _totalLines = _groundEndLine - _groundStartLine;
        Vector4 areaRect = new Vector4(board.MatchBoardData.AreaData[0].BoundRectTL.x,
                                       board.MatchBoardData.AreaData[0].BoundRectTL.y,
                                       board.MatchBoardData.AreaData[0].BoundRectRB.x,
                                       board.MatchBoardData.AreaData[0].BoundRectRB.y);
        // The bottom object is centred horizontally on area 0 and placed two rows below the area's
        // bottom edge.
        BoardPos centerPos = new BoardPos((int)(areaRect.x + (areaRect.z - areaRect.x) / 2), (int)(areaRect.w + 2));
        // The screen position is scaled down by 100 and its y is flipped to turn it into a local
        // position under the effects container.
        Vector3 pos = centerPos.ToVector3ScreenPos() / 100f;
        pos.y *= -1;
        GameObject goBg = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/Backgrounds/Cave_bottom", board.EffectsContainer, true);
        goBg.transform.localPosition = pos;
        _caveBottom = goBg.GetComponent<CaveBottomAnimator>();
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) {
    }

    public void Update(MatchBoard board, float dt) {
        _actionWorker.UpdateActions(dt);
    }

    private void UpdateMeter(bool animated = true) {
        // The depth is capped at the total, so the fraction never goes above 1. Example: start 9,
        // deepest 30, total 41 gives 21 / 41, about 0.51.
        float val = Mathf.Min(_totalLines, _lastBlowingLine - _groundStartLine);
        float percentVal = val / _totalLines;

        EventData data = new EventData("OnCaveMarkerPositionChangedEvent");
        data.Data["Position"] = percentVal;
        data.Data["Animated"] = animated;
        Singleton<GameManager>.Instance.EventManager.CallOnCaveMarkerPositionChangedEvent(data);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) {
        // For tile events the float value carries the tile type that was taken.
        TileType tileType = (TileType)value;
        if (type == BoardValueType.BVT_TileGet) {
            if (tileType == TileType.TT_Dirt || tileType == TileType.TT_TopDirt) {
                // Only a tile deeper than any earlier one moves the camera; taking tiles at or
                // above the current depth changes nothing.
                if (boardPos.y > _lastBlowingLine) {
                    _lastBlowingLine = boardPos.y;
                    int delta = _lastBlowingLine - _groundStartLine;
                    // Example: camera start 5, ground start 9, dirt taken in row 12 puts the
                    // centre at 5 + 3 = 8.
                    board.MatchBoardData.AreaData[0].Center.y = _cameraStartLine + delta;
                    Debug.Log(_cameraStartLine + delta);
                    _board.MoveCameraToArea(0, true, 1);
                    // Reaching the last ground row turns off the no-more-moves check and queues
                    // the ending instead of a meter update.
                    if (boardPos.y >= _groundEndLine) {
                        _board.MatchCore.SetCheckNoMoreMove(false);
                        _actionWorker.AddParalelAction(new ExecuteAction(() => {
                            MoveCameraToCaveBottom();
                        }, 1));
                    } else {
                        UpdateMeter();
                    }                    
                }
            }
        }

        // Ground start is saved alongside the deepest line because the restored depth is measured
        // from it.
        if (type == BoardValueType.BVT_SaveLevel) {
            Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.CaveLastBlowingLine = _lastBlowingLine;
            Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.CaveGroundStartLine = _groundStartLine;            
        } else if (type == BoardValueType.BVT_RestoreLevel) {
            _lastBlowingLine = Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.CaveLastBlowingLine;
            _groundStartLine = Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.CaveGroundStartLine;
            // The meter is refreshed without animation shortly after a restore, through the worker
            // rather than at once.
            _actionWorker.AddParalelAction(new ExecuteAction(() => {
                UpdateMeter(false);
            }, 0.1f));
        }
    }

    private void MoveCameraToCaveBottom() {
        EventData data = new EventData("OnCaveMarkerPositionChangedEvent");
        // The key spelling is kept as is, since listeners look the flag up by this exact string.
        data.Data["MoveToBotoom"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnCaveMarkerPositionChangedEvent(data);

        EventData e = new EventData("OnPlayFinalCaveAnimation");
        e.Data["plantName"] = "hemlock_dew";
        Singleton<GameManager>.Instance.EventManager.CallOnPlayFinalCaveAnimation(e);        

        // Camera centre jumps to the last board row for the final pan, and input is paused so no
        // moves happen during the ending.
        _board.MatchBoardData.AreaData[0].Center.y = (int)(_board.BoardSize.y - 1);
        _board.MoveCameraToPos(_board.MatchBoardData.AreaData[0].Center, true, new Vector3(0, -2, 0), 4f);
        _board.PauseType = BoardPauseType.BPT_Input;
        // Both endings run in parallel on the same worker; with values 8 and 4, the plant
        // collection plays before the level is finished.
        _actionWorker.AddParalelAction(new ExecuteAction(() => {
            FinishCaveLevel();
        }, 8));
        _actionWorker.AddParalelAction(new ExecuteAction(() => {
            _caveBottom.PlayCollectPlantAnimation();
        }, 4));
    }

    private void FinishCaveLevel() {
        Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.OilCan);
        Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Lantern);

        // Setting the win state before sending the finished value means listeners see the board
        // already won.
        _board.BoardState = GameBoardState.GBS_Win;
        _board.SetBoardValue(BoardValueType.BVT_CaveLevelFinished);
    }

    public void OnLevelComplete(MatchBoard board) {
    }

}
