/*
 * Brings a new chip into a cell. Start sets the chip type, places the chip object _cellOffset
 * above its slot and tweens it down over 0.3 s, optionally fading it in from transparent. End
 * unlocks the cell, adds a squeeze effect unless broken, and requests a board refresh.
 */
using UnityEngine;

public class NewCellAction : ZAction
{
  private bool _breaked;
  private float _time;
  private float _endTime;
  private Cell _cell;
  private MatchBoard _board;
  private int _newChipType;
  private string _prevSortingLayer;
  private float _cellOffset;
  private bool _startPiecesAppearing;

  public NewCellAction(MatchBoard board, int newChipType, Cell cell, float cellOffset, bool startPiecesAppearing = false)
  {
    _startPiecesAppearing = startPiecesAppearing;
    _board = board;
    _cell = cell;
    _newChipType = newChipType;
    _endTime = 0.3f;
    _breaked = false;
    _cellOffset = cellOffset;

    // Any fall still running on this cell is broken and detached before the new chip takes over.
    if (cell.FallingAction != null)
    {
      cell.FallingAction.Break();
      cell.FallingAction = null;
    }
  }

  public override void Start()
  {
    _time = 0;
    _cell.Locked = true;
    _cell.ChipType = _newChipType;
    _cell.UpdateChipObject();
    LeanTweenType easeMode = LeanTweenType.linear;

    // Alpha starts at 0 only for appearing pieces; the alpha tween below raises it to 1 over the
    // same 0.3 s.
    if (_cell.ChipGameObject != null && _startPiecesAppearing)
    {
      SpriteRenderer spr = _cell.ChipGameObject.GetComponent<SpriteRenderer>();

      if (spr != null)
      {
        Color newColor = spr.color;
        newColor.a = 0;
        spr.color = newColor;
      }
    }

    _cell.ChipGameObject.transform.localPosition = new Vector3(0, _cellOffset, 0);
    LeanTween.moveLocal(_cell.ChipGameObject, Vector3.zero, _endTime).setOnComplete(() =>
    {
      SetComplete();
    }).setEase(easeMode); ;

    LeanTween.alpha(_cell.ChipGameObject, 1, _endTime);

    // Lowers the pending removal count without going below zero.
    if (_board.RemovedChipsCount > 0) _board.RemovedChipsCount--;


    // Paired with the decrement in End.
    FallCellAction.FallCount++;
  }

  public override void End()
  {
    _cell.Locked = false;
    if (!_breaked)
    {
      _board.AddParalelAction(new SqueezeChipAction(_board, _cell));
    }

    _board.SetMustRefresh(RefreshType.RT_Normal);
    FallCellAction.FallCount--;
  }

  public override void Update(float dt)
  {
    _time += dt;
    // Fallback: completes after 0.6 s, twice the tween length, even if the tween callback never
    // fires.
    if (_time > _endTime * 2)
      SetComplete();
  }

  public override void Break()
  {
    SetComplete();
  }
}
