/*
 * Builds rock casings around item-in-rock cells and frees each item once no rock tile is left
 * around it. OnInit finds the rune cells not yet collected in a saved game, counts them in the
 * badge totals, and turns each cell's 3x3 block into rock tiles with border sprites. After tile
 * removals and on restore, CheckRunes tests each rune's eight neighbours, clears borders on broken
 * neighbours and, when no rock remains, scores the rune and queues its tile removal on the worker.
 * Update must keep running for those removals to happen.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemInRockStrategy : IBoardStrategy {
    private List<Cell> _itemsInRock;
    private ZActionWorker _actionWorker;

    public ItemInRockStrategy()
        : base() {
        _itemsInRock = new List<Cell>();
        _actionWorker = new ZActionWorker();
    }

    public void OnUnInit() {
    }

    public void OnInit(MatchBoard board) {
        for (int i = 0; i < board.BoardSize.x; i++) {
            for (int j = 0; j < board.BoardSize.y; j++) {
                Cell currentCell = board.GetCell(i, j);
                if (currentCell && currentCell.CellType == CellType.CT_ItemInRock) {
                    bool savedCellCollectedItems = false;
                    if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved()) {
                        // A saved cell that is now of normal type had its item collected already,
                        // so it is neither tracked nor counted.
                        CellSaveData cellSaveData = Singleton<GameManager>.Instance.Player.SavedLevelData.Cells[currentCell.GetUniqueId()];
                        savedCellCollectedItems = (cellSaveData.CellType == CellType.CT_Normal);
                    }
                    if (!savedCellCollectedItems) {
                        _itemsInRock.Add(currentCell);
                        board.MatchBoardData.AreaData[currentCell.AreaIndex].BadgeStatistic.ItemsInStonesTotal++;
                    }
                }
            }
        }
        foreach (Cell rune in _itemsInRock) {
            BoardPos runePos = rune.BoardPos;
            // Indices run 0 to 8 row by row over the 3x3 block, so 0 is the top-left corner and 4
            // is the rune itself.
            int borderIndex = 0;
            for (int j = -1; j <= 1; j++) {
                for (int i = -1; i <= 1; i++) {
                    MakeRock(board.GetCell(runePos.x + i, runePos.y + j), borderIndex);
                    borderIndex++;
                }
            }
        }
        // The board-wide total is set from the list, while the per-area totals were counted one by
        // one above.
        board.MatchBoardData.BadgeStatistic.ItemsInStonesTotal = _itemsInRock.Count;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) {
    }

    public void Update(MatchBoard board, float dt) {
        _actionWorker.UpdateActions(dt);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) {
        if (type == BoardValueType.BVT_TileGet) {
            Cell cell = board.GetCell(boardPos.x, boardPos.y);
            // Runes are rechecked only for a cell that exists and a tile value of 9 or more.
            if (cell != null && value >= 9) {
                CheckRunes(board);
            }
        } else if (type == BoardValueType.BVT_CellBecomeVisibleOnMap) {
            Cell cell = board.GetCell(boardPos.x, boardPos.y);
            if (cell.CellType == CellType.CT_ItemInRock) {
                ShowRuneIcon(cell);
            }
        } else if (type == BoardValueType.BVT_RevealVeinsOnMap) {
            foreach (Cell item in _itemsInRock) {
                ShowRuneIcon(item);
            }
        } else if (type == BoardValueType.BVT_SaveLevel) {

        } else if (type == BoardValueType.BVT_RestoreLevel) {
            CheckRunes(board);
        }
    }

    public void OnLevelComplete(MatchBoard board) {
    }

    private void MakeRock(Cell cell, int iRockType) {
        if (cell) {
            // Disabled neighbours are skipped, but the rune cell itself is turned to rock even
            // when disabled.
            if (cell.Enabled || cell.CellType == CellType.CT_ItemInRock) {
                cell.TileType = TileType.TT_ItemRock;
                string frameName = string.Format("rune_{0}", iRockType);
                GameObject tileObject = MatchAnimFabrik.InstantiateRockItem(frameName, cell.gameObject);
                tileObject.GetComponent<SpriteRenderer>().sortingLayerName = "Tiles";                
                cell.TileGameObject = tileObject;
                // Rock sprites start visible only for cells with area index 0 or less.
                cell.TileGameObject.SetActive(cell.AreaIndex <= 0);
                if (cell.RuneBordersObjects == null) {
                    cell.RuneBordersObjects = new List<GameObject>();
                }
                // No borders are added at index 0 or 4. The second border frame is added only
                // where the atlas holds it.
                if (iRockType != 0 && iRockType != 4) {
                    frameName = string.Format("runeborder_{0}", iRockType);
                    AddRockBorderToCell(cell, frameName);
                    frameName = string.Format("runeborder_{0}_1", iRockType);
                    if (Singleton<GameManager>.Instance.AtlasFramesCache.ContainsFrame(MatchConsts.CELLS_ATLAS, frameName)) {
                        AddRockBorderToCell(cell, frameName);
                    }
                }
            }
        }
    }

    private void AddRockBorderToCell(Cell cell, string borderName) {
        GameObject tileBorderObject = MatchAnimFabrik.InstantiateRockItem(borderName, cell.gameObject);
        tileBorderObject.GetComponent<SpriteRenderer>().sortingLayerName = "Tiles";
        // Sorting order 1 draws borders above the rock tile on the same layer.
        tileBorderObject.GetComponent<SpriteRenderer>().sortingOrder = 1;
        tileBorderObject.SetActive(cell.AreaIndex <= 0);
        cell.RuneBordersObjects.Add(tileBorderObject);
    }

    private void CheckRock(MatchBoard board, int id, BoardPos runePos, Cell cell, ref bool result) {
        // result only ever flips to true, so one remaining rock neighbour keeps the rune locked.
        if (cell && cell.TileType == TileType.TT_ItemRock) {
            result = true;
        }
        // A neighbour of type TT_Normal_2 has its own borders removed and the bridges to its right
        // and lower neighbours cleared.
        if (cell && cell.TileType == TileType.TT_Normal_2) {
            if (cell.RuneBordersObjects != null) {
                foreach (GameObject item in cell.RuneBordersObjects) {
                    Object.Destroy(item);
                }
                cell.RuneBordersObjects.Clear();
                cell.RuneBordersObjects = null;
            }
            ClearRuneStoneBridge(board, cell.BoardPos, new BoardPos(1, 0));
            ClearRuneStoneBridge(board, cell.BoardPos, new BoardPos(0, 1));
        }
    }

    private void ClearRuneStoneBridge(MatchBoard board, BoardPos boardPos, BoardPos offset) {
        Cell rightCell = board.GetCell(boardPos.x + offset.x, boardPos.y + offset.y);
        // The second cell is diagonal to the first, up and left. Example: cell (5,5) with offset
        // (1,0) checks (6,5) and its diagonal (5,4).
        Cell leftCell = rightCell != null ? board.GetCell(rightCell.BoardPos.x - 1, rightCell.BoardPos.y - 1) : null;
        bool isLeftStone = leftCell && leftCell.CellType == CellType.CT_ItemInRock;
        if (rightCell != null && rightCell.RuneBordersObjects != null && rightCell.RuneBordersObjects.Count > 0 && rightCell.CellType != CellType.CT_ItemInRock) {
            if (!isLeftStone) {
                foreach (GameObject go in rightCell.RuneBordersObjects) {
                    Object.Destroy(go);
                }
                rightCell.RuneBordersObjects.Clear();
                rightCell.RuneBordersObjects = null;
            } else {
                // Next to another rune, only one border is hidden: the first for a horizontal
                // offset, the last for a vertical one.
                int border = rightCell.RuneBordersObjects.Count - 1;
                if (offset == new BoardPos(1, 0)) {
                    border = 0;
                }
                rightCell.RuneBordersObjects[border].SetActive(false);
            }
        }
    }

    private void CheckRunes(MatchBoard board) {
        foreach (Cell rune in new List<Cell>(_itemsInRock)) {
            if (rune.CellType == CellType.CT_ItemInRock) {
                bool result = false;
                BoardPos runePos = rune.BoardPos;
                int id = 0;
                for (int j = -1; j <= 1; j++) {
                    for (int i = -1; i <= 1; i++) {
                        // The centre is skipped, but id still advances so it keeps the same 0 to 8
                        // numbering as in OnInit.
                        if (i != 0 || j != 0) {
                            CheckRock(board, id, runePos, board.GetCell(runePos.x + i, runePos.y + j), ref result);
                        }
                        id++;
                    }
                }
                if (result == false) {
                    board.MatchBoardData.BadgeStatistic.ItemsInStonesCollected++;
                    board.MatchBoardData.AreaData[rune.AreaIndex].BadgeStatistic.ItemsInStonesCollected++;
                    // The loop runs over a copy, so removal here is safe and every freed rune is
                    // handled in the same call.
                    _itemsInRock.Remove(rune);
                    _actionWorker.AddParalelAction(new ExecuteAction(() => {
                        RemoveRuneTile(board, rune);
                    }, 0));
                    // The item graphic is shown in full and the cell becomes a normal, enabled
                    // cell, so later checks pass it over.
                    rune.ItemInRockGameObject.GetComponent<TileAreaClip>().ShowAll();
                    rune.CellType = CellType.CT_Normal;
                    rune.ChipType = 0;
                    rune.Enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// The board action removes the tile and the rune's points are added without waiting for it.
    /// </summary>
    private void RemoveRuneTile(MatchBoard board, Cell rune) {
        ZAction getTileAction = new GetTileAction(board, rune);
        board.AddParalelAction(getTileAction);
        board.AddScorePoints(rune, MatchConsts.POINTS_FOR_ITEM_IN_ROCK, false);
    }

    private void ShowRuneIcon(Cell cell) {
    }
}
