using System;

/// <summary>
/// Bit flags: MPT_Interface stops map input, MPT_Strategys also stops the strategies' Update.
/// </summary>
[Flags]
public enum MapPauseType
{
    MPT_None = 0,
    MPT_Interface = 1,
    MPT_Strategys = 2
}
