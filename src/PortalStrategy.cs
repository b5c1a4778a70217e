/*
 * Turns each map layer named Portal into a portal that opens only after its gem slots are filled,
 * and links it to a partner portal. OnInit builds one PortalData per portal that has a matching
 * obstacle, turns random cells of its gem area into gems, and restores collected counts from a
 * saved level. Gems are collected through OnSetValue once they reach a qualifying cell, and a full
 * slot count queues UnlockPortal, which opens the portal pair and its locked area. Update drives
 * the shared ZActionWorker that runs every delayed step here. It also draws periodic falling-arrow
 * hints below gems, tracked in _cellsWithEffects until no gem is left above them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Object = System.Object;
using Debug = UnityEngine.Debug;
using X_UniTMX;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// State for one portal. Id is GemsAreaIndex + 1000 and is also the portal's obstacle id, so gem
/// area 2 gives portal 1002. Slots stays null when the layer asks for no gems.
/// </summary>
class PortalData
{
    public int Id;
    public int LinkedAreaIndex;
    public int GemsAreaIndex;
    public int SlotsCount;
    /// <summary>
    /// Gems attached so far. The portal opens when this equals SlotsCount, and the value is saved
    /// and restored under Id.
    /// </summary>
    public int CollectedGems;
    public Cell CenterCell;
    public GameObject Slots;
}

public class PortalStrategy : IBoardStrategy
{
    MatchBoard _board;
    /// <summary>
    /// Runs every delayed callback queued in this class. It only advances inside Update, so even a
    /// zero delay runs on a later frame than the one that queued it.
    /// </summary>
    ZActionWorker _actionWorker;

    List<PortalData> _portals;

    GameObject _unlockedPortalEffectPrefab;

    ArrowScript _arrowAtPortal;

    /// <summary>
    /// Bounds in seconds for the gap between gem hint waves. Both are ints, so Random.Range picks a
    /// whole number from 7 to 11, while the first wave waits the full 12 set in the constructor.
    /// </summary>
    int GEMS_EFFECT_DELAY_MIN = 7;
    int GEMS_EFFECT_DELAY_MAX = 12;
    float _gemsEffectTimer;
    float _gemsEffectTime;
    /// <summary>
    /// Holds one hint effect per cell. The key stops CreateEffectForGem stacking effects on a cell
    /// and lets CheckEffects and the timed removal find the effect again.
    /// </summary>
    Dictionary<Cell, GameObject> _cellsWithEffects;

    public PortalStrategy()
    {
        _portals = new List<PortalData>();
        _actionWorker = new ZActionWorker();
        _gemsEffectTimer = 0;
        _gemsEffectTime = GEMS_EFFECT_DELAY_MAX;
        _cellsWithEffects = new Dictionary<Cell, GameObject>();
    }
    public void OnUnInit()
    {

    }

    public void OnInit(MatchBoard board)
    {
        _board = board;

        _unlockedPortalEffectPrefab =
           Resources.Load("Prefabs/Effects/Portal", typeof(GameObject)) as GameObject;

        // Each Portal layer yields a portal only if the board's obstacle data holds an obstacle
        // under the derived Id; otherwise the layer is skipped and no gems are placed for it.
        foreach (TileLayer l in board.MapData.Layers)
        {
            if (l.NameWithoutIndex == "Portal")
            {
                PortalData portal = new PortalData();

                portal.LinkedAreaIndex = l.GetPropertyAsInt("LinkedAreaIndex");
                portal.SlotsCount = l.GetPropertyAsInt("GemsCount");
                portal.GemsAreaIndex = l.GetPropertyAsInt("GemsAreaIndex");
                portal.Id = portal.GemsAreaIndex + 1000;
                portal.CollectedGems = 0;

                //create slots only if portal exists
                if (_board.MatchBoardData.ObstaclesData.ContainsKey(portal.Id))
                {
                    ObstacleUnlockingData od = _board.MatchBoardData.ObstaclesData[portal.Id];

                    //attaching slots to portal
                    portal.CenterCell = _board.GetCell(od.CellPosWithType);
                    if (portal.SlotsCount > 0)
                    {
                        string pn = od.Flipped ? "PortalSlotsFlipped" : "PortalSlots";
                        GameObject slots = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/" + pn, portal.CenterCell.gameObject, true);
                        // Slots start invisible (alpha 0 over 0.01 seconds) and are faded in later
                        // by UnlockPortal or by BVT_ShowPortalSlots.
                        MatchHelperTools.LeanTweenAlphaRecursive(slots, 0, 0.01f);
                        portal.Slots = slots;
                    }

                    //change indexes for some cells for random gems
                    List<Cell> area = new List<Cell>();
                    for (int x = 0; x < _board.BoardSize.x; x++)
                    {
                        for (int y = 0; y < _board.BoardSize.y; y++)
                        {
                            Cell c = board.GetCell(x, y);
                            if (c != null)
                            {
                                if (c.AreaIndex == portal.GemsAreaIndex)
                                {
                                    // Candidates are plain chip cells that are not ice or chained
                                    // and do not already sit over a qualifying bottom cell, so a
                                    // new gem is never placed where CollectPortalGem would take it
                                    // at once.
                                    if (c.IsChip() && c.CellType == CellType.CT_Normal && !IsGemCellBottom(c) && !c.IsIce() && !c.IsChain())
                                    {
                                        area.Add(c);
                                    }
                                }
                            }
                        }
                    }

                    SharpTools.Shuffle(area);

                    // Takes the first SlotsCount shuffled candidates, so the area must hold at
                    // least that many. Each becomes the chip type one past the chip and special
                    // ranges, and the area's PortalGems counter rises with it; Update and
                    // CollectPortalGem rely on that counter.
                    for (int i = 1; i <= portal.SlotsCount; i++)
                    {
                        Cell c = area[0];
                        c.ChipType = MatchConsts.MaxChipsCount + MatchConsts.MaxSpecialChips + 1;
                        c.UpdateChipObject();
                        area.RemoveAt(0);
                        _board.MatchBoardData.AreaData[c.AreaIndex].PortalGems++;
                    }

                    //if no gems - unlock now
                    if (portal.SlotsCount == 0)
                    {
                        // Deferred through the worker because UnlockPortal looks up this portal
                        // and its partner in _portals. This portal joins the list only a few lines
                        // below, and the partner may join on a later layer.
                        _actionWorker.AddParalelAction(new ExecuteAction(() =>
                        {
                            UnlockPortal(portal.Id, true);
                        }, 0));
                    }
                    
                    _portals.Add(portal);
                }
            }
        }

        // Restores progress written by the BVT_SaveLevel branch; every portal built above is read
        // by its Id.
        if (GameManager.Instance.Player.IsCurrentLevelSaved())
        {
            MatchBoardSaveData sd = GameManager.Instance.Player.SavedLevelData.BoardData;
            foreach (PortalData p in _portals)
            {
                int value = sd.PortalsData[p.Id];

                if (value > 0)
                {
                    p.CollectedGems = value;
                    // Each saved gem is attached to the slots again, one call per collected gem.
                    for (int i = 0; i < value; i++)
                    {
                        PortalSlots ps = p.Slots.GetComponent<PortalSlots>();
                        ps.AttachGemFromLoad(8);
                    }

                    // A full portal is reopened without calling UnlockPortal. Only the two effects
                    // and the locked-area value are set, with no sound, slot fade or arrow.
                    if (p.CollectedGems == p.SlotsCount
                        && p.CollectedGems > 0)
                    {//unlock
                        PortalData firstPortal = p;
                        PortalData secondPortal = GetLinkedPortal(firstPortal);
                        CreateUnlockedPortalEffect(firstPortal);
                        CreateUnlockedPortalEffect(secondPortal);
                        _board.SetBoardValue(BoardValueType.BVT_UnlockPortalLockedArea, secondPortal.Id,
                            firstPortal.LinkedAreaIndex, BoardPos.Zero);
                    }
                }
            }
        }
    }

    private void CreateUnlockedPortalEffect(PortalData portal)
    {
        GameObject centerObject = portal.CenterCell.gameObject;
        GameObject portalEffect = GameObject.Instantiate(_unlockedPortalEffectPrefab, _unlockedPortalEffectPrefab.transform.position,
            _unlockedPortalEffectPrefab.transform.rotation) as GameObject;

        // Only direct children that have a SpriteRenderer are faded, each starting from alpha 0
        // and rising to 1 over 0.5 seconds.
        foreach (Transform fl in portalEffect.transform)
        {
            SpriteRenderer sp = fl.gameObject.GetComponent<SpriteRenderer>();
            if (sp != null)
            {
                Color c = sp.color;
                c.a = 0;
                sp.color = c;
                LeanTween.alpha(fl.gameObject, 1, 0.5f);
            }
        }

        // worldPositionStays false keeps the prefab's stored position as an offset from the center
        // cell.
        portalEffect.transform.SetParent(centerObject.transform, false);
    }

    /// <summary>
    /// quiet is true only for portals with no gem slots, which are queued from OnInit. A quiet
    /// unlock skips sound, effects and the arrow, and it unlocks the locked area against this
    /// portal's own Id and gem area rather than its partner's.
    /// </summary>
    private void UnlockPortal(int portalId, bool quiet)
    {
        _board.SetBoardValue(BoardValueType.BVT_UnlockObstacle, portalId, 0, BoardPos.Zero);
        PortalData firstPortal = GetPortalDataFromObstacle(portalId);
        PortalData secondPortal = GetLinkedPortal(firstPortal);

        if (!quiet)
        {
            if (firstPortal.Slots != null)
            {
                MatchHelperTools.LeanTweenAlphaRecursive(firstPortal.Slots, 1, 1);
            }

            if (secondPortal.Slots != null)
            {
                MatchHelperTools.LeanTweenAlphaRecursive(secondPortal.Slots, 1, 1);
            }

            MusicManager.playSound("portal_activate");

            CreateUnlockedPortalEffect(firstPortal);
            CreateUnlockedPortalEffect(secondPortal);

            TryShowPortalArrow(firstPortal);

            _board.SetBoardValue(BoardValueType.BVT_UnlockPortalLockedArea, secondPortal.Id, firstPortal.LinkedAreaIndex, BoardPos.Zero);
        }
        else
        {
            _board.SetBoardValue(BoardValueType.BVT_UnlockPortalLockedArea, firstPortal.Id, firstPortal.GemsAreaIndex, new BoardPos(1,1));
        }
    }

    /// <summary>
    /// Looks at the cell one row lower (y + 1). Returns true when that cell is a disabled non-chip
    /// cell that is not crate, dirt or top dirt, and false when no cell is there. A gem above such
    /// a cell counts as having reached the bottom.
    /// </summary>
    private bool IsGemCellBottom(Cell cell)
    {
        Cell bottomCell = _board.GetCell(cell.BoardPos + new BoardPos(0, 1));
        if (bottomCell != null)
        {
            if (!bottomCell.IsChip() && !bottomCell.Enabled &&
                bottomCell.TileType != TileType.TT_Crate && bottomCell.TileType != TileType.TT_Dirt
                && bottomCell.TileType != TileType.TT_TopDirt)
            {//disabled but rotated lower
                return true;
            }
        }

        return false;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        _actionWorker.UpdateActions(dt);

        // Hints run only while the active area still has uncollected portal gems.
        if (board.MatchBoardData.ActiveAreaData.PortalGems > 0)
        {
            _gemsEffectTimer += dt;
            if (_gemsEffectTimer >= _gemsEffectTime)
            {
                _gemsEffectTime = UnityEngine.Random.Range(GEMS_EFFECT_DELAY_MIN, GEMS_EFFECT_DELAY_MAX);
                _gemsEffectTimer = 0;

                // The active rect bounds are inclusive, with columns x to z and rows y to w. Each
                // gem gets its own delay of 0 to 4 whole seconds, so the hints within one wave are
                // staggered.
                for (int y = (int)_board.ActiveRect.y; y <= (int)_board.ActiveRect.w; y++)
                {
                    for (int x = (int)_board.ActiveRect.x; x <= (int)_board.ActiveRect.z; x++)
                    {
                        Cell gem = _board.GetCell(x, y);
                        if (gem != null)
                        {
                            if (gem.IsGem())
                            {
                                _actionWorker.AddParalelAction(new ExecuteAction(() =>
                                {
                                    CreateEffectForGem(gem);
                                }, UnityEngine.Random.Range(0, 5)));
                            }
                        }
                    }
                }
            }
        }
    }

    void CreateEffectForGem(Cell gem)
    {
        // The gem may have been collected during the delay, so it is checked again.
        if (!gem.IsGem())
        {
            return;
        }

        // Walks down at most AREA_SIZE.y cells and stops at the first null, border, blocker, gem
        // or already marked cell, so a trail covers only the open drop below the gem. Each effect
        // schedules its own removal 5 seconds later.
        for (int i = gem.BoardPos.y + 1; i <= gem.BoardPos.y + MatchConsts.AREA_SIZE.y; i++)
        {
            BoardPos bp = gem.BoardPos;
            bp.y = i;
            Cell bottomCell = _board.GetCell(bp);
            if (bottomCell != null && !bottomCell.IsBorder() && !bottomCell.IsBlocker() && !bottomCell.IsGem()
                && !_cellsWithEffects.ContainsKey(bottomCell))
            {
                GameObject effect = MatchAnimFabrik.InstantiateBoardEffect("Arrow_fall", bottomCell.gameObject);
                _actionWorker.AddParalelAction(new ExecuteAction(() =>
                {
                    RemoveCellWithEffect(bottomCell);
                }, 5));
                _cellsWithEffects.Add(bottomCell, effect);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Speeds up the particle systems on the root and its first child to five times normal, then
    /// destroys the effect two seconds later. The ContainsKey check makes a second call for the
    /// same cell, such as the timed removal after CheckEffects, do nothing.
    /// </summary>
    void RemoveCellWithEffect(Cell cell)
    {
        if (_cellsWithEffects.ContainsKey(cell))
        {
            GameObject go = _cellsWithEffects[cell];
            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            ps.playbackSpeed = 5;

            go = go.transform.GetChild(0).gameObject;
            ps = go.GetComponent<ParticleSystem>();
            ps.playbackSpeed = 5;

            GameObject.Destroy(_cellsWithEffects[cell], 2);
            _cellsWithEffects.Remove(cell);
        }
    }

    /// <summary>
    /// Removes every effect whose column has no gem within AREA_SIZE.y rows above it, with the scan
    /// stopping at row 0. Cells are gathered first because removing from a dictionary while
    /// enumerating it throws.
    /// </summary>
    void CheckEffects()
    {
        List<Cell> dellCellArea = new List<Cell>();
        foreach (KeyValuePair<Cell, GameObject> pair in _cellsWithEffects)
        {
            Cell refreshedCell = pair.Key;
            int limitY = (int)Mathf.Max(refreshedCell.BoardPos.y - MatchConsts.AREA_SIZE.y, 0);
            BoardPos bp = refreshedCell.BoardPos;

            bool isGemThere = false;
            for (int j = refreshedCell.BoardPos.y - 1; j >= limitY; j--)
            {
                bp.y = j;
                Cell upperCell = _board.GetCell(bp);
                if (upperCell != null)
                {
                    if (upperCell.IsGem())
                    {
                        isGemThere = true;
                    }
                }
            }

            if (!isGemThere)
            {
                dellCellArea.Add(refreshedCell);
            }
        }

        for (int i = 0; i < dellCellArea.Count; i++)
        {
            Cell c = dellCellArea[i];
            RemoveCellWithEffect(c);
        }
    }

    /// <summary>
    /// Returns the first portal that has slots and whose gem area holds the cell, or null.
    /// </summary>
    PortalData GetPortalForCell(Cell cell)
    {
        for (int i = 0; i < _portals.Count; i++)
        {
            PortalData p = _portals[i];
            if (p.GemsAreaIndex == cell.AreaIndex && p.Slots != null)
            {
                return p;
            }
        }

        return null;
    }

    /// <summary>
    /// Collects tc only if it is a gem that either sits over a qualifying bottom cell or has
    /// forceCollect set; portal must have Slots. Example: with SlotsCount 3, the third collect
    /// makes CollectedGems 3 and queues a non-quiet unlock one second later.
    /// </summary>
    void CollectPortalGem(Cell tc, PortalData portal, bool forceCollect = false /*skip bottom condition*/)
    {
        if (tc != null)
        {
            if (tc.IsGem())
            {
                if (IsGemCellBottom(tc) || forceCollect)
                {
                    PortalSlots ps = portal.Slots.GetComponent<PortalSlots>();
                    ps.AttachGem(tc);

                    //delete in board
                    tc.ChipType = 0;
                    tc.UpdateChipObject();
                    tc.Locked = false;
                    _board.MatchBoardData.AreaData[tc.AreaIndex].PortalGems--;

                    portal.CollectedGems++;

                    if (portal.CollectedGems == portal.SlotsCount)
                    {//unlock
                        _actionWorker.AddParalelAction(new ExecuteAction(() =>
                        {
                            UnlockPortal(portal.Id, false);
                        }, 1f));
                    }

                    _actionWorker.AddParalelAction(new ExecuteAction(() =>
                    {
                        _board.SetMustRefresh(RefreshType.RT_Normal);
                    }, 0.1f));
                    _actionWorker.AddParalelAction(new ExecuteAction(() =>
                    {
                        // Ten seconds after the collect, the active area is recalculated with an
                        // extender of 1.
                        _board.ActiveRectExtender = 1;
                        _board.RecalcActiveArea();
                    }, 10f));

                    _board.UpdateBoardStatistic(false);
                    // A gem has just left, so hint trails with no gem above them any more are
                    // cleared.
                    CheckEffects();
                }
            }
        }
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // Scans the active rect only for portals whose gem area is the active area and collects
        // every gem that has reached a bottom cell. CollectPortalGem ignores null cells.
        if (type == BoardValueType.BVT_CheckGems)
        {
            for (int i = 0; i < _portals.Count; i++)
            {
                PortalData p = _portals[i];
                if (p.GemsAreaIndex == _board.MatchBoardData.ActiveArea && p.Slots != null)
                {
                    for (int y = (int)board.ActiveRect.y; y <= (int)board.ActiveRect.w; y++)
                    {
                        for (int x = (int)board.ActiveRect.x; x <= (int)board.ActiveRect.z; x++)
                        {
                            Cell c = board.GetCell(x, y);
                            CollectPortalGem(c, p);
                        }
                    }
                }
            }

            CheckEffects();
        }
        else if(type == BoardValueType.BVT_CollectPortalGem)
        {
            Cell cell = _board.GetCell(boardPos);
            PortalData portal = GetPortalForCell(cell);
            // Forced collect: the gem is taken wherever it stands in its column.
            CollectPortalGem(cell, portal, true);
        }
        else if (type == BoardValueType.BVT_FlyUsingPortal)
        {
            // id is the portal's obstacle id, which equals its Id.
            PortalData portalData = GetPortalDataFromObstacle(id);
            PortalData linkedPortalData = GetLinkedPortal(portalData);
            if (portalData != null && linkedPortalData != null)
            {
                int destArea = portalData.LinkedAreaIndex;

                // The camera first goes to the partner portal's cell, then after 1 second to the
                // used portal's LinkedAreaIndex. Statistics and tile shine follow at 2 seconds.
                _board.MoveCameraToPos(linkedPortalData.CenterCell.BoardPos, true, Vector3.zero, 1);
                _board.SetBoardValue(BoardValueType.BVT_MovingToNewBoard);

                _actionWorker.AddParalelAction(new ExecuteAction(() =>
                {
                    _board.MoveCameraToArea(destArea, true, 1);
                }, 1));

                _actionWorker.AddParalelAction(new ExecuteAction(() =>
                {
                    _board.UpdateBoardStatistic(true);
                }, 2));
                _actionWorker.AddParalelAction(new ExecuteAction(() =>
                {
                    _board.SetBoardValue(BoardValueType.BVT_ShineLevelTiles);
                }, 2));

                // Using a portal marks the arrow tutorial as shown, so the arrow will not appear
                // again.
                TryHidePortalArrow();

                if (GameManager.Instance.Player.CurrentLevelNumber == 7 && !GameManager.Instance.Settings.User.IsTutorialShowed("28"))
                {
                    GameManager.Instance.ShowTutorialDelayed("28", 1.5f, false);
                }
            }
        }
        else if (type == BoardValueType.BVT_OnMouseDown)
        {
            if (board.CellOnMouse != null)
            {
                if (board.CellOnMouse.CellType == CellType.CT_Obstacle)
                {
                    if (!board.CellOnMouse.IsChip())
                    {
                        PortalData p = GetPortalDataFromObstacle(board.CellOnMouse.Obstacleid);
                        if (p != null)
                        {
                            // A portal accepts clicks once CollectedGems equals SlotsCount, which
                            // holds from the start for portals with no slots. The flight is raised
                            // through the board with the clicked obstacle id.
                            if (p.CollectedGems == p.SlotsCount)
                            {//open
                                MusicManager.playSound("portal_use");
                                board.SetBoardValue(BoardValueType.BVT_FlyUsingPortal, board.CellOnMouse.Obstacleid, 0, BoardPos.Zero);
                            }
                        }
                    }
                }
            }
        }
        else if (type == BoardValueType.BVT_SaveLevel)
        {
            MatchBoardSaveData sd = GameManager.Instance.Player.SavedLevelData.BoardData;
            foreach (PortalData p in _portals)
            {
                // Writes each portal's count under its Id, for OnInit to read back.
                sd.PortalsData.Add(p.Id, p.CollectedGems);
            }
        }
        else if (type == BoardValueType.BVT_ShowPortalSlots)
        {
            PortalData portal = GetPortalDataFromObstacle(id);
            if (portal != null && portal.Slots != null)
            {
                MatchHelperTools.LeanTweenAlphaRecursive(portal.Slots, 1, 0.5f);
            }
        }
    }

    PortalData GetPortalDataFromObstacle(int obstacleId)
    {
        foreach (PortalData pd in _portals)
        {
            if (pd.Id == obstacleId)
            {
                return pd;
            }
        }
        return null;
    }

    /// <summary>
    /// Prefers a portal whose LinkedAreaIndex points at this portal's gem area, keeping the last
    /// such match. Only if there is none does it look for a portal whose gem area is this
    /// LinkedAreaIndex. Example: A has gems 2 and linked 5, B has gems 5 and linked 2; for A the
    /// first pass finds B. Returns null when neither pass matches.
    /// </summary>
    PortalData GetLinkedPortal(PortalData portal)
    {
        PortalData firstPortalData = null;
        foreach (PortalData pd in _portals)
        {
            if (portal.GemsAreaIndex == pd.LinkedAreaIndex)
            {
                firstPortalData = pd;
            }
        }

        if (firstPortalData == null)
        {
            foreach (PortalData pd in _portals)
            {
                if (portal.LinkedAreaIndex == pd.GemsAreaIndex)
                {
                    firstPortalData = pd;
                }
            }
        }

        return firstPortalData;
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    /// <summary>
    /// Acts only until the portal_arrow tutorial is marked. The arrow is built once on the portal's
    /// center cell and drawn on the TopEffects sorting layer, and later calls only show it again.
    /// </summary>
    void TryShowPortalArrow(PortalData portal)
    {
        if (!GameManager.Instance.Settings.User.IsTutorialShowed("portal_arrow"))
        {
            if (_arrowAtPortal == null)
            {
                Transform parent = portal.CenterCell.transform;
                _arrowAtPortal = Tutor.CreateArrow(false, parent);
                _arrowAtPortal.gameObject.name = "arrow_at_portal";
                _arrowAtPortal.transform.localPosition = new Vector3(1, 0, -1);
                _arrowAtPortal.SetFromRightToLeft();
                _arrowAtPortal.transform.localScale = new Vector3(0.6f, 0.6f, 1);

                ((SpriteRenderer)_arrowAtPortal.transform.Find("Image").GetComponent<SpriteRenderer>()).sortingLayerName = "TopEffects";
                 
            }
            _arrowAtPortal.ShowArrow();
        }
    }

    /// <summary>
    /// Marks the tutorial first, so TryShowPortalArrow does nothing afterwards. The arrow gets 0.6
    /// seconds to hide before it is destroyed, and the field is cleared.
    /// </summary>
    void TryHidePortalArrow()
    {
        GameManager.Instance.Settings.User.SetTutorialShowed("portal_arrow");
        if (_arrowAtPortal != null)
        {
            _arrowAtPortal.HideArrow();
            GameObject.Destroy(_arrowAtPortal.gameObject, 0.6f);
        }
        _arrowAtPortal = null;
    }
}
