/*
 * Implements the Tornado power-up, which knocks blockers, ice and chains off a random half of the
 * eligible cells. Start picks the cells, locks them and schedules each one's trembling after a
 * random delay through a private action worker. Update runs that worker and, for each cell in the
 * wind-data map, ramps up a tremble and then flings the blocker's object away with a tween. After
 * Tornado.Duration seconds the action is marked complete. End then clears the chosen cells' chain
 * or ice, requests new tiles, unlocks the cells, triggers a board refresh and raises the
 * power-up-used event.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindData
{
    /// <summary>
    /// Seconds since this cell's tremble began, used to ramp its strength.
    /// </summary>
    public float Timer;
    public CellTremble Tremble;
    public WindData()
    {
        Timer = 0.0f;
    }
}


public class Tornado : PowerUpsBase
{
    private float _time;
    /// <summary>
    /// Cells picked in Start; they stay locked until End.
    /// </summary>
    private List<Cell> _cells;
    /// <summary>
    /// Runs the delayed per-cell starts scheduled in Start.
    /// </summary>
    private ZActionWorker _worker;
    /// <summary>
    /// A cell appears here only once its delayed start has fired; Update animates only these
    /// entries.
    /// </summary>
    private Dictionary<Cell, WindData> _windDatas;

    static float BLOCKER_SHAKE_STRENGTH = 0.06f;
    static float BLOCKER_SHAKE_TIME = 1f;

    /// <summary>
    /// Seconds of accumulated Update time before the power-up completes.
    /// </summary>
    public static float Duration = 4f;

    public Tornado()
    {
        _time = 0.0f;
        _cells = new List<Cell>();
        _worker = new ZActionWorker();
        _windDatas = new Dictionary<Cell, WindData>();
    }

    public override void Start()
    {
        base.Start();
        // ActiveRect is walked as an inclusive range, with x and y as the first column and row and
        // z and w as the last.
        for (int y = (int)_board.ActiveRect.y; y <= _board.ActiveRect.w; y++)
        {
            for (int x = (int)_board.ActiveRect.x; x <= _board.ActiveRect.z; x++)
            {
                Cell cell = _board.GetCell(x, y);

                if (cell != null)
                {
                    if (cell.IsBlocker() || cell.IsIce() || cell.IsChain())
                        _cells.Add(cell);
                }
            }
        }

        // Removes a random floor(n/2) cells and keeps the rest; e.g. 7 candidates lose 3 and 4
        // remain.
        int count = _cells.Count / 2;
        for (int i = 0; i < count; ++i)
        {
            _cells.RemoveAt(Random.Range(0, _cells.Count));
        }

        GameObject eff = MatchAnimFabrik.InstantiateBoardEffect("WindPowerup", _board.EffectsContainer);
        // The effect is placed at the board position shifted by half the design resolution, with
        // the vertical half negated, then divided by 100.
        Vector3 boardoffset = UIConsts.DESIGN_RESOLUTION / 2f;
        boardoffset.y *= -1f;
        eff.transform.position = (_board.GetBoardPos() - boardoffset) / 100f;
        Object.Destroy(eff, 5f);

        for (int i = 0; i < _cells.Count; ++i)
        {
            Cell cell = _cells[i];
            // Locking keeps these cells out of CanGetCell while the tornado runs.
            cell.Locked = true;
            // Each cell starts trembling after its own random delay of 0.2 to 2 seconds, so
            // blockers are knocked off at staggered times.
            _worker.AddParalelAction(new ExecuteAction(() =>
            {
                StartTremblingAndFly(cell);
                
            }, Random.Range(0.2f, 2f)));
        }
        MusicManager.playSound("tornado");
    }

    public override void End()
    {
        _windDatas.Clear();
        // Only one layer is cleared per cell, checked in the order chain, ice, blocker; a cell
        // that is both chained and iced loses only its chain.
        foreach (Cell cell in _cells)
        {
            bool sendTiles = false;
            if (cell.IsChain())
            {
                cell.Chain = 0;
                cell.UpdateChainObject(false);

                sendTiles = true;
            }
            else if (cell.IsIce())
            {
                cell.Ice = 0;
                cell.UpdateIceObject(false);
                sendTiles = true;
            }
            else if (cell.IsBlocker())
            {
                sendTiles = true;
            }
            if (sendTiles)
            {
                // Destroys any blocker object the fly-away tween has not yet removed, then
                // requests a replacement tile and a crate check at this cell.
                Object.Destroy(cell.BlockerGameObject);
                cell.BlockerGameObject = null;
                _board.AddParalelAction(new GetTileAction(_board, cell));

                _board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, cell.BoardPos);
            }

            cell.Locked = false;
        }

        // The refresh is delayed 0.25 seconds, after the new tile actions have been queued.
        _board.AddParalelAction(new ExecuteAction(() =>
        {
            _board.SetMustRefresh(RefreshType.RT_Normal);
        }, 0.25f));

        _board.SetBoardValue(BoardValueType.BVT_EndBonus, 3, 0, BoardPos.Zero);
        _cells.Clear();

        EventData PowerUpUsed = new EventData("OnPowerUpUsedEvent");
        PowerUpUsed.Data["type"] = (int)_type;
        GameManager.Instance.EventManager.CallOnPowerUpUsedEvent(PowerUpUsed);

        // Removes this instance from the shared list.
        base.End();
    }

    public override void Update(float dt) 
    {
        _time += dt;

        // Once the time is up, the remaining worker actions and tremble animations are no longer
        // advanced.
        if (_time > Tornado.Duration)
        {
            SetComplete();
        }
        else
        {
            // The worker runs before the loop, so StartTremblingAndFly adds to _windDatas before
            // the dictionary is enumerated rather than during it.
            _worker.UpdateActions(dt);
            foreach (var kvp in _windDatas)
            {
                Cell cell = kvp.Key;
                WindData windData = kvp.Value;
                // Entries whose tremble is done, or whose blocker object is already gone, are
                // skipped.
                if (!windData.Tremble.IsDone() && cell.BlockerGameObject != null)
                {
                    windData.Timer += dt;
                    // Strength grows linearly with the timer: 0.03 at half a second, the full 0.06
                    // at one second, and more after that.
                    float t = windData.Timer / BLOCKER_SHAKE_TIME;
                    windData.Tremble.SetStrength(BLOCKER_SHAKE_STRENGTH * t);
                    windData.Tremble.Update(dt);

                    GameObject go = cell.BlockerGameObject;
                    if (windData.Tremble.IsDone())
                    {
                        // The fling step scores the cell, lifts the object to the top effects
                        // layer, re-centres it, shakes the board and plays a sound for its type.
                        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                        if (sr)
                        {
                            _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE, false);
                            sr.sortingLayerName = Consts.SORTING_LAYER_TOPEFFECTS;
                            go.transform.localPosition = Vector3.zero;

                            _board.BoardShaker.ShakeBoard(0.01f, 0.1f);

                            if (cell.CellType == CellType.CT_Crate)
                            {
                                MusicManager.playSingleSound("crate_destroy");
                            }
                            else if (cell.IsIce())
                            {
                                MusicManager.playSingleSound("ice_crack");
                            }
                            else if (cell.IsChain())
                            {
                                MusicManager.playSingleSound("chain_break");
                            }
                            
                            // Slides the object 12 local units along x over 0.7 seconds while
                            // spinning it by a random 5 to 180 degrees, then destroys it.
                            LeanTween.moveLocal(go, new Vector3(12f, 0f, 0f), 0.7f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
                            {
                                GameObject.Destroy(cell.BlockerGameObject);
                                cell.BlockerGameObject = null;
                            });
                            LeanTween.rotateAroundLocal(go, new Vector3(0f, 0f, 1f), Random.Range(5f, 180f), 1f);
                        }
                    }
                    else
                    {
                        // While trembling, the object follows the tremble's current offset.
                        go.transform.localPosition = windData.Tremble.Offset;
                    }
                }
            }
        }

        
    }

    /// <summary>
    /// Tornado keeps the base CanFinishBonus, so Create does not register it in the shared list.
    /// </summary>
    public override bool CanRunBonus()
    {
        return true;
    }

    private void StartTremblingAndFly(Cell cell)
    {
        WindData windData = new WindData();
        CellTremble tremble = new CellTremble();
        windData.Tremble = tremble;
        // Adding the entry is what makes Update start animating this cell; from then on the ramp
        // in Update replaces this starting strength every frame.
        _windDatas[cell] = windData;
        windData.Tremble.StartTremble(BLOCKER_SHAKE_STRENGTH, 0.7f);
    }
}
