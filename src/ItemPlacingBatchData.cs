/*
 * Groups a board area index with item types and the cells chosen for placing them; both lists
 * start empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemPlacingBatchData
{
    public int AreaIndex;
    public List<GameData.ItemType> ItemsList;
    public List<Cell> CellsList;

    public ItemPlacingBatchData()
    {
        CellsList = new List<Cell>();
        ItemsList = new List<GameData.ItemType>();
        AreaIndex = 0;
    }
}
