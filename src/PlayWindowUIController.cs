/*
 * Drives the level start window: when opened for a level it fills in the map statistics, the star
 * targets, the badge state and a six-row leaderboard, and it starts the level when asked. OpenForm
 * is the entry point. It reads level data from a cache or a map loader through OnMapLoadComplete,
 * which fills _pointsForStars. UpdateStars and Refill then read that list. Refill builds _leaders
 * and trims it to the visible rows with MovePlayerUp, and UpdateScrollList binds those rows to the
 * pooled PlayListItem objects that Start creates. PlayLevel stores the chosen level and map
 * position in the user settings before switching scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayWindowUIController : BaseUIController
{
	/// <summary>
	/// Number of leaderboard rows shown at once, and the number of pooled PlayListItem objects
	/// Start creates.
	/// </summary>
	private const int LIST_SIZE = 6;

	/// <summary>
	/// Layout of the pooled rows: each row sits at START_X, and its y is START_Y minus ITEMS_DY per
	/// row, so row 2 is at y = 60 - 100 = -40.
	/// </summary>
	private const float START_X = 148.0f;

	private const float START_Y = 60.0f;

	private const float ITEMS_DY = 50.0f;

	private int _level;

	private string _type;

	public string MapsPath = "Levels";

	public PopupTrigger _popupTrigger;

	private List<PlayListItem> _scrollItems;

	private List<LeaderboardData> _leaders;

	/// <summary>
	/// UniqueId of the current user's entry from the last Refill; it is not a list index.
	/// </summary>
	private int _currentUserId;

	private GameObject[] _stars;

	private GameObject _starsBacks;

	private List<GameObject> _targetScorePopups;

	/// <summary>
	/// The three star thresholds of the current level, filled by OnMapLoadComplete.
	/// </summary>
	private List<int> _pointsForStars;

	/// <summary>
	/// Map position stored into the user settings by PlayLevel.
	/// </summary>
	private Vector3 _pointPos;

	private UIButton _playButton;

	private Text _playButtonText;

    public GameObject BadgeBack
    {
        get; set;
    }

    public Image GoldKey
    {
        get; set;
    }

    public List<Text> CaptionTexts
    {
        get; set;
    }

    public List<Text> ValueTexts
    {
        get; set;
    }

    public List<int> Values
    {
        get; set;
    }

    public Text LevelText
    {
        get; set;
    }

    public Scrollbar Scroll
    {
        get; set;
    }

	/// <summary>
	/// Handles three request kinds, checked in this order. "justopen" only shows the window. "play"
	/// spends one life, raises the lives event with sign "-", starts the level and returns false.
	/// "level" fills the whole window for e.Data["level"], which also needs "type" and may carry
	/// "x" and "y". Any other request is accepted with no change.
	/// </summary>
	public override bool OpenForm(EventData e)
	{
		if (e.Data.ContainsKey("justopen")) {
			return true;
		}
		if (e.Data.ContainsKey("play")) {
			Singleton<GameManager>.Instance.Player.Lives--;
			Singleton<GameManager>.Instance.Settings.UpdateHorseBeforeLevel();
			EventData eventData = new EventData("OnLivesCountChangedEvent");
			eventData.Data["sign"] = "-";
			Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(eventData);
			PlayLevel();
			return false;
		}
		if (e.Data.ContainsKey("level")) {
			_level = (int)e.Data["level"];
			if (Singleton<GameManager>.Instance.Settings.User.SavedLevel == _level) {
				_playButtonText.text = Localer.GetText("Resume");
			} else {
				_playButtonText.text = Localer.GetText("Play");
			}
			// Play is blocked only when the player has no lives and the level is not the saved
			// one, so a saved level can still be resumed with zero lives.
			if (Singleton<GameManager>.Instance.Player.Lives <= 0 && Singleton<GameManager>.Instance.Player.SavedLevel != _level) {
                _playButton.Disable();
				_playButton.GetComponent<CanvasGroup>().alpha = 0.5f;
				_playButton.GetComponent<PopupTrigger>().SetActive(true);
				_playButton.GetComponent<PopupTrigger>().enabled = true;
			} else {
				_playButton.Enable();
				_playButton.GetComponent<CanvasGroup>().alpha = 1f;
				_playButton.GetComponent<PopupTrigger>().SetActive(false);
				_playButton.GetComponent<PopupTrigger>().enabled = false;
			}
			_type = (string)e.Data["type"];
			_pointPos = new Vector2(18.64681f, 23.70441f);
			if (e.Data.ContainsKey("x")) {
				_pointPos.x = (float)e.Data["x"];
				_pointPos.y = (float)e.Data["y"];
			}
			LevelText.text = Localer.GetText("level") + " " + _level;
			MatchLevelInfo levelInfo = null;
			// Level numbers are 1-based: a level missing from the cache is loaded from XMLmapData
			// entry _level - 1, with OnMapLoadComplete as the callback.
			Singleton<GameManager>.Instance.Settings.LevelsInfo.TryGetValue(_level, out levelInfo);
			if (levelInfo == null) {
				new MatchMapDataLoader(Singleton<GameManager>.Instance.GameData.XMLmapData.Items[_level - 1].Level, OnMapLoadComplete, _level);
			} else {
				OnMapLoadComplete(levelInfo);
			}
			CaptionTexts[0].text = Localer.GetText("TreasureChests");
			CaptionTexts[1].text = Localer.GetText("ResourceVeins");
			CaptionTexts[2].text = Localer.GetText("Rocks");
			CaptionTexts[3].text = Localer.GetText("GroundTiles");
			CaptionTexts[4].text = Localer.GetText("CratesAndDirt");
			BadgeBack.SetActive(true);
			if (!Singleton<GameManager>.Instance.Settings.User.MapPointsData[_level.ToString()].Badge) {
				if (_popupTrigger != null) {
					_popupTrigger.enabled = true;
				}
				BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(0f, 0f, false);
			} else {
				if (_popupTrigger != null) {
					_popupTrigger.enabled = true;
				}
				BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(1f, 0f, false);
			}
			// Both calls read _pointsForStars, so they rely on OnMapLoadComplete having filled it.
			UpdateStars();
			Refill();
		}
		return true;
	}

	private void HideStars()
	{
		_starsBacks.SetActive(false);
		for (int i = 0; i < 3; i++) {
			_stars[i].SetActive(false);
		}
	}

	/// <summary>
	/// Shows every pooled row and then calls DisableItem on each with its row index.
	/// </summary>
	private void HideLeaderboards()
	{
		for (int i = 0; i < LIST_SIZE; i++) {
			_scrollItems[i].gameObject.SetActive(true);
			_scrollItems[i].DisableItem(i);
		}
	}

	/// <summary>
	/// Earned stars get a non-zero alpha and unearned ones alpha 0, and every star's popup text
	/// shows its own threshold. When fewer than three stars are earned, only the bubble at index
	/// `stars` is shown. For stars = 1, bubble 1 moves to the x of _stars[1], shows
	/// _pointsForStars[1], and that star's own popup trigger is turned off.
	/// </summary>
	private void UpdateStars()
	{
		_starsBacks.SetActive(true);
		int stars = Singleton<GameManager>.Instance.Settings.User.MapPointsData[_level.ToString()].Stars;
		int starIndex = 0;
		for (starIndex = 0; starIndex < stars; starIndex++) {
			_stars[starIndex].SetActive(true);
			Color color = _stars[starIndex].GetComponent<Image>().color;
			color.a = 255f;
			_stars[starIndex].GetComponent<Image>().color = color;
			_stars[starIndex].GetComponent<PopupTrigger>().SetText(_pointsForStars[starIndex] + " " + Localer.GetText("pts"));
		}
		for (int i = starIndex; i < 3; i++) {
			_stars[i].SetActive(true);
			Color color = _stars[i].GetComponent<Image>().color;
			color.a = 0f;
			_stars[i].GetComponent<Image>().color = color;
			_stars[i].GetComponent<PopupTrigger>().SetText(_pointsForStars[i] + " " + Localer.GetText("pts"));
		}
		if (stars >= 3) {
			for (int j = 0; j < _targetScorePopups.Count; j++) {
				_targetScorePopups[j].SetActive(false);
				_stars[j].GetComponent<PopupTrigger>().enabled = true;
			}
		} else {
			for (int k = 0; k < _targetScorePopups.Count; k++) {
				if (k != stars) {
					_targetScorePopups[k].SetActive(false);
					_stars[k].GetComponent<PopupTrigger>().enabled = true;
					continue;
				}
				_targetScorePopups[k].SetActive(true);
				_stars[k].GetComponent<PopupTrigger>().enabled = false;
				Vector3 localPosition = _targetScorePopups[k].transform.localPosition;
				localPosition.x = _stars[stars].transform.localPosition.x;
				_targetScorePopups[k].transform.localPosition = localPosition;
				Text scoreText = _targetScorePopups[k].transform.Find("Score").GetComponent<Text>();
				scoreText.text = _pointsForStars[stars] + " " + Localer.GetText("pts");
			}
		}
	}

	/// <summary>
	/// Rebuilds _leaders from fake accounts and local users, sorts it by points in descending
	/// order, moves the player up and trims the list, then refreshes the rows. UniqueId comes from
	/// the running `place` counter, so ids stay distinct across fake and real entries.
	/// </summary>
	private void Refill()
	{
		_leaders.Clear();
		int place = 0;
		int avatarId = Singleton<GameManager>.Instance.Settings.User.AvatarId;
		for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++) {
			LeaderboardData item;
			item.Name = Localer.GetText("FakePlayer_" + i);
			item.UniqueId = place;
			item.IsPlayer = false;
			item.Place = 0;
			// A fake score is a percentage of the third-star threshold; for example, 80 percent of
			// 10000 gives 8000.
			item.Points = (int)(Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _pointsForStars[2] / 100f);
			// A fake entry whose place equals the user's avatar id gets avatar 6, 5 or 7 instead.
			// The choice uses the place's parity, then the parity of _currentUserId, which still
			// holds the value from the previous Refill at this point.
			if (place == avatarId) {
				if (place % 2 == 0) {
					item.AvatarId = 6;
				} else if (_currentUserId % 2 == 0) {
					item.AvatarId = 5;
				} else {
					item.AvatarId = 7;
				}
			} else {
				item.AvatarId = place;
			}
			_leaders.Add(item);
			place++;
		}
		string playerName = Singleton<GameManager>.Instance.Settings.User.Name;
		LeaderboardData userItem = default(LeaderboardData);
		foreach (KeyValuePair<string, UserData> user in Singleton<GameManager>.Instance.Settings.Users) {
			userItem.Name = user.Key;
			userItem.UniqueId = place;
			userItem.Points = 0;
			userItem.Place = 0;
			userItem.AvatarId = Singleton<GameManager>.Instance.Settings.Users[userItem.Name].AvatarId;
			string key = _level.ToString();
			if (user.Value.MapPointsData.ContainsKey(key)) {
				userItem.Points = user.Value.MapPointsData[key].MaxPoints;
			}
			// The current user is always listed, even with 0 points; other users are listed only
			// when they have points for this level.
			if (userItem.Name == playerName) {
				_currentUserId = userItem.UniqueId;
				userItem.IsPlayer = true;
				_leaders.Add(userItem);
				place++;
			} else if (userItem.Points > 0) {
				userItem.IsPlayer = false;
				_leaders.Add(userItem);
				place++;
			}
		}
		_leaders.Sort(SortByPoints);
		MovePlayerUp();
		SetCurrentItemNormStart();
		ReInit();
	}

	/// <summary>
	/// Finds the player's row and moves it above any directly preceding rows with equal or fewer
	/// points. After the descending sort this only passes ties; for example, [500, 300,
	/// 300(player)] becomes [500, 300(player), 300]. Places are numbered before trimming, so they
	/// keep the true rank.
	/// </summary>
	private void MovePlayerUp()
	{
		int playerIndex = 0;
		for (int i = 0; i < _leaders.Count; i++) {
			if (_leaders[i].IsPlayer) {
				playerIndex = i;
				break;
			}
		}
		for (int i = playerIndex - 1; i >= 0; i--) {
			if (_leaders[i].Points <= _leaders[i + 1].Points) {
				LeaderboardData temp = _leaders[i];
				_leaders[i] = _leaders[i + 1];
				_leaders[i + 1] = temp;
				playerIndex = i;
				continue;
			}
			break;
		}
		for (int j = 0; j < _leaders.Count; j++) {
			LeaderboardData leader = _leaders[j];
			leader.Place = j + 1;
			_leaders[j] = leader;
		}
		// Keeps the top four rows and the player visible. With the player at index 8, indices 4 to
		// 6 are removed, which puts the player at index 5, the last of the six rows after the trim
		// below.
		if (playerIndex > 5) {
			_leaders.RemoveRange(4, playerIndex - 5);
		}
		if (_leaders.Count > LIST_SIZE) {
			_leaders.RemoveRange(LIST_SIZE, _leaders.Count - LIST_SIZE);
		}
	}

	private static int SortByPoints(LeaderboardData o1, LeaderboardData o2)
	{
		// Negating the comparison orders entries from highest to lowest points.
		return o1.Points.CompareTo(o2.Points) * -1;
	}

	private void SetCurrentItemNormStart()
	{
		// With fewer than seven entries every row fits, so the list starts at the top.
		if (_leaders.Count < 7) {
			Scroll.value = 0f;
			Scroll.gameObject.SetActive(false);
		} else {
			Scroll.gameObject.SetActive(false);
			Scroll.value = ItemNumberToNorm(_currentUserId);
		}
		UpdateScrollList();
	}

	/// <summary>
	/// Fills the six rows from the first index given by the scrollbar. Rows past the end of
	/// _leaders are hidden, and each row's shown place is its index plus one.
	/// </summary>
	private void UpdateScrollList()
	{
		int leaderIndex = NormToItemNumber(Scroll.value);
		for (int i = 0; i < LIST_SIZE; i++) {
			if (leaderIndex >= _leaders.Count) {
				_scrollItems[i].gameObject.SetActive(false);
			} else {
				_scrollItems[i].gameObject.SetActive(true);
				_scrollItems[i].InitItem(_leaders[leaderIndex], leaderIndex + 1);
			}
			leaderIndex++;
		}
		SelectItem();
	}

	private void SelectItem()
	{
		for (int i = 0; i < LIST_SIZE; i++) {
			_scrollItems[i].UpdateHighlight(Singleton<GameManager>.Instance.Settings.User.Lives, false);
		}
	}

	/// <summary>
	/// Caches the child widgets by name, hides the stars, and creates the LIST_SIZE leaderboard
	/// rows. The badge popup is built only while XMLbadgesData has a stage beyond the user's
	/// BadgesStage. That stage's x is the number of badges needed, which replaces "{0}" in the
	/// text, and its y is the reward.
	/// </summary>
	private void Start()
	{
		base.transform.localScale = Vector3.one;
		_pointsForStars = new List<int>();
		_level = -1;
		_leaders = new List<LeaderboardData>();
		Transform fonTransform = base.transform.Find("PlayWindowFon");
		CaptionTexts = new List<Text>();
		for (int i = 0; i < 5; i++) {
			CaptionTexts.Add(fonTransform.Find("CaptionText_" + i).GetComponent<Text>());
		}
		ValueTexts = new List<Text>();
		for (int j = 0; j < 5; j++) {
			ValueTexts.Add(fonTransform.Find("ValueText_" + j).GetComponent<Text>());
		}
		LevelText = fonTransform.Find("LevelText").GetComponent<Text>();
		Values = new List<int>
		{
			0,
			0,
			0,
			0
		};
		base.transform.Find("ButtonSendAll").gameObject.SetActive(false);
		base.transform.Find("HeartIcon").gameObject.SetActive(false);
		Transform playButtonTransform = base.transform.Find("PlayWindowPlayButton");
		_playButtonText = playButtonTransform.Find("Text").GetComponent<Text>();
		_playButton = playButtonTransform.GetComponent<UIButton>();
		_playButton.GetComponent<PopupTrigger>().SetActive(false);
		_playButton.GetComponent<PopupTrigger>().enabled = false;
		_stars = new GameObject[3];
		_stars[0] = base.transform.Find("PlayWindowStar_0").gameObject;
		_stars[1] = base.transform.Find("PlayWindowStar_1").gameObject;
		_stars[2] = base.transform.Find("PlayWindowStar_2").gameObject;
		_stars[0].SetActive(false);
		_stars[1].SetActive(false);
		_stars[2].SetActive(false);
		_starsBacks = base.transform.Find("PlayWindowGreyStars").gameObject;
		_targetScorePopups = new List<GameObject>();
		for (int k = 1; k < 4; k++) {
			_targetScorePopups.Add(base.transform.Find("PlayWindowBubble_" + k).gameObject);
		}
		GoldKey = fonTransform.Find("GoldKey").GetComponent<Image>();
		BadgeBack = fonTransform.Find("BadgeBack").gameObject;
		if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage) {
			UnityEngine.Object popupPrefab = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
			_popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
			_popupTrigger.SetPopupPrefab(popupPrefab);
			_popupTrigger.SetParentForPopup(base.transform);
			_popupTrigger.SetTextId("badge_rules");
			_popupTrigger.enabled = false;
			Transform popupTransform = _popupTrigger.GetPopupScript().transform;
			popupTransform.Find("CountText").GetComponent<Text>().text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();
			string text = Localer.GetText("BadgesNeeded");
			Vector2 stageData = Singleton<GameManager>.Instance.GameData.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
			int badgesNeeded = (int)stageData.x;
			int rewardAmount = (int)stageData.y;
			text = text.Replace("{0}", badgesNeeded.ToString());
			popupTransform.Find("NeededText").GetComponent<Text>().text = text;
			popupTransform.Find("RewardAmount").GetComponent<Text>().text = rewardAmount.ToString();
		}
		Scroll = HelperFunctions.GetChildGameObject(fonTransform.gameObject, "ScrollBar").GetComponent<Scrollbar>();
		Scroll.onValueChanged.AddListener(OnScrollValueChanged);
		_scrollItems = new List<PlayListItem>();
		UnityEngine.Object itemPrefab = Resources.Load("Prefabs/UI/play_window/PlayListItem");
		for (int l = 0; l < LIST_SIZE; l++) {
			GameObject itemObject = (GameObject)UnityEngine.Object.Instantiate(itemPrefab);
			itemObject.transform.SetParent(base.transform);
			itemObject.transform.localScale = Vector3.one;
			itemObject.transform.localPosition = new Vector3(START_X, START_Y - ITEMS_DY * l, 0.1f);
			itemObject.name = "Item_" + l;
			_scrollItems.Add(itemObject.GetComponent<PlayListItem>());
		}
		if (!base.Dynamic) {
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds the visible rows in the same way as UpdateScrollList whenever the scrollbar moves.
	/// </summary>
	private void OnScrollValueChanged(float value)
	{
		int leaderIndex = NormToItemNumber(Scroll.value);
		for (int i = 0; i < LIST_SIZE; i++) {
			if (leaderIndex >= _leaders.Count) {
				_scrollItems[i].gameObject.SetActive(false);
			} else {
				_scrollItems[i].gameObject.SetActive(true);
				_scrollItems[i].InitItem(_leaders[leaderIndex], leaderIndex + 1);
			}
			leaderIndex++;
		}
		SelectItem();
	}

	/// <summary>
	/// Maps a scrollbar value to the first visible index. There are count - LIST_SIZE + 0.5 steps;
	/// for example, with 10 entries the step is 1/4.5, and a norm of 1 gives index 4, showing
	/// entries 4 to 9.
	/// </summary>
	private int NormToItemNumber(float norm)
	{
		if (norm == 0f) {
			return 0;
		}
		int count = _leaders.Count;
		float step = 1f / (count - LIST_SIZE + 0.5f);
		return (int)(norm / step);
	}

	/// <summary>
	/// Gives the scrollbar value that brings the entry with UniqueId itemId into view. Ids in the
	/// first six rows give 0. Near the end the index is pulled back so all six rows stay filled;
	/// for example, with 10 entries and index 7, only 3 rows are left, so the index becomes 4 and
	/// the result is 4/4.5.
	/// </summary>
	private float ItemNumberToNorm(int itemId)
	{
		int index = 0;
		for (int i = 0; i < _leaders.Count; i++) {
			if (_leaders[i].UniqueId == itemId) {
				index = i;
				break;
			}
		}
		int count = _leaders.Count;
		if (index < LIST_SIZE) {
			return 0f;
		}
		int rowsLeft = count - index;
		if (rowsLeft < LIST_SIZE) {
			index -= LIST_SIZE - rowsLeft;
		}
		float step = 1f / (count - LIST_SIZE + 0.5f);
		return index * step;
	}

	private void Update()
	{
	}

	public void StatisticWindowCloseButtonOnClick()
	{
		Hide();
	}

	/// <summary>
	/// When a different level is saved (SavedLevel &gt; 0), the window closes and an abandon
	/// confirmation opens instead of starting this level.
	/// </summary>
	public void PlayWindowPlayButtonOnClick()
	{
		if (Singleton<GameManager>.Instance.Settings.User.SavedLevel > 0 && Singleton<GameManager>.Instance.Settings.User.SavedLevel != _level) {
			Hide();
			EventData eventData = new EventData("OnOpenFormNeededEvent");
			eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			eventData.Data["type"] = "confirm_abandon";
			eventData.Data["parameter"] = "normal";
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
		} else {
			PlayLevel();
		}
	}

	/// <summary>
	/// Stores the level and map position and saves settings before the scene switch. A _type of
	/// "challenge" selects the challenge scene; any other value selects the normal match-3 scene.
	/// </summary>
	private void PlayLevel()
	{
		Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber = _level;
		Singleton<GameManager>.Instance.Settings.User.MapLastPosX = _pointPos.x;
		Singleton<GameManager>.Instance.Settings.User.MapLastPosY = _pointPos.y;
		Singleton<GameManager>.Instance.Settings.Save(false);
		if (!Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMatch3Tracks();
		}
		if (_type == "challenge") {
			Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
		} else {
			Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		}
	}

	/// <summary>
	/// Both overloads fill the five statistics, show the gold key only when the level has a gold
	/// chest, and replace _pointsForStars with the first three StarPointsNeeded values.
	/// </summary>
	private void OnMapLoadComplete(MatchMapDataLoader mapData)
	{
		ValueTexts[0].text = mapData.TreasureChestsCount.ToString();
		ValueTexts[1].text = mapData.ResourseVeinsCount.ToString();
		ValueTexts[2].text = mapData.RocksCount.ToString();
		ValueTexts[3].text = mapData.GroundTilesCount.ToString();
		ValueTexts[4].text = mapData.CratesAndDirts.ToString();
		if (mapData.IsGoldChest) {
			GoldKey.color = new Color(1f, 1f, 1f, 1f);
		} else {
			GoldKey.color = new Color(1f, 1f, 1f, 0f);
		}
		_pointsForStars.Clear();
		for (int i = 0; i < 3; i++) {
			_pointsForStars.Add(mapData.Scores.StarPointsNeeded[i]);
		}
	}

	private void OnMapLoadComplete(MatchLevelInfo levelInfo)
	{
		ValueTexts[0].text = levelInfo.TreasureChestsCount.ToString();
		ValueTexts[1].text = levelInfo.ResourseVeinsCount.ToString();
		ValueTexts[2].text = levelInfo.RocksCount.ToString();
		ValueTexts[3].text = levelInfo.GroundTilesCount.ToString();
		ValueTexts[4].text = levelInfo.CratesAndDirts.ToString();
		if (levelInfo.IsGoldChest) {
			GoldKey.color = new Color(1f, 1f, 1f, 1f);
		} else {
			GoldKey.color = new Color(1f, 1f, 1f, 0f);
		}
		_pointsForStars.Clear();
		for (int i = 0; i < 3; i++) {
			_pointsForStars.Add(levelInfo.Scores.StarPointsNeeded[i]);
		}
	}

	public override void ReInit()
	{
		base.ReInit();
	}
}
