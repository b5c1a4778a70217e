/// <summary>
/// RT_Humman marks a refresh that follows the player's own swap.
/// </summary>
public enum RefreshType
{
    RT_None,
    RT_Normal,
    RT_Humman
}
