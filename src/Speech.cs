using System;

/// <summary>
/// One row of a dialogue: a speaker's line, a character entering (add, portrait, side, place),
/// a quest offer or a quest reward.
/// </summary>
[Serializable]
public struct Speech
{
    public string speaker;
    public string text;
    public string bubbleSize;
    public string add;
    public string portrait;
    public string side;
    public int place;
    public string quest;
    public string reward;
}
