/*
 * Shows the move-target dialog of the match-3 challenge scene and keeps its remaining-moves
 * counter current. Awake decides once whether the component is active, and only then does it
 * listen for dialog commands. Start hides the panel and fills both texts from the board's
 * fewest-moves value; a "show" command fades it in and may queue tutorials, and an "update"
 * command recomputes the counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class AmadeusChellenge : MonoBehaviour
{
	public CanvasGroup CanvasGroup;
	public Text BubbleText;
	public Text MovesText;

	/// <summary>
	/// Set once in Awake; OnDestroy checks it so it only unsubscribes what Awake subscribed.
	/// </summary>
	private bool _enabled;

	private void Awake()
	{
		_enabled = GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE;
		if (_enabled)
		{
			EventManager.OnEventToAmadeusDialog += OnEventToAmadeusDialog;
		}
	}

	private void OnDestroy()
	{
		if (_enabled)
		{
			EventManager.OnEventToAmadeusDialog -= OnEventToAmadeusDialog;
		}
	}

	private void OnEventToAmadeusDialog(EventData e)
	{
		string command = (string)e.Data["command"];
		if (command == "show")
		{
			MatchHelperTools.FadeInCanvasGroup(CanvasGroup, 0.5f);
			if (!GameManager.Instance.Settings.User.IsTutorialShowed("22") && GameManager.Instance.Player.MatchBoardData.LevelType == LevelType.Challenge)
			{
				GameManager.Instance.ShowTutorialDelayed("22", 0.5f, false);
			}
			if (!GameManager.Instance.Settings.User.IsTutorialShowed("7") && GameManager.Instance.Settings.User.CurrentLevelNumber == 9)
			{
				GameManager.Instance.ShowTutorialDelayed("7", 0.6f, false);
			}
		}
		else if (command == "update")
		{
			// Clamped at zero once the player goes past the target: 20 fewest moves and 23 used
			// give -3, shown as 0.
			int movesLeft = GameManager.Instance.Player.MatchBoardData.FewestMoves;
			movesLeft -= GameManager.Instance.Player.MatchBoardData.MovesUsed;
			movesLeft = Mathf.Max(0, movesLeft);
			MovesText.text = string.Format(Localer.GetText("AmadeusChallengeRemeining"), movesLeft);
		}
	}

	private void Start()
	{
		if (_enabled)
		{
			int movesCount = GameManager.Instance.Player.MatchBoardData.FewestMoves;
			CanvasGroup.alpha = 0;
			BubbleText.text = string.Format(Localer.GetText("AmadeusChallenge"), movesCount);
			MovesText.text = string.Format(Localer.GetText("AmadeusChallengeRemeining"), movesCount);
		}
	}

	private void Update()
	{
	
	}
}
