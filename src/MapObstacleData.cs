using System;

/// <summary>
/// A map obstacle, keyed in GameData by the level it blocks until its upgrade is unlocked.
/// </summary>
[Serializable]
public class MapObstacleData
{
    public string UpgradeId;
    public float X;
    public float Y;
}
