using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match-three rules of the board: what may be selected and swapped, which chips match, how
/// matched chips, glowing pieces and empty cells are resolved, and when the board has no move left.
/// </summary>
public class MatchStrategy
{
    private bool _checkNoMoreMove;
    private float _idleTimer;
    private float _hintTimer;

    public MatchStrategy()
    {
        _checkNoMoreMove = false;
        _idleTimer = 0f;
        _hintTimer = 0f;
    }

    public void SetCheckNoMoreMove(bool check)
    {
        _checkNoMoreMove = check;
        _idleTimer = 0f;
    }

    public bool CanSelect(MatchBoard board, Cell cell)
    {
        return IsPlayState(board) && IsMovable(cell) && MatchHelperTools.IsPointInRect(cell.BoardPos, board.ActiveRect);
    }

    /// <summary>
    /// Two selectable cells side by side, not diagonal.
    /// </summary>
    public bool CanSwap(MatchBoard board, Cell cell1, Cell cell2)
    {
        if (cell1 == null || cell2 == null || cell1 == cell2)
        {
            return false;
        }
        int dist = Mathf.Abs(cell1.BoardPos.x - cell2.BoardPos.x) + Mathf.Abs(cell1.BoardPos.y - cell2.BoardPos.y);
        return dist == 1 && CanSelect(board, cell1) && CanSelect(board, cell2);
    }

    /// <summary>
    /// Adds every cell that is part of a line of three or more plain chips of one type.
    /// </summary>
    public void GetMachedCells(MatchBoard board, List<Cell> list, bool activeRectOnly)
    {
        foreach (List<Cell> group in FindMatchGroups(board, activeRectOnly))
        {
            foreach (Cell cell in group)
            {
                if (!list.Contains(cell))
                {
                    list.Add(cell);
                }
            }
        }
    }

