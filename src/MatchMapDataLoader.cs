/*
 * Reads summary data for a level without building a board. The constructor loads the level's TMX
 * text from Resources under "Levels/" and builds a Map with OnMapLoaded as callback. That callback
 * reads the score, fewest-moves and level-type properties and counts specific tiles on named
 * layers, then hands this loader to the caller's callback. The public fields keep their
 * constructor defaults until then. MatchLevelInfo carries the same set of fields as a serializable
 * type.
 */
using UnityEngine;
using System;
using X_UniTMX;

public class MatchMapDataLoader
{
    /// <summary>
    /// Invoked once, at the end of OnMapLoaded, with this loader as its argument.
    /// </summary>
    private Action<MatchMapDataLoader> _readCompleteCallback;
    
    public int ResourseVeinsCount;
    public int RocksCount;
    public int GroundTilesCount;
    public int TreasureChestsCount;
    public bool IsGoldChest;
    public int CratesAndDirts;
    public LevelType LevelType;
    public ScoresData Scores;
    public int LevelNumber;
    public int FewestMoves;

    public MatchMapDataLoader(string levelName, Action<MatchMapDataLoader> readCompleteCallback, int levelNumber = -1)
    {
        _readCompleteCallback = readCompleteCallback;
        
        ResourseVeinsCount = 0;
        RocksCount = 0;
        GroundTilesCount = 0;
        TreasureChestsCount = 0;
        CratesAndDirts = 0;
        // Stays -1 unless the caller passes a number; nothing read from the map changes it.
        LevelNumber = levelNumber;
        FewestMoves = 0;
        IsGoldChest = false;

        TextAsset mapAsset = Resources.Load<TextAsset>("Levels/" + levelName);
        Map map = new Map(mapAsset.name, mapAsset.text, true, OnMapLoaded);
    }

    private void OnMapLoaded(Map map)
    {
        LevelType = LevelType.Normal;
        // The "scores" property is read without a HasProperty check, unlike the optional
        // fewestmoves and leveltype properties.
        Scores = new ScoresData(map.GetPropertyAsInt("scores"));

        if (map.HasProperty("fewestmoves"))
            FewestMoves = map.GetPropertyAsInt("fewestmoves");

        // Uses the same mapping as MatchManager: "cave" and "challenge" map to their own types,
        // and any other value means Normal.
        if (map.HasProperty("leveltype"))
        {
            string ln = map.GetPropertyAsString("leveltype");

            if (ln == "cave")
                LevelType = LevelType.Cave;
            else
            if (ln == "challenge")
                LevelType = LevelType.Challenge;
        }

        // Layers are matched by name without index, so every layer sharing a base name adds to the
        // same counter. Each tile is checked once per layer.
        foreach (TileLayer layer in map.Layers)
        {
            if (layer.NameWithoutIndex == "Resource veins")
                for (int i = 0; i < layer.Tiles.Width; i++)
                    for (int j = 0; j < layer.Tiles.Height; j++)
                    {
                        Tile rt = layer.Tiles[i, j];
                        // A vein is any tile carrying a veintype property.
                        if (rt != null && rt.HasProperty("veintype"))
                            ResourseVeinsCount++;
                    }
            // Treasure chests
            if (layer.NameWithoutIndex == "TreasureChests")
                for (int i = 0; i < layer.Tiles.Width; i++)
                    for (int j = 0; j < layer.Tiles.Height; j++)
                    {
                        Tile rt = layer.Tiles[i, j];
                        if (rt != null && rt.HasProperty("ChestType"))
                        {
                            TreasureChestsCount++;

                            string cT = rt.GetPropertyAsString("ChestType");

                            // A single chest of type goldenkey is enough to set IsGoldChest.
                            if (cT == "goldenkey")
                                IsGoldChest = true;
                        }
                    }
            // Runes and items 
            if (layer.NameWithoutIndex == "Items")
                for (int i = 0; i < layer.Tiles.Width; i++)
                    for (int j = 0; j < layer.Tiles.Height; j++)
                    {
                        Tile rt = layer.Tiles[i, j];
                        // RocksCount counts tiles on the Items layer that have an isRune property.
                        if (rt != null && rt.HasProperty("isRune"))
                            RocksCount++;
                    }

            // Ground tiles
            if (layer.NameWithoutIndex == "Main" || layer.NameWithoutIndex == "New")
                for (int i = 0; i < layer.Tiles.Width; i++)
                    for (int j = 0; j < layer.Tiles.Height; j++)
                    {
                        Tile rt = layer.Tiles[i, j];
                        if (rt != null && rt.HasProperty("cell_type"))
                        {
                            string s = rt.GetPropertyAsString("cell_type");
                            // Only dirt, grass and sand cells count, from both the Main and New
                            // layers; for example, a Main layer with 3 dirt and a New layer with 2
                            // sand gives 5.
                            if (s == "dirt" || s == "grass" || s == "sand")
                                GroundTilesCount++;
                        }
                    }

            // Blockers layer - для подсчета количества бэкграундов в локации
            if (layer.NameWithoutIndex == "Blockers")
                for (int i = 0; i < layer.Tiles.Width; i++)
                    for (int j = 0; j < layer.Tiles.Height; j++)
                    {
                        Tile rt = layer.Tiles[i, j];
                        if (rt != null && rt.HasProperty("cell_type"))
                        {
                            string s = rt.GetPropertyAsString("cell_type");
                            // Crate, ground and topground blockers are summed into one counter.
                            if (s == "crate" || s == "ground" || s == "topground")
                                CratesAndDirts++;
                        }
                    }
        }

        _readCompleteCallback.Invoke(this);
    }
}

/// <summary>
/// Serializable record with the same fields as MatchMapDataLoader but no loading logic or callback.
/// </summary>
[Serializable]
public class MatchLevelInfo
{
    public int ResourseVeinsCount;
    public int RocksCount;
    public int GroundTilesCount;
    public bool IsGoldChest;
    public int TreasureChestsCount;
    public int CratesAndDirts;
    public LevelType LevelType;
    public ScoresData Scores;
    public int LevelNumber;
    public int FewestMoves;
}
