/// <summary>
/// Lifts a hovered chip slightly with a short eased tween. It registers itself on the cell so later
/// swap, select or leave actions can cancel it.
/// </summary>
class MouseEnterCellAction : ZAction
{
  private Cell _cell;

  public MouseEnterCellAction(Cell cell)
  {
    _cell = cell;
  }

  /// <summary>
  /// Tween length in seconds, shared with MouseLeaveCellAction so the lift and the drop match.
  /// </summary>
  public static float CHIP_MOUSE_OVER_ANIM_TIME = 0.12f;

  public override void Start()
  {
    _cell.MouseOverAction = this;

    if (_cell != null && _cell.ChipGameObject != null)
    {
      LeanTween.moveLocalY(_cell.ChipGameObject, 0.05f, CHIP_MOUSE_OVER_ANIM_TIME).setEase(LeanTweenType.easeInOutSine).setOnComplete(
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
