/// <summary>
/// Lowers a hovered chip to rest height after cancelling any hover action still running on the
/// cell. It then registers itself so it can be cancelled in turn.
/// </summary>
class MouseLeaveCellAction : ZAction
{
  private Cell _cell;

  public MouseLeaveCellAction(Cell cell)
  {
    _cell = cell;
  }

  public override void Start()
  {
    if (_cell.MouseOverAction != null)
    {
      _cell.MouseOverAction.SetComplete();
      _cell.MouseOverAction = null;
    }

    _cell.MouseOverAction = this;

    if (_cell != null && _cell.ChipGameObject != null)
    {
      // Same duration and easing as the lift, ending at local y 0.
      LeanTween.moveLocalY(_cell.ChipGameObject, 0, MouseEnterCellAction.CHIP_MOUSE_OVER_ANIM_TIME).setEase(LeanTweenType.easeInOutSine).setOnComplete(
          () =>
          {
            SetComplete();
          }
      );
    }
  }
  public override void End()
  {
    _cell.MouseOverAction = null;
  }
}
