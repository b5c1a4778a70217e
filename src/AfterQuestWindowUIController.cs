/*
 * Shows a window after a quest: OpenForm stores the event's quest id and fills the inner panel,
 * then a left click (while _isOver is false) or the button closes it. The button also removes the
 * quest from the user's current quests. Both paths hide the window and raise a reward-needed event
 * carrying the quest id.
 */
using UnityEngine;
using UnityEngine.UI;

public class AfterQuestWindowUIController : BaseUIController
{
	AfterQuestWindowInnerData _innerData;
	Button _conpleteButton;
	private bool _isShowing;
	private string _quest = string.Empty;

	public override bool OpenForm(EventData e)
	{
		// A second open while the window is showing is refused and returns false.
		if (_isShowing) {
			return false;
		}
		_quest = (string)e.Data ["quest"];
		_innerData.Init(_quest);
		_isOver = false;

		_isShowing = true;

		return true;
	}

	void Start()
	{
		_isShowing = false;
		_isOver = false;
		Transform inner = transform.Find("AfterQuestWindowInnerData");
		_innerData = inner.GetComponent<AfterQuestWindowInnerData>();
		ReInit();
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (_isShowing && !_isOver) {
			if (Input.GetMouseButtonDown(0)) {
				_isShowing = false;
				Hide();
				CallEvent();
			}
		}
	}

	public void AfterQuestButtonOnClick()
	{
		for (int i = 0; i < GameManager.Instance.Settings.User.CurrentQuests.Count; i++) {
			if (GameManager.Instance.Settings.User.CurrentQuests[i] == _quest) {
				GameManager.Instance.Settings.User.CurrentQuests.RemoveAt(i);
				// Only the first matching entry is removed.
				break;
			}
		}
		_isShowing = false;
		Hide();

		CallEvent();
	}

	public override void ReInit()
	{
		base.ReInit();

		_innerData.ReInit();
	}

	private void CallEvent()
	{
		EventData e = new EventData("OnQuestRewardNeededEvent");
		e.Data["quest"] = _quest;

		GameManager.Instance.EventManager.CallOnQuestRewardNeededEvent(e);
	}
}
