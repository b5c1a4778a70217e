/*
 * A resource vein on the board: its resource type, cells, position, shake settings, remaining
 * capacity and the index of the area it belongs to.
 */
using System.Collections.Generic;

public class ResourceVein
{
    public int Id = -1;
    public ResourceType Type;
    public List<Cell> Cells = new List<Cell>();
    public BoardPos Pos = new BoardPos();
    public float ShakeStrength = 0;
    public float ShakeTime = 0;
    public int Capacity = 0;
    public bool Flipped = false;
    public int AreaIndex = -1;

    public ResourceVein()
    {
        Cells = new List<Cell>();
        ShakeTime = 0f;
        ShakeStrength = 0f;
        Capacity = 0;
        AreaIndex = -1;
        Flipped = false;
        Id = -1;
    }

    /// <summary>
    /// A capacity of zero or less counts as empty.
    /// </summary>
    public bool IsEmpty() { return Capacity <= 0; }

    public BoardPos CenterPos()
    {
        // The center is Pos offset by MatchConsts.ResourceVeinSize divided by 3.
        return Pos + MatchConsts.ResourceVeinSize / 3;
    }
}
