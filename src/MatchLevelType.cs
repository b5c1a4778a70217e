/// <summary>
/// Names for the level types as the board's effects and save code compare them with
/// MatchBoardData.LevelType.
/// </summary>
public static class MatchLevelType
{
    public const LevelType MLS_Normal = LevelType.Normal;
    public const LevelType Collect = LevelType.Classic;
}
