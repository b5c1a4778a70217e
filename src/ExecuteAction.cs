using System;

/// <summary>
/// Calls its delegate once the delay has passed, then completes.
/// </summary>
public class ExecuteAction : ZAction
{
    private Action _action;
    private float _delay;
    private float _time;

    public ExecuteAction(Action action, float delay = 0f)
    {
        _action = action;
        _delay = delay;
        _time = 0f;
    }

    public override void Update(float dt)
    {
        _time += dt;
        if (_time >= _delay)
        {
            SetComplete();
            if (_action != null)
            {
                _action();
            }
        }
    }
}
