/// <summary>
/// On init, hands out the board's hidden items through BVT_CollectItem without any play. The first
/// pass over the BoardSize grid collects items from every cell that is not a treasure chest. The
/// second pass handles chest cells, collecting a chest's item only when the chest is still closed
/// and the player holds at least one key of its gold or silver type; one key is then spent and the
/// chest is marked opened. Chests are found by matching the cell position against each chest's cell
/// list. If a chest spans several item cells, only the first one opens it, and the rest are skipped
/// once IsOpened is true.
/// </summary>
public class ScriptedPlayStrategy : IBoardStrategy
{
    private MatchBoard _board;

    public ScriptedPlayStrategy()
    {
    }

    public void OnUnInit()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        for (int x = 0; x < board.BoardSize.x; x++)
        {
            for (int y = 0; y < board.BoardSize.y; y++)
            {
                Cell cell = board.GetCell(x, y);
                if ((cell != null) && (cell.HiddenItem != GameData.ItemType.None) && (cell.CellType != CellType.CT_TreasureChest))
                {
                    _board.SetBoardValue(BoardValueType.BVT_CollectItem, (int)cell.HiddenItem, 0f, cell.BoardPos);
                }
            }
        }
        for (int x = 0; x < board.BoardSize.x; x++)
        {
            for (int y = 0; y < board.BoardSize.y; y++)
            {
                Cell cell = board.GetCell(x, y);
                if ((cell != null) && (cell.HiddenItem != GameData.ItemType.None) && (cell.CellType == CellType.CT_TreasureChest))
                {
                    TreasureChest chest = GetTreasureChestByCell(cell);
                    if ((chest != null) && (!chest.IsOpened))
                    {
                        GameData.ItemType requiredKeyType = (chest.Type == TreasureChestType.Gold) ? GameData.ItemType.gold_treasure_chest_key : GameData.ItemType.silver_treasure_chest_key;
                        if (Singleton<GameManager>.Instance.Player.GetItemsCount(requiredKeyType) > 0)
                        {
                            _board.SetBoardValue(BoardValueType.BVT_CollectItem, (int)cell.HiddenItem, 0f, cell.BoardPos);
                            Singleton<GameManager>.Instance.Player.RemoveItem(requiredKeyType, 1);
                            chest.IsOpened = true;
                        }
                    }
                }
            }
        }
    }

    private TreasureChest GetTreasureChestByCell(Cell cellToTest)
    {
        if (cellToTest)
        {
            foreach (TreasureChest chest in _board.MatchBoardData.TreasureChestsData)
            {
                foreach (Cell cell in chest.Cells)
                {
                    if (cell.BoardPos == cellToTest.BoardPos)
                    {
                        return chest;
                    }
                }
            }
        }
        return null;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, System.Collections.Generic.List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
