/// <summary>
/// Tells whether a blown line runs horizontally or vertically.
/// </summary>
public enum BlowLineType
{
    Horizontal,
    Vertical
}
