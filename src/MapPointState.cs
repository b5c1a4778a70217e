/// <summary>
/// The state of a map point as saved in MapPointData.State: 1 open, 2 won (see UserData).
/// </summary>
public enum MapPointState
{
    MPS_BLOCKED = 0,
    MPS_ACTIVE = 1,
    MPS_COMPLETED = 2
}
