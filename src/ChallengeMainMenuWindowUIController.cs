/*
 * Drives the in-game menu bar of a challenge match. The menu button asks for the options window,
 * and the restart button raises the quick-restart event and then locks itself for 1.5 s. The
 * level-select button is shown only while MatchCheats.IsCheatEnabled is set. Show and Hide move
 * the bar between two fixed anchored positions instead of activating or deactivating it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeMainMenuWindowUIController : BaseUIController
{
	private GameObject _intro;
	private GameObject _homeButton;
	private GameObject _levelSelectButton;
	private Button _restartButton;

	private void Start()
	{
		// ReInit finds the buttons and locks restart, so the restart button stays disabled for the
		// first 1.5 s after load.
		ReInit();
		gameObject.AddComponent<CanvasGroup>();
		if(Consts.SWITCH_MUSIC_IN_START == true)
		{
			MusicManager.PlayMatch3Tracks();
		}
	}

	public void ButtonMenuOnClick()
	{
		EventData d = new EventData("OnOpenFormNeededEvent");
		d.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
		d.Data["scene"] = "match3";
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(d);
	}

	public override void Show()
	{
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	public override void Hide()
	{
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
	}

	public void BlockRestartButton()
	{
		_restartButton.interactable = false;
		// Each call schedules its own re-enable, and the first one to fire makes the button usable
		// again.
		Invoke("EnableRestartButton", 1.5f);
	}

	private void RestartCLButtonOnClick()
	{
		EventData d = new EventData("OnQuickRestartLevelPressed");
		Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(d);

		BlockRestartButton();
	}

	private void EnableRestartButton()
	{
		_restartButton.interactable = true;
	}

	public override void ReInit()
	{
		base.ReInit();

		GameObject so = transform.Find("ButtonSelectLevel").gameObject;
		{
			_levelSelectButton = so;
			_levelSelectButton.SetActive(false);
		}
		_restartButton = gameObject.transform.Find("RestartCLButton").gameObject.GetComponent<Button>();
		BlockRestartButton();
	}

	public void ButtonSelectLevelOnClick()
	{
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
	}

	protected override void Awake()
	{
		base.Awake();
		// Null until ReInit finds the button, so Update leaves it alone before then.
		_levelSelectButton = null;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	private void Update()
	{
		// This is checked every frame, so the button follows the cheat flag whenever the flag
		// changes.
		if (MatchCheats.IsCheatEnabled)
		{
			if (_levelSelectButton != null && !_levelSelectButton.activeSelf)
			{
				_levelSelectButton.SetActive(true);
			}
		}
		if(!MatchCheats.IsCheatEnabled)
		{
			if (_levelSelectButton != null && _levelSelectButton.activeSelf)
			{
				_levelSelectButton.SetActive(false);
			}
		}
	}
}
