/*
 * Drives the alpha of a cursor glow that brightens as the mouse nears a hidden item in the active
 * area. OnInit caches cells holding hidden items, leaving out treasure chests, and enables the
 * glow. Moving off or onto the UI, or unloading, enables or disables it. On mouse entry over a
 * cell or when an item is found, the nearest visible cached item within eight cells sets the alpha
 * that is sent through the event manager. Found items are dropped from the cache first, so they no
 * longer attract the glow.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlowCursorStrategy : IBoardStrategy {
    /// <summary>
    /// Distances in cells: within the minimum the glow is full, and at the maximum it falls to the
    /// 0.2 floor.
    /// </summary>
    public const float GLOWCURSOR_MAXDISTANCE = 4;
    public const float GLOWCURSOR_MINDISTANCE = 1;
    private List<Cell> _itemsCache;

    public GlowCursorStrategy()
        : base() {
        _itemsCache = new List<Cell>();
    }

    public void OnUnInit() {
    }

    public void OnInit(MatchBoard board) {
        for (int i = 0; i < board.BoardSize.x; i++) {
            for (int j = 0; j < board.BoardSize.y; j++) {
                Cell cell = board.GetCell(i, j);
                if (cell != null && cell.HiddenItem != GameData.ItemType.None && cell.CellType != CellType.CT_TreasureChest) {
                    _itemsCache.Add(cell);
                }
            }
        }
        EventData ed = new EventData("OnDownsonRodEvent");
        ed.Data["enable"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(ed);        
    }

    /// <summary>
    /// Square bounding-box test used as a cheap filter before the squared-distance check.
    /// </summary>
    private bool IsInRectangle(Vector3 center, float radius, Vector3 point) {
        return (point.x >= center.x - radius && point.x <= center.x + radius &&
          point.y >= center.y - radius && point.y <= center.y + radius);
    }

    /// <summary>
    /// dist gets the squared distance whenever the point is inside the square, even if it then
    /// falls outside the circle; callers only use it when true is returned.
    /// </summary>
    private bool IsPointInCircle(Vector3 center, float radius, Vector3 point, ref float dist) {
        if (IsInRectangle(center, radius, point)) {
            Vector3 circleDistance = center - point;
            circleDistance.x = circleDistance.x * circleDistance.x;
            circleDistance.y = circleDistance.y * circleDistance.y;
            float distVal = circleDistance.x + circleDistance.y;
            float r = radius * radius;
            dist = distVal;
            if (distVal <= r) {
                return true;
            }
        }
        return false;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) {
    }

    public void Update(MatchBoard board, float dt) {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) {
        if (type == BoardValueType.BVT_MouseLeaveFromUI) {
            EventData ed = new EventData("OnDownsonRodEvent");
            ed.Data["enable"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(ed);
        }

        if (type == BoardValueType.BVT_MouseLeaveOnUI || type == BoardValueType.BVT_UnloadLevel) {
            EventData ed = new EventData("OnDownsonRodEvent");
            ed.Data["disable"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(ed);
        }

        if (type == BoardValueType.BVT_HiddenItemFound) {
            foreach (Cell cell in _itemsCache) {
                if (boardPos == cell.BoardPos) {
                    // The loop breaks right after removing an item, since the list cannot change
                    // while it is being enumerated.
                    _itemsCache.Remove(cell);
                    break;
                }
            }
        }

        if (type == BoardValueType.BVT_OnCellMouseEnter || type == BoardValueType.BVT_HiddenItemFound) {
            Cell mouseCell = board.CellOnMouse;
            if (mouseCell != null) {
                float dist = -1;
                float minDist = -1;
                float alpha = 0;
                foreach (Cell cell in _itemsCache) {
                    if (cell.Visible) {
                        if (IsPointInCircle(cell.GetScreenPosition(), 8 * MatchConsts.CELL_SIZE.x,
                                  mouseCell.GetScreenPosition(), ref dist)) {
                            if (cell.AreaIndex == board.MatchBoardData.ActiveArea) {
                                // minDist starts at -1 as "none found"; the first item in range
                                // sets it, and later ones replace it only if nearer.
                                if (minDist < 0) {
                                    minDist = dist;
                                }
                                if (dist < minDist) {
                                    minDist = dist;
                                }
                            }
                        }
                    }
                }
                if (minDist >= 0) {
                    // The square root turns the squared screen distance into cell units. Example:
                    // 2.5 cells gives 2.5 - 1 = 1.5, so alpha is 1 - 0.5 = 0.5.
                    float ddist = Mathf.Sqrt(minDist) / MatchConsts.CELL_SIZE.x;
                    if (ddist <= GLOWCURSOR_MAXDISTANCE) {
                        ddist = Mathf.Max(0, ddist - GLOWCURSOR_MINDISTANCE);
                        alpha = 1 - ddist / 3f;
                    }
                    // An item between four and eight cells away leaves alpha at 0, which is then
                    // raised to 0.2. If no item is in range, 0 is sent.
                    alpha = Mathf.Max(0.2f, alpha);
                }
                EventData ed = new EventData("OnDownsonRodEvent");
                ed.Data["alpha"] = alpha;
                Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(ed);
            }
        }

        if (type == BoardValueType.BVT_SaveLevel) {        
        } else if (type == BoardValueType.BVT_RestoreLevel) {
        }
    }

    public void OnLevelComplete(MatchBoard board) {
    }

}
