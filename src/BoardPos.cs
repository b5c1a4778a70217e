/*
 * Integer board coordinates with component-wise arithmetic, value equality and conversion to board
 * pixel offsets through MatchConsts.CELL_SIZE. Division truncates toward zero on each axis, so (3,
 * -3) / 2 gives (1, -1).
 */
using System;
using UnityEngine;

/// <summary>
/// A cell's column (x) and row (y); rows grow downward.
/// </summary>
[Serializable]
public struct BoardPos
{
    public int x;
    public int y;

    public static BoardPos Zero
    {
        get { return new BoardPos(0, 0); }
    }

    public BoardPos(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public float DistanceTo(BoardPos other)
    {
        // Euclidean distance in cells: from (0, 0) to (3, 4) it is 5.
        return Mathf.Sqrt((x - other.x) * (x - other.x) + (y - other.y) * (y - other.y));
    }

    /// <summary>
    /// The cell's offset from cell (0,0) in board pixels, as Cell.GetScreenPosition gives it.
    /// </summary>
    public Vector2 ToVector2ScreenPos()
    {
        return new Vector2(x * MatchConsts.CELL_SIZE.x, y * MatchConsts.CELL_SIZE.y);
    }

    public Vector3 ToVector3ScreenPos()
    {
        return new Vector3(x * MatchConsts.CELL_SIZE.x, y * MatchConsts.CELL_SIZE.y, 0f);
    }

    public static BoardPos operator +(BoardPos a, BoardPos b)
    {
        return new BoardPos(a.x + b.x, a.y + b.y);
    }

    public static BoardPos operator -(BoardPos a, BoardPos b)
    {
        return new BoardPos(a.x - b.x, a.y - b.y);
    }

    public static BoardPos operator *(BoardPos a, int k)
    {
        return new BoardPos(a.x * k, a.y * k);
    }

    public static BoardPos operator /(BoardPos a, int k)
    {
        return new BoardPos(a.x / k, a.y / k);
    }

    public static bool operator ==(BoardPos a, BoardPos b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(BoardPos a, BoardPos b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        // Any object that is not a BoardPos, null included, is unequal.
        return obj is BoardPos && this == (BoardPos)obj;
    }

    public override int GetHashCode()
    {
        // Distinct for any two positions whose y lies in 0 to 9999: (1, 2) hashes to 10002.
        return x * 10000 + y;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
