/*
 * Runs the end-of-level summary window. OpenForm fills the labels from the player's
 * MatchBoardData, picks the stars to show and starts the StartAnimatingStatistic coroutine. That
 * coroutine counts the collected resources up, then counts the remaining moves down to zero,
 * turning each spent move into score events. Holding the mouse button cuts the waits short: Update
 * records this in _skippedAnimation. The coroutine then shows the real badge statistics, grants
 * badge and badge-stage rewards, saves settings and finally reveals the OK button, which alone
 * lets ButtonYesOnClick leave for the map. ReInit must run first, from Start, because it looks up
 * every child object the other methods use.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class StatisticWindowUIController : BaseUIController
{
    /// <summary>
    /// Seconds the resource counters run before the moves countdown starts; WaitOrSkip can cut it
    /// short.
    /// </summary>
    private const float DELAY_TIME = 1f;
    /// <summary>
    /// Countdown seconds per remaining move; 20 moves give 2.4 s.
    /// </summary>
    private const float EXTRA_MOVE_TIME = 0.12f;
    /// <summary>
    /// Per-move time used once the normal countdown would exceed 2.5 s; 30 moves then take 1.2 s
    /// instead of 3.6 s.
    /// </summary>
    private const float MIN_EXTRA_MOVE_TIME = 0.04f;
    /// <summary>
    /// In the fast countdown, a "+" popup appears only after this many counted moves; in normal
    /// mode every move gets one.
    /// </summary>
    private const int MIN_EXTRA_MOVE_RATE = 7; //moves pequired for 2.5 time

    /// <summary>
    /// Food, wood and stone counters, filled in ReInit and indexed by casting ResourceType.
    /// </summary>
    private Text[] _resourcesCounters;

    private LeaderBoardList _leaderBoard;

    private StarsController _starsController;

    private GameObject _badge;
    private GameObject _badgeIcon;
    private Text _levelNameText;
    private Text _chestsCountText;
    private Text _veinsCountText;
    private Text _rocksCountText;
    private Text _tilesCountText;
    private Text _cratesCountText;
    private Text _movesLeftCountText;
    private GameObject _serverStatBtn;
    /// <summary>
    /// Level result snapshot taken in OpenForm and read by the coroutine and the score helpers.
    /// </summary>
    private MatchBoardData _data;

    private GameObject _okBtn;

    /// <summary>
    /// Stays set until StartAnimatingStatistic resets it, so every WaitOrSkip after a skip returns
    /// at once.
    /// </summary>
    private bool _skippedAnimation;

    private ZActionWorker _worker;


    /// <summary>
    /// Set by the moves tween's completion callback; tells the coroutine whether it must cancel the
    /// tween itself.
    /// </summary>
    private bool _movePointsAdded = false;

    public PopupTrigger _popupTrigger;

    GameObject _buttonYes;

    /// <summary>
    /// Gate for ButtonYesOnClick; it becomes true only in ShowButton.
    /// </summary>
    private bool _canClose = false;

    /// <summary>
    /// OnDestroy removes both handlers again, so the events stop calling into a destroyed window.
    /// </summary>
    protected override void Awake()
    {
        _worker = new ZActionWorker();

        EventManager.OnStatisticSendOk += OnStatisticSendOk;
        EventManager.OnStatisticSendFail += OnStatisticSendFail;
    }

    protected override void OnDestroy()
    {
        EventManager.OnStatisticSendOk -= OnStatisticSendOk;
        EventManager.OnStatisticSendFail -= OnStatisticSendFail;

    }


    /// <summary>
    /// Outcome of StatisticWindowSendServerButtonOnClick. Success only changes the label; failure
    /// also re-enables the button so the send can be retried.
    /// </summary>
    private void OnStatisticSendOk(EventData e)
    {
        _serverStatBtn.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("SendStatsOk");
    }

    private void OnStatisticSendFail(EventData e)
    {
        _serverStatBtn.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("SendStatsFail");
        _serverStatBtn.GetComponent<UIButton>().Enable();
    }
		
    public override bool OpenForm(EventData e)
    {
        _badgeIcon.SetActive(false);
        _buttonYes.SetActive(false);


        int levelNumber = GameManager.Instance.Player.CurrentLevelNumber;
        _data = GameManager.Instance.Player.MatchBoardData;


        // Seeds the moves text with the full move count; UpdateMovesCounter parses this text to
        // learn how many moves each tween step dropped.
        UpdateMovesCounterForce(_data.MoveCount);

        _levelNameText.text = Localer.GetText("LevelName") + ' ' + levelNumber;
        // Collected counts show 0 until the coroutine writes the real values after the moves
        // countdown.
        _chestsCountText.text = "0/"  + _data.BadgeStatistic.TrasureChestsTotal;
        _veinsCountText.text = "0/" + _data.BadgeStatistic.ResourceVeinsTotal;
        _rocksCountText.text = "0/" + _data.BadgeStatistic.ItemsInStonesTotal;
        _tilesCountText.text = "0/" + _data.BadgeStatistic.GroundTilesTotal;
        _cratesCountText.text = "0/" + _data.BadgeStatistic.TotalCrates;
        // Only the key's presence matters, not its value.
        bool giveMoveBonus = e.Data.ContainsKey("giveMoveBonus");


        // Activated before StartCoroutine below, because Unity cannot start a coroutine on an
        // inactive GameObject.
        gameObject.SetActive(true);

        int starsAmount = 0;

        // A badge always shows three stars; otherwise CountStars includes the move bonus that the
        // countdown has not granted yet.
        if (_data.BadgeStatistic.Badge)
        {
            starsAmount = 3;
        }
        else
        {
            starsAmount = CountStars(giveMoveBonus);
        }

        _starsController.PlayStars(starsAmount);

        // The leaderboard gets the third-star threshold, StarPointsNeeded[2].
        _leaderBoard.Init(levelNumber, _data.Scores.StarPointsNeeded[2], false);

        EventData eventData = new EventData("OnHideLevelTilesClearedNotify");
        GameManager.Instance.EventManager.CallOnHideLevelTilesClearedNotify(eventData);

        EventData eventDataInc = new EventData("OnPointsCountChangedEvent");
        GameManager.Instance.EventManager.CallOnPointsCountChangedEvent(eventDataInc);

        _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);

        StartCoroutine(StartAnimatingStatistic(giveMoveBonus));

        this._serverStatBtn.SetActive(false);

        // Closing stays blocked and the OK button hidden until ShowButton runs.
        _canClose = false;

        _okBtn.SetActive(false);

        return true;
    }

    /// <summary>
    /// Returns after delay seconds of frame time, or on the first frame that sees _skippedAnimation
    /// set.
    /// </summary>
    IEnumerator WaitOrSkip(float delay)
    {
        float timer = 0;
        while (timer < delay)
        {
            if (_skippedAnimation)
                break;


            timer += Time.deltaTime;
            yield return null;
        }
    }


    /// <summary>
    /// Returns i + 1 for the highest threshold StarPointsNeeded[i] reached by the score plus
    /// MoveCount * POINTS_FOR_MOVE_BONUS, or 0 if none is reached. For i &gt; 0 it compares the
    /// points above the previous threshold with the gap between the two, which amounts to points
    /// &gt;= StarPointsNeeded[i].
    /// </summary>
    private int CountStars(bool giveMoveBonus)
    {
        int points = _data.Scores.StarPoints + _data.MoveCount * MatchConsts.POINTS_FOR_MOVE_BONUS;
        float diff = 0;

        int localPoints = points;

        Debug.Log("-----------" + localPoints);
        // Thresholds 1000, 2000, 3000 and 2500 points: i = 2 covers 500 of 1000, so no star; i = 1
        // covers 1500 of 1000, clamped to 1, so 2 is returned.
        for (int  i = 2;  i >= 0; i--)
        {
            points = localPoints;
            if (points > 0)
            {
                if (i > 0)
                {
                    diff = GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i] -
                            GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i - 1];
                    points -= GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i - 1];
                }
                else
                {
                    diff = GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[0];
                }
            }
            // Points below the previous threshold count as no progress.
            if(points < 0)
            {
                points = 0;
            }

            float percentage = 0;
            // A zero gap leaves percentage 0, which the inversion turns into 1, so that star is
            // not returned.
            if (diff > 0)
            {
                percentage = (float)points / diff;
            }

            if (percentage > 1)
            {
                percentage = 1;
            }

            // After the inversion, 0 means the band is fully covered.
            percentage = 1 - percentage;

            if (percentage == 0)
            {
                return i + 1;
            }
        }

        return 0;
    }

    IEnumerator StartAnimatingStatistic(bool giveMoveBonus)
    {
        GameManager.Instance.Settings.UpdateHorseBeforeLevel();

        // Reset so each opening starts with an unskipped countdown.
        _movePointsAdded = false;
        _skippedAnimation = false;

        CreateCounterForResource(ResourceType.Food);
        CreateCounterForResource(ResourceType.Wood);
        CreateCounterForResource(ResourceType.Stone);

        yield return StartCoroutine(WaitOrSkip(DELAY_TIME));


    
        float atime = EXTRA_MOVE_TIME * _data.MoveCount;
        int movesToPopup = 1;


        if (atime > 2.5f)
        {
            atime = MIN_EXTRA_MOVE_TIME * _data.MoveCount;
            movesToPopup = MIN_EXTRA_MOVE_RATE;
        }

        int popupCount = 0;

        // popupCount is captured by both lambdas and shared across all updates. Completion forces
        // 0, so the last move is counted even if the final update stopped above it.
        LeanTween.value(_movesLeftCountText.gameObject, _data.MoveCount , 0, atime).setOnUpdate(
            (float val) => {
                UpdateMovesCounter((int)val, ref popupCount, movesToPopup);
            }).setOnComplete(
                () => { _movePointsAdded = true; UpdateMovesCounter(0, ref popupCount, movesToPopup); });

        yield return StartCoroutine(WaitOrSkip(atime));
        if (!_movePointsAdded)
        {
            // Cancelling with callOnComplete true runs the completion callback. The counter jumps
            // to 0 and all remaining move points are granted in one step.
            LeanTween.cancel(_movesLeftCountText.gameObject, true);
        }

        // =================
        // This code adds missing points if for some reason points calculation returned not what we expect
        // according to the rules. This should't happen in 99% cases, but just in case points should be
        // given so that player will not look a cheater
        // =================
        if (_data.BadgeStatistic.Badge && GameManager.Instance.Player.MatchBoardData.Scores.Stars < 3)
        {
            GiveArtificialPoints();
        }



        // Replaces the "0/total" placeholders set in OpenForm.
        _chestsCountText.text = _data.BadgeStatistic.TrasureChestsOpened + "/" + _data.BadgeStatistic.TrasureChestsTotal ;
        _veinsCountText.text = _data.BadgeStatistic.ResourceVeinsDepleted + "/" + _data.BadgeStatistic.ResourceVeinsTotal;
        _rocksCountText.text = _data.BadgeStatistic.ItemsInStonesCollected + "/" + _data.BadgeStatistic.ItemsInStonesTotal;
        _tilesCountText.text = _data.BadgeStatistic.GroundTilesCollected + "/" + _data.BadgeStatistic.GroundTilesTotal;
        _cratesCountText.text = _data.BadgeStatistic.ClearedCrates + "/" + _data.BadgeStatistic.TotalCrates; 
       


        // 250 points fly from the badge widget; the badge icon appears only in this case.
        if (_data.BadgeStatistic.Badge && giveMoveBonus)
        {
            GivePoints(_badge, 250);

            _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);

            _badgeIcon.SetActive(true);

            MusicManager.playSound("rewarding chime 55");
        }

  

        // The win is recorded only with the move bonus and when RestoreLevelNumberAfterLevelList
        // is 0.
        if (giveMoveBonus
            && GameManager.Instance.Player.RestoreLevelNumberAfterLevelList == 0)
        {
            GameManager.Instance.Player.OnWinLevel(GameManager.Instance.Player.CurrentLevelNumber.ToString(), GameManager.Instance.Player.MatchBoardData.Scores.Stars, _data.BadgeStatistic.Badge, GameManager.Instance.Player.MatchBoardData.Scores.StarPoints);
            
            UpdateBadgePopoup();
        }


        // WaitForSeconds, so holding the mouse button does not shorten this pause.
        yield return new WaitForSeconds(0.5f);

        // Runs before Save below, so a stage advanced here gets saved.
        TryGetRewardForBadges();


       GameManager.Instance.Settings.Save(true);

		if( MatchCheats.IsCheatEnabled )
		{
			_serverStatBtn.SetActive(true);
			
		}

        ShowButton();
    }

    /// <summary>
    /// _buttonYes and _okBtn are both the "ButtonYes" child. Its canvas group restarts at alpha 0
    /// and fades in over 0.4 s.
    /// </summary>
    private void ShowButton()
    {
        _buttonYes.SetActive(true);

        CanvasGroup canvas = _okBtn.GetComponent<CanvasGroup>();
        canvas.alpha = 0;
        MatchHelperTools.FadeInCanvasGroup(canvas , 0.4f);

        _okBtn.SetActive(true);

        _canClose = true;
    }

    /// <summary>
    /// Each XMLbadgesData entry is one stage: x is the badge count needed, y the gold reward. At
    /// most one stage advances per call. With stages (5, 100) and (10, 250), stage 0 and 12 badges,
    /// 100 gold is added and the stage becomes 1. Past the last stage only the popup is refreshed.
    /// </summary>
    private void TryGetRewardForBadges()
    {
        int stage = GameManager.Instance.Settings.User.BadgesStage;
        if (stage >= GameManager.Instance.GameData.XMLbadgesData.Count)
        {
            UpdateBadgePopoup();
            return;
        }

        Vector2 badges = GameManager.Instance.GameData.XMLbadgesData[stage];

        int neededAmount = (int)badges.x;
        int goldReward = (int)badges.y;
        // if enougth badges , get reward
        if(GameManager.Instance.Settings.User.Badges >= neededAmount)
        {
            // Gold and stage change at once; only the animation waits half a second.
            LeanTween.delayedCall(0.5f, () => { BadgeCompleteAnimation(goldReward); });
            GameManager.Instance.Settings.User.AddGoldWithoutMessage(goldReward);
            GameManager.Instance.Settings.User.BadgesStage = stage + 1;
        }
        UpdateBadgePopoup();

		if( MatchCheats.IsCheatEnabled )
		{
			_serverStatBtn.GetComponent<Button>().interactable = true;
		}

    }

    /// <summary>
    /// Instantiated under the window with local transform values, then placed 0.2 world units above
    /// the badge icon.
    /// </summary>
    private void BadgeCompleteAnimation(int amount)
    {
        GameObject animObj = Resources.Load("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof(GameObject)) as GameObject;
        GameObject badgeAnimObj = Instantiate(animObj, transform.position, transform.rotation) as GameObject;
        badgeAnimObj.transform.SetParent(transform, false);
        badgeAnimObj.transform.position = _badgeIcon.transform.position + new Vector3(0, 0.2f, 0);
        badgeAnimObj.GetComponent<BadgeCompleteAnimation>().PlayAnimation(amount);
        GameManager.Instance.Settings.User.AddGold(0);
    }


    /// <summary>
    /// Counts from 0 to the resources gained this level (collected minus start) over one second.
    /// The cast must match the slots filled in ReInit: Food 0, Wood 1, Stone 2. The tick sound
    /// plays only when the shown integer changes.
    /// </summary>
    private void CreateCounterForResource(ResourceType res)
    {
        LeanTween.value(_resourcesCounters[(int)res].gameObject, 0, _data.CollectedResources[res] - _data.StartResources[res], 1f)
           .setOnUpdate(
            (float val) => {
                string str = _resourcesCounters[(int)res].text;
                string newStr = ((int)val).ToString();
                if(str != newStr)
                {
                    _resourcesCounters[(int)res].text = newStr; 
                    MusicManager.playSingleSound("level_summary_counting");
                }
            });
    }

    /// <summary>
    /// Turns the centred, y-up anchoredPosition into top-left-origin design coordinates. With an
    /// 800 by 600 design size, anchored (100, 50) becomes (500, 250). This assumes the widget is
    /// anchored at the centre.
    /// </summary>
    private void GivePoints(GameObject gameObject, int points)
    {
        EventData eventData = new EventData("OnAddScorePoints");

        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();


        eventData.Data["x"] = (int)(rectTransform.anchoredPosition.x + UIConsts.DESIGN_RESOLUTION.x / 2); // BE CAREFUL!!!
        eventData.Data["y"] = (int)(UIConsts.DESIGN_RESOLUTION.y / 2 - rectTransform.anchoredPosition.y);
        eventData.Data["points"] = points;

        GameManager.Instance.EventManager.CallOnAddScorePoints(eventData);
      
    }


    /// <summary>
    /// Tops the score up to the third-star threshold plus a random 0 to 49 (int Random.Range
    /// excludes the maximum), granted without animation.
    /// </summary>
    private void GiveArtificialPoints()
    {
        Debug.Log("Added artificially " + (GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[2] - _data.Scores.StarPoints) + UnityEngine.Random.Range(0, 50) + " points");
        int points = GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[2] - _data.Scores.StarPoints + UnityEngine.Random.Range(0, 50);

        EventData eventData = new EventData("OnAddScorePoints");

        eventData.Data["dontneedanim"] = true; // BE CAREFUL!!!
        eventData.Data["x"] = 0; // BE CAREFUL!!!
        eventData.Data["y"] = 0; // BE CAREFUL!!!
        eventData.Data["points"] = points;

        GameManager.Instance.EventManager.CallOnAddScorePoints(eventData);
    }

    /// <summary>
    /// The only ReInit call here; afterwards the window stays hidden until OpenForm activates it.
    /// </summary>
    void Start()
    {
        ReInit();

        gameObject.SetActive(false);
    }



    /// <summary>
    /// A held left button marks the summary skipped from any frame until the next
    /// StartAnimatingStatistic.
    /// </summary>
    void Update()
    {
        _worker.UpdateActions(Time.deltaTime);

        if (!_skippedAnimation)
        {
           if (Input.GetMouseButton(0))
           {
                _skippedAnimation = true;
           }
        }
    }

    /// <summary>
    /// Ignored until ShowButton has run. The map track starts here only when
    /// Consts.SWITCH_MUSIC_IN_START is false.
    /// </summary>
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
        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
    }

    /// <summary>
    /// Disabled at once against repeated posts; the answer arrives through OnStatisticSendOk or
    /// OnStatisticSendFail.
    /// </summary>
    public void StatisticWindowSendServerButtonOnClick()
    {
        _serverStatBtn.GetComponent<UIButton>().Disable();

        MatchBoardData data = GameManager.Instance.Player.MatchBoardData;
        GameManager.Instance.ServerStatistic.SetSessionData("scores", data.Scores.StarPoints.ToString());
        GameManager.Instance.ServerStatistic.PostSessionToServer();
    }

    /// <summary>
    /// Every child is looked up by name, so renaming one in the prefab leaves null fields for
    /// OpenForm and the coroutine.
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();

        _serverStatBtn = transform.Find("StatisticWindowSendServerButton").gameObject;
        _okBtn = transform.Find("ButtonYes").gameObject;

        _serverStatBtn.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("SendStats");


        _badge = transform.Find("StatisticWindowBadge").gameObject;

        _badgeIcon = _badge.transform.Find("Badge").gameObject;

        Transform statisticInner = transform.Find("StatisticWindowInnerData");

        _levelNameText = statisticInner.Find("LevelNameText").GetComponent<Text>();
        _chestsCountText = statisticInner.Find("ChestsCountText").GetComponent<Text>();
        _veinsCountText = statisticInner.Find("VeinsCountText").GetComponent<Text>();
        _rocksCountText = statisticInner.Find("RocksCountText").GetComponent<Text>();
        _tilesCountText = statisticInner.Find("TilesCountText").GetComponent<Text>();
        _cratesCountText = statisticInner.Find("CratesCountText").GetComponent<Text>();

        statisticInner.Find("MovesLeftText").GetComponent<Text>().text = Localer.GetText("MovesLeft");
        _movesLeftCountText = statisticInner.Find("MovesLeftCountText").GetComponent<Text>();


        _starsController = transform.Find("StatisticWindowStars").gameObject.GetComponent<StarsController>();

        UnityEngine.Object popTrigger = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
        var parrent = transform;

        _popupTrigger = _badge.AddComponent<PopupTrigger>();

        _popupTrigger.SetPopupPrefab(popTrigger);
        _popupTrigger.SetParentForPopup(parrent);
        _popupTrigger.SetTextId("badge_rules");

        _popupTrigger.enabled = true;


        // Must follow the trigger setup, because UpdateBadgePopoup reads _popupTrigger.
        UpdateBadgePopoup();

        _resourcesCounters = new Text[3];
        _resourcesCounters[0] = statisticInner.Find("FoodCounter").GetComponent<Text>();
        _resourcesCounters[1] = statisticInner.Find("WoodCounter").GetComponent<Text>();
        _resourcesCounters[2] = statisticInner.Find("StoneCounter").GetComponent<Text>();

        _resourcesCounters[0].text = "0";
        _resourcesCounters[1].text = "0";
        _resourcesCounters[2].text = "0";

        _leaderBoard = transform.Find("LeaderBoardList").GetComponent<LeaderBoardList>();

        _buttonYes = transform.Find("ButtonYes").gameObject;


    }


    private void ReinitTabsDescription()
    {
         
    }

    /// <summary>
    /// Fills the popup for the current stage: the badge count, the needed amount put in place of
    /// {0}, and the gold reward. Once every stage is done, the popup is hidden and its trigger
    /// disabled.
    /// </summary>
    private void UpdateBadgePopoup()
    {

        if (GameManager.Instance.GameData.XMLbadgesData.Count <= GameManager.Instance.Settings.User.BadgesStage)
        {
            _popupTrigger.GetPopupScript().HidePopup();
            _popupTrigger.enabled = false;
            return;
        }
        Transform popup = _popupTrigger.GetPopupScript().transform;

        popup.Find("CountText").GetComponent<Text>().text = GameManager.Instance.Settings.User.Badges.ToString();

        string localMessage = Localer.GetText("BadgesNeeded");

        Vector2 badges = GameManager.Instance.GameData.XMLbadgesData[GameManager.Instance.Settings.User.BadgesStage];

        int neededAmount = (int)badges.x;
        int goldReward = (int)badges.y;
        localMessage = localMessage.Replace("{0}" , neededAmount.ToString() );
        popup.Find("NeededText").GetComponent<Text>().text = localMessage;
        popup.Find("RewardAmount").GetComponent<Text>().text = goldReward.ToString();
    }


    /// <summary>
    /// Sets only the text, with no sound, points or events.
    /// </summary>
    private void UpdateMovesCounterForce(int counter)
    {
        string newMessage = counter.ToString();
          _movesLeftCountText.text = newMessage;
    }

    /// <summary>
    /// Compares with the text shown. The drop dif may span several moves per frame and grants dif *
    /// POINTS_FOR_MOVE_BONUS. popupCount collects dropped moves; reaching movesToPopup sends the
    /// points with a "+" popup and subtracts movesToPopup. With movesToPopup 7, drops of 3, 3 and 2
    /// make 3, 6 and 8, so only the third drop pops up, leaving 1.
    /// </summary>
    private void UpdateMovesCounter(int counter, ref int popupCount, int movesToPopup)
    {
        string newMessage = counter.ToString();
        string str = _movesLeftCountText.text;

        if (str != newMessage)
        {
            _movesLeftCountText.text = newMessage;
            MusicManager.playSingleSound("level_summary_counting");

            // int.Parse needs the current text to be an integer, which OpenForm ensures.
            int dif = int.Parse(str) - counter;
            popupCount += dif;

            if (popupCount >= movesToPopup)
            {
                AddScorePoints(dif * MatchConsts.POINTS_FOR_MOVE_BONUS, false);
                popupCount -= movesToPopup;

            }
            else
            {
                AddScorePoints(dif * MatchConsts.POINTS_FOR_MOVE_BONUS, true);
            }


            EventData eventData2 = new EventData("OnChangeMovesEvent");
            eventData2.Data["textonly"] = true;
            eventData2.Data["count"] = newMessage;
            GameManager.Instance.EventManager.CallOnChangeMovesEvent(eventData2);
        }
    }


    public void AddScorePoints(int points, bool dontNeedAnim)
    {
        Vector3 pos = _movesLeftCountText.transform.position;

        pos = ConvertPositionFromLocalToScreenSpace(pos);


        EventData eventData = new EventData("OnAddScorePoints");
        eventData.Data["x"] = (int)pos.x; // BE CAREFUL!!!
        eventData.Data["y"] = (int)pos.y; // BE CAREFUL!!!
        eventData.Data["points"] = points; 
        eventData.Data["useOffset"] = false;
        // The popup shows the bonus for one move even when points covers several.
        if (!dontNeedAnim)
            eventData.Data["popuptext"] = "+" + MatchConsts.POINTS_FOR_MOVE_BONUS;
        else
            eventData.Data["dontneedanim"] = true;

        GameManager.Instance.EventManager.CallOnAddScorePoints(eventData);

        _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);

    }

    /// <summary>
    /// Scales world units by 100 and moves the origin to the design resolution's top-left. With 800
    /// by 600, (1, 1.5) gives (500, 150). Mathf.Abs folds y back instead of letting it go negative.
    /// </summary>
    public Vector3 ConvertPositionFromLocalToScreenSpace(Vector3 localPos)
    {
        Vector3 screenPos = localPos * 100;
        screenPos.x += UIConsts.DESIGN_RESOLUTION.x / 2;
        screenPos.y = Mathf.Abs(-UIConsts.DESIGN_RESOLUTION.y / 2 + screenPos.y );

        return screenPos;
    }
}
