/// <summary>
/// Enumerates a bag's four states: closed, opening, opened and closing.
/// </summary>
public enum BagState
{
    Closed,
    Opening,
    Opened,
    Closing
}