    /// <summary>
    /// Adds pairs of neighbouring cells whose swap makes a match, or that hold a glowing piece:
    /// list[0] and list[1] are the first pair. Without findAll it stops after the first pair.
    /// </summary>
    public void GetCanMatch(MatchBoard board, List<Cell> list, Vector4 rect, bool findAll)
    {
        for (int y = Mathf.CeilToInt(rect.y); y <= rect.w; y++)
        {
            for (int x = Mathf.CeilToInt(rect.x); x <= rect.z; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (!IsMovable(cell) || !MatchHelperTools.IsPointInRect(cell.BoardPos, rect))
                {
                    continue;
                }
                Cell[] neighbours = { board.GetCell(x + 1, y), board.GetCell(x, y + 1) };
                foreach (Cell other in neighbours)
                {
                    if (IsMovable(other) && MatchHelperTools.IsPointInRect(other.BoardPos, rect) && (cell.IsGlowingChip() || other.IsGlowingChip() || SwapMakesMatch(board, cell, other, rect)))
                    {
                        list.Add(cell);
                        list.Add(other);
                        if (!findAll)
                        {
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A plain chip type that makes no line of three with the chips already around the cell, when
    /// one exists.
    /// </summary>
    public int GetNextChipId(MatchBoard board, int col, int row)
    {
        List<int> ids = new List<int>();
        for (int id = 1; id <= MatchConsts.MaxChipsCount; id++)
        {
            if (!MakesLine(board, col, row, id))
            {
                ids.Add(id);
            }
        }
        if (ids.Count == 0)
        {
            return Random.Range(1, MatchConsts.MaxChipsCount + 1);
        }
        return ids[Random.Range(0, ids.Count)];
    }

    /// <summary>
    /// Gives an empty or not yet generated cell its chip. While the level starts the chip is only
    /// set (the start sequence drops it in); later it falls in.
    /// </summary>
    public void InitChipAsFalling(MatchBoard board, Cell cell)
    {
        if (cell == null || (cell.ChipType != 0 && cell.ChipType != MatchConsts.ChipAvailableValue))
        {
            return;
        }
        if (!cell.Enabled)
        {
            cell.ChipType = 0;
            return;
        }
        int id = GetNextChipId(board, cell.BoardPos.x, cell.BoardPos.y);
        if (board.BoardState == GameBoardState.GBS_StartLevelAnimation)
        {
            cell.ChipType = id;
            cell.UpdateChipObject();
        }
        else
        {
            cell.ChipType = 0;
            board.AddParalelAction(new NewCellAction(board, id, cell, MatchConsts.NewCellOffset.y));
        }
    }

    /// <summary>
    /// One refresh step: sets off glowing pieces waiting in JustSwapedCells, removes matched chips
    /// (a match of four or more that holds a swapped cell flies into a glowing piece), and fills
    /// empty cells from above. The cells to report as matched are added to list.
    /// </summary>
    public void CheckBoard(MatchBoard board, List<Cell> list)
    {
        Vector4 rect = board.ActiveRect;
        HashSet<Cell> busy = new HashSet<Cell>();

        foreach (Cell cell in new List<Cell>(board.JustSwapedCells))
        {
            if (cell.IsGlowingChip() && !cell.Locked && MatchHelperTools.IsPointInRect(cell.BoardPos, rect))
            {
                BlowGlowingPiece(board, cell);
                list.Add(cell);
                busy.Add(cell);
            }
        }

        bool humanMove = board.RefreshType == RefreshType.RT_Humman;
        foreach (List<Cell> group in FindMatchGroups(board, true))
        {
            Cell center = group.Find(c => board.JustSwapedCells.Contains(c));
            int points = 0;
            foreach (Cell cell in group)
            {
                busy.Add(cell);
                if (cell.IsChain())
                {
                    points += MatchConsts.POINTS_FOR_DESTROY_CHAIN;
                }
                else if (cell.IsIce())
                {
                    points += cell.Ice == 1 ? MatchConsts.POINTS_FOR_DESTROY_COMPLETELE_ICE : MatchConsts.POINTS_FOR_CRACK_ICE;
                }
                else
                {
                    points += MatchConsts.POINTS_FOR_ADDITIONAL_MATCH_LENGTH;
                    if (cell.TileType > TileType.TT_Usual)
                    {
                        board.AddParalelAction(new GetTileAction(board, cell));
                    }
                }
            }
            if (group.Count >= 4 && center != null)
            {
                center.ChipAttributes.AddAttr(group.Count >= 5 ? CellAttribute.CA_GlowingPiece7 : CellAttribute.CA_GlowingPieceX);
                board.AddParalelAction(new FlyCellToCenterAction(board, group, humanMove));
            }
            else
            {
                CountMatch(board, group.Count);
                list.AddRange(group);
                board.AddParalelAction(new GetCellAction(board, group, true));
            }
            board.AddScorePoints(center != null ? center : group[group.Count / 2], points);
        }

        FillEmptyCells(board, rect, busy);
    }

    /// <summary>
    /// Glowing pieces caught by a power-up are taken out of its cells and set off instead.
    /// </summary>
    public void CheckPowerUpChips(MatchBoard board, List<Cell> cells)
    {
        foreach (Cell cell in new List<Cell>(cells))
        {
            if (cell.IsGlowingChip())
            {
                cells.Remove(cell);
                cell.DestroyedWithBombOrPowerup = false;
                board.BlowSpecialChip(cell);
            }
        }
    }

    public bool IsFieldContainsBombsOrAmphoras(MatchBoard board)
    {
        return FindInActiveRect(board, c => c.IsGlowingChip() && c.Enabled && c.Visible).Count > 0;
    }

    public bool IsFieldContainsPortalGems(MatchBoard board)
    {
        return FindInActiveRect(board, c => c.IsGem()).Count > 0;
    }

    public void BlowAllBombsBeforeFinish(MatchBoard board)
    {
        foreach (Cell cell in FindInActiveRect(board, c => c.IsGlowingChip() && c.Enabled && c.Visible))
        {
            if (!cell.Locked && !board.JustSwapedCells.Contains(cell))
            {
                board.BlowSpecialChip(cell);
            }
        }
    }

    /// <summary>
    /// While the board waits for the player: after CheckMatchTime (CheckChallengeMatchTime in
    /// challenges) it reports BVT_NoMoreMove when no swap makes a match, and after HintTime it
    /// shakes a pair that does.
    /// </summary>
    public void Update(MatchBoard board, float dt)
    {
        if (board.ClearSwappedCells && FallCellAction.FallCount == 0 && board.GetAAction().Count == 0)
        {
            board.JustSwapedCells.Clear();
            board.ClearSwappedCells = false;
        }
        bool idle = FallCellAction.FallCount == 0 && board.PauseType == BoardPauseType.BPT_None && IsPlayState(board) && board.PowerUpWorker.GetAAction().Count == 0;
        if (!idle)
        {
            _idleTimer = 0f;
            _hintTimer = 0f;
            return;
        }
        _idleTimer += dt;
        _hintTimer += dt;
        float checkTime = board.MatchBoardData.LevelType == LevelType.Challenge ? MatchConsts.CheckChallengeMatchTime : MatchConsts.CheckMatchTime;
        if (_checkNoMoreMove && _idleTimer >= checkTime)
        {
            _idleTimer = 0f;
            List<Cell> moves = new List<Cell>();
            GetCanMatch(board, moves, board.ActiveRect, false);
            if (moves.Count < 2)
            {
                _hintTimer = 0f;
                board.SetBoardValue(BoardValueType.BVT_NoMoreMove);
                return;
            }
        }
        if (_hintTimer >= MatchConsts.HintTime)
        {
            _hintTimer = 0f;
            List<Cell> moves = new List<Cell>();
            GetCanMatch(board, moves, board.ActiveRect, false);
            foreach (Cell cell in moves)
            {
                cell.ChipTremble = new CellTremble();
                cell.ChipTremble.StartTremble(0.03f, 1f);
            }
        }
    }

    private bool IsPlayState(MatchBoard board)
    {
        return board.BoardState == GameBoardState.GBS_Normal || board.BoardState == GameBoardState.GBS_LevelTilesCleared;
    }

    private bool IsMovable(Cell cell)
    {
        return cell != null && cell.Enabled && cell.Visible && !cell.Locked && cell.IsChip() && cell.ChipGameObject != null
            && !cell.IsIce() && !cell.IsChain() && !cell.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove);
    }

    private bool IsMatchable(Cell cell)
    {
        return cell != null && cell.Enabled && cell.Visible && !cell.Locked && cell.ChipType >= 1 && cell.ChipType <= MatchConsts.MaxChipsCount;
    }

    private List<Cell> FindInActiveRect(MatchBoard board, System.Predicate<Cell> test)
    {
        List<Cell> cells = new List<Cell>();
        for (int y = 0; y < board.BoardSize.y; y++)
        {
            for (int x = 0; x < board.BoardSize.x; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && MatchHelperTools.IsPointInRect(cell.BoardPos, board.ActiveRect) && test(cell))
                {
                    cells.Add(cell);
                }
            }
        }
        return cells;
    }

    /// <summary>
    /// Lines of three or more; lines that share a cell (L, T and + shapes) form one group.
    /// </summary>
    private List<List<Cell>> FindMatchGroups(MatchBoard board, bool activeRectOnly)
    {
        List<List<Cell>> lines = new List<List<Cell>>();
        int width = (int)board.BoardSize.x;
        int height = (int)board.BoardSize.y;
        for (int y = 0; y < height; y++)
        {
            AddLines(board, lines, activeRectOnly, width, x => board.GetCell(x, y));
        }
        for (int x = 0; x < width; x++)
        {
            AddLines(board, lines, activeRectOnly, height, y => board.GetCell(x, y));
        }

        List<List<Cell>> groups = new List<List<Cell>>();
        foreach (List<Cell> line in lines)
        {
            List<Cell> merged = new List<Cell>(line);
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                if (groups[i].Exists(c => line.Contains(c)))
                {
                    foreach (Cell cell in groups[i])
                    {
                        if (!merged.Contains(cell))
                        {
                            merged.Add(cell);
                        }
                    }
                    groups.RemoveAt(i);
                }
            }
            groups.Add(merged);
        }
        return groups;
    }

    private void AddLines(MatchBoard board, List<List<Cell>> lines, bool activeRectOnly, int length, System.Func<int, Cell> cellAt)
    {
        List<Cell> run = new List<Cell>();
        for (int i = 0; i <= length; i++)
        {
            Cell cell = i < length ? cellAt(i) : null;
            bool matchable = IsMatchable(cell) && (!activeRectOnly || MatchHelperTools.IsPointInRect(cell.BoardPos, board.ActiveRect));
            if (matchable && run.Count > 0 && run[0].ChipType == cell.ChipType)
            {
                run.Add(cell);
                continue;
            }
            if (run.Count >= 3)
            {
                lines.Add(run);
            }
            run = new List<Cell>();
            if (matchable)
            {
                run.Add(cell);
            }
        }
    }

    private bool SwapMakesMatch(MatchBoard board, Cell cell1, Cell cell2, Vector4 rect)
    {
        int chipType = cell1.ChipType;
        cell1.ChipType = cell2.ChipType;
        cell2.ChipType = chipType;
        bool result = IsInLine(board, cell1, rect) || IsInLine(board, cell2, rect);
        cell2.ChipType = cell1.ChipType;
        cell1.ChipType = chipType;
        return result;
    }

    private bool IsInLine(MatchBoard board, Cell cell, Vector4 rect)
    {
        if (!IsMatchable(cell))
        {
            return false;
        }
        int horizontal = 1 + CountSame(board, cell, rect, -1, 0) + CountSame(board, cell, rect, 1, 0);
        int vertical = 1 + CountSame(board, cell, rect, 0, -1) + CountSame(board, cell, rect, 0, 1);
        return horizontal >= 3 || vertical >= 3;
    }

    private int CountSame(MatchBoard board, Cell cell, Vector4 rect, int dx, int dy)
    {
        int count = 0;
        Cell next = board.GetCell(cell.BoardPos.x + dx, cell.BoardPos.y + dy);
        while (IsMatchable(next) && next.ChipType == cell.ChipType && MatchHelperTools.IsPointInRect(next.BoardPos, rect))
        {
            count++;
            next = board.GetCell(next.BoardPos.x + dx, next.BoardPos.y + dy);
        }
        return count;
    }

    private bool MakesLine(MatchBoard board, int x, int y, int id)
    {
        return (board.GetCellId(x - 1, y) == id && (board.GetCellId(x - 2, y) == id || board.GetCellId(x + 1, y) == id))
            || (board.GetCellId(x + 1, y) == id && board.GetCellId(x + 2, y) == id)
            || (board.GetCellId(x, y - 1) == id && (board.GetCellId(x, y - 2) == id || board.GetCellId(x, y + 1) == id))
            || (board.GetCellId(x, y + 1) == id && board.GetCellId(x, y + 2) == id);
    }

    private void CountMatch(MatchBoard board, int size)
    {
        if (size == 3)
        {
            board.MatchBoardData.Match3++;
        }
        if (size == 4)
        {
            board.MatchBoardData.Match4++;
        }
        if (size == 5)
        {
            board.MatchBoardData.Match5++;
        }
        if (size == 6)
        {
            board.MatchBoardData.Match6++;
        }
        if (size == 7)
        {
            board.MatchBoardData.Match7++;
        }
    }

    /// <summary>
    /// The piece is used up and its blast runs from its cell: a glowing piece clears its row and
    /// column, a rare one three rows and three columns. The cell stays locked until the blast has
    /// taken it.
    /// </summary>
    private void BlowGlowingPiece(MatchBoard board, Cell cell)
    {
        int chipType = cell.ChipType;
        board.JustSwapedCells.Remove(cell);
        cell.ChipType = (int)ChipType.CHT_None;
        cell.UpdateChipObject();
        cell.Locked = true;
        if (chipType == (int)ChipType.CHT_GlowingPieceRare)
        {
            board.SetBoardValue(BoardValueType.BVT_GlowChipExplosion, 4, 0f, cell.BoardPos);
            board.AddParalelAction(new GetTripleLineAction(board, cell, BlowLineType.Horizontal));
            board.AddParalelAction(new GetTripleLineAction(board, cell, BlowLineType.Vertical));
        }
        else
        {
            board.SetBoardValue(BoardValueType.BVT_GlowChipExplosion, 3, 0f, cell.BoardPos);
            board.AddParalelAction(new GetLineAction(board, cell, BlowLineType.Horizontal));
            board.AddParalelAction(new GetLineAction(board, cell, BlowLineType.Vertical, false));
        }
    }

    /// <summary>
    /// Each empty cell of the active rect takes the nearest chip above it that can move, or, when
    /// the column above holds none (top row, hole, blocker, covered chip), a new chip; challenge
    /// levels get no new chips. Cells in motion are waited for.
    /// </summary>
    private void FillEmptyCells(MatchBoard board, Vector4 rect, HashSet<Cell> busy)
    {
        bool newChips = board.MatchBoardData.LevelType != LevelType.Challenge;
        for (int x = 0; x < board.BoardSize.x; x++)
        {
            for (int y = (int)board.BoardSize.y - 1; y >= 0; y--)
            {
                Cell cell = board.GetCell(x, y);
                if (!IsEmptyPlace(cell) || busy.Contains(cell) || !MatchHelperTools.IsPointInRect(cell.BoardPos, rect))
                {
                    continue;
                }
                Cell from = null;
                bool top = true;
                for (int up = y - 1; up >= 0; up--)
                {
                    Cell above = board.GetCell(x, up);
                    if (above != null && above.Enabled && above.Visible && (above.Locked || busy.Contains(above)))
                    {
                        top = false;
                        break;
                    }
                    if (IsEmptyPlace(above))
                    {
                        continue;
                    }
                    if (IsMovable(above))
                    {
                        from = above;
                        top = false;
                    }
                    break;
                }
                if (from != null)
                {
                    board.AddParalelAction(new FallCellAction(board, from, cell));
                    busy.Add(from);
                    busy.Add(cell);
                }
                else if (top && newChips)
                {
                    board.AddParalelAction(new NewCellAction(board, GetNextChipId(board, x, y), cell, MatchConsts.NewCellOffset.y));
                    busy.Add(cell);
                }
            }
        }
    }

    private bool IsEmptyPlace(Cell cell)
    {
        return cell != null && cell.Visible && !cell.IsChip() && cell.WillHaveChip();
    }
}
