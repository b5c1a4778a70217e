/*
 * Drives the play window for a cave-type level. Start caches child objects, builds a badge popup
 * while badge stages remain, and hides the window unless Dynamic is set. OpenForm reads keys from
 * the event data: "justopen" only opens the window, "play" spends a life and starts the level, and
 * "level" fills the texts, play-button state and badge for that level. The play button either
 * starts the match-3 scene through PlayLevel or asks to abandon another saved level. Both play
 * paths use the _level stored by a "level" event and otherwise use the -1 that Start sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialPlayWindowUIController : BaseUIController
{
	private int _level;
	public PopupTrigger _popupTrigger;
	public Text LevelText { get; set; }

	public Text LevelDescriptionText { get; set; }

	public GameObject BadgeBack { get; set; }

	private GameObject _iconCave;

	private UIButton _playButton;
	private Text _playButtonText;

	public override bool OpenForm(EventData e)
	{
		// Keys are checked in this order and the first match returns, so an event carrying both
		// "justopen" and "play" only opens the window.
		if (e.Data.ContainsKey("justopen"))
		{
			return true;
		}

		if (e.Data.ContainsKey("play"))
		{
			// The life is taken and broadcast with sign "-" before the scene changes.
			Singleton<GameManager>.Instance.Player.Lives--;
			var _lives_event_data = new EventData("OnLivesCountChangedEvent");
			_lives_event_data.Data["sign"] = "-";
			Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(_lives_event_data);
			PlayLevel();
			return false;
		}

		if (e.Data.ContainsKey("level"))
		{
			// Unboxing throws InvalidCastException unless the stored value is a boxed int.
			_level = (int) e.Data["level"];

			if (Singleton<GameManager>.Instance.Settings.User.SavedLevel == _level)
			{
				_playButtonText.text = Localer.GetText("Resume");
			}
			else
			{
				_playButtonText.text = Localer.GetText("Play");
			}
			// With no lives the button is dimmed and its popup enabled, unless this level is the
			// saved one; e.g. Lives 0, saved level 5, opened level 5 keeps the button usable.
			if (Singleton<GameManager>.Instance.Player.Lives <= 0 && Singleton<GameManager>.Instance.Player.SavedLevel != _level)
			{
				_playButton.Disable();
				_playButton.GetComponent<CanvasGroup>().alpha = 0.5f;
				_playButton.GetComponent<PopupTrigger>().SetActive(true);
				_playButton.GetComponent<PopupTrigger>().enabled = true;
			}
			else
			{
				_playButton.Enable();
				_playButton.GetComponent<CanvasGroup>().alpha = 1f;
				_playButton.GetComponent<PopupTrigger>().SetActive(false);
				_playButton.GetComponent<PopupTrigger>().enabled = false;
			}

			LevelText.text = string.Format("{0} {1}", Localer.GetText("level"), _level);

			BadgeBack.SetActive(true);
			if (_popupTrigger != null)
			{
				_popupTrigger.enabled = true;
			}

			MapPointData pointData = null;
			// Map points are keyed by the level number as text, e.g. "12".
			Singleton<GameManager>.Instance.Settings.User.MapPointsData.TryGetValue(_level.ToString(), out pointData);

			// The badge is hidden only when an entry exists with Badge false, and a missing entry
			// shows it; a zero duration applies the alpha at once.
			if (pointData != null && !pointData.Badge)
			{
				BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(0f, 0f, false);
			}
			else
			{
				BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(1f, 0f, false);
			}


			LevelDescriptionText.text = Localer.GetText("CaveLevelDescription");

			_iconCave.SetActive(true);
		}
		return true;
	}

	void Start()
	{
		transform.localScale = Vector3.one;

		// -1 stands until OpenForm receives a "level" key.
		_level = -1;

		var _fon = transform.Find("SpecialPlayWindowFon");

		LevelText = _fon.Find("LevelText").GetComponent<Text>();
		LevelDescriptionText = _fon.Find("LevelDescriptionText").GetComponent<Text>();
		_iconCave = _fon.Find("Icon1").gameObject;

		transform.Find("ButtonSendAll").gameObject.SetActive(false);
		transform.Find("HeartIcon").gameObject.SetActive(false);

		BadgeBack = _fon.Find("BadgeBack").gameObject;

		// The popup is built only while BadgesStage is a valid index into XMLbadgesData, so the
		// indexing below stays in range.
		if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count <= Singleton<GameManager>.Instance.Settings.User.BadgesStage)
		{
		}
		else
		{
			var _popup_template = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
			var parentForPopup = transform;

			_popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
			_popupTrigger.SetPopupPrefab(_popup_template);
			_popupTrigger.SetParentForPopup(parentForPopup);
			_popupTrigger.SetTextId("badge_rules_cave");
			// Disabled here; OpenForm enables it whenever a level is shown.
			_popupTrigger.enabled = false;

			var popupRoot = _popupTrigger.GetPopupScript().transform;

			popupRoot.Find("CountText").GetComponent<Text>().text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();

			var _needed_text_id = Localer.GetText("BadgesNeeded");

			// The entry's x fills "{0}" in the needed text and its y becomes the reward amount.
			var needed = Singleton<GameManager>.Instance.GameData.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
			var badgesForward = (int)needed.x;
			var sparksForAdd = (int)needed.y;

			_needed_text_id = _needed_text_id.Replace("{0}", badgesForward.ToString());
			popupRoot.Find("NeededText").GetComponent<Text>().text = _needed_text_id;

			popupRoot.Find("RewardAmount").GetComponent<Text>().text = sparksForAdd.ToString();
		}

		var _playButtonTransform = transform.Find("PlayWindowPlayButton");
		_playButton = _playButtonTransform.GetComponent<UIButton>();
		_playButtonText = _playButtonTransform.Find("Text").GetComponent<Text>();

		// The button's popup stays off until OpenForm finds the player out of lives.
		_playButton.GetComponent<PopupTrigger>().SetActive(false);
		_playButton.GetComponent<PopupTrigger>().enabled = false;

		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
	}

	public void StatisticWindowCloseButtonOnClick()
	{
		Hide();
	}

	public void PlayWindowPlayButtonOnClick()
	{
		// A saved level above 0 that differs from this one triggers the abandon confirmation; e.g.
		// saved 3 and opening 7 asks first, while saved 0 or 7 plays at once.
		if (Singleton<GameManager>.Instance.Settings.User.SavedLevel > 0 &&
			Singleton<GameManager>.Instance.Settings.User.SavedLevel != _level)
		{
			Hide();

			var _event_data = new EventData("OnOpenFormNeededEvent");
			_event_data.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			_event_data.Data["type"] = "confirm_abandon";
			_event_data.Data["parameter"] = "cave";
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(_event_data);
		}
		else
		{
			PlayLevel();
		}
	}

	private void PlayLevel()
	{
		// The chosen level is stored and settings saved before the scene transition.
		Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber = _level;
		Singleton<GameManager>.Instance.Settings.Save(false);

		// Match-3 music starts here only when the flag says it is not switched at start.
		if (!Consts.SWITCH_MUSIC_IN_START)
		{
			MusicManager.PlayMatch3Tracks();
		}

		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
	}

	public override void ReInit()
	{
		base.ReInit();
	}
}
