/*
 * Shows the result screen after a cave level. It fills in the level title and shows the badge,
 * fades in a check mark with a sound, records the level as won, and after a delay pays the next
 * badge-stage gold reward if the player's badge count reaches it. Start finds the child widgets,
 * attaches a badge-rules popup only while reward stages remain, and hides the window, so it must
 * run before OpenForm. The close button does nothing until TryGetRewardForBadges has run.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Statistic window UI controller.
/// </summary>
public class CaveStatisticWindowUIController : BaseUIController
{
    public GameObject BadgeBack;
    public Text LevelText;

    /// <summary>
    /// Stays null when every badge stage was already claimed at Start, so OpenForm and
    /// UpdateBadgePopoup check it before use.
    /// </summary>
    private PopupTrigger _popupTrigger;

    private CanvasGroup _check;
    /// <summary>
    /// False from OpenForm until TryGetRewardForBadges finishes, so ButtonYesOnClick cannot leave
    /// for the map before the reward is settled and saved.
    /// </summary>
    private bool _canClose;

    public override bool OpenForm(EventData e)
    {
        int currentLevelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        LevelText.text = string.Format("{0} {1}", Localer.GetText("level"), currentLevelNumber);
        BadgeBack.SetActive(true);

        if (_popupTrigger != null)
        {
            _popupTrigger.enabled = true;
        }

        // The badge image is set to full alpha here with zero fade time.
        BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(1.0f, 0.0f, false);

        // The check starts invisible and fades in over 0.3 s after a 1 s delay, timed with the
        // sound scheduled on the next line.
        _check.alpha = 0.0f;
        MatchHelperTools.FadeInCanvasGroup(_check, 0.3f).setDelay(1.0f);
        LeanTween.delayedCall(1f, () => MusicManager.playSound("collect_item"));

        // OnWinLevel is skipped when RestoreLevelNumberAfterLevelList is non-zero, and the win
        // flag passed to it is true.
        if (Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0)
        {
            Singleton<GameManager>.Instance.Player.OnWinLevel(currentLevelNumber.ToString(), Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars, true, Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
        }

        UpdateBadgePopoup();
        // Runs 1.5 s later, after the check animation. _canClose can be cleared after this line
        // because Invoke only schedules the call.
        Invoke("TryGetRewardForBadges", 1.5f);
        _canClose = false;

        return true;
    }

    private void Start()
    {
        transform.localScale = Vector3.one;

        Transform FonTransfom = transform.Find("CaveStatisticWindowFon");

        _check = FonTransfom.Find("Check").GetComponent<CanvasGroup>();
        LevelText = FonTransfom.Find("LevelText").GetComponent<Text>();
        BadgeBack = FonTransfom.Find("BadgeBack").gameObject;

        // A popup is built only while BadgesStage still indexes an entry of XMLbadgesData. Once
        // every stage is claimed there is nothing to show.
        if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage)
        {
            UnityEngine.Object popupObj = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
            Transform popupParent = transform;
            _popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
            _popupTrigger.SetPopupPrefab(popupObj);
            _popupTrigger.SetParentForPopup(popupParent);
            _popupTrigger.SetTextId("badge_rules_cave");
            _popupTrigger.enabled = false;

            UpdateBadgePopoup();
        }

        // The window starts hidden and OpenForm fills it in when it is shown.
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

    /// <summary>
    /// Claims at most one badge stage per call. Example: with BadgesStage 2, entry (10, 50) and
    /// Badges 12, 50 gold is added at once, BadgesStage becomes 3, and the animation shows 50 after
    /// 0.5 s. With Badges 9 nothing is granted. Either way the popup is refreshed, settings are
    /// saved and closing is allowed.
    /// </summary>
    private void TryGetRewardForBadges()
    {
        int currentHeartsThatPlayerShouldReceive = Singleton<GameManager>.Instance.Settings.User.BadgesStage;

        // Every stage is already claimed, so this only refreshes the popup, saves and allows
        // closing.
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

        // Passes zero, because the gold itself was already credited by AddGoldWithoutMessage in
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
        // Past the last stage only the badge count is updated. The needed and reward texts keep
        // their previous values.
        if (badgesStage >= Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count)
        {
            return;
        }
        // Reward
        string info_text = Localer.GetText("BadgesNeeded");
        Vector2 pair = Singleton<GameManager>.Instance.GameData.XMLbadgesData[badgesStage];
        int badgesForReward = (int)pair.x;
        int reward = (int)pair.y;
        // The localized text carries a {0} placeholder, which is replaced directly rather than
        // through string.Format.
        info_text = info_text.Replace("{0}", badgesForReward.ToString());
        popup.Find("NeededText").GetComponent<Text>().text = info_text;
        popup.Find("RewardAmount").GetComponent<Text>().text = reward.ToString();
    }
}
