using System;
using System.Collections.Generic;

/// <summary>
/// A level left in the middle: cells by Cell.GetUniqueId, the board's counters and the obstacle
/// items collected so far. Saved with the user's data.
/// </summary>
[Serializable]
public class SavedLevelData
{
    public Dictionary<int, CellSaveData> Cells = new Dictionary<int, CellSaveData>();
    public MatchBoardSaveData BoardData = new MatchBoardSaveData();
    public List<string> CollectedOBItems = new List<string>();
}
