/*
 * Holds the changing state of one match-3 level: areas, obstacles, chests, veins, resources,
 * moves, keys, match counts, scores and a level-wide BadgeStatistic. InitData has to run before
 * use, because it creates every collection, reads the user's resources and shields into the
 * resource dictionaries, and resets the counters. CheckBadge passes the check on to the badge
 * statistics.
 */
using System;
using System.Collections.Generic;

public class MatchBoardData
{
    public bool FlyingItemToInventory = false;
    public bool RestoreLevelFromSavedState;

    public LevelType LevelType;

    public Dictionary<int, FieldAreaData> AreaData;
    public Dictionary<int, ObstacleUnlockingData> ObstaclesData;
    public List<TreasureChest> TreasureChestsData;
    public List<ResourceVein> ResourceVeinsData;

    /// <summary>
    /// CollectedResources starts at the user's current Food, Stone and Wood stock rather than zero,
    /// plus Powerup at 0 and Shield at the user's shields. StartResources keeps the three starting
    /// values in a separate dictionary.
    /// </summary>
    public Dictionary<ResourceType, float> CollectedResources;
    public Dictionary<ResourceType, float> StartResources;

    public List<GameData.PowerUpType> UsedPowerupsHistory;

    public ScoresData Scores;

    public int ExtraMoveCount = 0;
    public int MoveCount = 0;
    public int MovesUsed = 0;
    public int ActiveArea = 0;

    public int GoldTreasureChestKeysAvailable = 0;
    public int SilverTreasureChestKeysAvailable = 0;

    public BadgeStatistic BadgeStatistic;

    /// <summary>
    /// Only Match7 has an initializer here; all five are reset to 0 in InitData.
    /// </summary>
    public int Match3, Match4, Match5, Match6, Match7 = 0;
    public int FewestMoves = 0;

    [NonSerialized]
    public bool AddedLastLevelTilesHint = false;

    /// <summary>
    /// Compares ActiveArea with the entry count, not with the keys, so it expects areas keyed 0 to
    /// Count-1. With areas 0, 1 and 2, ActiveArea 3 gives null.
    /// </summary>
    public FieldAreaData ActiveAreaData
    {
        get
        {
            return (ActiveArea < AreaData.Count) ? AreaData[ActiveArea] : null;
        }
    }

    public void InitData(int scores)
    {
        FlyingItemToInventory = false;
        BadgeStatistic = new BadgeStatistic();
        BadgeStatistic.InitData();
        Scores = new ScoresData(scores);
        CollectedResources = new Dictionary<ResourceType, float>();
        // Add throws on a duplicate key, but each call builds fresh dictionaries, so repeated
        // InitData calls do not collide.
        CollectedResources.Add(ResourceType.Food, Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Food]);
        CollectedResources.Add(ResourceType.Stone, Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone]);
        CollectedResources.Add(ResourceType.Wood, Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood]);

        StartResources = new Dictionary<ResourceType, float>();
        StartResources.Add(ResourceType.Food, Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Food]);
        StartResources.Add(ResourceType.Stone, Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone]);
        StartResources.Add(ResourceType.Wood, Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood]);

        CollectedResources.Add(ResourceType.Powerup, 0);
        CollectedResources.Add(ResourceType.Shield, Singleton<GameManager>.Instance.Settings.User.Shields);

        AreaData = new Dictionary<int, FieldAreaData>();
        ObstaclesData = new Dictionary<int, ObstacleUnlockingData>();
        TreasureChestsData = new List<TreasureChest>();
        ResourceVeinsData = new List<ResourceVein>();
        // The move count starts at 1000.
        MoveCount = 1000;
        MovesUsed = 0;
        ActiveArea = 0;
        GoldTreasureChestKeysAvailable = 0;
        SilverTreasureChestKeysAvailable = 0;

        Match3 = 0;
        Match4 = 0;
        Match5 = 0;
        Match6 = 0;
        Match7 = 0;
        ExtraMoveCount = 0;
        FewestMoves = 0;

        LevelType = LevelType.Normal;

        UsedPowerupsHistory = new List<GameData.PowerUpType>();
        RestoreLevelFromSavedState = false;

        AddedLastLevelTilesHint = false;
    }

    public void CheckBadge()
    {
        BadgeStatistic.CheckBadge();
    }
}
