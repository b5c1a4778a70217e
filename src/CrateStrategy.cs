/*
 * Opens crates and blocking obstacles that sit next to matched cells. After each match, or on a
 * crate-check value, the four orthogonal neighbours of a position are tested, and each crate or
 * blocking obstacle among them is queued for tile removal, enabled and scored.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrateStrategy : IBoardStrategy {

    public CrateStrategy()
        : base() {
    }

    public void OnUnInit() {
    }

    public void OnInit(MatchBoard board) {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) {
        foreach (Cell cell in aDellCell) {
            CheckCrate(board, cell.BoardPos);
        }
    }

    public void Update(MatchBoard board, float dt) {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) {
        if (type == BoardValueType.BVT_CheckCrate) {
            CheckCrate(board, boardPos);
        } else if (type == BoardValueType.BVT_SaveLevel) {

        } else if (type == BoardValueType.BVT_RestoreLevel) {

        }
    }

    /// <summary>
    /// The equal-absolute-value test drops the centre and the four diagonals, leaving the offsets
    /// (0,-1), (-1,0), (1,0) and (0,1).
    /// </summary>
    private void CheckCrate(MatchBoard board, BoardPos cellPos) {
        for (int j = -1; j <= 1; j++) {
            for (int i = -1; i <= 1; i++) {
                if (Mathf.Abs(i) != Mathf.Abs(j)) {
                    Cell bufferCell = board.GetCell(cellPos.x + i, cellPos.y + j);
                    if (bufferCell != null && (bufferCell.CellType == CellType.CT_Crate ||
                        (bufferCell.CellType == CellType.CT_Obstacle && bufferCell.IsBlocker()))) {
                        // The removal runs as a parallel board action, while the cell is enabled
                        // and scored at once.
                        ZAction getTileAction = new GetTileAction(board, bufferCell);
                        board.AddParalelAction(getTileAction);
                        bufferCell.Enabled = true;
                        board.AddScorePoints(bufferCell, MatchConsts.POINTS_FOR_BLOCKER, false);
                    }
                }
            }
        }
    }

    public void OnLevelComplete(MatchBoard board) {
    }
}
