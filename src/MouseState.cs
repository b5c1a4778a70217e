/// <summary>
/// Three pointer states, Normal, Over and Down, with values zero to two.
/// </summary>
public enum MouseState
{
    Normal,
    Over,
    Down
}
