using System;

[Serializable]
public class BadgeStatistic
{
    /// Total Treasure Chests amount
    public int TrasureChestsTotal = 0;
    /// Opened Treasure Chests amount
    public int TrasureChestsOpened = 0;
    /// Total Rescoures cells amount
    public int ResourceVeinsTotal = 0;
    /// Cleared(depleted) Rescoures cells amount
    public int ResourceVeinsDepleted = 0;
    /// Cleared(depleted) Crates amount
    public int ClearedCrates = 0;
    /// Total Crates amount
    public int TotalCrates = 0;
    /// Cleared(destroyed) Level Tiles amount
    public int ClearedLevelTiles = 0;
    /// Total Level Tiles amount
    public int TotalLevelTiles = 0;
    ///Total Items amount
    public int TotalItems = 0;
    ///Collected Items amount
    public int CollectedItems = 0;
    /// Total Items in Stones(strong blockers) amount
    public int ItemsInStonesTotal = 0;
    /// Collected Items in Stones(strong blockers) amount
    public int ItemsInStonesCollected = 0;
    /// Total Ground Tiles amount
    public int GroundTilesTotal = 0;
    /// Collected Ground Tiles amount
    public int GroundTilesCollected = 0;
    // This level have Badge or not
    public bool Badge = false;
    ///Badge trigered or not(this event flag used to bring value only first time)
    public bool TriggeredBadge;
    public bool TriggeredLevelTilesCleared;

    public BadgeStatistic()
    {

    }

    public void InitData()
    {
        Badge = false;
        ClearedLevelTiles = 0;
        TotalLevelTiles = 0;
        ClearedCrates = 0;
        TotalCrates = 0;
        TrasureChestsTotal = 0;
        TrasureChestsOpened = 0;
        TotalItems = 0;
        CollectedItems = 0;
        ItemsInStonesCollected = 0;
        ItemsInStonesTotal = 0;
        ResourceVeinsTotal = 0;
        ResourceVeinsDepleted = 0;
        GroundTilesTotal = 0;
        GroundTilesCollected = 0;

        TriggeredBadge = false;
        TriggeredLevelTilesCleared = false;
    }

    /// <summary>
    /// True while at least one level tile is still uncleared; a level without level tiles (0 of 0)
    /// returns false.
    /// </summary>
    public bool ContainsLevelTile()
    {
        // Counts are kept per area as well as per board, so this check is local to whichever
        // statistic it is called on.
        return ClearedLevelTiles < TotalLevelTiles;
    }

    public void CheckBadge()
    {
        // Every condition uses >=, so a category with a total of zero counts as done, and a count
        // that runs past its total still passes.
        bool AllLevelTilesCleared = ClearedLevelTiles >= TotalLevelTiles;
        bool AllTreasureChestsOpened = TrasureChestsOpened >= TrasureChestsTotal;
        bool AllResourceVeinsDepleted = ResourceVeinsDepleted >= ResourceVeinsTotal;
        bool AllItemsInStonesCollected = ItemsInStonesCollected >= ItemsInStonesTotal;
        bool AllCratesCleared = ClearedCrates >= TotalCrates;
        bool AllGroundTilesCollected = GroundTilesCollected >= GroundTilesTotal;
        // TriggeredBadge is raised on any change, including losing the badge, and this method
        // never clears it; only InitData resets it.
        bool PrevBadge = Badge;

        Badge = AllLevelTilesCleared && AllTreasureChestsOpened && AllResourceVeinsDepleted && AllItemsInStonesCollected && AllCratesCleared && AllGroundTilesCollected;
        if (Badge != PrevBadge)
        {
            TriggeredBadge = true;
        }
    }
}
