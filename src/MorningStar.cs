/*
 * Morningstar power-up: lets the player smash single cells, with a hit allowance equal to the
 * upgrade level plus a base count. Start shows the hit counter. Each OnMouseDown spends a hit and
 * schedules SmashCell 0.1 seconds later on the private worker, which Update advances. SmashCell
 * clears the cell through the board, updates the counter and completes the power-up when no hits
 * remain. End hides the counter and reports the power-up as used unless Break cut it short.
 */
using System.Collections.Generic;
using UnityEngine;

public class MorningStar : PowerUpsBase
{
    ZActionWorker _worker;
    int _hitsCount;
    /// <summary>
    /// Set by Break; it suppresses the used event in End.
    /// </summary>
    bool _breaked;

    public MorningStar() : base()
    {
        _worker = new ZActionWorker();
        _hitsCount = Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] +
                                                                                                MatchConsts.MORNING_STAR_START_HIT;
        _breaked = false;
        IsUsed = false;
    }

    /// <summary>
    /// True once at least one hit has been spent.
    /// </summary>
    public bool IsUsed { get; private set; }

    public override void Update(float dt)
    {
        base.Update(dt);

        _worker.UpdateActions(dt);
    }

    public override void End()
    {
        base.End();

        EventData data = new EventData("OnMorningstarCounterHideEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterHideEvent(data);
        
        if (!_breaked)
        {
            data = new EventData("OnPowerUpUsedEvent");
            data.Data["type"] = (int)_type;
            Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(data);
        }
    }

    public override void Start()
    {
        base.Start();

        EventData data = new EventData("OnMorningstarCounterShowEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterShowEvent(data);

        UpdateCounter();
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> lc = new List<Cell>();
        Cell startCell = board.GetCell(pos.x, pos.y);

        // Only the clicked cell is targeted, and items embedded in rock are excluded.
        if (CanGetCell(board, startCell) && startCell.CellType != CellType.CT_ItemInRock)
        {
            lc.Add(startCell);
        }

        return lc;
    }

    public static bool CanGetCell(MatchBoard board, Cell tc)
    {
        if (tc)
        {
            // Accepts an enabled, unlocked chip without the don't-move attribute, or any crate
            // cell, as long as it lies inside the active rectangle.
            if ((tc.Enabled && tc.IsChip() && !tc.Locked && !tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove)) || tc.CellType == CellType.CT_Crate)
            {
                if(MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                {
                    return true;
                }
            }
        }
        return false;
    }


    public override bool OnMouseDown(Cell cell)
    {
        // Locked at once so the cell stays reserved during the 0.1 s delay; SmashCell unlocks it.
        cell.Locked = true;

        if (_hitsCount > 0)
        {
            EventData data = new EventData("OnPlaySmashAnim");
            Singleton<GameManager>.Instance.EventManager.CallOnPlaySmashAnim(data);

            _worker.AddParalelAction( new ExecuteAction(() => { SmashCell(cell); }, 0.1f) );

            _hitsCount--;
            IsUsed = true;
        }

        // Reports whether another click is possible. Example: with 2 hits, the first click returns
        // true and the second returns false.
        return  _hitsCount >= 1;
    }

    void UpdateCounter()
    {
        EventData data = new EventData("OnMorningstarCounterUpdateEvent");
        data.Data["count"] = _hitsCount;
        Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterUpdateEvent(data);
    }

    public void SmashCell(Cell cell)
    {
        if (cell.TileType > TileType.TT_None && !cell.IsIce() && !cell.IsChain())
        {
            ZAction worker = new GetTileAction(_board, cell);
            _board.AddParalelAction(worker);
        }

        _board.BoardShaker.ShakeBoard(0.03f, 0.2f);

        Vector3 point = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);
        WaveExploPostProcessing.Get(Camera.main).StartIt(point, 0.01f);

        GameObject objDroppings = MatchAnimFabrik.InstantiateBoardEffect("Bulava_particle", cell.gameObject);
        GameObject.Destroy(objDroppings, 1);

        MusicManager.playSound("morningstar_hit");

        if (cell.IsIce())
        {
            cell.RemoveIceWithBomb = true;
        }

        cell.Locked = false;

        List<Cell> cells = new List<Cell>();

        cell.DestroyedWithBombOrPowerup = true;
        cells.Add(cell);

        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cells);

        // Glowing chips detonate through the board; other cells are refilled by GetCellAction.
        if (cell.IsGlowingChip())
            _board.BlowSpecialChip(cell);
        else
        {
            _board.AddParalelAction(new GetCellAction(_board, cells));
        }

        _board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, cell.BoardPos);
        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);

        if (cell.IsGem())
        {
            _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0f, cell.BoardPos);
        }


        UpdateCounter();

        // The counter is sent before completion, so the display reaches zero.
        if(_hitsCount == 0)
            SetComplete();
    }

    public override void Break()
    {
        _breaked = true;
        SetComplete();
    }
}
