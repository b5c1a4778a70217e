/*
 * Form that shows the leaderboard for the current level. OpenForm fills the list from the match
 * board's scores, Update refills it whenever star points change, and Show slides the panel in with
 * a tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardUIController : BaseUIController
{
    private LeaderBoardList _leaderBoard;

    private MatchBoardData _data;

    private int _points;

    public override bool OpenForm(EventData e)
    {
        // A form that is already active is not reopened. Active becomes true only half a second
        // after opening, through SetActiveUI.
        if (Active)
        {
            return false;
        }
        int currentLevelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        _data = Singleton<GameManager>.Instance.Player.MatchBoardData;
        // The third entry of StarPointsNeeded is passed to the list.
        _leaderBoard.Init(currentLevelNumber, _data.Scores.StarPointsNeeded[2], true);
        _points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
        Invoke("SetActiveUI", 0.5f);
        return true;
    }

    private void SetActiveUI()
    {
        Active = true;
    }

    private void Start()
    {
        ReInit();
        ClickOutside = true;
        _leaderBoard = base.transform.Find("LeaderBoardList").GetComponent<LeaderBoardList>();
        _leaderBoard.SetNeedRepaint();
        base.gameObject.SetActive(value: false);
    }

    private void Update()
    {
        UpdateInput();
        // Polled every frame; only a change in star points triggers Refill.
        if (_points != Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints)
        {
            _points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
            _leaderBoard.Refill(true);
        }
    }

    public override void Show()
    {
        Reset();
        Invoke("PlaySound", 0.1f);
        // Snapped to the start position first, so each opening tweens from the same place.
        base.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
        LeanTween.value(base.gameObject, UIConsts.START_POSITION, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME).setEase(UIConsts.SHOW_EASE).setDelay(UIConsts.SHOW_DELAY_TIME)
            .setOnUpdate(delegate(Vector3 val)
            {
                base.gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
            });
    }

    private void PlaySound()
    {
        MusicManager.playSound("menu_slide_in");
    }
}
