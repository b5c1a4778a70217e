/*
 * Shows the player's lives count and, while below the maximum, a countdown to the next life,
 * granting lives when the countdown runs out. The regen clock is the user's LivesStartCounterTime
 * in ticks. Start catches up on lives earned while away. Update then calls UpdateTimer each frame,
 * and OnLivesCountChanged reacts to lives changes raised on the event bus. A feather popup toggled
 * by the plus button, and a short pop-up on each grant, are spawned as children of the dock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HeartDock : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Minutes of elapsed regen time that earn one life; both the catch-up in Start and the
    /// countdown in UpdateTimer are built on it.
    /// </summary>
    private const int MINUTES_FOR_NEW_LIFE = 30;
    private const float CHANGE_SPEED = 0.05f;
    #endregion

    #region Properties
    private Text _countText;
    private Text _descriptionText;

    public GameObject PlusButton;    
    #endregion

    #region Variables
    private LivesFeatherPopup _popupFeather;
    private GameObject _heartDockPlusPopupPrefab;
    private int _count;
    /// <summary>
    /// True while lives are below the maximum; gates the per-frame UpdateTimer call.
    /// </summary>
    private bool _needTimerUpdate;
    /// <summary>
    /// Seconds component last shown by UpdateTimer; starting at -1 guarantees the first call writes
    /// the text.
    /// </summary>
    private int _lastSeconds;
    #endregion

    #region Unity_Events

    void Awake()
    {
        _needTimerUpdate = false;
        _lastSeconds = -1;
        _heartDockPlusPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/HeartDockPlusPopup", typeof(GameObject)) as GameObject;

        // Paired with the removal in OnDestroy so the event does not keep calling a destroyed
        // dock.
        EventManager.OnLivesCountChangedEvent += OnLivesCountChanged;
    }

    void OnDestroy()
    {
        EventManager.OnLivesCountChangedEvent -= OnLivesCountChanged;
    }

    void Update()
    {
        if (_needTimerUpdate)
        {
            UpdateTimer();
        }
    }

    void OnLivesCountChanged(EventData e)
    {
        int lifeCount = Singleton<GameManager>.Instance.Settings.User.Lives;
        string sign = "+";

        // With no "sign" key the change is treated as a gain.
        if (e != null && e.Data.ContainsKey("sign"))
        {
            sign = (string)e.Data["sign"];
        }

        _needTimerUpdate = lifeCount < Consts.MAX_LIVES_COUNT;

        // Only the step from full to one below full restarts the clock at now; further losses keep
        // the countdown already running.
        if (sign == "-" && lifeCount == Consts.MAX_LIVES_COUNT - 1)
        {
            Singleton<GameManager>.Instance.Settings.User.LivesStartCounterTime = DateTime.Now.Ticks; 
        }

        PlusButton.SetActive(_needTimerUpdate);
        // SetCount writes through the text references found in Start.
        SetCount(lifeCount);
    }

    void Start()
    {
        var user = Singleton<GameManager>.Instance.Settings.User;
        _count = user.Lives;
        _countText = transform.Find("CountText").GetComponent<Text>();
        _descriptionText = transform.Find("DescriptionText").GetComponent<Text>();
        _needTimerUpdate = _count < Consts.MAX_LIVES_COUNT;

        var popupPrefab = Instantiate(Resources.Load("Prefabs/UI/match_3_main_menu/LivesFeatherPopup", typeof(GameObject)) as GameObject, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        popupPrefab.transform.SetParent(transform);
        popupPrefab.transform.localPosition = new Vector3(-20f, -100f, 0);
        popupPrefab.transform.SetAsLastSibling();

        _popupFeather = popupPrefab.GetComponent<LivesFeatherPopup>();
        _popupFeather.InitPopup();
        _popupFeather.HideForce();

        if (_needTimerUpdate)
        {
            // Catch-up for time passed while away: 75 minutes elapsed truncates to 75, and 75 / 30
            // gives 2 lives.
            TimeSpan pastTimeSpan = GetElapsedTimeForLivesCounter();
            int newLives = (int)pastTimeSpan.TotalMinutes / MINUTES_FOR_NEW_LIFE;
            if (newLives > 0)
            {
                user.Lives = Mathf.Min(Consts.MAX_LIVES_COUNT, user.Lives + newLives);
                _needTimerUpdate = user.Lives < Consts.MAX_LIVES_COUNT;

                if (_needTimerUpdate)
                {
                    // Advances the start by only the consumed periods, 60 minutes in the example,
                    // so the remaining 15 minutes of progress carry over.
                    long oldTime = newLives * MINUTES_FOR_NEW_LIFE;
                    user.LivesStartCounterTime += oldTime * TimeSpan.TicksPerMinute;
                }
                else
                {
                    PlusButton.SetActive(false);
                }
            }
        }
        else
        {
            PlusButton.SetActive(false);
        }

        SetCount(user.Lives);
    }
    #endregion

    private void SetCount(int count)
    {
        _count = count;
        _countText.text = count.ToString();
        UpdateText();
    }

    /// <summary>
    /// Full lives show the localized "Full" label; otherwise the description becomes the countdown.
    /// </summary>
    private void UpdateText()
    {
        if (_count >= Consts.MAX_LIVES_COUNT)
        {
            _descriptionText.text = Localer.GetText("Full");
        }
        else
        {
            UpdateTimer();
        }
    }

    private TimeSpan GetElapsedTimeForLivesCounter()
    {
        var ticks = DateTime.Now.Ticks - Singleton<GameManager>.Instance.Settings.User.LivesStartCounterTime;
        return new TimeSpan(ticks);
    }

    /// <summary>
    /// Remaining time is 30 minutes minus elapsed, written as mm:ss, but only when the Seconds
    /// component has changed, so the text is rebuilt about once a second rather than every frame.
    /// Example: 12:20 elapsed shows 17:40.
    /// </summary>
    private void UpdateTimer()
    {
		TimeSpan pastTimeSpan = GetElapsedTimeForLivesCounter();
        
		if (pastTimeSpan.Seconds != _lastSeconds)
		{
			_lastSeconds = pastTimeSpan.Seconds;
            TimeSpan oldTimeSpan = new TimeSpan(0, MINUTES_FOR_NEW_LIFE, 0);
            pastTimeSpan = oldTimeSpan - pastTimeSpan;
			_descriptionText.text = string.Format("{0:00}:{1:00}", pastTimeSpan.Minutes, pastTimeSpan.Seconds);

		    // Under one second left counts as done; every life earned is granted and the start
		    // time advances by the consumed periods, keeping any leftover partial period.
		    if (pastTimeSpan.TotalSeconds < 1)
		    {
		        var user = Singleton<GameManager>.Instance.Settings.User;
		        int newLives = Math.Max(1, (int)(oldTimeSpan - pastTimeSpan).TotalMinutes / MINUTES_FOR_NEW_LIFE);
		        user.Lives = Mathf.Min(Consts.MAX_LIVES_COUNT, user.Lives + newLives);
                user.LivesStartCounterTime += newLives * MINUTES_FOR_NEW_LIFE * TimeSpan.TicksPerMinute;

		        // Reruns the lives-changed handling so the plus button, the counter and whether
		        // the timer keeps running are refreshed after the grant.
		        OnLivesCountChanged(new EventData(string.Empty));
                MusicManager.playSound("rewarding_chime_2");

                var popupPrefab = Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                popupPrefab.GetComponent<HeartDockPlusPopup>().StartAnimation();
                // worldPositionStays false keeps the prefab's local layout under the dock before
                // the offset is applied.
                popupPrefab.transform.SetParent(transform, false);
                popupPrefab.transform.localPosition = new Vector3(-45f, -10f, 0f);
                popupPrefab.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Toggles the feather popup created in Start between shown and hidden.
    /// </summary>
    public void PlusButtonOnClick()
    {
        if (_popupFeather.IsShowing)
        {
            _popupFeather.HidePopup();
        }
        else
        {
            _popupFeather.ShowPopup();
        }       
    }
}
