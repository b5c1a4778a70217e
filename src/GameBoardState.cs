/// <summary>
/// Play, Normal and WaitingForTurn name the one state in which the board waits for the player: the
/// start sequence and the resurrect window set GBS_Normal, and the out-of-moves check and the
/// obstacle popups test GBS_Play and GBS_WaitingForTurn.
/// </summary>
public enum GameBoardState
{
    GBS_StartLevelAnimation,
    GBS_Normal,
    GBS_Play = GBS_Normal,
    GBS_WaitingForTurn = GBS_Normal,
    GBS_LevelTilesCleared,
    GBS_BlowingAllBeforeFinish,
    GBS_Win,
    GBS_Failed,
    GBS_Unloading
}
