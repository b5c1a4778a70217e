/*
 * Fills the finish-level statistics window and sets up the badge rules popup. While BadgesStage
 * indexes a stage in the badge table, Start attaches a PopupTrigger to the badge. It then fills
 * that popup with the user's badge count and the current stage's needed count and reward. InitData
 * writes the move bonus and each done/total counter from the board data. It shows the badge front
 * only when the current level's map point asks for badges. The close button forwards the click to
 * the parent panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishLevelWindowStatistic : MonoBehaviour
{
    public Text MovesBonusText;
    public Text MovesCounterText;
    public Text TreasureChestsCounterText;
    public Text ResourceVeinsCounterText;
    public Text RocksCounterText;
    public Text GroundTilesCounterText;
    public Text CratesCounterText;
    public GameObject Badge;
    public GameObject BadgeFront;

    public PopupTrigger _popupTrigger;


    private void Start()
    {
		Object prefab = Resources.Load ("Prefabs/UI/play_window/PlayWindowBadgePopup");		
		Transform Parent = transform;
		
		// When BadgesStage is not a valid index into XMLbadgesData, no popup trigger is added.
		if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count <= Singleton<GameManager>.Instance.Settings.User.BadgesStage) 
		{
            bool show_button = true;

			if (!show_button)
			{
				Badge.GetComponent<Image>().CrossFadeAlpha(1.0f,0.0f,false);
			}
			else
			{
				
			}
		} 
		else 
		{
			_popupTrigger = Badge.AddComponent<PopupTrigger>();
			
			_popupTrigger.SetPopupPrefab(prefab);			
			_popupTrigger.SetParentForPopup(Parent);
			_popupTrigger.SetTextId("badge_rules");
			_popupTrigger.enabled = false;
			
			
			// Takes the trigger's popup. Its children are looked up by name, and a missing child
			// would throw.
			Transform popup_window =  _popupTrigger.GetPopupScript().transform;		
			
			popup_window.Find("CountText").GetComponent<Text>().text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();
			
			string needed = Localer.GetText("BadgesNeeded");
			// Each stage is a Vector2 with needed badges in x and the reward in y. An entry of
			// (10, 3) shows "10" in the needed text and "3" as the reward.
			Vector2 count = Singleton<GameManager>.Instance.GameData.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
			
			int badges_needed = (int)count.x;
			int badges_reward = (int)count.y;
			
			needed = needed.Replace("{0}", badges_needed.ToString());								
			popup_window.Find("NeededText").GetComponent<Text>().text = needed;
			
			popup_window.Find("RewardAmount").GetComponent<Text>().text = badges_reward.ToString();
			
			
            bool show_button = true;

			if (!show_button)
			{
				_popupTrigger.enabled = false;
				Badge.GetComponent<Image>().CrossFadeAlpha(1.0f,0.0f,false);
			}
			else
			{
				_popupTrigger.enabled = true;
			}
		}
    }

	public void ButtonCloseOnClick()
	{
		GameObject menuPanel = transform.parent.gameObject;
		
		// With RequireReceiver, Unity logs an error if nothing on the parent handles
		// ButtonCloseOnClick.
		menuPanel.SendMessage("ButtonCloseOnClick", null, SendMessageOptions.RequireReceiver);
	}

	public void InitData()
	{
        MatchBoardData boardData = Singleton<GameManager>.Instance.Player.MatchBoardData;
        // The bonus is MoveCount times MatchConsts.POINTS_FOR_MOVE_BONUS, so 5 moves give five
        // times that constant.
        MovesBonusText.text = string.Format(Localer.GetText("FinishMoveBonus"), boardData.MoveCount * MatchConsts.POINTS_FOR_MOVE_BONUS);
        MovesCounterText.text = boardData.MoveCount.ToString();
        TreasureChestsCounterText.text = string.Format("{0}/{1}", boardData.BadgeStatistic.TrasureChestsOpened, boardData.BadgeStatistic.TrasureChestsTotal);
        ResourceVeinsCounterText.text = string.Format("{0}/{1}", boardData.BadgeStatistic.ResourceVeinsDepleted, boardData.BadgeStatistic.ResourceVeinsTotal);
        RocksCounterText.text = string.Format("{0}/{1}", boardData.BadgeStatistic.ItemsInStonesCollected, boardData.BadgeStatistic.ItemsInStonesTotal);
        GroundTilesCounterText.text = string.Format("{0}/{1}", boardData.BadgeStatistic.GroundTilesCollected, boardData.BadgeStatistic.GroundTilesTotal);
        CratesCounterText.text = string.Format("{0}/{1}", boardData.BadgeStatistic.ClearedCrates, boardData.BadgeStatistic.TotalCrates);

        MapPointData mapPointData = null;
        bool isNeedToCompleteBadges = false;
        // Map points are keyed by the level number as a string. A level with no entry, or with
        // Badge unset, hides the badge front.
        if (Singleton<GameManager>.Instance.Player.MapPointsData.TryGetValue(Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(), out mapPointData))
        {
            isNeedToCompleteBadges = mapPointData.Badge;
        }
        if (!isNeedToCompleteBadges)
        {
            BadgeFront.SetActive(false);
        }
        else
        {
            BadgeFront.SetActive(true);
        }
	}
}
