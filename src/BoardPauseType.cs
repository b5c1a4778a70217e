/// <summary>
/// How the board is paused: not at all, or its input, actions or strategies.
/// </summary>
public enum BoardPauseType
{
    BPT_None,
    BPT_Input,
    BPT_Actions,
    BPT_Strategys
}
