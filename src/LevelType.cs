/// <summary>
/// The loaders set Normal for a map without a "leveltype"; the board's rules for that level name it
/// Classic.
/// </summary>
public enum LevelType
{
    Normal,
    Classic = Normal,
    Cave,
    Challenge,
    LevelType_Worker
}
