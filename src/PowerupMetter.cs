/*
 * Drives a fill meter that tracks the player's blue potion progress up to MAX_FILLER_VALUE and,
 * once full, trades the meter for a button that grants a free power-up. Collected-resource events
 * of type 3 start a LeanTween from the shown value to the new one, and each tween frame goes
 * through SetPointsForce into UpdateMask, which resizes the mask and moves the line. UpdateMask is
 * also where a full meter plays a chime, hides the popup, swaps the meter for the button and may
 * start tutorial "9" with its arrow. When the power-up is granted, the meter is reset to zero and
 * slid back into view. A ZActionWorker, ticked every frame, moves the flying resource effects
 * along splines toward this object.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared meter capacity: UpdateMask treats any value at or above it as a full meter.
/// </summary>
public class PowerupMetter : MonoBehaviour
{
    public static int MAX_FILLER_VALUE = 500;

    public Image BottleIcon;

    public GameObject Grey;
    public GameObject Line;
    public GameObject Mask;

    public GameObject Meter;
    public GameObject Button;

    public Button ButtonComponent;

    public float GreyHeight;

    /// <summary>
    /// Seconds of tween per point of change in SetPoints.
    /// </summary>
    private const float CHANGE_SPEED = 0.05f;
    /// <summary>
    /// Upper bound on a single SetPoints tween duration in seconds.
    /// </summary>
    private const float MAX_TIME = 1.0f;

    private const float METER_HIDE_Y_POS = -100.0f;
    private const float BUTTON_HIDE_X_POS = 200.0f;

    private GameObject _resourceEffect;

    /// <summary>
    /// Target value of the running tween.
    /// </summary>
    private int _count;
    /// <summary>
    /// Value the meter currently shows, updated on each tween frame.
    /// </summary>
    private int _currentCount;

    private ZActionWorker _worker;
    private GameObject _popupObject;

    private CanvasGroup _arrow;
    /// <summary>
    /// Arrow tutorial state: 0 means no arrow, 1 means the arrow is shown and awaits a click, and 2
    /// means the arrow was clicked and is fading out.
    /// </summary>
    private int _tutor9state = 0;

    void Awake()
    {
        EventManager.OnOpenFormNeededEvent += OnOpenFormNeededEvent;

        EventManager.OnResourceCollectedEvent += OnResourceCollected;
        EventManager.OnAddPowerUpFromMeterEvent += OnAddPowerUpFromMeterEvent;

        EventManager.OnShowAddResourceEffect += OnShowAddResourceEffect;

        BottleIcon.sprite = MatchAnimFabrik.GetChipSprite(4);
        BottleIcon.SetNativeSize();

        _worker = new ZActionWorker();

        // Pushes the button 200 units left of its scene position so it starts out of view until
        // UpdateMask slides it to 0.
        RectTransform b = Button.GetComponent<RectTransform>();
        b.anchoredPosition3D = b.anchoredPosition3D - new Vector3(BUTTON_HIDE_X_POS, 0.0f, 0.0f);

        _resourceEffect = Resources.Load("Prefabs/Effects/ResourcesEffect4", typeof(GameObject)) as GameObject;
    }

    void Update()
    {
        // Advances the spline moves queued by OnShowAddResourceEffect.
        _worker.UpdateActions(Time.deltaTime);
    }

    void OnDestroy()
    {
        // Removes every handler added in Awake so a destroyed meter no longer receives events.
        EventManager.OnShowAddResourceEffect -= OnShowAddResourceEffect;

        EventManager.OnOpenFormNeededEvent -= OnOpenFormNeededEvent;
        EventManager.OnResourceCollectedEvent -= OnResourceCollected;
        EventManager.OnAddPowerUpFromMeterEvent -= OnAddPowerUpFromMeterEvent;
    }

    void OnOpenFormNeededEvent(EventData e)
    {
        int formID = (int)e.Data["form"];
        if (formID == 8)
        {
            // Only form id 8 disables the button, and nothing in this class turns it back on.
            ButtonComponent.interactable = false;
        }
    }

    void OnAddPowerUpFromMeterEvent(EventData e)
    {
        // Granting the power-up ends a running arrow tutorial, whether the arrow is still shown or
        // already fading.
        if (_tutor9state > 0)
        {
            _tutor9state = 0;
            Singleton<GameManager>.Instance.HideTutorial();
        }
        MusicManager.playSound("rewarding chime 28");

        GameData.PowerUpType type = (GameData.PowerUpType)(int)e.Data["type"];
        // Slides the button back out and the meter back in, the reverse of the moves in
        // UpdateMask.
        LeanTween.moveLocalX(Button, -BUTTON_HIDE_X_POS, 0.5f);
        LeanTween.moveLocalY(Meter, 0.0f, 0.5f);

        AddPowerup(type);

        Singleton<GameManager>.Instance.Player.BluePotionsMeter = 0;
        // Starting the countdown tween at MAX_FILLER_VALUE - 1 keeps every frame below full, so
        // UpdateMask never re-runs its full-meter branch while draining. Its duration is 0.05 *
        // 499 = 24.95 s, which is capped to 1.0 s.
        _currentCount = MAX_FILLER_VALUE - 1;
        SetPoints(0);

        // Reactivated here because UpdateMask deactivated it when the meter filled.
        _popupObject.SetActive(true);
    }

    private void AddPowerup(GameData.PowerUpType type)
    {
        // Bumps the stored count for this power-up type, then broadcasts the change so listeners
        // can refresh.
        Singleton<GameManager>.Instance.Player.PowerUpCounter[type]++;

        EventData eventData = new EventData("OnPowerUpChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(eventData);
    }

    void OnShowAddResourceEffect(EventData e)
    {
        int type = (int)e.Data["type"];

        // Only type 4 is handled here.
        if (type != 4)
            return;

        Vector3 startScreenPoint = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0.0f);
        Vector3 endUIPoint = this.transform.position + new Vector3(0.0f, 0.0f, 0.0f);

        startScreenPoint = TransformPositionFromScreenToLocalUI(startScreenPoint);

        GameObject effectObj = Instantiate(_resourceEffect, Vector3.zero, Quaternion.identity) as GameObject;
        effectObj.transform.SetParent(this.transform, false);
        effectObj.transform.localPosition = startScreenPoint;

        // Random.Range with int bounds excludes the upper bound, so one of the splines chip_get_1,
        // chip_get_2 or chip_get_3 is picked.
        List<Vector3> p = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", Random.Range(1, 4))];

        MoveSplineAction a = new MoveSplineAction(effectObj, p, startScreenPoint, endUIPoint, 1.0f);
        _worker.AddParalelAction(a);

        // The object is destroyed after 1.5 s, which outlives the 1.0 s spline move.
        Destroy(effectObj, 1.5f);
    }

    /// <summary>
    /// Maps an event position to this object's local UI space. With a design resolution W by H and
    /// this local position (lx, ly), a point (x, y) becomes (x - lx - W/2, H/2 - y - ly), so y
    /// grows downward in the input.
    /// </summary>
    Vector3 TransformPositionFromScreenToLocalUI(Vector3 startPos)
    {
        startPos.y *= -1.0f;
        startPos += this.transform.localPosition * -1.0f;
        startPos.x -= UIConsts.DESIGN_RESOLUTION.x / 2.0f;
        startPos.y += UIConsts.DESIGN_RESOLUTION.y / 2.0f;

        return startPos;

    }

    void OnResourceCollected(EventData e)
    {
        if (e.Data.ContainsKey("type"))
        {
            int type = (int)e.Data["type"];
            if (type == 3)
            {
                int count = (int)e.Data["amount"];
                // The amount is passed as the new absolute target, not added to it, and nothing is
                // taken once the shown value has reached the maximum.
                if (_currentCount < MAX_FILLER_VALUE)
                {
                    SetPoints(count);
                }
            }
        }
    }

    void Start()
    {
        _popupObject = transform.Find("PopupObject").gameObject;
        // Without any unlocked power-up, the meter stops listening for collections and disables
        // itself, which also stops Update from ticking the worker.
        if (!MatchHelperTools.IsAnyPowerupUnlocked())
        {
            EventManager.OnResourceCollectedEvent -= OnResourceCollected;
            this.enabled = false;
            _popupObject.SetActive(false);
        }
        else
        {
            // Loads the saved meter value, then creates the tutorial arrow hidden and fully
            // transparent for ShowArrow to fade in.
            SetPosesUpdated();
            GameObject arrow = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/UI/match_3_main_menu/FreePowerupArrowNew", this.gameObject);
            arrow.name = "arrow_tutor_B";
            arrow.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            _arrow = arrow.GetComponent<CanvasGroup>();
            _arrow.alpha = 0;
            arrow.SetActive(false);
            _tutor9state = 0;
        }
    }

    void SetPosesUpdated()
    {
        // Snaps the display to zero first, so the saved value animates up from empty.
        ResetScores();
        SetPoints(Singleton<GameManager>.Instance.Player.BluePotionsMeter);
    }

    void ResetScores()
    {
        _count = 0;
        SetPointsForce(_count);
    }

    void SetPointsForce(int points)
    {
        // Keeps the old value so UpdateMask can tell a rising fill from a falling one.
        int oldPoints = _currentCount;
        _currentCount = points;
        UpdateMask(points, oldPoints);
    }

    void SetPoints(int count)
    {
        _count = count;
        GameObject containerObj = this.gameObject;

        // Cancelling the tween on this object lets a new target restart from the value currently
        // shown instead of racing the old tween.
        LeanTween.cancel(containerObj);
        // The duration grows with distance: a change of 10 points takes 0.5 s, while 40 points
        // would take 2.0 s and is capped to 1.0 s.
        var time = CHANGE_SPEED * Mathf.Abs(_count - _currentCount); ;
        if (time > MAX_TIME)
        {
            time = MAX_TIME;
        }

        LeanTween.value(containerObj, _currentCount, _count, time).setOnUpdate((float val) =>
        {
            // Each frame truncates the tweened float to an int before it is shown.
            SetPointsForce((int)val);
        }
        );
    }

    void UpdateMask(int points, int oldPoints)
    {
        float maxPoints = MAX_FILLER_VALUE;
        if (points < 0)
        {
            points = 0;
        }
        // Fill ratio: 250 of 500 gives 0.5.
        float rel = points / maxPoints;
        if (rel >= 1)
        {
            // The chime plays only when the value rose into the full range, not on a redraw at an
            // equal or lower value.
            if (points > oldPoints)
            {
                MusicManager.playSound("rewarding chime 31");
            }

            GameObject popup = transform.Find("PopupObject").gameObject;
            PopupTrigger trigger = popup.GetComponent<PopupTrigger>();
            trigger.GetPopupScript().HidePopup();

            _popupObject.SetActive(false);

            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("9"))
            {
                // When tutorials are turned off in settings, tutorial 9 is marked as shown without
                // being displayed. Otherwise it is shown together with the arrow.
                if (!Singleton<GameManager>.Instance.Settings.User.Tutorials)
                {
                    Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("9");
                }
                else
                {
                    Singleton<GameManager>.Instance.ShowTutorial("9", false);
                    ShowArrow();
                }
            }

            // Clamped so an overfilled meter draws exactly full.
            rel = 1;

            LeanTween.moveLocalX(Button, 0.0f, 0.5f);
            LeanTween.moveLocalY(Meter, METER_HIDE_Y_POS, 0.5f);
        }

        // The mask shrinks as the meter fills. With GreyHeight 200 and rel 0.5, the mask height is
        // 100 and the line sits at 0.5*200 - 100 - 3 = -3.
        float height = GreyHeight * (1.0f - rel);
        Mask.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

        Vector3 linePos = Line.transform.localPosition;
        linePos.y = rel * GreyHeight - GreyHeight / 2 - 3.0f;
        Line.transform.localPosition = linePos;
    }

    public void OnFreePowerUpButtonClicked()
    {
        // While the arrow fades out after a tutorial click, further clicks are ignored.
        if (_tutor9state == 2)
            return;
        MusicManager.playSound("button_click");

        EventData eventData = new EventData("OnFreePowerUpClickedEvent");
        if (_tutor9state == 1)
        {
            HideArrow();
            // Tags the event so listeners know the click came from the arrow tutorial.
            eventData.Data["tutor9"] = true;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent(eventData);
    }

    void ShowArrow()
    {
        GameObject obj = _arrow.gameObject;
        _arrow.transform.localPosition = new Vector3(70.0f, -15.0f, 0.0f);
        obj.SetActive(true);
        // Stops any fade still running on the arrow before the fade-in starts.
        LeanTween.cancel(obj);
        MatchHelperTools.FadeInCanvasGroup(_arrow, 0.25f);
        _tutor9state = 1;
    }

    void HideArrow()
    {
        _tutor9state = 2;

        GameObject obj = _arrow.gameObject;
        // Makes sure the object is active so the fade-out can play, then deactivates it when the
        // fade completes.
        obj.SetActive(true);
        LeanTween.cancel(obj);
        MatchHelperTools.FadeOutCanvasGroup(_arrow, 0.25f).setOnComplete(() =>
        {
            _arrow.gameObject.SetActive(false);
        });
    }
}
