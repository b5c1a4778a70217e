using System.Collections.Generic;

/// <summary>
/// One timed step run by a ZActionWorker: Start on its first update, Update each frame until
/// SetComplete, then End. Actions added with AddAction follow it once it has ended.
/// </summary>
public class ZAction
{
    private bool _started = false;
    private bool _complete = false;
    private bool _ended = false;
    private List<ZAction> _nextActions = new List<ZAction>();

    public virtual void Start()
    {
    }

    public virtual void End()
    {
    }

    public virtual void Update(float dt)
    {
    }

    public virtual void Break()
    {
        SetComplete();
    }

    /// <summary>
    /// Only marks the action; its worker calls End on its next update.
    /// </summary>
    public void SetComplete()
    {
        _complete = true;
    }

    public bool IsComplete()
    {
        return _complete;
    }

    /// <summary>
    /// Returns the added action, so a.AddAction(b).AddAction(c) runs a, then b, then c.
    /// </summary>
    public ZAction AddAction(ZAction action)
    {
        _nextActions.Add(action);
        return action;
    }

    internal List<ZAction> NextActions
    {
        get { return _nextActions; }
    }

    /// <summary>
    /// Returns true once the action is over. An action completed before it started is dropped
    /// without Start or End.
    /// </summary>
    internal bool Step(float dt)
    {
        if (!_started)
        {
            if (_complete)
            {
                _ended = true;
                return true;
            }
            _started = true;
            Start();
        }
        if (!_complete)
        {
            Update(dt);
        }
        if (_complete)
        {
            Finish();
            return true;
        }
        return false;
    }

    internal void Finish()
    {
        if (_started && !_ended)
        {
            _ended = true;
            End();
        }
    }
}
