using System.Collections.Generic;

/// <summary>
/// One rule set of the board; MatchBoard passes init, matches, board values and updates to each
/// registered strategy in the order they were added.
/// </summary>
public interface IBoardStrategy
{
    void OnInit(MatchBoard board);
    void OnUnInit();
    void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell);
    void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos);
    void Update(MatchBoard board, float dt);
    void OnLevelComplete(MatchBoard board);
}
