/*
 * Shows a popup for a newly collected artifact and queues any artifacts that arrive while it is
 * open. OpenForm either opens with the given artifact or, with "tryreopen", shows the next queued
 * artifact or hands control back to the initiator form. Closing is allowed only after a short
 * delay, through the close button or a mouse release that is not over the view button. When the
 * queue is empty, closing opens the artefacts window in check mode for the last shown set, passing
 * the initiator along. The view button does the same but adds "open", so that window appears even
 * if no set can be completed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArtifactCollectedUIController : BaseUIController {

	private ArtifactCollectedInnerData _innerData;
	private bool _isShowing;
	private Button _viewButton;
	private bool _canClose;
	private bool _overButton;
	private EventTrigger _eventTrigger;
	private List<GameData.ItemType> _artifactsCollected;
	/// <summary>
	/// Holds the set id returned by _innerData.Init; it is forwarded to the artefacts window as
	/// "set".
	/// </summary>
	private string _set = string.Empty;
	private UIConsts.FORM_ID _initiator;

	public override bool OpenForm (EventData e) {

		if (e.Data.ContainsKey("initiator")) {
			_initiator = (UIConsts.FORM_ID)e.Data["initiator"];
		} else {
			_initiator = UIConsts.FORM_ID.NONE;
		}

		if (e.Data.ContainsKey("tryreopen")) {
			if (_artifactsCollected.Count > 0) {
				_set = _innerData.Init(_artifactsCollected[0]);
				_artifactsCollected.RemoveAt(0);
				_isShowing = true;
				_canClose = false;
				_overButton = false;
				_isOver = false;
				// A reopen unlocks closing after 0.5 seconds, half the delay of a fresh open.
				Invoke("NowCanClose", 0.5f);
				return true;
			} else {
				// TRY open prev form
				if (_initiator != UIConsts.FORM_ID.NONE) {
					var reOpenArRe = new EventData("OnOpenFormNeededEvent");
					reOpenArRe.Data["form"] = _initiator;
					GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(reOpenArRe);
				}
				return false;
			}
		}

		// Without "tryreopen", the "artifact" key is required.
		GameData.ItemType art = (GameData.ItemType)e.Data["artifact"];
		if (art == GameData.ItemType.None) {
			return false;
		}
		if (!e.Data.ContainsKey("force")) {
			// Unless "force" is set, an artifact is skipped if it is already queued or its stored
			// count is above one.
			if (_artifactsCollected.Contains(art) || GameManager.Instance.Settings.User.GetArtifactsCount(art) > 1) {
				return false;
			}
		}
		// While a popup is showing, the artifact is queued and shown later by TryClose or a
		// reopen.
		if (_isShowing) {
			_artifactsCollected.Add(art);
			return false;
		} else {
			_isShowing = true;
			_canClose = false;
			_overButton = false;
			Invoke("NowCanClose", 1f);
			_isOver = false;
			_set = _innerData.Init(art);	
			return true;
		}
	}

	private void NowCanClose() {
		_canClose = true;
	}

	// Use this for initialization
	void Start () {
		_artifactsCollected = new List<GameData.ItemType>();
		_isShowing = false;
		_isOver = false;
		_canClose = false;
		Transform innerDataTransform = transform.Find("ArtifactCollectedInnerData");
		_innerData = innerDataTransform.GetComponent<ArtifactCollectedInnerData>();
		_viewButton = innerDataTransform.Find("ButtonViewArtifacts").GetComponent<Button>();
		// The pointer enter and exit triggers keep _overButton current, so a click on the view
		// button is not also taken as a close click in Update.
		_eventTrigger = _viewButton.gameObject.AddComponent<EventTrigger>();
		if (_eventTrigger.triggers == null)
			_eventTrigger.triggers = new List<EventTrigger.Entry>();
		AddEventTrigger(OnEnterButton, EventTriggerType.PointerEnter);
		AddEventTrigger(OnExitButton, EventTriggerType.PointerExit);
		ReInit();
		gameObject.SetActive(false);
	}

	private void AddEventTrigger(UnityEngine.Events.UnityAction action, EventTriggerType triggerType) {
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
		trigger.AddListener((eventData) => action());
		EventTrigger.Entry entry = new EventTrigger.Entry() {
			callback = trigger,
			eventID = triggerType
		};
		_eventTrigger.triggers.Add(entry);
	}

	void OnEnterButton() {
		_overButton = true;
	}

	void OnExitButton() {
		_overButton = false;
	}

	void Update() {
		// _isOver is not set in this class; here it is only reset to false on open and read.
		if (_canClose && (!_overButton) && _isShowing && _isOver && Input.GetMouseButtonUp(0)) {
			TryClose();
		}
	}

	public void ButtonViewArtifactsOnClick() {
		_isShowing = false;
		Hide();
		var reOpenArArc = new EventData("OnOpenFormNeededEvent");
		reOpenArArc.Data["form"] = UIConsts.FORM_ID.ARTEFACTS_WINDOW;
		reOpenArArc.Data["ischeck"] = true;
		reOpenArArc.Data["open"] = true;
		reOpenArArc.Data["set"] = _set;
		reOpenArArc.Data["initiator"] = _initiator;
		GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(reOpenArArc);
	}

	public void ButtonCloseOnClick() {
		TryClose();
	}

	private void TryClose() {
		// Swaps in the next queued artifact in place without hiding the popup; the close delay is
		// not applied again.
		if (_artifactsCollected.Count > 0) {
			_set = _innerData.Init(_artifactsCollected[0]);
			_artifactsCollected.RemoveAt(0);
		} else {
			Hide();
			var reOpenArArc = new EventData("OnOpenFormNeededEvent");
			reOpenArArc.Data["form"] = UIConsts.FORM_ID.ARTEFACTS_WINDOW;
			// Without "open", the artefacts window reopens the initiator and stays closed if no
			// set can be completed.
			reOpenArArc.Data["ischeck"] = true;
		    reOpenArArc.Data["set"] = _set;
			reOpenArArc.Data["initiator"] = _initiator;
			GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(reOpenArArc);
			_isShowing = false;
		}
	}
}
