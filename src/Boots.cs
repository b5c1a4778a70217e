/*
 * Boots power-up that grants 20 extra moves during a fixed 0.6 s run. Start broadcasts a
 * move-change event flagged UsePowerUpEffect and schedules GiveMoves 0.5 s later on a private
 * worker. Update advances that worker until the elapsed time passes _endTime and then calls
 * SetComplete. End reports the use and plays its sound.
 */
using UnityEngine;

public class Boots : PowerUpsBase
{
    private float _time;
    private float _endTime;
    private ZActionWorker  _worker;

    public Boots()
    {
        _time = 0.0f;
        // 0.001 * 600 gives 0.6 s, which is longer than the 0.5 s GiveMoves delay, so the move
        // grant fires before completion.
        _endTime = 0.001f * 600.0f;

        _worker = new ZActionWorker();
    }

    public override void Start()
    {
        base.Start();
        _worker.AddAction(new ExecuteAction(() => { GiveMoves(); }, 500.0f * 0.001f));

        EventData e = new EventData("OnChangeMovesEvent");
        e.Data["UsePowerUpEffect"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(e);
    }

    public override void End()
    {
        base.End();  // Нужно для окончания работы power mode. По окончанию работы _pwpwWorker сообщит об этом GameBoard.  При победе/поражении power mode должен быть завершён
        EventData e = new EventData("OnPowerUpUsedEvent");
        e.Data["type"] = (int)_type;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(e);
        MusicManager.playSound("use_boots_power-up");
    }

    public override void Update(float dt)
    {
        _time += dt;

        if (_time > _endTime)
            SetComplete();
        else
            _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    private void GiveMoves()
    {
        Singleton<GameManager>.Instance.Player.MatchBoardData.MoveCount += 20;
        EventData e = new EventData("OnChangeMovesEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(e);
    }
}
