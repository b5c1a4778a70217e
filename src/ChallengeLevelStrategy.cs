/*
 * Gives the player a default horse the first time a challenge level starts. If the saved horse
 * type is -1, it is set to 1 with the name "default" and a horse-added event is raised.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeLevelStrategy : IBoardStrategy {
    private ZActionWorker _actionWorker;

    public ChallengeLevelStrategy() : base() {
        _actionWorker = new ZActionWorker();
    }

    public void OnUnInit() {
    }

    public void OnInit(MatchBoard board) {
        // -1 marks a player with no horse yet; after this block runs it is never -1, so the event
        // fires at most once per player.
        if (Singleton<GameManager>.Instance.Settings.User.HorseType == -1) {
            Singleton<GameManager>.Instance.Settings.User.HorseType = 1;
            Singleton<GameManager>.Instance.Settings.User.HorseName = "default";
            EventData ed = new EventData("OnHorseAddedEvent");
            Singleton<GameManager>.Instance.EventManager.CallOnHorseAddedEvent(ed);
        }
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) {
    }

    public void Update(MatchBoard board, float dt) {
        _actionWorker.UpdateActions(dt);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) {
        if (type == BoardValueType.BVT_SaveLevel) {
        } else if (type == BoardValueType.BVT_RestoreLevel) {
        }
    }

    public void OnLevelComplete(MatchBoard board) {
    }
}
