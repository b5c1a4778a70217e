/*
 * Runs the window shown before a challenge level starts. OpenForm handles one of three requests in
 * the event data: "justopen" shows the window unchanged, "play" spends a life and starts the
 * level, and "level" fills the window for the chosen level, including the play-button state and
 * the badge display. Start wires up the child widgets and the badge-rules popup and must run
 * before OpenForm. Pressing play either asks to abandon another saved level or calls PlayLevel,
 * which stores the level number and loads the challenge match scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengePlayWindowController : BaseUIController
{
  /// <summary>
  /// Set to -1 until OpenForm receives a "level" request. PlayLevel writes it to
  /// CurrentLevelNumber.
  /// </summary>
  private int _level;
  private string _type;

  public GameObject BadgeBack { get; set; }

  public PopupTrigger _popupTrigger;

  public Text LevelText { get; set; }
  public Text LevelDescriptionText { get; set; }
  public Text FewestMovesText { get; set; }

  private Text _playButtonText;

  private UIButton _playButton;

  public override bool OpenForm(EventData e)
  {
	if(e.Data.ContainsKey("justopen"))
	{
		return(true);
	}

    if (e.Data.ContainsKey("play"))
    {
      // The "-" sign tells listeners of OnLivesCountChangedEvent that the count went down.
      Singleton<GameManager>.Instance.Player.Lives = Singleton<GameManager>.Instance.Player.Lives - 1;
      EventData d = new EventData("OnLivesCountChangedEvent");
      d.Data["sign"] = "-";
      Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(d);
      PlayLevel();
      return false;
    }
    if (e.Data.ContainsKey("level"))
    {
      _level = (int) e.Data["level"];

      // A level that was saved mid-play shows Resume instead of Play.
      if(Singleton<GameManager>.Instance.Settings.User.SavedLevel == _level)
      {
        // resume
        _playButtonText.text = Localer.GetText("Resume");
      }
     else
      {
        _playButtonText.text = Localer.GetText("Play");
      }

      // Play is blocked only when the player has no lives and this is not the saved level, so
      // resuming still works with zero lives. Example: with Lives 0 and SavedLevel 7, opening
      // level 7 keeps the button enabled, while opening level 8 dims it to half alpha and turns on
      // its popup.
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
        _playButton.GetComponent<CanvasGroup>().alpha = 1.0f;
        _playButton.GetComponent<PopupTrigger>().SetActive(false);
        _playButton.GetComponent<PopupTrigger>().enabled = false;
      }

      _type = (string) e.Data["type"];
      LevelText.text = string.Format("{0} {1}", Localer.GetText("level"), _level);

      MatchLevelInfo levelInfo = null;

      // A level with no entry in LevelsInfo leaves FewestMovesText as it was.
      Singleton<GameManager>.Instance.Settings.LevelsInfo.TryGetValue(_level, out levelInfo);

      if (levelInfo != null)
      {
        FewestMovesText.text = string.Format(Localer.GetText("FewestMoves"), levelInfo.FewestMoves);
      }

      BadgeBack.SetActive(true);

      // An unearned badge is hidden at once, and an earned one is shown at full alpha.
      if (!Singleton<GameManager>.Instance.Settings.User.MapPointsData[_level.ToString()].Badge)
      {
        if(_popupTrigger != null)
        {
          _popupTrigger.enabled = true;
        }

        BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(0.0f, 0.0f, false);
      }
     else
      {
        if (_popupTrigger != null)
        {
          _popupTrigger.enabled = true;
        }

        BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(1.0f, 0.0f, false);
      }

      // Only challenge levels get a description. Any other type keeps the previous text.
      if (_type == "challenge")
      {
        LevelDescriptionText.text = Localer.GetText("ChallengeLevelDescription");
      }
    }
    return true;
  }

  private void Start()
  {
	transform.localScale = Vector3.one;
    _level = -1;

    Transform FonTransfom = transform.Find("ChallengePlayWindowFon");
    LevelText = FonTransfom.Find("LevelText").GetComponent<Text>();
    LevelDescriptionText = FonTransfom.Find("LevelDescriptionText").GetComponent<Text>();
    FewestMovesText = FonTransfom.Find("FewestMovesText").GetComponent<Text>();

    GameObject ButtonSendAllActivator = transform.Find("ButtonSendAll").gameObject;
    ButtonSendAllActivator.SetActive(false);

    GameObject heartIcon = transform.Find("HeartIcon").gameObject;
    heartIcon.SetActive(false);

    BadgeBack = FonTransfom.Find("BadgeBack").gameObject;

    // The popup is built only while BadgesStage still indexes XMLbadgesData. That same check keeps
    // the index used a few lines below in range.
    if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage)
    {
      UnityEngine.Object popupObj = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
      Transform popupParent = transform;
      _popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
      _popupTrigger.SetPopupPrefab(popupObj);
      _popupTrigger.SetParentForPopup(popupParent);
      _popupTrigger.SetTextId("badge_rules_challenge");
      _popupTrigger.enabled = false;

      // Update badge popup
      Transform popup = _popupTrigger.GetPopupScript().transform;
      // Badges
      popup.Find("CountText").GetComponent<Text>().text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();
      // Reward
      string info_text = Localer.GetText("BadgesNeeded");
      // Each entry holds the number of badges needed in x and the gold reward in y.
      Vector2 pair = Singleton<GameManager>.Instance.GameData.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
      int badgesForReward = (int)pair.x;
      int reward = (int)pair.y;
      info_text = info_text.Replace("{0}", badgesForReward.ToString());
      popup.Find("NeededText").GetComponent<Text>().text = info_text;
      popup.Find("RewardAmount").GetComponent<Text>().text = reward.ToString();
    }

    Transform playButtonTransform = transform.Find("PlayWindowPlayButton");
    _playButton = playButtonTransform.GetComponent<UIButton>();
    _playButtonText = playButtonTransform.Find("Text").GetComponent<Text>();
    // The play button's popup stays off until OpenForm finds the player out of lives.
    _playButton.GetComponent<PopupTrigger>().SetActive(false);
    _playButton.GetComponent<PopupTrigger>().enabled = false;

    // Dynamic windows stay active after setup. Others start hidden until they are opened.
    if (!Dynamic)
    {
      gameObject.SetActive(false);
    }
  }

  private void Update()
  {

  }

  public void StatisticWindowCloseButtonOnClick()
  {
    Hide();
  }

  public void PlayWindowPlayButtonOnClick()
  {
    // if has a saved level and it's not thios level - show confirm window
    if (Singleton<GameManager>.Instance.Settings.User.SavedLevel > 0 && Singleton<GameManager>.Instance.Settings.User.SavedLevel != _level)
    {
      // This window hides first, then requests the confirm window with type "confirm_abandon" and
      // parameter "challenge".
      Hide();
      EventData a = new EventData("OnOpenFormNeededEvent");
      a.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
      a.Data["type"] = "confirm_abandon";
      a.Data["parameter"] = "challenge";
      Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(a);
      return;
    }
    PlayLevel();
  }

  private void PlayLevel()
  {
    Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber = _level;
    Singleton<GameManager>.Instance.Settings.Save(false);

    if (!Consts.SWITCH_MUSIC_IN_START)
    {
      MusicManager.PlayMatch3Tracks();
    }

    // Only the "challenge" type loads a scene. Any other type stops after the level number is
    // saved.
    if (_type == "challenge")
    {
      Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
    }
  }

  public override void ReInit()
  {
    base.ReInit();
  }
}
