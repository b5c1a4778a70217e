/*
 * Animates two chips trading places between their cells with an eased overshoot. When back is set,
 * the chips travel out and then return without swapping. Start locks both cells and cancels hover
 * animations, and Update moves both chip objects each frame. End unlocks the cells and, for a real
 * swap, exchanges the chips and updates board state.
 */
using UnityEngine;

class CCellSwapAction : ZAction
{
  private bool _back;
  private Cell _cell1;
  private Cell _cell2;
  private MatchBoard _board;
  private float _swapTime;
  private float _time;
  private float _endTime;
  private bool _swapingBack;

  public CCellSwapAction(MatchBoard board, Cell cell1, Cell cell2, bool back, bool checkAfterSwap = true)
  {
    _cell1 = cell1;
    _cell2 = cell2;
    _board = board;
    _back = back;

    // Length of one leg in seconds; a back swap runs an outward and a return leg, so 0.6 s in
    // total.
    _endTime = 0.3f;
    _time = 0;
    _swapingBack = false;

    _cell1.ChipGameObject.transform.localPosition = Vector3.zero;
    _cell2.ChipGameObject.transform.localPosition = Vector3.zero;
  }

  private void FinishOverAction(Cell cell)
  {
    if (cell.MouseOverAction != null)
    {
      cell.MouseOverAction.SetComplete();
      cell.MouseOverAction = null;
    }
    cell.ChipGameObject.transform.localPosition = Vector3.zero;
  }

  public override void Start()
  {
    // Raised here and lowered in End, so the shared counter includes this swap while it runs.
    FallCellAction.FallCount++;
    FinishOverAction(_cell1);
    FinishOverAction(_cell2);

    _cell1.Locked = true;
    _cell2.Locked = true;
    float swapDist = Vector2.Distance(_cell1.GetScreenPosition(), _cell2.GetScreenPosition());
    float oneChipDist = Vector2.Distance(_cell1.ChipGameObject.transform.localPosition * 100, Vector2.zero);
    float percent = oneChipDist / swapDist;

    float diff = !_back ? 2.2f : 1.9f;

    // Inverts the easing used in Update: asin(percent·sin(diff))/diff is the normalized time whose
    // eased progress equals percent, which is then scaled to seconds.
    float time = Mathf.Asin(percent / (1 / Mathf.Sin(diff))) / diff;
    _time = _endTime * time;

  }

  public override void End()
  {
    FallCellAction.FallCount--;

    _cell1.Locked = false;
    _cell2.Locked = false;
    if (!_back)
    {
      // The JustSwapedCells entry must follow the glowing chip, which SwapChip below moves into
      // the other cell.
      if (_cell1.IsGlowingChip() && !_cell2.IsGlowingChip())
      {
        _board.JustSwapedCells.Remove(_cell1);
        _board.JustSwapedCells.Add(_cell2);
      }
      else if (_cell2.IsGlowingChip() && !_cell1.IsGlowingChip())
      {
        _board.JustSwapedCells.Remove(_cell2);
        _board.JustSwapedCells.Add(_cell1);
      }
      _cell1.SwapChip(_cell2);
      _board.ResetCascadeCounter();

      if (_cell1.IsGem() || _cell2.IsGem())
      {
        _board.SetBoardValue(BoardValueType.BVT_CheckGems);
      }

    }
    _board.SetMustRefresh(RefreshType.RT_Humman);
    _board.ClearSwappedCells = true;
  }

  public override void Update(float dt)
  {
    _time += dt;

    float percent = _time / _endTime;
    // At the end of the outward leg, a back swap restarts the clock and flags the return leg
    // instead of completing.
    if (percent >= 1)
    {
      percent = 1;
      if (_swapingBack || !_back)
        SetComplete();
      else
      {
        _time = 0;
        percent = 0;
        _swapingBack = true;
      }
    }

    float diff = !_back ? 2.2f : 1.9f;
    // sin(p·diff)/sin(diff) is 0 at p=0 and 1 at p=1, but it overshoots in between because diff
    // exceeds π/2. With 2.2 it peaks near 1.24 at p≈0.71, and with 1.9 near 1.06.
    percent = (1 / Mathf.Sin(diff)) * Mathf.Sin(percent * diff);

    if (_swapingBack)
      percent = 1 - percent;

    // Cell2's chip moves from cell2's screen spot (progress 0) to cell1's (progress 1). The offset
    // is divided by 100 and its y negated to give a local position, and cell1's chip mirrors it.
    float x = _cell1.GetScreenPosition().x * percent + _cell2.GetScreenPosition().x * (1 - percent);
    float y = _cell1.GetScreenPosition().y * percent + _cell2.GetScreenPosition().y * (1 - percent);
    Vector3 pos2 = (Vector3)((new Vector2(x, y) - _cell2.GetScreenPosition()) / 100);
    pos2.y *= -1;

    _cell2.ChipGameObject.transform.localPosition = pos2;
    x = _cell2.GetScreenPosition().x * percent + _cell1.GetScreenPosition().x * (1 - percent);
    y = _cell2.GetScreenPosition().y * percent + _cell1.GetScreenPosition().y * (1 - percent);
    Vector3 pos1 = (Vector3)((new Vector2(x, y) - _cell1.GetScreenPosition()) / 100);
    pos1.y *= -1;

    _cell1.ChipGameObject.transform.localPosition = pos1;
  }
}
