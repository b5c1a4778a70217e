/// <summary>
/// Completes after the given time; used to delay the actions added after it.
/// </summary>
public class WaitAction : ZAction
{
    private float _time;
    private float _endTime;

    public WaitAction(float time)
    {
        _time = 0f;
        _endTime = time;
    }

    public override void Update(float dt)
    {
        _time += dt;
        if (_time >= _endTime)
        {
            SetComplete();
        }
    }
}
