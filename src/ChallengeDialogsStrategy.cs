/*
 * Shows a one-time greeting dialog at the start of a challenge level, then keeps a small bubble
 * dialog updated. If the greeting has not been seen, OnInit builds a dialog viewer, hooks its
 * events and starts the dialog. When that dialog ends, it is marked as seen, the viewer is
 * destroyed and the bubble is shown. Otherwise the bubble is shown after a short delay through the
 * action worker. Every match sends an update command to the bubble through the event manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeDialogsStrategy : IBoardStrategy {
    private const string AMADEUS_DIALOG_ID = "ChallengeGreetings_1";

    private GameObject _dialogsViewerObject;
    private DialogsViewer _dialogsViewer;

    private ZActionWorker _worker;

    public ChallengeDialogsStrategy()
        : base() {
    }

    public void OnUnInit() {
    }

    public void OnInit(MatchBoard board) {
        // The worker is created here rather than in the constructor, so Update must not run before
        // OnInit.
        _worker = new ZActionWorker();

        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed(AMADEUS_DIALOG_ID)) {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/DialogsViewer");
            _dialogsViewerObject = Object.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            _dialogsViewer = _dialogsViewerObject.GetComponent<DialogsViewer>();
            _dialogsViewer.InitDialogsViewer();
            _dialogsViewer.OnStartDialogs += OndStartDialogs;
            _dialogsViewer.OnEndDialogs += OndEndDialogs;
            _dialogsViewer.OnNeedAddQuest += OnNeedAddQuest;

            // Right-side speakers are moved down to minus half the design height, which places
            // them at the bottom edge of the design area.
            foreach (GameObject go in _dialogsViewer.RightSpeakers) {
                Vector3 surPos = go.transform.localPosition;
                surPos.y = -UIConsts.DESIGN_RESOLUTION.y / 2;
                go.transform.localPosition = surPos;
            }

            _dialogsViewer.ShowDialog(AMADEUS_DIALOG_ID);
        } else {
            // The bubble is shown through the worker with a time value of 1.5 when the greeting
            // was already seen.
            _worker.AddParalelAction(new ExecuteAction(() => {
                ShowBubleDialog();
            }, 1.5f));
        }
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) {
        UpdateDialog();
    }

    private void UpdateDialog() {
        EventData ed = new EventData("OnEventToAmadeusDialog");
        ed.Data["command"] = "update";
        Singleton<GameManager>.Instance.EventManager.CallOnEventToAmadeusDialog(ed);
    }

    public void Update(MatchBoard board, float dt) {
        _worker.UpdateActions(dt);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) {
        if (type == BoardValueType.BVT_SaveLevel) {
        } else if (type == BoardValueType.BVT_RestoreLevel) {
        }
    }

    public void OnLevelComplete(MatchBoard board) {
    }

    /// <summary>
    /// Marking the dialog as seen before destroying the viewer keeps it from showing again on the
    /// next challenge level.
    /// </summary>
    private void OndEndDialogs(string lastDialog) {
        Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed(AMADEUS_DIALOG_ID);
        Object.Destroy(_dialogsViewerObject);
        _dialogsViewerObject = null;
        _dialogsViewer = null;
        ShowBubleDialog();
    }

    private void ShowBubleDialog() {
        EventData ed = new EventData("OnEventToAmadeusDialog");
        ed.Data["command"] = "show";
        Singleton<GameManager>.Instance.EventManager.CallOnEventToAmadeusDialog(ed);
        // An update follows the show command so the bubble's content is filled in as soon as it
        // appears.
        UpdateDialog();
    }

    private void OndStartDialogs() {
    }

    private void OnNeedAddQuest(string questId) {

    }

}
