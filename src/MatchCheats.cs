using UnityEngine;

/// <summary>
/// Board cheats for testing levels. They are off unless something turns IsCheatEnabled on, which
/// MatchManager does only in the editor.
/// </summary>
public class MatchCheats
{
    public static bool IsCheatEnabled = false;
    public static string InputCheatcode = string.Empty;

    /// <summary>
    /// M makes a possible match, V empties the resource vein under the mouse and T opens the
    /// treasure chest under the mouse.
    /// </summary>
    public static void CheckMatchCheats(MatchBoard board)
    {
        if (!IsCheatEnabled || board == null || board.MatchCore == null)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            board.MatchOnCheat();
        }
        Cell cell = board.CellOnMouse;
        if (cell == null)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.V) && cell.CellType == CellType.CT_ResourceVein)
        {
            board.SetBoardValue(BoardValueType.BVT_DepleteVeinByCheat, 0, 0f, cell.BoardPos);
        }
        if (Input.GetKeyDown(KeyCode.T) && cell.CellType == CellType.CT_TreasureChest)
        {
            board.SetBoardValue(BoardValueType.BVT_UnlockTreasureChestByCheat, 0, 0f, cell.BoardPos);
        }
    }
}
