/// <summary>
/// Clears three parallel lines at once: the line through the starting cell plus the line on each
/// side of it. Each line is queued on the board as its own parallel GetLineAction.
/// </summary>
public class GetTripleLineAction : ZAction
{
  MatchBoard _board;
  private Cell _startingCell;
  ZActionWorker _worker;
  BlowLineType _lineType;

  public GetTripleLineAction(MatchBoard board, Cell startingCell, BlowLineType lineType)
  {
    _board = board;
    _startingCell = startingCell;
    _worker = new ZActionWorker();
    _lineType = lineType;
  }

  public override void Start()
  {
    // Only the central line passes true as its last argument.
    _board.AddParalelAction(new GetLineAction(_board, _startingCell, _lineType, true));
    BoardPos startingCellPos = _startingCell.BoardPos;
    BoardPos direction;

    if (_lineType == BlowLineType.Vertical)
      direction = new BoardPos(1, 0);
    else
      direction = new BoardPos(0, 1);

    // The side lines start one step either way along direction.
    BoardPos offset = direction * -1;

    var prevCell = _board.GetCell(startingCellPos + offset);
    var nextCell = _board.GetCell(startingCellPos + direction);

    if (CouldStartLineFromCell(prevCell))
    {
      _board.AddParalelAction(new GetLineAction(_board, prevCell, _lineType, false));
    }

    if (CouldStartLineFromCell(nextCell))
    {
      _board.AddParalelAction(new GetLineAction(_board, nextCell, _lineType, false));
    }
  }

  private bool CouldStartLineFromCell(Cell cell)
  {
    // Positions off the board and border cells start no line.
    return cell != null && !cell.IsBorder();
  }

  public override void End()
  {
  }

  public override void Update(float dt)
  {
    _worker.UpdateActions(dt);
    // Completes once its own worker has no actions; the lines themselves run on the board.
    if (_worker.GetAAction().Count == 0)
      SetComplete();
  }
}
