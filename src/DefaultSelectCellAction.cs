/*
 * Pulses the selected chip's scale while the action runs, cancelling any hover animation first and
 * restoring normal scale at the end.
 */
using UnityEngine;

public class DefaultSelectCellAction : ZAction
{
  private Cell _cell;
  private float _time;

  public DefaultSelectCellAction(Cell cell)
  {
    _cell = cell;
    _time = 0.0f;
  }

  public override void Start()
  {
    if (_cell.IsChip())
    {
      if (_cell.MouseOverAction != null)
      {
        _cell.MouseOverAction.SetComplete();
        _cell.MouseOverAction = null;
      }
      _cell.ChipGameObject.transform.localScale = Vector3.one;
    }


  }

  public override void End()
  {
    if (_cell.IsChip() && _cell.ChipGameObject != null)
    {
      _cell.ChipGameObject.transform.localScale = Vector3.one;
    }

    _cell = null;
  }

  public override void Update(float dt)
  {
    _time += dt * 2;
    // _time runs at double speed, so scale swings between 0.9 and 1.1 with a period of π seconds.
    float size = Mathf.Sin(_time) / 10 + 1;
    if (_cell.IsChip())
    {
      _cell.ChipGameObject.transform.localScale = new Vector3(size, size, 1);
    }
  }
}
