/*
 * Builds the resource veins from the map's vein layer when a level starts, restores their
 * capacities from a saved level, and spends that capacity as the player clears chips next to a
 * vein. OnInit fills the ResourceVeinsData list held on MatchBoardData, and SaveLoadStrategy reads
 * the same list when saving. OnMatch lowers capacity at once but defers the reward popup, the
 * depletion particle and DestroyVein through a ZActionWorker, and that worker only advances inside
 * Update. Update also drives a short random shake of a vein's cell objects after each reward. A
 * cheat value empties a vein immediately.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceVeinStrategy : IBoardStrategy
{
    private MatchBoard _board;
    /// <summary>
    /// This is the same list object as MatchBoardData.ResourceVeinsData, assigned in OnInit. Each
    /// vein's Id equals its index in this list, and saved capacities are matched to veins by that
    /// Id.
    /// </summary>
    private List<ResourceVein> _veins;
    /// <summary>
    /// Queues the delayed popup, depletion and refresh actions; none of them run until Update calls
    /// UpdateActions.
    /// </summary>
    private ZActionWorker _actionWorker;

    public ResourceVeinStrategy()
    {
        _veins = null;
        _actionWorker = new ZActionWorker();
    }

    public void OnUnInit()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        // This aliases the board's list rather than copying it, so the Clear below also empties
        // the list that saving reads, and Ids restart at 0.
        _veins = _board.MatchBoardData.ResourceVeinsData;
        _veins.Clear();
        // Maps Id to vein so saved capacities can be looked up at the end of OnInit.
        Dictionary<int, ResourceVein> id2vein = new Dictionary<int, ResourceVein>();

        // Find all resource veins in all layers of X_UnitTMX map
        foreach (var l in board.MapData.Layers)
        {
            // Every layer whose NameWithoutIndex matches is scanned, so more than one layer can
            // add veins.
            if (l.NameWithoutIndex == "Resource veins")
            {
                // Found "Resource veins" layer
                for (int x = 0; x < l.Tiles.Width; x++)
                {
                    for (int y = 0; y < l.Tiles.Height; y++)
                    {
                        X_UniTMX.Tile tile = l.Tiles[x, y];
                        // Each tile carrying a veintype property creates one vein covering a block
                        // of ResourceVeinSize cells.
                        if ((tile != null) && tile.HasProperty("veintype"))
                        {
                            ResourceVein rv = new ResourceVein();
                            string type = tile.GetPropertyAsString("veintype");
                            if (type == "rt_gold")
                            {
                                rv.Type = ResourceType.Food;
                            }
                            if (type == "rt_wood")
                            {
                                rv.Type = ResourceType.Wood;
                            }
                            if (type == "rt_rock")
                            {
                                rv.Type = ResourceType.Stone;
                            }
                            rv.Pos = new BoardPos(x, y);
                            Cell cell = board.GetCell(x, y);
                            // A negative x scale means the vein art is mirrored and the tile sits
                            // at the block's right edge, so the origin moves left by width-1.
                            // Example: with width 3 and the tile at x=10, the origin becomes x=8
                            // and the block covers 8..10.
                            bool flipped = cell.CellGameObject.transform.localScale.x < 0;
                            if (flipped)
                            {
                                rv.Pos.x -= MatchConsts.ResourceVeinSize.x - 1;
                            }
                            // Gathers every cell from the origin to origin+size-1 on both axes.
                            for (int gx = 0; gx < MatchConsts.ResourceVeinSize.x; gx++)
                            {
                                for (int gy = 0; gy < MatchConsts.ResourceVeinSize.y; gy++)
                                {
                                    Cell cellToAdd = board.GetCell(rv.Pos.x + gx, rv.Pos.y + gy);
                                    rv.Cells.Add(cellToAdd);
                                }
                            }
                            rv.Capacity = MatchConsts.ResourceVeinCapacity;
                            // Area assignment only happens when the center cell exists; otherwise
                            // the vein's AreaIndex and the area badge total stay as they are.
                            Cell centerCell = board.GetCell(rv.CenterPos().x, rv.CenterPos().y);
                            if (centerCell)
                            {
                                int areaIndex = centerCell.AreaIndex;
                                // -1 on the center cell means it has no area, so the first block
                                // cell that has an area is used instead. If no cell has one, the
                                // vein keeps -1.
                                if (areaIndex == -1)
                                {
                                    foreach (Cell cl in rv.Cells)
                                    {
                                        if (cl.AreaIndex != -1)
                                        {
                                            areaIndex = cl.AreaIndex;
                                            break;
                                        }
                                    }
                                }
                                // Only veins in area 0 or area -2 start shown; veins in any other
                                // area have their cells hidden here.
                                bool visible = (areaIndex == 0) || (areaIndex == -2);
                                foreach (Cell cl in rv.Cells)
                                {
                                    cl.Visible = visible;
                                    if (cl.CellGameObject != null)
                                    {
                                        cl.CellGameObject.SetActive(visible);
                                        // AreaIndex is copied only to cells that have a game
                                        // object.
                                        cl.AreaIndex = areaIndex;
                                    }
                                }
                                rv.AreaIndex = areaIndex;
                                // Counts the vein toward the total badge statistic of its area.
                                _board.MatchBoardData.AreaData[areaIndex].BadgeStatistic.ResourceVeinsTotal++;
                            }
                            // The Id is the list index before the add, so Ids run 0, 1, 2 in
                            // layer, then x, then y scan order. Reordering the scan would make
                            // saved capacities land on different veins.
                            rv.Id = _veins.Count;
                            _veins.Add(rv);
                            id2vein.Add(rv.Id, rv);
                        }
                    }
                }
            }
        }
        // The board-wide total is set after the scan, so it also counts veins whose center cell
        // was not found.
        _board.MatchBoardData.BadgeStatistic.ResourceVeinsTotal = _veins.Count;
        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            // SaveLoadStrategy writes every vein, so each saved entry is looked up by Id. The
            // dictionary indexer throws if a saved Id has no vein.
            foreach (ResourceVeinSaveData saveData in Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.OpenedResourceVeins)
            {
                ResourceVein rv = id2vein[saveData.Id];
                rv.Capacity = saveData.Capacity;
                // An already-depleted vein only gets its depleted art here. DestroyVein is not run
                // again, so its badge counters, event and score are not repeated.
                if (rv.IsEmpty())
                {
                    SwapVeinFixedTexture(rv);
                }
            }
        }
    }

    /// <summary>
    /// Linear search through every vein's cells by board position. It returns null for a null cell
    /// or for a cell that lies outside all veins.
    /// </summary>
    private ResourceVein GetResourceVeinByCell(Cell cellToTest)
    {
        if (cellToTest)
        {
            foreach (ResourceVein rv in _veins)
            {
                foreach (Cell cell in rv.Cells)
                {
                    if (cell.BoardPos == cellToTest.BoardPos)
                    {
                        return rv;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// For each vein with capacity left, every removed cell next to it adds 3, or 4 when the player
    /// has Extractor, and also spawns a flying particle and gives 2 score points. Capacity drops
    /// right away, clamped so it does not go below zero. Example: capacity 5 and two adjacent cells
    /// with Extractor give 8, which is clamped to 5, and the vein empties.
    /// </summary>
    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        for (int i = 0; i < _veins.Count; i++)
        {
            ResourceVein vein = _veins[i];
            if (!vein.IsEmpty())
            {
                var countToAdd = 0;
                foreach (var cell in aDellCell)
                {
                    if (IsCellConnectedToVein(vein, cell) && !vein.IsEmpty())
                    {
                        countToAdd += 3;
                        if (Singleton<GameManager>.Instance.Player.Extractor)
                        {
                            countToAdd += 1;
                        }
                        
                        GameObject particle = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/VeinFlyingParticle", _board.EffectsContainer, true);
                        particle.transform.position = cell.transform.position;
                        // The particle flies to the cell one step right of the vein center, and it
                        // is only moved when that cell exists.
                        Cell targetCell = _board.GetCell(vein.CenterPos() + new BoardPos(1, 0));
                        if (targetCell)
                        {
                            LeanTween.move(particle, targetCell.transform.position, 0.4f).setDestroyOnComplete(true);
                        }
                        board.AddScorePoints(cell, 2, true);
                    }
                }
                if (countToAdd != 0)
                {
                    if (countToAdd > vein.Capacity)
                    {
                        countToAdd = vein.Capacity;
                    }
                    // The lambda captures the clamped amount and the vein. The popup runs after
                    // 0.4 s, the same time the particle takes to fly.
                    _actionWorker.AddParalelAction(new ExecuteAction(() =>
                    {
                        ShowPopup(countToAdd, vein);
                    }, 0.4f));
                    vein.Capacity -= countToAdd;
                    if (vein.IsEmpty())
                    {

                        // The particle and DestroyVein are queued as two parallel actions with the
                        // same 1 s delay.
                        _actionWorker.AddParalelAction(new ExecuteAction(() =>
                        {
                            PlayDestroyParticle(vein);
                        }, 1.0f));

                        _actionWorker.AddParalelAction(new ExecuteAction(() =>
                        {
                            DestroyVein(vein);
                        }, 1.0f));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts the depletion in the board and area badges, swaps in the depleted art, and raises the
    /// depleted event at the center's screen position shifted by half a cell. It then gives 50
    /// points and records the center cell's unique id so that ShowPopup halves rewards from any
    /// vein with that center id. A board refresh follows 2 s later.
    /// </summary>
    private void DestroyVein(ResourceVein vein)
    {
        _board.MatchBoardData.BadgeStatistic.ResourceVeinsDepleted++;
        _board.MatchBoardData.AreaData[vein.AreaIndex].BadgeStatistic.ResourceVeinsDepleted++;
        SwapVeinFixedTexture(vein);
        Cell centerCell = _board.GetCell(vein.CenterPos());
        Vector3 spos = _board.ConvertPositionFromLocalToScreenSpace(centerCell.transform.position);
        EventData ed = new EventData("OnResourceVeinDepleted");
        ed.Data["x"] = spos.x + MatchConsts.HALF_CELL_SIZE.x;
        ed.Data["y"] = spos.y;
        Singleton<GameManager>.Instance.EventManager.CallOnResourceVeinDepleted(ed);
        _board.AddScorePoints(centerCell, 50, false);
        _board.UpdateBoardStatistic(false);
        int uniqueId = centerCell.GetUniqueId();
        MapPointData pointData = null;
        var veinsDictionary = Singleton<GameManager>.Instance.Player.MapPointsData;
        // Map point data is keyed by the level number as a string; if the level has no entry,
        // nothing is recorded.
        if (veinsDictionary.TryGetValue(Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(), out pointData))
        {
            // The Contains check keeps each id in the list only once.
            if (!pointData.DepletedResourceVeins.Contains(uniqueId))
            {
                pointData.DepletedResourceVeins.Add(uniqueId);
            }
        }
        _actionWorker.AddParalelAction(new ExecuteAction(() =>
        {
            _board.SetMustRefresh(RefreshType.RT_Normal);
        },  2.0f));
    }

    /// <summary>
    /// Hides each cell's normal object and shows its depleted counterpart, copying the normal
    /// object's scale so a mirrored vein stays mirrored.
    /// </summary>
    private void SwapVeinFixedTexture(ResourceVein vein)
    {
        foreach (Cell cell in vein.Cells)
        {
            if (cell.CellGameObject != null)
            {
                cell.CellGameObject.SetActive(false);
            }
            if (cell.FixedCellGameObject != null)
            {
                cell.FixedCellGameObject.SetActive(true);
                cell.FixedCellGameObject.transform.localScale = cell.CellGameObject.transform.localScale;
            }
        }
    }

    /// <summary>
    /// Plays the depletion sound and spawns a board effect at the vein center, which is destroyed
    /// after 1.5 s.
    /// </summary>
    private void PlayDestroyParticle(ResourceVein vein)
    {
        MusicManager.playSound("resource_vein_deplete");
        var boardEffect = MatchAnimFabrik.InstantiateBoardEffect("VeinDepleted", _board.EffectsContainer);
        boardEffect.transform.position = _board.GetCell(vein.CenterPos()).transform.position;
        Object.Destroy(boardEffect, 1.5f);
    }

    /// <summary>
    /// Runs 0.4 s after the match. When the vein's center id is listed as depleted for this level,
    /// the reward is halved with integer division, so 5 becomes 2. The halved amount goes to the
    /// event and to BVT_ReceiveResource, which ResourcesStrategy adds to the collected resources.
    /// </summary>
    private void ShowPopup(int countToAdd, ResourceVein vein)
    {
        int resourcesToAdd = countToAdd;
        Cell centerCell = _board.GetCell(vein.CenterPos());
        int uniqueId = centerCell.GetUniqueId();
        MapPointData pointData = null;
        var veinsDictionary = Singleton<GameManager>.Instance.Player.MapPointsData;
        if (veinsDictionary.TryGetValue(Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(), out pointData))
        {
            if (pointData.DepletedResourceVeins.Contains(uniqueId))
            {
                resourcesToAdd /= 2;
            }
        }
        MusicManager.playSound("resource_vein_match");
        Vector3 spos = _board.ConvertPositionFromLocalToScreenSpace(centerCell.transform.position);
        EventData ev = new EventData("OnResourceVeinGiveResource");
        ev.Data["type"] = (int)vein.Type;
        ev.Data["amount"] = resourcesToAdd;
        ev.Data["x"] = spos.x;
        ev.Data["y"] = spos.y;
        Singleton<GameManager>.Instance.EventManager.CallOnResourceVeinGiveResource(ev);
        // Shake strength uses the amount before halving: 6 gives strength 2.
        vein.ShakeStrength = countToAdd / 3.0f;
        vein.ShakeTime = 0.3f;
        _board.SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)vein.Type, resourcesToAdd, BoardPos.Zero);
    }

    /// <summary>
    /// Returns true when the cell is one step away on exactly one axis from any vein cell that
    /// lacks CA_RV_Accessible. Vein cells that have that attribute are skipped, so touching only
    /// them does not count.
    /// </summary>
    private bool IsCellConnectedToVein(ResourceVein vein, Cell cell)
    {
        foreach (Cell cl in vein.Cells)
        {
            if (!cl.TileAttributes.ContainsAttr(CellAttribute.CA_RV_Accessible))
            {
                BoardPos delta = cl.BoardPos - cell.BoardPos;
                if ((Mathf.Abs(delta.x) == 1) && (Mathf.Abs(delta.y) == 0))
                {
                    return true;
                }
                if ((Mathf.Abs(delta.y) == 1) && (Mathf.Abs(delta.x) == 0))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Each axis gets a random offset within ±strength/100. The offset is written as the whole
    /// localPosition, and when the time runs out it becomes zero, which returns the cells to their
    /// local origin.
    /// </summary>
    public void Update(MatchBoard board, float dt)
    {
        foreach (ResourceVein vein in _veins)
        {
            if (vein.ShakeTime > 0f)
            {
                Vector3 offset = new Vector3();
                offset.x = UnityEngine.Random.Range(-vein.ShakeStrength, vein.ShakeStrength) / 100.0f;
                offset.y = UnityEngine.Random.Range(-vein.ShakeStrength, vein.ShakeStrength) / 100.0f;
                vein.ShakeTime -= dt;
                if (vein.ShakeTime < 0f)
                {
                    vein.ShakeTime = 0f;
                    vein.ShakeStrength = 0f;
                    offset = Vector3.zero;
                }
                foreach (Cell cell in vein.Cells)
                {
                    if (cell.CellGameObject != null)
                    {
                        cell.CellGameObject.transform.localPosition = offset;
                    }
                }
            }
        }
        // Advances the queued popup, depletion and refresh actions.
        _actionWorker.UpdateActions(dt);
    }

    /// <summary>
    /// Cheat path: empties the vein under the given cell and runs the particle and DestroyVein
    /// immediately, without the delays used in OnMatch.
    /// </summary>
    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_DepleteVeinByCheat)
        {
            Cell cell = board.GetCell(boardPos);
            ResourceVein vein = GetResourceVeinByCell(cell);
            if (!vein.IsEmpty())
            {
                vein.Capacity = 0;
                PlayDestroyParticle(vein);
                DestroyVein(vein);
            }
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
