/*
 * Runs the six-row leaderboard for one level, mixing fake players with local profiles. Fake
 * players score a fixed percentage of the level's maximum. Refill builds and trims the list for a
 * static view; RefillDynamic rebuilds it untrimmed during play and animates rows to their new
 * places. Both sort by points and then let MovePlayerUp rank the player above ties. Init must run
 * first, since it creates the row objects and the list used by both refills, the scroll handler
 * and the score event.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class LeaderBoardList : MonoBehaviour
{
    /// <summary>
    /// Rows sit at START_X and step down by ITEMS_DY from START_Y, so row i is at Y = 68 - 50i and
    /// row 5 is at -182. DYNAMIC_CHANGE_SPEED is the row animation speed in local units per second.
    /// </summary>
    const int LIST_SIZE = 6;
    const float START_X = 148;
    const float START_Y = 68;
    const float ITEMS_DY = 50;
    const float DYNAMIC_CHANGE_SPEED = 150;
    const float DYNAMIC_CHANGE_DX = 50;

    public GameObject ScrollObject;
    Scrollbar _scroll;
    List<PlayListItem> _scrollItems;

    List<LeaderboardData> _leaders;

	/// <summary>
	/// Holds the UniqueId of the player's entry from the latest refill. It is used to choose
	/// substitute fake avatars and to scroll to the player.
	/// </summary>
	int _currentUserId = 0;

    int _level;
    int _maxScores;

	/// <summary>
	/// Once SetNeedRepaint sets this, every later highlight update repaints row text white.
	/// </summary>
	bool _needRepaint = false;

    /// <summary>
    /// Holds the player's index in _leaders as found by MovePlayerUp. RefillDynamic compares the
    /// old and new values to decide whether to animate.
    /// </summary>
    int _playersPlace = 0;
    /// <summary>
    /// True while a row tween started by ChangePositionsDynamic is running.
    /// </summary>
    bool _inDynamicChange = false;
    /// <summary>
    /// Records a place change that arrived during a tween, so it can be replayed when the tween
    /// ends.
    /// </summary>
    bool _needDynamicChange = false;

    void Start()
    {
    }

    /// <summary>
    /// Subscribing in Awake and unsubscribing in OnDestroy keeps the event from calling a destroyed
    /// list.
    /// </summary>
    void Awake()
    {
        EventManager.OnScoreTextUpdatedEvent += UpdateUserLeaderBoard;
    }

    void OnDestroy()
    {
        EventManager.OnScoreTextUpdatedEvent -= UpdateUserLeaderBoard;
    }

    public void Init(int level, int maxScores, bool online = false)
    {
        _level = level;
        _maxScores = maxScores;
        // A null _leaders marks the first call. Only then are the scroll listener added and the
        // six rows created; later calls reuse them.
        if (_leaders == null)
        {
            _scroll = ScrollObject.GetComponent<Scrollbar>();
            _scroll.onValueChanged.AddListener(OnScrollValueChanged);
        
            _scrollItems = new List<PlayListItem>();
            var playListItem = Resources.Load("Prefabs/UI/play_window/PlayListItem");
            for (int i = 0; i < 6; i++)
            {
                GameObject item = (GameObject)Instantiate(playListItem);
                item.transform.SetParent(transform);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = new Vector3(START_X, START_Y - ITEMS_DY * i, 0.1f);
                item.name = "Item_" + i;
                _scrollItems.Add(item.GetComponent<PlayListItem>());
            }

            _leaders = new List<LeaderboardData>();
        }

        Refill(online);
    }

    public void Refill(bool online = false)
    {
        UserData currentUser = GameManager.Instance.Settings.User;
        _leaders.Clear();
        int id = 0;
        int userAvatarId = currentUser.AvatarId;
        // Fake entry i gets UniqueId i and points from the level's percentage row, indexed from
        // level 1. For example, 40 percent of 3000 gives 1200, truncated toward zero.
        for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
        {
            var leaderData = new LeaderboardData();
            leaderData.Name = Localer.GetText("FakePlayer_" + i);
            leaderData.UniqueId = id;
            leaderData.IsPlayer = false;
            leaderData.Place = 0;
            leaderData.Points = (int)(GameManager.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _maxScores / 100f);
            // A fake whose index equals the user's AvatarId gets a substitute avatar. An even
            // index gets 6; an odd index gets 5 or 7, chosen by the parity of _currentUserId from
            // the previous refill.
            if (id == userAvatarId)
            {
                if (id % 2 == 0)
                {
                    leaderData.AvatarId = 6;
                }
                else
                {
                    if (_currentUserId % 2 == 0)
                    {
                        leaderData.AvatarId = 5;
                    }
                    else
                    {
                        leaderData.AvatarId = 7;
                        
                    }
                }
            }
            else
            {
                leaderData.AvatarId = id;
            }
            _leaders.Add(leaderData);
            id++;
        }

        string playerName = currentUser.Name;
        var data = new LeaderboardData();
        // One entry object is refilled for each profile. Profile UniqueIds continue after the
        // fakes, and only added entries advance id.
        foreach (var kvp in GameManager.Instance.Settings.Users)
        {
            data.Name = kvp.Key;
            data.UniqueId = id;
            data.Points = 0;
            data.Place = 0;
            data.AvatarId = GameManager.Instance.Settings.Users[data.Name].AvatarId;
            string lvl = _level.ToString();
            if (kvp.Value.MapPointsData.ContainsKey(lvl))
            {
                data.Points = kvp.Value.MapPointsData[lvl].MaxPoints;
            }
            // The current user is always listed. In online mode the user's points are raised to
            // the current match's StarPoints when those are higher. Other profiles appear only
            // with points above zero for this level.
            if (data.Name == playerName)
            {
				_currentUserId = data.UniqueId;
                data.IsPlayer = true;

                if(online)
                {
                    var score = GameManager.Instance.Player.MatchBoardData.Scores.StarPoints;
                    if (score > data.Points)
                    {
                        data.Points = score;
                    }
                }
				
                _leaders.Add(data);
                id++;
            }
            else
            {
                if (data.Points > 0)
                {
                    data.IsPlayer = false;
                    _leaders.Add(data);
                    id++;
                }
            }

        }

        // Sorts by points, highest first. Tied entries have no fixed order, which MovePlayerUp
        // corrects for the player.
        _leaders.Sort(SortByPoints);

        MovePlayerUp();
        
        SetCurrentItemNormStart();
    }

    public void RefillDynamic()
    {
        int oldPlace = _playersPlace;

        UserData currentUser = GameManager.Instance.Settings.User;
        _leaders.Clear();
        int id = 0;
        int userAvatarId = currentUser.AvatarId;
        for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
        {
            var leaderData = new LeaderboardData();
            leaderData.Name = Localer.GetText("FakePlayer_" + i);
            leaderData.UniqueId = id;
            leaderData.IsPlayer = false;
            leaderData.Place = 0;
            leaderData.Points = (int)(GameManager.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _maxScores / 100f);
            if (id == userAvatarId)
            {
                if (id % 2 == 0)
                {
                    leaderData.AvatarId = 6;
                }
                else
                {
                    if (_currentUserId % 2 == 0)
                    {
                        leaderData.AvatarId = 5;
                    }
                    else
                    {
                        leaderData.AvatarId = 7;
                        
                    }
                }
            }
            else
            {
                leaderData.AvatarId = id;
            }
            _leaders.Add(leaderData);
            id++;
        }

        string playerName = currentUser.Name;
        var data = new LeaderboardData();
        foreach (var kvp in GameManager.Instance.Settings.Users)
        {
            data.Name = kvp.Key;
            data.UniqueId = id;
            data.Points = 0;
            data.Place = 0;
            data.AvatarId = GameManager.Instance.Settings.Users[data.Name].AvatarId;
            string lvl = _level.ToString();
            if (kvp.Value.MapPointsData.ContainsKey(lvl))
            {
                data.Points = kvp.Value.MapPointsData[lvl].MaxPoints;
            }
            if (data.Name == playerName)
            {
                _currentUserId = data.UniqueId;
                data.IsPlayer = true;

                // Unlike Refill, this always merges in the live match score.
                var score = GameManager.Instance.Player.MatchBoardData.Scores.StarPoints;
                if (score > data.Points)
                {
                    data.Points = score;
                }
                
                _leaders.Add(data);
                id++;
            }
            else
            {
                if (data.Points > 0)
                {
                    data.IsPlayer = false;
                    _leaders.Add(data);
                    id++;
                }
            }
            
        }

        _leaders.Sort(SortByPoints);

        // The list stays untrimmed and the rows are not rebuilt. Each existing row finds its entry
        // by UniqueId and updates its place and points. The player's row is moved last among
        // siblings so it draws above the rows it passes.
        MovePlayerUp(false);

        for (int i = 0; i < _scrollItems.Count; i++)
        {
            _scrollItems[i].InitItemDynamic(_leaders);

            if (_scrollItems[i].IsUser())
            {
                _scrollItems[i].transform.SetAsLastSibling();
            }
        }


        // Rows animate only when the player's index has changed.
        if (oldPlace != _playersPlace)
        {
            TryChangePositionsDynamic();
        }
    }

    /// <summary>
    /// Merges animation requests: while a tween runs, only the flag is set, and
    /// ContinueChangePositionsDynamic replays the request afterwards.
    /// </summary>
    void TryChangePositionsDynamic()
    {
        _needDynamicChange = true;

        if (!_inDynamicChange)
        {
            ChangePositionsDynamic();
        }
    }

    void ContinueChangePositionsDynamic()
    {
        _inDynamicChange = false;

        if (_needDynamicChange)
        {
            ChangePositionsDynamic();
        }
    }

    public void ChangePositionsDynamic()
    {
        _needDynamicChange = false;
        _inDynamicChange = false;

        // count ends as the index of the last row before the first inactive one, scanning from row
        // 1. With all six rows active it stays 5.
        int count = 5;

        for (int i = 1; i < _scrollItems.Count; i++)
        {
            if(!_scrollItems[i].gameObject.activeSelf)
            {
                count = i - 1;
                break;
            }
        }

        // Inactive rows are set aside so that only active rows are sorted by place. The inactive
        // rows are then appended after them.
        var buffer = new List<PlayListItem>();
        for (int i = 5; i > count; i--)
        {
            buffer.Add(_scrollItems[i]);
            _scrollItems.RemoveAt(i);
        }

        _scrollItems.Sort(SortByPlace);

        for (int i = 0; i < buffer.Count; i++)
        {
            _scrollItems.Add(buffer[i]);
        }

        buffer.Clear();

        float item_change_time_delay = 0;

        // Each active row whose Y differs from its slot is tweened there at DYNAMIC_CHANGE_SPEED.
        // A two-row move of 100 units takes 100 / 150, about 0.67 s. Cancelling first stops any
        // tween still running from an earlier pass.
        for (int i = 0; i <= count; i++)
        {
            GameObject item = _scrollItems[i].gameObject;
            float start_y = START_Y - ITEMS_DY * i;
             item.name = "Item_" + i;
            if (start_y != item.transform.localPosition.y)
            {
                float item_change_time = Mathf.Abs(start_y - item.transform.localPosition.y) / DYNAMIC_CHANGE_SPEED;
                _inDynamicChange = true;
                LeanTween.cancel(item);
                LeanTween.moveLocalY(item, start_y, item_change_time).setEase(LeanTweenType.easeInOutSine);
                item_change_time_delay = Mathf.Max(item_change_time_delay, item_change_time);
            }
        }

        if (_inDynamicChange)
        {
            // The follow-up runs just after the longest tween. Invoke calls it by method name, so
            // renaming ContinueChangePositionsDynamic breaks it.
            Invoke("ContinueChangePositionsDynamic", item_change_time_delay + 0.01f);
        }

    }

    /// <summary>
    /// First finds the player's index. The player is then swapped upward past entries whose points
    /// are less than or equal to theirs, which after the descending sort are ties, so the player
    /// ranks first among equals.
    /// </summary>
    void MovePlayerUp(bool remove_middle = true)
    {
        _playersPlace = 0;

        for (int i = 0; i < _leaders.Count; i++)
        {
            if(_leaders[i].IsPlayer)
            {
                _playersPlace = i;
                break;
            }
        }

        for (int i = _playersPlace - 1; i >= 0; i--)
        {
            if (_leaders[i].Points <= _leaders[i + 1].Points)
            {
                var trans = _leaders[i];
                _leaders[i] = _leaders[i + 1];
                _leaders[i + 1] = trans;
            }
            else
            {
                break;
            }
        }

        // Places are written before trimming, so kept entries show their rank in the full list.
        for (int i = 0; i < _leaders.Count; i++)
        {
            var data = _leaders[i];
            data.Place = i + 1;
            _leaders[i] = data;
        }

        if(remove_middle)
        {
            // Keeps the top four entries and those from _playersPlace - 1 onward. For example,
            // with _playersPlace 9, indexes 4 to 7 are removed and old indexes 8 and 9 become 4
            // and 5. The list is then cut to six.
            if (_playersPlace > 5)
            {
                _leaders.RemoveRange(4, _playersPlace - 5);
            }

            if (_leaders.Count > 6)
            {
                _leaders.RemoveRange(6, _leaders.Count - 6);
            }
        }
    }

    static int SortByPoints(LeaderboardData o1, LeaderboardData o2)
    {
        // The comparison is negated so the highest points sort first.
        return o1.Points.CompareTo(o2.Points) * -1;
    }

    static int SortByPlace(PlayListItem o1, PlayListItem o2)
    {
        return o1.GetPlace().CompareTo(o2.GetPlace());
    }

    /// <summary>
    /// The scrollbar stays hidden in both cases. With seven or more entries its value is still set,
    /// so the visible window starts near the player.
    /// </summary>
    void SetCurrentItemNormStart()
    {
        if (_leaders.Count < 7)
        {
            _scroll.value = 0;
            _scroll.gameObject.SetActive(false);
        }
        else
        {
            _scroll.gameObject.SetActive(false);
            _scroll.value = ItemNumberToNorm(_currentUserId);
        }

        UpdateScrollList();
    }

    /// <summary>
    /// Shows six consecutive entries starting at the index for the current scroll value, and hides
    /// rows past the end. The displayed place comes from each entry's Place, not from the id + 1
    /// passed in.
    /// </summary>
    void UpdateScrollList()
    {
        int id = NormToItemNumber(_scroll.value);
        for (int i = 0; i < LIST_SIZE; i++)
        {
            if (id < _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(true);
                _scrollItems[i].InitItem(_leaders[id], id + 1);
            }
            else
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            id++;
        }
        SelectItem();
    }
    
	void SelectItem()
	{
		for(int i = 0; i < LIST_SIZE; i++)
			_scrollItems[i].UpdateHighlight(GameManager.Instance.Settings.User.Lives, _needRepaint);
	}

    void OnScrollValueChanged(float value)
    {
        int id = NormToItemNumber(_scroll.value);
        for (int i = 0; i < LIST_SIZE; i++)
        {
            if (id < _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(true);
                _scrollItems[i].InitItem(_leaders[id], id + 1);
            }
            else
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            id++;
        }
		SelectItem();
    }

    int NormToItemNumber(float norm)
    {
        if (norm == 0)
            return 0;
        int listCount = _leaders.Count;
        // One scroll step is 1 / (count - 6 + 0.5). With 10 entries that is 1/4.5, so a value of
        // 0.5 starts at entry 2 (0.5 × 4.5 = 2.25, truncated).
        float itemNorm = 1f / (listCount - LIST_SIZE + 0.5f);
        return (int)(norm / itemNorm);
    }

    /// <summary>
    /// Finds the entry whose UniqueId is itemId, using index 0 if there is none. Indexes under six
    /// need no scroll. Otherwise the start is pulled back so the window does not run past the end.
    /// For example, with 10 entries and the player at index 8, offset is 2, the start becomes 4,
    /// and the value is 4 / 4.5, about 0.89.
    /// </summary>
    float ItemNumberToNorm(int itemId)
    {
        int itemNumber = 0;
        for (int i = 0; i < _leaders.Count; i++)
        {
            if (_leaders[i].UniqueId == itemId)
            {
                itemNumber = i;
                break;
            }
        }

        int listCount = _leaders.Count;
        if (itemNumber < LIST_SIZE)
            return 0;

        int offset = listCount - itemNumber;
        if(offset < LIST_SIZE)
        {
            itemNumber -= LIST_SIZE - offset;
        }

        float itemNorm = 1f / (listCount - LIST_SIZE + 0.5f);
        return itemNumber * itemNorm;
    }

	public void SetNeedRepaint()
	{
		_needRepaint = true;
	}

    /// <summary>
    /// Creates a map point entry for the current level if none exists. It stores the points and
    /// refills only when they beat the stored best, so equal or lower scores cause no refill.
    /// </summary>
    public void UpdateUserLeaderBoard(int points)
    {
        string level = GameManager.Instance.Player.CurrentLevelNumber.ToString();
        if (!GameManager.Instance.Player.MapPointsData.ContainsKey(level))
        {
            MapPointData mapPointData = new MapPointData();
            mapPointData.Id = level;
            mapPointData.Stars = 0;
            mapPointData.State = (int)GameData.MapPointState.Open;
            mapPointData.AnimationShowed = false;
            GameManager.Instance.Player.MapPointsData.Add(level, mapPointData);
        }
        if (points > GameManager.Instance.Player.MapPointsData[level].MaxPoints)
        {
            GameManager.Instance.Player.MapPointsData[level].MaxPoints = points;
            RefillDynamic();
        }
    }

    /// <summary>
    /// Does nothing until Init has created the rows. It expects an int under "points" in the event
    /// data. Each row applies the value only if it is the user's row and the value is higher.
    /// </summary>
    void UpdateUserLeaderBoard(EventData e)
    {
        if (_scrollItems != null)
        {
            int points = (int)e.Data["points"];
            for(int i = 0; i < _scrollItems.Count; i++)
            {
                _scrollItems[i].SetPointsTextForce(points);
            }
        }
    }
}
