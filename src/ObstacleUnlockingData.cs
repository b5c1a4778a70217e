/*
 * Describes one board obstacle: its cells, center, required item or resource, connected areas,
 * lock button and unlock flags. CouldBeUnlocked tells whether the player's inventory already holds
 * the needed item.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleUnlockingData
{
    public int Id = -1;
    public int MinimapIconId = 0;

    public int ResourceCount = 0;

    public int UnlockedFromArea = -1;

    public bool Flipped = false;

    public ResourceType ResourceType;

    public string Type;
    public string Item;
    public string Required = "Item";
    public string UnlockSound;

    public List<Cell> Cells = new List<Cell>();

    public BoardPos Center = new BoardPos();
    public BoardPos CellPosWithType = BoardPos.Zero;

    public bool Unlocked = false;
    public bool Unlocking = false;

    public GameObject LockedButton = null;

    /// <summary>
    /// Indices of the areas this obstacle joins.
    /// </summary>
    public HashSet<int> ConnectedAreas = new HashSet<int>();

    public bool BlinkingLock = false;

    public ObstacleUnlockingData()
    {
        Id = -1;
        UnlockedFromArea = -1;
        Required = "Item";

        Unlocked = false;
        Unlocking = false;

        Flipped = false;

        CellPosWithType = BoardPos.Zero;

        BlinkingLock = false;
    }

    /// <summary>
    /// Portal obstacles always give false. Any other type gives true when the player's
    /// ObstacleItems contains the item parsed from the Item string.
    /// </summary>
    public bool CouldBeUnlocked()
    {
        if (Type != "portal")
        {
            return Singleton<GameManager>.Instance.Player.ObstacleItems.Contains(GameData.GetInventoryItemFromString(Item));
        }
        return false;
    }
}
