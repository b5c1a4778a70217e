/// <summary>
/// One leaderboard row, a rival or a local profile. A struct: rows are built field by field and
/// copied in and out of the lists.
/// </summary>
public struct LeaderboardData
{
    public int AvatarId;
    public bool IsPlayer;
    public string Name;
    public int Place;
    public int Points;
    public int UniqueId;
}
