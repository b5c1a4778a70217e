/*
 * Plays the banner shown when a level starts. It fills in the level number and area name, slides
 * the text in from the right with a fade, holds it, then slides it out to the left and destroys
 * itself. The player can skip the hold with a click once the slide-in is done. Hiding also raises
 * the power-up and animation-finished events and requests the tutorials that match the current
 * level and have not yet been shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartLevelAnim : MonoBehaviour
{
    public Text LevelNameOutlineText = null;
    public Text LevelNameText = null;
    public Text AreaNameText = null;
    public Text AreaNameOutlineText = null;
    public CanvasGroup CanvasGroup = null;
    public GameObject TextsContainer = null;

    private const float MOVE_SPEED = 0.5f;

    private bool _couldSkip = false;
    private bool _skipped = false;
    private float _moveDelta = 0.0f;

    void Start()
    {
        _skipped = false;
        // Placing the container 1.2 design widths to the right keeps it off screen before the
        // slide-in; the slide-out uses the same distance to the left.
        _moveDelta = UIConsts.DESIGN_RESOLUTION.x * 1.2f;

        CanvasGroup.alpha = 0.0f;
        TextsContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(_moveDelta, 0.0f, 0.0f);

        LevelNameText.text = string.Format("{0} {1}", Localer.GetText("level"), Singleton<GameManager>.Instance.Player.CurrentLevelNumber);
        LevelNameOutlineText.text = LevelNameText.text;

        string areaIdText = string.Empty;

        int currentLevelNum = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        
        // The area comes from the first back-data entry whose PointA to PointB range, with both
        // ends included, contains the level. With ranges 1-10 and 11-20, level 11 falls in the
        // second.
        foreach (MapLevelsBackData mapBackData in Singleton<GameManager>.Instance.GameData.XMLmapData.BacksData)
        {
            if (currentLevelNum >= mapBackData.PointA && currentLevelNum <= mapBackData.PointB)
            {
                areaIdText = mapBackData.BackId;
                break;
            }
        }

        AreaNameOutlineText.text = Localer.GetText(areaIdText);
        AreaNameText.text = AreaNameOutlineText.text;

        StartCoroutine("StartShowingSequence");
    }

    private IEnumerator StartShowingSequence()
    {
        _couldSkip = false;

        yield return new WaitForSeconds(0.2f);

        MusicManager.playSound("level_start_text_fly_in_out");

        LeanTween.moveLocal(TextsContainer, new Vector3(0.0f, 0.0f, 0.0f), MOVE_SPEED).setEase(LeanTweenType.easeOutBack);
        LeanTween.value(gameObject, 0.0f, 1.0f, 0.25f).setOnUpdate((val) =>
        {
            CanvasGroup.alpha = val;
        });

        yield return new WaitForSeconds(0.5f);

        // Skipping is allowed only after the 0.5 s slide-in; without a click the banner is held
        // for three more seconds.
        _couldSkip = true;

        yield return new WaitForSeconds(3);

        if (!_skipped)
        {
            HideAnim();
        }
    }

    /// <summary>
    /// Holding the button counts as well, and _skipped makes HideAnim run only once while it stays
    /// held.
    /// </summary>
    void Update()
    {
        // skip on click
        if (Input.GetMouseButton(0) && _couldSkip && !_skipped)
        {
            HideAnim();
        }
    }

    private void UnlockPowerUps()
    {
        // show unlocked powerups text
        EventData eventData = new EventData("OnPowerUpChangedEvent");
        // The power-up event is raised before the finished event, so listeners get the unlock
        // first.
        eventData.Data["ShowUnlockAnim"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(eventData);

        EventData newEventData = new EventData("OnStartLevelAnimationFinishedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnStartLevelAnimationFinishedEvent(newEventData);
    }

    private void HideAnim()
    {
        // UnlockPowerUps fires at 0.6 s, before the object is destroyed at 1.0 s, so both events
        // still go out. The fade-out starts 0.25 s in and ends at 0.5 s.
        Invoke("UnlockPowerUps", 0.6f);

        MusicManager.playSound("level_start_text_fly_in_out");

        LeanTween.value(gameObject, 1.0f, 0.0f, 0.25f).setOnUpdate((val) =>
        {
            CanvasGroup.alpha = val;
        }).setDelay(0.25f);
        
        LeanTween.moveLocal(TextsContainer, new Vector3(-_moveDelta, 0.0f, 0.0f), MOVE_SPEED).setEase(LeanTweenType.easeInBack);
        _couldSkip = false;
        _skipped = true;

        Destroy(gameObject, 1.0f);

        // show tutorial
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("1") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 1)
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("1", 0.5f);
        }
        else if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 3)
        {
            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("2"))
            {
                Singleton<GameManager>.Instance.ShowTutorial("2");
            }
        }
        else if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("3") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 2)
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("3", 0.5f);
        }

        // The checks below are independent of that chain and of each other, so one level can
        // request several tutorials; a cave level 5 can ask for both 13 and 21.
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("7") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 9)
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("7", 0.5f);
        }
        
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("13") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 5)
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("13", 0.5f);
        }

        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("21") && Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType == LevelType.Cave)
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("21", 0.5f);
        }

        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("27") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 7)
        {
            Singleton<GameManager>.Instance.ShowTutorial("27");
        }

    }
}
