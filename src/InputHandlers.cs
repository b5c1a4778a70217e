/*
 * Turns mouse events into board actions through swappable state objects that all act on a shared
 * MatchBoard. BoardMouseMatchingState selects and swaps cells by click or drag, and fires glowing
 * chips on double click. BoardMousePowerUpState previews the area of the active power-up under the
 * pointer and applies it on a left click. The power-up state hands control back by assigning a new
 * matching state to _board.MouseState, after it has removed its highlights and cursor.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BoardMouseStateBase
{
    /// <summary>
    /// Sets the type to BMST_None; each subclass constructor runs after this one and overwrites
    /// _type with its own value.
    /// </summary>
    public BoardMouseStateBase(MatchBoard board)
    {
        _type = BoardMouseStateType.BMST_None;
        _board = board;
    }

    protected BoardMouseStateType _type;
    protected MatchBoard _board;
    public abstract void MouseDown(Vector2 pos, int button);
    public abstract void MouseMove(Vector2 pos);
    public abstract void MouseUp(Vector2 pos, int button);
    public abstract void MouseDoubleClick(Vector2 pos);
    public abstract void UnInit();
    public BoardMouseStateType GetStateType()
    {
        return _type;
    }
}

public class BoardMouseMatchingState : BoardMouseStateBase
{
    /// <summary>
    /// Screen position of the last press that hit a cell. Vector2.zero means no drag is pending,
    /// and MouseMove checks for that before it tries a swap.
    /// </summary>
    Vector2 _mousepos;

    public BoardMouseMatchingState(MatchBoard board) : base(board)
    {
        _type = BoardMouseStateType.BMST_Matching;
    }

    public override void MouseDown(Vector2 pos, int button)
    {

        // MousePressed is set even when the press misses every cell.
        _board.MousePressed = true;
        Cell cell = _board.GetCellOnPoint(pos);

        // A click outside the board passes null to SetSelectCell.
        if (cell == null)
        {
            _board.SetSelectCell(cell);

        }
        else
        {
            _mousepos = pos;
            Cell selcell = _board.GetSelectCell();
            // With a cell already selected, a second click tries to swap the two cells; if
            // SwapCell returns false, the clicked cell becomes the new selection instead.
            if (selcell != null)
            {
                if (_board.SwapCell(cell, selcell))
                {
                }
                else
                {
                    _board.SetSelectCell(cell);
                }
            }
            else
            {
                _board.SetSelectCell(cell);
            }

        }
    }

    public override void UnInit()
    {

    }

    public override void MouseMove(Vector2 pos)
    {
        Cell selcell = _board.GetSelectCell();
        // Zero vectors count as no position, so a drag can only swap after a MouseDown on a cell
        // has set _mousepos.
        if (selcell != null && pos != Vector2.zero && _mousepos != Vector2.zero)
        {
            // pos becomes the offset from the press. x is current minus press and y is press minus
            // current; the press values are truncated to int. Example: press (100,200), pointer
            // (130,190) gives (30,10). If SwapDist were 20, then 1000 > 400, |x| > |y|, and the
            // direction becomes (1,0).
            pos.x -= (int)_mousepos.x;
            pos.y = (int)_mousepos.y - pos.y;
            if (Vector2.SqrMagnitude(pos) > MatchConsts.SwapDist * MatchConsts.SwapDist)
            {
                if (Mathf.Abs(pos.x) > Mathf.Abs(pos.y))
                {
                    pos.x = pos.x / Mathf.Abs(pos.x);
                    pos.y = 0;
                }
                else
                {
                    pos.y = pos.y / Mathf.Abs(pos.y);
                    pos.x = 0;
                }
                // Adding the unit direction to the selected cell's board position gives the
                // neighbour. GetCell's result goes to SwapCell unchecked, even at the board edge.
                pos.x += selcell.BoardPos.x;
                pos.y += selcell.BoardPos.y;
                Cell swapcell = _board.GetCell((int)pos.x, (int)pos.y);
                _board.SwapCell(swapcell, selcell);
                // Resetting the press position means one drag gives at most one swap until the
                // next press.
                _mousepos = new Vector2();
            }
        }
    }

    public override void MouseUp(Vector2 pos, int button)
    {
        _board.MousePressed = false;
        _mousepos = new Vector2();
    }

    public override void MouseDoubleClick(Vector2 pos)
    {
        Cell cell = _board.GetCellOnPoint(pos);
        // A double click on a glowing chip spends one move, then blows the chip. Nothing happens
        // when MoveCount is 0.
        if (cell != null && cell.IsGlowingChip())
        {
            if (_board.MatchBoardData.MoveCount > 0)
            {
                _board.UseMove();
                _board.BlowSpecialChip(cell);
            }
        }
    }
}

public class BoardMousePowerUpState : BoardMouseStateBase
{
    /// <summary>
    /// _prevMouseOverCell lets MouseMove skip work while the pointer stays on one cell.
    /// _highlightedCell is the target that a left click would use.
    /// </summary>
    private Cell _prevMouseOverCell;
    private Cell _highlightedCell;

    /// <summary>
    /// Cells marked for the preview and the highlighter objects made for them, both kept so that
    /// ClearHighlightedCells can undo them.
    /// </summary>
    private List<Cell> _prevHighlightedCell;
    private List<GameObject> _highlighters;

    public BoardMousePowerUpState(MatchBoard board)
        : base(board)
    {
        _type = BoardMouseStateType.BMST_PowerUp;
        _prevHighlightedCell = new List<Cell>();
        _highlighters = new List<GameObject>();
        _highlightedCell = null;
        _prevMouseOverCell = null;
    }

    public override void MouseDown(Vector2 pos, int button)
    {
        // Button 0 applies the power-up. Button 1 sets BVT_ReturnPowerUp on the board and clears
        // the preview.
        if (button == 0)
        {
            // The Unity object bool test is false for a null or destroyed cell.
            if (_highlightedCell && _highlightedCell.Highlighted)
            {
                bool doFineAction = false;

                // Running power-up actions get the first chance at the click. If any of their
                // OnMouseDown calls returns true, no new power-up is created.
                foreach (ZAction action in _board.PowerUpWorker.GetAAction())
                {
                    PowerUpsBase powerUp = action as PowerUpsBase;
                    if (powerUp != null)
                    {
                        if (powerUp.OnMouseDown(_highlightedCell))
                        {
                            doFineAction = true;
                        }
                    }
                }

                if (!doFineAction)
                {

                    // A null result from Create leaves this state and its preview as they are.
                    ZAction action = PowerUpsBase.Create(_board.ActivePowerUp, _highlightedCell.BoardPos, _board);

                    if (action != null)
                    {
                        ClearHighlightedCells();

                        // Other power-ups raise OnPowerUpUsedEvent with the type as an int, queue
                        // the action on PowerUpWorker and return to matching at once. Morningstar
                        // only schedules the return 0.2 s later through an ExecuteAction on the
                        // board.
                        if (_board.ActivePowerUp != GameData.PowerUpType.Morningstar)
                        {
                            EventData eventData = new EventData("OnPowerUpUsedEvent");
                            eventData.Data["type"] = (int)_board.ActivePowerUp;
                            Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(eventData);
                            _board.PowerUpWorker.AddParalelAction(action);
                            ReturnToMatchingState();
                        }
                        else
                        {
                            _board.AddParalelAction(new ExecuteAction(delegate
                            {
                                ReturnToMatchingState();
                            }, 0.2f));
                        }
                    }
                }
            }
        }
        else if (button == 1)
        {
            _board.SetBoardValue(BoardValueType.BVT_ReturnPowerUp);
            ClearHighlightedCells();
        }
    }

    public override void UnInit()
    {
        ClearHighlightedCells();
    }

    /// <summary>
    /// The cursor is detached while ActivePowerUp still holds the used type; only after that is it
    /// reset to None.
    /// </summary>
    public void ReturnToMatchingState()
    {
        ClearHighlightedCells();

        PowerUpsBase.DetachPowerUpCursor(_board.ActivePowerUp);
        _board.ActivePowerUp = GameData.PowerUpType.None;

        _board.MouseState = new BoardMouseMatchingState(_board);
    }

    public override void MouseMove(Vector2 pos)
    {
        List<Cell> toHighlight = new List<Cell>();

        Cell cell = _board.GetCellOnPoint(pos);
        // All hover work runs only when the pointer moves onto a different cell, or off the board.
        if (cell != _prevMouseOverCell)
        {
            _prevMouseOverCell = cell;

            bool clearCells = false;
            if (_highlightedCell && _highlightedCell != cell)
            {
                _highlightedCell.Highlighted = false;
                _highlightedCell = null;
            }

            // Starts with the generic PowerUpsBase test. Bomb and Tornado both use Bomb's test,
            // and Morningstar and Fire use their own.
            bool canGet = PowerUpsBase.CanGetCell(_board, cell);

            GameData.PowerUpType type = _board.ActivePowerUp;
            if (type == GameData.PowerUpType.Bomb || type == GameData.PowerUpType.Tornado)
            {

                canGet = Bomb.CanGetCell(_board, cell);
            }
            if (type == GameData.PowerUpType.Morningstar)
            {
                canGet = MorningStar.CanGetCell(_board, cell);
            }
            if (type == GameData.PowerUpType.Fire)
            {
                canGet = Fire.CanGetCell(_board, cell);
            }
            // After the reset above, this is true only when _highlightedCell is null and cell is
            // not null. So the old preview is cleared before a new one is built.
            if (_highlightedCell != cell)
            {
                clearCells = true;
            }

            if (clearCells)
            {
                ClearHighlightedCells();
            }

            // cell is dereferenced below, so canGet has to be false for a null cell.
            if (canGet)
            {
                _highlightedCell = cell;
                _highlightedCell.Highlighted = true;

                // Lightning uses the generic CanGetCell test but its own preview area. Tornado
                // marks only the target cell.
                if (type == GameData.PowerUpType.Bomb)
                {
                    toHighlight = Bomb.GetCells(GameData.PowerUpType.Bomb, _board, cell.BoardPos);
                }
                if (type == GameData.PowerUpType.Morningstar)
                {
                    toHighlight = MorningStar.GetCells(GameData.PowerUpType.Morningstar, _board, cell.BoardPos);
                }
                if (type == GameData.PowerUpType.Lightning)
                {
                    toHighlight = Lightning.GetCells(GameData.PowerUpType.Lightning, _board, cell.BoardPos);
                }
                if (type == GameData.PowerUpType.Tornado)
                {
                    //nothing highlight
                }
                if (type == GameData.PowerUpType.Fire)
                {
                    toHighlight = Fire.GetCells(GameData.PowerUpType.Fire, _board, cell.BoardPos);
                }

                // Each preview cell is marked, given a tremble of 0.02 lasting 100000, and gets a
                // CellHighlighter prefab as a child. On blockers the highlighter is moved to the
                // "Blockers" sorting layer.
                if (toHighlight.Count > 0 && clearCells)
                {
                    foreach (Cell tohL in toHighlight)
                    {
                        tohL.Highlighted = true;

                        tohL.ChipTremble = new CellTremble();
                        tohL.ChipTremble.StartTremble(0.02f, 100000);

                        GameObject go = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/CellHighlighter", tohL.gameObject, true);

                        if (tohL.IsBlocker())
                        {
                            go.GetComponent<SpriteRenderer>().sortingLayerName = "Blockers";
                        }

                        _highlighters.Add(go);
                        _prevHighlightedCell.Add(tohL);
                    }
                }
            }
        }
    }

    public override void MouseUp(Vector2 pos, int button)
    {
    }

    /// <summary>
    /// Destroys the highlighter objects and unmarks the preview cells. A cell that was trembling
    /// has its chip moved back to local zero before the tremble is dropped. _highlightedCell is not
    /// touched here.
    /// </summary>
    void ClearHighlightedCells()
    {
        foreach (GameObject g in _highlighters)
        {
            GameObject.Destroy(g);
        }
        _highlighters.Clear();

        foreach (Cell c in _prevHighlightedCell)
        {
            c.Highlighted = false;
            if (c.ChipTremble != null)
            {
                if (c.ChipGameObject != null)
                {
                    c.ChipGameObject.transform.localPosition = Vector3.zero;
                }

                c.ChipTremble = null;
            }
        }
        _prevHighlightedCell.Clear();
    }

    public override void MouseDoubleClick(Vector2 pos)
    {
    }

}
