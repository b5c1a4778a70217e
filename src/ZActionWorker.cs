using System.Collections.Generic;

/// <summary>
/// Runs actions: parallel ones all at once, queued ones one after another. Actions added while the
/// worker updates start on its next update.
/// </summary>
public class ZActionWorker
{
    private List<ZAction> _paralelActions = new List<ZAction>();
    private List<ZAction> _queuedActions = new List<ZAction>();
    private int _resetCounter = 0;

    public ZAction AddAction(ZAction action)
    {
        _queuedActions.Add(action);
        return action;
    }

    public ZAction AddParalelAction(ZAction action)
    {
        _paralelActions.Add(action);
        return action;
    }

    /// <summary>
    /// A new list with the running actions and the queued ones.
    /// </summary>
    public List<ZAction> GetAAction()
    {
        List<ZAction> actions = new List<ZAction>(_paralelActions);
        actions.AddRange(_queuedActions);
        return actions;
    }

    /// <summary>
    /// Ends every started action and drops the rest, including what those End calls add.
    /// </summary>
    public void ResetActions()
    {
        List<ZAction> actions = GetAAction();
        _paralelActions.Clear();
        _queuedActions.Clear();
        _resetCounter++;
        foreach (ZAction action in actions)
        {
            action.Finish();
        }
        _paralelActions.Clear();
        _queuedActions.Clear();
    }

    public void UpdateActions(float dt)
    {
        List<ZAction> actions = new List<ZAction>(_paralelActions);
        if (_queuedActions.Count > 0)
        {
            actions.Add(_queuedActions[0]);
        }
        int resetCounter = _resetCounter;
        foreach (ZAction action in actions)
        {
            if (action.Step(dt))
            {
                if (resetCounter != _resetCounter)
                {
                    return;
                }
                if (!_paralelActions.Remove(action))
                {
                    _queuedActions.Remove(action);
                }
                _paralelActions.AddRange(action.NextActions);
            }
            else if (resetCounter != _resetCounter)
            {
                return;
            }
        }
    }
}
