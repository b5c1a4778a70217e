/// <summary>
/// The board's mouse input state: none, matching or power-up.
/// </summary>
public enum BoardMouseStateType
{
    BMST_None,
    BMST_Matching,
    BMST_PowerUp
}
