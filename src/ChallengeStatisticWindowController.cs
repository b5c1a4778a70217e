/*
 * Shows the result of a finished challenge level: the moves used against the fewest-moves target,
 * whether the target was met, and whether the level's badge and slot token were earned now, earned
 * before, or missed. A first win fades in the badge, adds a slot token and, 1.5 s later, tries to
 * pay the next badge-stage gold reward. A loss shows the replay button, saves, and allows closing
 * at once. Start finds the widgets and the popup and hides the window, so it must run before
 * OpenForm.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeStatisticWindowController : BaseUIController
{
    public GameObject ReplayButton;
    public GameObject BadgeBack;

    public Text LevelText;
    public Text FewestMovesText;
    public Text MovesUsedText;
    public Text FewestMovesCounterText;
    public Text MovesUsedCounterText;

    public CanvasGroup GreenCheck;
    public CanvasGroup RedCross;
    public CanvasGroup TokenGreenCheck;
    public CanvasGroup TokenRedCross;

    public CanvasGroup RewardIcon;

    public PopupTrigger _popupTrigger;

    /// <summary>
    /// Cleared on each OpenForm. It is set again by TryGetRewardForBadges after a win, or
    /// immediately after a loss. ButtonYesOnClick ignores presses while it is false.
    /// </summary>
    private bool _canClose;

	public override bool OpenForm(EventData e)
	{
		var currentLevelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
		ReplayButton.SetActive(false);

		var isBadgeAlreadyGotten = false;
		MapPointData mapPointDataForLevel;
		// A level with no entry in MapPointsData counts as having no badge yet.
		if (Singleton<GameManager>.Instance.Player.MapPointsData.TryGetValue (currentLevelNumber.ToString(), out mapPointDataForLevel)) {
			isBadgeAlreadyGotten = mapPointDataForLevel.Badge;
		}

		LevelText.text = string.Format("{0} {1}", Localer.GetText("level"), currentLevelNumber);
		// The labels are formatted with an empty argument because the numbers go into the separate
		// counter texts.
		FewestMovesText.text = string.Format(Localer.GetText("FewestMoves"), "");
		MovesUsedText.text = string.Format(Localer.GetText("MovesUsed"), "");
		FewestMovesCounterText.text = Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves.ToString();
		MovesUsedCounterText.text = Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed.ToString();
		// Meeting the target counts as a win. Example: FewestMoves 12 with MovesUsed 12 is a win,
		// while MovesUsed 13 is a loss.
		var won = Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed <= Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves;

		// All four markers start invisible, and only the ones chosen below fade in.
		GreenCheck.alpha = 0.0f;
		RedCross.alpha = 0.0f;
		TokenGreenCheck.alpha = 0.0f;
		TokenRedCross.alpha = 0.0f;

		var badge = BadgeBack.transform.Find ("Badge").GetComponent<Image>();
		badge.CrossFadeAlpha(1.0f, 0.0f, false);
		// The move marker fades in after 1 s. The token marker fades in after 1.5 s.
		MatchHelperTools.FadeInCanvasGroup(won ? GreenCheck : RedCross, 0.3f).setDelay(1.0f);
		// A badge earned on an earlier run gets a green token check but no new token, and the
		// reward icon is dimmed to half alpha.
		if (isBadgeAlreadyGotten) {
			MatchHelperTools.FadeInCanvasGroup(TokenGreenCheck, 0.3f).setDelay(1.5f);
			BadgeBack.transform.Find ("Badge").GetComponent<CanvasGroup> ().alpha = 1f;
			RewardIcon.alpha = 0.5f;
		} else if(won) {
			MatchHelperTools.FadeInCanvasGroup(TokenGreenCheck, 0.3f).setDelay(1.5f);
			LeanTween.delayedCall(1f, ()=>MusicManager.playSound("collect_item"));
			var badgeCG = BadgeBack.transform.Find ("Badge").GetComponent<CanvasGroup> ();
			badgeCG.alpha = 0f;
			MatchHelperTools.FadeInCanvasGroup(badgeCG, 0.3f).setDelay(1.5f);
			GiveReward ();
		} else {
			// On a loss, the red token cross fades in and the badge image is hidden, overriding
			// the full alpha set above.
			MatchHelperTools.FadeInCanvasGroup(TokenRedCross, 0.3f).setDelay(1.5f);
			badge.CrossFadeAlpha(0.0f, 0.0f, false);
		}

		BadgeBack.SetActive(true);

		if (Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0)
		{
			// OnWinLevel is also called on a loss, with won passed through. It is skipped when
			// RestoreLevelNumberAfterLevelList is non-zero.
			Singleton<GameManager>.Instance.Player.OnWinLevel(Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(), 
				Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars, 
				won, 
				Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
		}

		UpdateBadgePopoup();
		_canClose = false;
		// The badge reward check runs only after a win. A loss can be closed or replayed straight
		// away.
		if (won) {
			Invoke ("TryGetRewardForBadges", 1.5f);
		} else {
			_canClose = true;
			ReplayButton.SetActive(true);
			Singleton<GameManager>.Instance.Settings.Save(true);
		}

		return true;
    }

	void GiveReward ()
	{
		// Adds exactly one slot token per call, and OpenForm calls it only on a first-time win.
		Singleton<GameManager>.Instance.Player.SlotTokens++;
	}

    private void Start()
    {
		transform.localScale = Vector3.one;
        Transform FonTransfom = transform.Find("ChallengeStatisticWindowFon");

        LevelText = FonTransfom.Find("LevelText").GetComponent<Text>();
        FewestMovesText = FonTransfom.Find("FewestMovesText").GetComponent<Text>();
        FewestMovesCounterText = FonTransfom.Find("FewestMovesCounterText").GetComponent<Text>();
        MovesUsedText = FonTransfom.Find("MovesUsedText").GetComponent<Text>();
        MovesUsedCounterText = FonTransfom.Find("MovesUsedCounterText").GetComponent<Text>();
        GreenCheck = FonTransfom.Find("MovesCheck").GetComponent<CanvasGroup>();
        RedCross = FonTransfom.Find("MovesCross").GetComponent<CanvasGroup>();
        TokenGreenCheck = FonTransfom.Find("TokenCheck").GetComponent<CanvasGroup>();
        TokenRedCross = FonTransfom.Find("TokenCross").GetComponent<CanvasGroup>();
        RewardIcon = FonTransfom.Find("RewardIcon").GetComponent<CanvasGroup>();

        ReplayButton = transform.Find("ChallengeStatisticRestartButton").gameObject;
        BadgeBack = FonTransfom.Find("BadgeBack").gameObject;

        // The popup exists only while badge stages remain, and here it is enabled from the start.
        if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage)
        {
            UnityEngine.Object popupObj = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
            Transform popupParent = transform;
            _popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
            _popupTrigger.SetPopupPrefab(popupObj);
            _popupTrigger.SetParentForPopup(popupParent);
            _popupTrigger.SetTextId("badge_rules_challenge");
            _popupTrigger.enabled = true;

            UpdateBadgePopoup();
        }
        // The window starts hidden until it is opened.
        gameObject.SetActive(false);
    }

    public override void ReInit()
    {
        base.ReInit();
    }

    public void ButtonYesOnClick()
    {
        if (!_canClose)
        {
            return;
        }

        if (!Consts.SWITCH_MUSIC_IN_START)
        {
            MusicManager.PlayMapTrack();
        }

        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
    }

    public void ChallengeStatisticRestartButtonOnClick()
    {
        // The restart event is delayed by the hide tween time so that the window finishes hiding
        // first.
        Hide();
        Invoke("RestartLevel", UIConsts.HIDE_TWEEN_TIME);
    }

    private void RestartLevel()
    {
        EventData d = new EventData("OnQuickRestartLevelPressed");
        Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(d);
    }

    /// <summary>
    /// Claims at most one badge stage per call. Example: with BadgesStage 0, entry (5, 100) and
    /// Badges 6, 100 gold is added, BadgesStage becomes 1, and the completion animation shows 100
    /// after 0.5 s. With Badges 4 nothing is granted. The popup is then refreshed, settings are
    /// saved and closing is allowed.
    /// </summary>
    private void TryGetRewardForBadges()
    {
        int currentHeartsThatPlayerShouldReceive = Singleton<GameManager>.Instance.Settings.User.BadgesStage;

        if (currentHeartsThatPlayerShouldReceive >= Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count)
        {
            UpdateBadgePopoup();
            Singleton<GameManager>.Instance.Settings.Save(true);
            _canClose = true;
            return;
        }

        Vector2 currentHeartData = Singleton<GameManager>.Instance.GameData.XMLbadgesData[currentHeartsThatPlayerShouldReceive];
        int heartsNeeded = (int)currentHeartData.x;
        int goldReward = (int)currentHeartData.y;

        if (Singleton<GameManager>.Instance.Settings.User.Badges >= heartsNeeded)
        {
            LeanTween.delayedCall(0.5f, () => BadgeCompleteAnimation(goldReward));
            Singleton<GameManager>.Instance.Settings.User.AddGoldWithoutMessage(goldReward);
            Singleton<GameManager>.Instance.Settings.User.BadgesStage = currentHeartsThatPlayerShouldReceive + 1;
        }

        UpdateBadgePopoup();
        Singleton<GameManager>.Instance.Settings.Save(true);
        _canClose = true;
    }

    private void BadgeCompleteAnimation(int amount)
    {
        var start = Resources.Load("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof(GameObject)) as GameObject;
        GameObject unit_obj = Instantiate(start, transform.position, transform.rotation) as GameObject;
        unit_obj.transform.SetParent(transform, false);
        unit_obj.transform.position = BadgeBack.transform.position;
        unit_obj.GetComponent<BadgeCompleteAnimation>().PlayAnimation(amount);

        // Passes zero, because the gold was already credited by AddGoldWithoutMessage in
        // TryGetRewardForBadges.
        Singleton<GameManager>.Instance.Settings.User.AddGold(0);
    }

    private void UpdateBadgePopoup()
    {
        if (_popupTrigger == null)
        {
            return;
        }

        Transform popup = _popupTrigger.GetPopupScript().transform;
        // Badges
        popup.Find("CountText").GetComponent<Text>().text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();
        int badgesStage = Singleton<GameManager>.Instance.Settings.User.BadgesStage;
        // Past the last stage only the badge count is refreshed. The needed and reward texts are
        // left as they were.
        if (badgesStage >= Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count)
        {
            return;
        }
        // Reward
        string info_text = Localer.GetText("BadgesNeeded");
        Vector2 pair = Singleton<GameManager>.Instance.GameData.XMLbadgesData[badgesStage];
        int badgesForReward = (int)pair.x;
        int reward = (int)pair.y;
        info_text = info_text.Replace("{0}", badgesForReward.ToString());
        popup.Find("NeededText").GetComponent<Text>().text = info_text;
        popup.Find("RewardAmount").GetComponent<Text>().text = reward.ToString();
    }
}
