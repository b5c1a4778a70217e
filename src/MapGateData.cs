using System;

/// <summary>
/// A gate on the map, keyed in GameData by the level it stands on. Type names its prefab.
/// </summary>
[Serializable]
public class MapGateData
{
    public int GateId;
    public int LevelId;
    public string Type;
    public int StarsNeeded;
    public int BadgesNeeded;
    public float X;
    public float Y;
}
