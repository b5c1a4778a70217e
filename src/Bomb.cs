/*
 * Bomb power-up that clears a 3x3 block of cells around its board position. Start lights the
 * centre cell and queues StartGetCell on a private worker 0.2 s later. That worker only advances
 * in Update, so the delay counts only the frames in which this power-up is updated. StartGetCell
 * gathers the block into _cells, starts tile-removal actions and marks the power-up complete. End
 * then flags and scores those same cells and hands them to the board for matching and a 0.6 s
 * destroy animation. GetCells and CanGetCell are static and take the board and position as
 * arguments.
 */
using System.Collections.Generic;
using UnityEngine;


public class Bomb : PowerUpsBase
{
    /// <summary>
    /// Cells picked by StartGetCell; End processes them and then empties the list.
    /// </summary>
    private List<Cell> _cells;
    private ZActionWorker  _worker;

    public Bomb()
    {
        _cells = new List<Cell>();
        _worker = new ZActionWorker();
    }

    public override void Start()
    {
        base.Start();
        _worker.AddParalelAction(new ExecuteAction(() => { StartGetCell(); }, 0.2f));

        Cell c = _board.GetCell(_pos.x, _pos.y);
        if (c != null)
            _board.SetBoardValue(BoardValueType.BVT_GlowChipExplosion, 4, 0.0f, c.BoardPos);
    }

    private void StartGetCell()
    {
        List<Cell> cells = GetCells(GameData.PowerUpType.Bomb, _board, _pos);

        foreach (var cell in cells)
        {
            _cells.Add(cell);
            // Only tile-layer cells, with a type above TT_Explosion, get their own GetTileAction;
            // blockers, ice and chained cells are left out here, and ice is flagged instead in
            // End.
            if (cell.TileType > TileType.TT_Explosion && !cell.IsBlocker() && !cell.IsIce() && !cell.IsChain() ) // Если это цепь - то его как заблокет уничтожит GetTile
            {
                ZAction worker = new GetTileAction(_board, cell);
                _board.AddParalelAction(worker);
            }
        }

        SetComplete();  // Нужно для окончания работы power mode. При победе/поражении power mode должен быть завершён
    }

    public override void End()
    {
        Debug.Log("PwrUp Bomb - Finished");
        base.End();  // Нужно для окончания работы power mode. По окончанию работы _pwpwWorker сообщит об этом GameBoard.  При победе/поражении power mode должен быть завершён

        // Обработать ячейки
        foreach (var cell in _cells)
        {
            // These flags are set before CheckPowerUpChips and OnMatch below, which receive the
            // same list.
            cell.DestroyedWithBombOrPowerup = true;

            if (cell.IsIce())
                cell.RemoveIceWithBomb = true;

            // Gems caught in the blast also send BVT_CollectPortalGem for their position.
            if (cell.IsGem())
                _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0.0f, cell.BoardPos);

            _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_BOMBAMPHORA_PER_PIECE, false);
        }
        _board.MatchCore.CheckPowerUpChips(this._board, _cells);        
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, _cells);
        
        GetCellAction destroyAnim = new GetCellAction(_board, _cells, true);
        destroyAnim.SetDuration(0.6f);

        _board.AddAction(destroyAnim);
        
        _board.SetBoardValue(BoardValueType.BVT_EndBonus, 2, 0.0f, BoardPos.Zero);
        _cells.Clear();
    }

    public override void Update(float dt)
    {
        _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus()
    {
        Cell c = _board.GetCell(_pos.x, _pos.y);

        if (c != null)
        {
            // A chip cell qualifies only with a tile type above TT_Empty. Crates, items in rock,
            // tile types strictly between TT_Explosion and TT_GenerateChip, and level tiles
            // qualify without further checks.
            if (c.IsChip() && c.TileType > TileType.TT_Empty)
                return true;

            if (c.CellType == CellType.CT_Crate || c.CellType == CellType.CT_ItemInRock ||
                (c.TileType > TileType.TT_Explosion && c.TileType < TileType.TT_GenerateChip)
                || c.TileType==TileType.TT_LevelTile)
                return true;
        }

        return false;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> l = new List<Cell>();

        // With sz = 1 the loops cover offsets -1..1 on both axes, which is nine positions; for
        // example pos (4,4) scans x 3..5 and y 3..5.
        int sz = 1; // 1 - диаметр 3, 2 - диаметр 5 
        for (int i = -sz; i <= sz; i++)
        {
            for (int j = -sz; j <= sz; j++)
            {
                Cell c = board.GetCell(pos.x + i, pos.y + j);
              
                // Items in rock pass CanGetCell but are dropped here, so CanRunBonus can accept
                // such a centre cell while the blast leaves it out.
                if (CanGetCell(board, c) && c.CellType != CellType.CT_ItemInRock)
                    l.Add(c);
            }
        }
        return l;
    }

    public static bool CanGetCell(MatchBoard board, Cell tc)
    {
        // The implicit bool test on this Unity object is false for null and for destroyed objects.
        if (tc)
        {
            // A cell qualifies if it is a movable chip (enabled, unlocked, without CA_DontMove) or
            // a crate, item in rock, tile-range cell or level tile. In every case the cell must
            // also lie inside board.ActiveRect.
            if (((tc.Enabled && tc.IsChip() && tc.Locked == false && tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove) == false)
            || (tc.CellType == CellType.CT_ItemInRock || tc.CellType == CellType.CT_Crate ||
            (tc.TileType > TileType.TT_Explosion && tc.TileType < TileType.TT_GenerateChip)
            || (tc.TileType==TileType.TT_LevelTile))) && MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                return true;
        }
        return false;
    }
}
