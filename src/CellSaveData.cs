/*
 * One cell's saved state: its position, kind, visibility, chip, chain, ice, tiles, hidden item,
 * obstacle and lock flags, marked serializable so a formatter can write it.
 */
using System;

[Serializable]
public class CellSaveData
{
    public bool Visible;
    public CellType CellType;
    public int Obstacleid;
    public int AreaIndex;
    public int ChipType;
    public int Chain;
    public int Ice;
    public TileType TileType;
    public GameData.ItemType HiddenItem;
    public bool ContainsUnderBlockerTile;
    public TileType UnderBlockerTileType;
    public bool Locked;
    public bool Enabled;
    public bool ContainsObstacleArt;
    public BoardPos BoardPos;
}
