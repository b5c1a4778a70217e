/// <summary>
/// Names compared with MatchBoard.ActivePowerUp.
/// </summary>
public static class PowerupType
{
    public const GameData.PowerUpType PT_None = GameData.PowerUpType.None;
}
