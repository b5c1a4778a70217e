/*
 * Fire power-up: burns the cell it is dropped on. It then spreads in waves every 0.4 seconds to
 * orthogonal neighbours that are unlocked crates, ice, or chips of the same type as the starting
 * chip. Start seeds the frontier list and schedules TryToSpreadFire on the private action worker,
 * which Update must advance. Each wave burns new neighbours, locking them and darkening their
 * objects, then clears every cell of the previous frontier through the board. When a wave finds
 * nothing new, the power-up completes. The static GetCells applies the same burn rule as a
 * recursive flood fill to predict every reachable cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Fire : PowerUpsBase
{
    /// <summary>
    /// Chip type under the drop point, or -1 when that cell held no chip; -1 limits spreading to
    /// crates and ice.
    /// </summary>
    int _dropedChipType;
    ZActionWorker _worker;

    /// <summary>
    /// Current frontier: cells burned in the latest wave, whose neighbours are examined on the next
    /// spread check.
    /// </summary>
    List<Cell> _newlySpreadedCells;
    /// <summary>
    /// Fire effect for each burning cell, removed again by FinishFireOnCell.
    /// </summary>
    Dictionary<Cell, GameObject> _fireEffects;

    /// <summary>
    /// Delay in seconds between spread waves; the burn timings in BurnCell are derived from it.
    /// </summary>
    float FIRE_SPREAD_SPEED = 0.4f;

    public Fire() : base()
    {
        _newlySpreadedCells = new List<Cell>();
        _fireEffects = new Dictionary<Cell, GameObject>();
        _worker = new ZActionWorker();
        _dropedChipType = -1;
    }

    public override void Start()
    {
        base.Start();

        // The drop cell becomes the first frontier; its chip type is read before BurnCell locks
        // and darkens it.
        Cell cell = _board.GetCell(_pos.x, _pos.y);
        if (cell != null)
        {
            if (cell.IsChip())
                _dropedChipType = cell.ChipType;

            BurnCell(null, cell);
            _newlySpreadedCells.Add(cell);
            ScheduleFireSpreadCheck();
        }
    }

    void ScheduleFireSpreadCheck()
    {
        _worker.AddParalelAction(new ExecuteAction(() =>
        {
            TryToSpreadFire();
        }, FIRE_SPREAD_SPEED));
    }

    public override void End()
    {
        base.End();
    }

    /// <summary>
    /// A null fromCell marks the initial burn and picks the start sound, while spread burns use the
    /// extend sound. Locking the cell keeps CouldBurnCell from selecting it again.
    /// </summary>
    void BurnCell(Cell fromCell, Cell toCell)
    {

        if (fromCell == null)
            MusicManager.playSound("fire_powerup_start");
        else 
            MusicManager.playSound("fire_powerup_extend");
        
        toCell.Locked = true;

        GameObject fireObj = MatchAnimFabrik.InstantiateBoardEffect("FireAnimation", toCell.gameObject);
        if (!_fireEffects.ContainsKey(toCell))
            _fireEffects[toCell] = fireObj;

        // With a spread speed of 0.4 s this is 0.2 s: the object darkens over 0.2 s and the ash
        // appears at 0.1 s, well before the next wave at 0.4 s.
        float burnTime = FIRE_SPREAD_SPEED - 0.2f;

        // Only unfrozen chips and crate blockers are darkened; for any other cell objToBurn stays
        // null.
        GameObject objToBurn = null;
        if (toCell.IsChip() && !toCell.IsIce())
        {
            objToBurn = toCell.ChipGameObject;
        }
        else if (toCell.TileType == TileType.TT_Crate)
        {
            objToBurn = toCell.BlockerGameObject;
        }

        if (toCell.IsGem())
        {
            _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0f, toCell.BoardPos);
        }

        LeanTween.color(objToBurn, new Color(0.2f, 0.2f, 0.2f), burnTime);

        _worker.AddParalelAction(new ExecuteAction(() =>
        {
            CreateBlackDust(toCell, objToBurn);
        }, burnTime - 0.1f));
    }

    void CreateBlackDust(Cell cell, GameObject objToBurn)
    {
        LeanTween.alpha(objToBurn, 0f, 0.2f);

        GameObject dustObj = MatchAnimFabrik.InstantiateBoardEffect("Ash", cell.gameObject);
        UnityEngine.Object.Destroy(dustObj, 1f);

        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);
    }

    /// <summary>
    /// Recursive flood fill from cell using the same burn rule as TryToSpreadFire, keyed by the
    /// start cell's chip type. The offsets that pass both tests are (0,0) and the four orthogonal
    /// neighbours, so the starting cell itself is added when burnable. aCellUniqueIds stops
    /// revisits; a missing neighbour gets id -1 and is rejected by CouldBurnCell.
    /// </summary>
    static void SpreadFireFromCellTest(Cell startCell, MatchBoard board, List<Cell> aCell, HashSet<int> aCellUniqueIds, Cell cell)
    {
        int chipType = -1;
        if (startCell.IsChip())
            chipType = startCell.ChipType;

        BoardPos pos = cell.BoardPos;

        for (int x = -1; x <= 1; ++x)
        {
            for (int y = -1; y <= 1; ++y)
            {
                if ((x != y) || (x == 0 && y == 0))
                {
                    if ((x == 0) || (y == 0))
                    {
                        Cell tc = board.GetCell(pos + new BoardPos(x, y));
                        int id = tc ? tc.GetUniqueId() : -1;
                        if (CouldBurnCell(tc, chipType) && !aCellUniqueIds.Contains(id))
                        {
                            aCell.Add(tc);
                            aCellUniqueIds.Add(id);
                            SpreadFireFromCellTest(startCell, board, aCell, aCellUniqueIds, tc);
                        }
                    }
                }
            }
        }
    }

    void TryToSpreadFire()
    {
        List<Cell> newCells = new List<Cell>();

        foreach (Cell cell in _newlySpreadedCells)
        {
            BoardPos pos = cell.BoardPos;

            // The loops plus the two tests leave the four orthogonal offsets (-1,0), (0,-1), (0,1)
            // and (1,0).
            for (int x = -1; x <= 1; ++x)
                for (int y = -1; y <= 1; ++y)
                    if (x != y)
                        if ((x == 0) || (y == 0))
                        {
                            Cell tc = _board.GetCell(pos + new BoardPos(x, y));

                            // A neighbour is taken once per wave and never from the frontier being
                            // processed; already burned cells are locked, which CouldBurnCell
                            // rejects.
                            if (CouldBurnCell(tc, _dropedChipType) && !newCells.Contains(tc) && !_newlySpreadedCells.Contains(tc))
                            {
                                newCells.Add(tc);
                                BurnCell(cell, tc);
                            }
                        }

            // Each frontier cell is cleared right after its neighbours have been burned.
            FinishFireOnCell(cell);
        }

        // Example: a one-cell frontier with two burnable neighbours yields a two-cell frontier and
        // another check 0.4 s later; an empty result ends the power-up.
        if (newCells.Count > 0)
        {
            _newlySpreadedCells.Clear();
            _newlySpreadedCells.InsertRange(0, newCells);
            ScheduleFireSpreadCheck();
        }
        else
        {
            SetComplete();
        }
    }

    /// <summary>
    /// Turning looping off lets the particle system stop starting new cycles.
    /// </summary>
    void StopFireEffectInGameObject(GameObject obj)
    {
        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
        if (ps != null)
        {
            ps.loop = false;
        }
    }

    void FinishFireOnCell(Cell cell)
    {
        GameObject rootAnimation = _fireEffects[cell];
        StopFireEffectInGameObject(rootAnimation);

        foreach (Transform child in rootAnimation.transform)
            StopFireEffectInGameObject(child.gameObject);
        
        GameObject.Destroy(rootAnimation);
        _fireEffects.Remove(cell);

        // Tile layers above TT_None are collected unless ice or a chain sits on the cell; an ice
        // cell is instead flagged for bomb removal and unlocked.
        if (cell.TileType > TileType.TT_None && !cell.IsIce() && !cell.IsChain())
        {
            _board.AddParalelAction(new GetTileAction(_board, cell));
        }

        if (cell.IsIce())
        {
            cell.RemoveIceWithBomb = true;
            cell.Locked = false;
        }

        cell.DestroyedWithBombOrPowerup = true;

        List<Cell> cells = new List<Cell>();
        cells.Add(cell);

        // The cell is reported as a one-cell match, refilled through GetCellAction, and the board
        // is told to refresh.
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cells);
        _board.AddParalelAction(new GetCellAction(_board, cell));
        _board.SetMustRefresh(RefreshType.RT_Normal);
    }

    /// <summary>
    /// Unlocked crates and ice always burn. When a chip type is known, unlocked, unchained chips of
    /// that type burn too. Example: type 3 spreads through neighbouring type-3 chips, while type -1
    /// spreads only through crates and ice.
    /// </summary>
    static bool CouldBurnCell(Cell cell, int dropedChipType)
    {
        if (cell == null)
            return false;
        bool couldBurn = !cell.Locked && (cell.TileType == TileType.TT_Crate || cell.IsIce());

        if (dropedChipType >= 0)
            couldBurn |= (dropedChipType == cell.ChipType) && !cell.IsChain() && !cell.Locked;
        
        return couldBurn;
    }

    public override void Update(float dt)
    {
        base.Update(dt);
        _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    /// <summary>
    /// Predicts the fire's reach from pos without changing the board; type is not used.
    /// </summary>
    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> lc = new List<Cell>();
        HashSet<int> cellUniqueIds = new HashSet<int>();

        Cell startCell = board.GetCell(pos);

        SpreadFireFromCellTest(startCell, board, lc, cellUniqueIds, startCell);

        Debug.Log("Fire: " + lc.Count);

        return lc;
    }

    /// <summary>
    /// A cell is targetable when it is unlocked and is an enabled unchained chip, a crate tile on a
    /// crate cell, or ice, and lies inside the board's active rectangle.
    /// </summary>
    public static bool CanGetCell(MatchBoard board, Cell tc)
    {
        if (tc && !tc.Locked)
        {
            if (((tc.Enabled && tc.IsChip() && !tc.Locked && !tc.IsChain()) || (tc.CellType == CellType.CT_Crate && tc.TileType == TileType.TT_Crate) || tc.IsIce()))
            {
                if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
