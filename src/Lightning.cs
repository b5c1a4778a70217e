/*
 * Lightning power-up: strikes every chip in the active board area that shares the chip type of the
 * targeted cell. Start sorts those cells by distance from the target, locks them and schedules one
 * strike per cell, 0.03 seconds apart, on the private worker. It also draws a branched bolt from
 * the nearest cell upward. Each strike either detonates a glowing chip or queues the cell's chip
 * for removal; End then reports the collected cells as one match and refills them. Update advances
 * bolt branches and the worker, and completes the power-up 0.5 seconds after the last scheduled
 * strike.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Lightning : PowerUpsBase
{
    GameObject _branchPrefab;
    GameObject _boltPrefab;
    /// <summary>
    /// Branch objects still animating; Update destroys each one once all its bolts have finished.
    /// </summary>
    List<GameObject> _branchesObj;
    float _time;
    /// <summary>
    /// Elapsed time at which Update calls SetComplete; Start replaces the initial 5 with the real
    /// schedule length.
    /// </summary>
    float _endTime;
    ZActionWorker _worker;
    /// <summary>
    /// Cells cleared together in End; glowing chips, ice and chained cells are left out.
    /// </summary>
    List<Cell> _cells;

    public Lightning() : base()
    {
        _time = 0;
        _endTime = 5;
        _worker = new ZActionWorker();
        _cells = new List<Cell>();

        _branchesObj = new List<GameObject>();
    }

    public override bool OnMouseDown(Cell cell)
    {
        return false;
    }

    void CreateBranchLightning(Vector3 pos1, Vector3 pos2)
    {
        GameObject branchObj = GameObject.Instantiate(_branchPrefab);
        BranchLightning branch = branchObj.GetComponent<BranchLightning>();
        branch.Initialize(pos1, pos2, _boltPrefab);

        _branchesObj.Add(branchObj);
    }

    public override void Start()
    {
        base.Start();

        _branchPrefab = Resources.Load("Prefabs/Match3/Board/Effects/Lightning/Branch", typeof(GameObject)) as GameObject;
        _boltPrefab = Resources.Load("Prefabs/Match3/Board/Effects/Lightning/Bolt", typeof(GameObject)) as GameObject;

        MusicManager.playSound("lightning");

        // Targets are all chips in the active area of the start cell's type, gems excluded.
        List<Cell> cells = GetCells(GameData.PowerUpType.Lightning, _board, _pos);
        List<Cell> cellsSorted = new List<Cell>();
        cellsSorted.InsertRange(0, cells);
        // Nearest first, so the strikes travel outward from the target.
        cellsSorted.Sort((a, b) =>
        {
            float i = a.BoardPos.DistanceTo(_pos);
            float j = b.BoardPos.DistanceTo(_pos);

            if (i > j)
                return 1;

            if (i < j)
                return -1;

            return 0;
        });

        // Example with three cells: strikes at 0.1, 0.13 and 0.16 s, time ends at 0.19, so the
        // power-up finishes after 0.69 s.
        float time = 0.1f;
        for (int i = 0; i < cellsSorted.Count; ++i)
        {
            Cell cell = cellsSorted[i];
            // Cells are locked when scheduled, not when struck; AddCellWithLightning,
            // RemoveChipFromCell or End unlocks them later.
            cell.Locked = true;

            _worker.AddParalelAction(new ExecuteAction(() => { AddCellWithLightning(cell); }, (float)time));
            time += 0.03f;
        }

        _endTime = time + 0.5f;

        // The visible bolt runs from the nearest target straight up by six world units.
        Vector3 pos = cellsSorted[0].transform.position;
        CreateBranchLightning(pos, pos + new Vector3(0, 6, 0));
    }

    private void AddCellWithLightning(Cell cell)
    {
        GameObject objLightning = MatchAnimFabrik.InstantiateBoardEffect("Lightning", cell.gameObject);
        GameObject.Destroy(objLightning, 0.6f);

        // Glowing chips detonate through the board instead of joining the batch.
        if (cell.IsGlowingChip())
        {
            _board.BlowSpecialChip(cell);
            cell.Locked = false;
        } else
        {
            _cells.Add(cell);
            if (cell.TileType > TileType.TT_None && !cell.IsIce() && !cell.IsChain())
            {
                ZAction worker = new GetTileAction(_board, cell);
                _board.AddParalelAction(worker);
            }

            // Chips with the glowing-X or glowing-7 attributes, and chip types 6 and 7, stay in
            // the batch but skip the fade step. Ice and chained cells leave the batch because
            // RemoveChipFromCell refreshes them on their own.
            if (!cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPieceX) && cell.ChipType != 6
                && cell.ChipType != 7 && !cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPiece7))
            {
                _worker.AddParalelAction(new ExecuteAction(() => { RemoveChipFromCell(cell); }, 0.2f));

                if (cell.IsIce() || cell.IsChain())
                    _cells.Remove(cell);
            }
        }
    }

    void RemoveChipFromCell(Cell cell)
    {
        // Ice and chains are not faded: the cell is unlocked and refreshed through its own
        // GetCellAction, with ice set to 1. Other chips fade out almost at once and wait for End.
        if (cell.IsIce() || cell.IsChain())
        {
            if (cell.IsIce())
                cell.Ice = 1;

            cell.Locked = false;
            _board.AddAction(new GetCellAction(_board, cell));
        }
        else if (cell.ChipGameObject != null)
        {
            LeanTween.alpha(cell.ChipGameObject, 0f, 0.01f);
        }

        _board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, cell.BoardPos);
        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);
    }

    public override void End()
    {
        base.End();

        //remove lightning chips
        foreach (Cell cell in _cells)
        {
            // The remaining batch cells are flagged and unlocked before being passed to
            // CheckPowerUpChips, reported as a match and refilled in one GetCellAction.
            cell.DestroyedWithBombOrPowerup = true;
            cell.Locked = false;
        }

        _board.MatchCore.CheckPowerUpChips(_board, _cells);
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, _cells);
        _board.AddAction(new GetCellAction(_board, _cells));

        _board.SetBoardValue(BoardValueType.BVT_EndBonus, 3, 0, BoardPos.Zero);

        _cells.Clear();
    }

    public override void Update(float dt)
    {
        // Iterating backwards lets finished branches be removed without skipping entries.
        for (int i = _branchesObj.Count - 1; i >= 0; --i)
        {
            BranchLightning branch = _branchesObj[i].GetComponent<BranchLightning>();
            if (branch.IsComplete)
            {
                GameObject.Destroy(_branchesObj[i]);
                _branchesObj.RemoveAt(i);
            }
            else
            {
                branch.UpdateBranch();
                branch.Draw();
            }
        }

        _worker.UpdateActions(dt);

        _time += dt;
        // Completion depends only on elapsed time; all strikes are scheduled before _endTime.
        if (_time > _endTime)
        {
            SetComplete();
        }
    }

    /// <summary>
    /// Runs only on a non-gem chip whose tile type is at least TT_None.
    /// </summary>
    public override bool CanRunBonus()
    {
        Cell cell = _board.GetCell(_pos.x, _pos.y);
        if (cell != null && cell.IsChip() && cell.TileType >= TileType.TT_None && !cell.IsGem())
        {
            return true;
        }
        return false;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    /// <summary>
    /// Scans the active rectangle row by row, reading x and y as the minimum corner and z and w as
    /// the inclusive maximum.
    /// </summary>
    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> lc = new List<Cell>();

        Cell startCell = board.GetCell(pos.x, pos.y);
        var activeRect = board.ActiveRect;

        for (int y = (int)activeRect.y; y <= activeRect.w; ++y)
        {
            for (int x = (int)activeRect.x; x <= activeRect.z; ++x)
            {
                Cell tc = board.GetCell(x, y);

                if (PowerUpsBase.CanGetCell(board, tc))
                {
                    if (tc.ChipType == startCell.ChipType && !tc.IsGem())
                    {
                        lc.Add(tc);
                    }
                }
            }
        }

        return lc;
    }
}

/// <summary>
/// Visual lightning: one main bolt plus several child bolts forking from it, kept alive until every
/// bolt reports completion.
/// </summary>
internal class BranchLightning : MonoBehaviour
{
    private List<GameObject> boltsObj = new List<GameObject>();

    public bool IsComplete { get { return boltsObj.Count == 0; } }
    public Vector2 Start { get; private set; }
    public Vector2 End { get; private set; }

    public void Initialize(Vector2 start, Vector2 end, GameObject boltPrefab)
    {
        Start = start;
        End = end;

        GameObject boltObj = GameObject.Instantiate(boltPrefab);
        LightningBolt bolt = boltObj.GetComponent<LightningBolt>();
        bolt.Initialize(5);
        bolt.ActivateBolt(start, end, Color.white, 1f);
        boltsObj.Add(boltObj);

        // Random.Range with integer bounds excludes the upper one, giving 3 to 5 forks.
        int count = UnityEngine.Random.Range(3, 6);
        Vector2 vec = (end - start);

        List<float> parts = new List<float>();

        for (int i = 0; i < count; ++i)
        {
            parts.Add(UnityEngine.Random.value);
        }

        // Sorting the random fractions along the main bolt places the forks in order from start to
        // end.
        parts.Sort();

        for (int i = 0; i < parts.Count; ++i)
        {
            Vector2 startChild = bolt.GetPoint(parts[i]);
            // Forks alternate between +30 and -30 degrees around the z axis. Each is 0.5 to 0.75
            // as long as the part of the main vector still ahead; for example, a fork at 0.4 on a
            // six-unit bolt is 1.8 to 2.7 units long.
            Quaternion rot = Quaternion.AngleAxis(30 * ((i & 1) == 0 ? 1 : -1), new Vector3(0, 0, 1));
            Vector2 diffChild = rot * (Vector3)(UnityEngine.Random.Range(0.5f, 0.75f) * vec * (1 - parts[i]));
            Vector2 endChild = diffChild + startChild;

            GameObject boltChildObj = GameObject.Instantiate(boltPrefab);
            LightningBolt boltChild = boltChildObj.GetComponent<LightningBolt>();
            boltChild.Initialize(5);
            boltChild.ActivateBolt(startChild, endChild, Color.white, 1f);
            boltsObj.Add(boltChildObj);
        }
    }

    /// <summary>
    /// Each bolt is updated and then destroyed as soon as it completes; iterating backwards keeps
    /// the indices valid during removal.
    /// </summary>
    public void UpdateBranch()
    {
        for (int i = boltsObj.Count - 1; i >= 0; --i)
        {
            GameObject boltObj = boltsObj[i];
            LightningBolt bolt = boltObj.GetComponent<LightningBolt>();

            bolt.UpdateBolt();

            if (bolt.IsComplete)
            {
                boltsObj.RemoveAt(i);
                Destroy(boltObj);
            }
        }
    }

    public void Draw()
    {
        foreach (GameObject boltObj in boltsObj)
        {
            LightningBolt bolt = boltObj.GetComponent<LightningBolt>();
            bolt.Draw();
        }
    }
}
