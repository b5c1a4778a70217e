/*
 * One treasure chest on the board: its type (silver item by default), cells, position, opened
 * flag, flip flag and area index, which starts at -1. The constructor sets the same defaults
 * again.
 */
using System.Collections.Generic;

public class TreasureChest
{
    public int Id = -1;
    public TreasureChestType Type = TreasureChestType.TCT_ItemSilver;
    public List<Cell> Cells = new List<Cell>();
    public BoardPos Pos = BoardPos.Zero;
    public bool IsOpened = false;
    public int AreaIndex = -1;
    public bool Flipped = false;

    public TreasureChest()
    {
        AreaIndex = -1;
        Id = -1;
        Cells = new List<Cell>();
        Pos = BoardPos.Zero;
        IsOpened = false;
        Type = TreasureChestType.TCT_ItemSilver;
        Flipped = false;
    }
}
