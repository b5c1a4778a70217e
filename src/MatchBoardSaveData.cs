/*
 * A serializable snapshot of a board in progress: scores, move counters, the active area, chest
 * keys, match-size counts, per-area data, and the chests, veins, obstacles and portals already
 * used.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MatchBoardSaveData
{
    public ScoresData Scores;
    public int MoveCount;
    public int ExtraMoveCount;
    public int MovesUsed;
    public int ActiveArea;
    public int ActiveAreaIndex;
    public int GoldTreasureChestKeysAvailable;
    public int SilverTreasureChestKeysAvailable;
    public BadgeStatistic BadgeStatistic;
    public int Match3, Match4, Match5, Match6, Match7;
    public int FewestMoves;
    public Dictionary<int, FieldAreaData> AreaData;
    /// <summary>
    /// The list and portal fields start empty rather than null, while Scores, BadgeStatistic and
    /// AreaData stay null until set.
    /// </summary>
    public List<int> OpenedTreasureChests = new List<int>();
    public List<ResourceVeinSaveData> OpenedResourceVeins = new List<ResourceVeinSaveData>();
    public List<int> OpenedObstacles = new List<int>();
    public Dictionary<int, int> PortalsData = new Dictionary<int, int>();
    public int CaveLastBlowingLine;
    public int CaveGroundStartLine;
}
