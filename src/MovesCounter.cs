/*
 * Shows the remaining moves during a match and the breakdown of starting plus extra moves, with an
 * icon and colours chosen by level type and horse state. StartInit fills the breakdown.
 * OnChangeMovesEvent animates the counter toward the board's move count through UpdateCount, which
 * also arms a blink-and-shake warning for the last ten moves that Update plays each frame.
 * Hovering fades a details popup in and out, and morningstar events cross-fade the move counter
 * with a morningstar counter.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MovesCounter : MonoBehaviour
{
    /// <summary>
    /// Counts from 1 up to this value trigger the warning shake.
    /// </summary>
    private const int MIN_MOVES_TO_START_SHAKE = 10;
    private const float MAX_SHAKE_STRENGTH = 3f;
    private const float CHANGE_SPEED = 0.005f;
    private const float SHOW_HIDE_SPEED = 0.2f;
    private const float MORNING_CHANGE_SPEED = 0.2f;

    public GameObject PlusPowerUpPrefab;
    public Text CounterText;
    
    public Text MovesText;
    public GameObject BackImage;

    private int _currentCount;
    private EventTrigger _eventTrigger;
    private GameObject _popup;
    private GameObject _textLabel;
    private GameObject _morningstarIcon;
    private GameObject _morningstarCounter;
    protected bool _isOver;
    public Text Moves;
    public Text PlusMoves;
    public Text TotalMoves;
    public Image Icon;
    public List<Sprite> HorseSprites;
    public Sprite OilCanSprite;
    public GameObject Line;
    public Color NormalColor;
    public Color GoodColor;
    public Color MalnColor;
    public Color NeutralColor;
    public Color HealthyColor;
    public Color DyingColor;
    public Color BadColor;

    /// <summary>
    /// Set by UpdateCount; drives the blink timer and the shake in Update.
    /// </summary>
    private bool _updateBlinkShake;
    private float _blickTimer;
    private float _shakeStrength;
    private Vector3 _startShakePos;
    /// <summary>
    /// Runs the spline moves added by OnChangeMovesEvent; advanced each frame in Update.
    /// </summary>
    private ZActionWorker _actionWorker;

    void Start()
    {
        _actionWorker = new ZActionWorker();
        // Rest position that the shake offsets are measured from.
        _startShakePos = BackImage.transform.localPosition;
        _blickTimer = 0f;
        _updateBlinkShake = false;
       

        _morningstarIcon = HelperFunctions.GetChildGameObject(gameObject, "MorningstarIcon");
        _morningstarCounter = HelperFunctions.GetChildGameObject(gameObject, "MorningstarCounter");

        _textLabel = HelperFunctions.GetChildGameObject(gameObject, "TextLabel");
        _popup = HelperFunctions.GetChildGameObject(gameObject, "PopUp");

        var movesText = _textLabel.GetComponent<Text>();
        movesText.text = Localer.GetText("moves");

        // The popup starts invisible and, with blocksRaycasts off, does not intercept pointer
        // input; the hover handlers later tween this alpha.
        _popup.AddComponent<CanvasGroup>();
        _popup.GetComponent<CanvasGroup>().alpha = 0.0f;
        _popup.GetComponent<CanvasGroup>().blocksRaycasts = false;

        // Hover events come from this added EventTrigger, not from an existing one.
        _eventTrigger = gameObject.AddComponent<EventTrigger>();
        if (_eventTrigger.triggers == null)
        {
            _eventTrigger.triggers = new List<EventTrigger.Entry>();
        }

        AddEventTrigger(OnPointerEnter, EventTriggerType.PointerEnter);
        AddEventTrigger(OnPointerExit, EventTriggerType.PointerExit);
    }

    private void OnPowerUpUsedEvent(EventData e)
    {
        GameData.PowerUpType type = (GameData.PowerUpType)(int)e.Data["type"];

        if (type == GameData.PowerUpType.Boots)
        {
        }
    }

    private void PlayPopupAddEffect()
    {
        // Called by name through Invoke from OnChangeMovesEvent. Shows a "+20" label that drifts
        // to the buy-effect offset over 1 second, fades in over 0.2 seconds, fades out from 0.75
        // seconds, and is destroyed at 1.1 seconds.
        GameObject plusShuffle = Instantiate(PlusPowerUpPrefab, transform.position, transform.rotation) as GameObject;
        plusShuffle.transform.Find("Text").GetComponent<Text>().text = "+20";
        plusShuffle.transform.SetParent(transform, false);
        GameObject textShuffle = plusShuffle.transform.Find("Text").gameObject;

        Vector3 endPosition = PowerupBuyWindowUIController.BUY_POWERUP_EFFECT_DISTANCE;
        LeanTween.moveLocal(plusShuffle, endPosition, (1.0f)).setEase(LeanTweenType.easeOutQuad);
        LeanTween.textAlpha(textShuffle.GetComponent<RectTransform>(), 1f, 0.2f);
        LeanTween.textAlpha(textShuffle.GetComponent<RectTransform>(), 0f, 0.2f).setDelay(0.75f);

        Destroy(plusShuffle, 1.1f);
    }

    /// <summary>
    /// Wraps a parameterless action in a listener that ignores the event data, so plain methods can
    /// serve as pointer callbacks.
    /// </summary>
    private void AddEventTrigger(UnityAction action, EventTriggerType triggerType)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        trigger.AddListener((eventData) => action());
        var entry = new EventTrigger.Entry
        {
            callback = trigger,
            eventID = triggerType
        };
        _eventTrigger.triggers.Add(entry);
    }

    void OnPointerEnter()
    {
        if (_popup == null) return;

        _popup.transform.SetAsLastSibling();
        // Cancelling first stops a running fade in the other direction from fighting this one.
        LeanTween.cancel(_popup);
        // Duration scales with the distance left, keeping the speed constant: from alpha 0.4 the
        // fade takes 0.2 × 0.6 = 0.12 seconds.
        LeanTween.value(_popup, _popup.GetComponent<CanvasGroup>().alpha, 1f, SHOW_HIDE_SPEED * (1 - _popup.GetComponent<CanvasGroup>().alpha))
            .setOnUpdate((float val) => { _popup.GetComponent<CanvasGroup>().alpha = val; });
        _isOver = true;
    }

    void OnPointerExit()
    {
        if (_popup == null) return;

        LeanTween.cancel(_popup);
        // Fade-out time is proportional to the current alpha, so a half-shown popup hides in 0.1
        // seconds.
        LeanTween.value(_popup, _popup.GetComponent<CanvasGroup>().alpha, 0f, SHOW_HIDE_SPEED * _popup.GetComponent<CanvasGroup>().alpha)
            .setOnUpdate((float val) => { _popup.GetComponent<CanvasGroup>().alpha = val; });
        _isOver = false;
    }

    /// <summary>
    /// Expects "start_moves", "extra_moves", "horse_state" and "level_type" as ints. Example: 20
    /// start and 5 extra give 25 total and 25 left; with "loaded_extramoves" 3 and "loaded_moves"
    /// 12, the total becomes 23 and 12 are left.
    /// </summary>
    public void StartInit(EventData e)
    {
        int startMoves = (int)e.Data["start_moves"];
        int extraMoves = (int)e.Data["extra_moves"];
        int total = startMoves + extraMoves;
        int leftMoves = total;
        if (e.Data.ContainsKey("loaded_extramoves"))
        {
            extraMoves = (int)e.Data["loaded_extramoves"];
            leftMoves = (int)e.Data["loaded_moves"];
            total = startMoves + extraMoves;
        }
        var hs = (GameData.HorseState)(int)e.Data["horse_state"];
        LevelType type = (LevelType)(int)e.Data["level_type"];

        Moves.gameObject.SetActive(true);
        PlusMoves.gameObject.SetActive(true);
        TotalMoves.gameObject.SetActive(true);
        Icon.gameObject.SetActive(true);
        Line.gameObject.SetActive(true);

        // Cave levels use the oil can. Normal levels use the horse only when a horse type is set.
        // Other level types keep the current sprite and colours.
        if (type == LevelType.Cave)
        {
            Icon.sprite = OilCanSprite;
			Icon.SetNativeSize();
			Icon.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);

            ColorizeOilCan(extraMoves);
        }
        else if (type == LevelType.Normal)
        {
            if (Singleton<GameManager>.Instance.Settings.User.HorseType >= 0)
            {
                // HorseType indexes HorseSprites directly, so it must be below the list's count.
                Icon.sprite = HorseSprites[Singleton<GameManager>.Instance.Settings.User.HorseType];
				Icon.SetNativeSize();
				// The negative x scale mirrors the horse sprite.
				Icon.transform.localScale = new Vector3(-0.18f, 0.18f, 1.0f);
                ColorizeHorse(extraMoves, hs);
            }
            else
            {
                ColorizeOilCan(extraMoves);
            }
        }

        Moves.text = startMoves.ToString() + " " + Localer.GetText("Moves");
        TotalMoves.text = total.ToString() + " " + Localer.GetText("Moves");
        UpdateCount(leftMoves);
    }

    /// <summary>
    /// Positive extra moves show "+n" in the good colour, negative ones their own minus sign in the
    /// bad colour, and zero shows "+0" in the neutral colour; the total label takes the same
    /// colour.
    /// </summary>
    private void ColorizeOilCan(int extraMoves)
    {
        if (extraMoves > 0)
        {
            PlusMoves.text = "+" + extraMoves.ToString();
            PlusMoves.color = GoodColor;
            TotalMoves.color = GoodColor;
        }
        else if (extraMoves < 0)
        {
            PlusMoves.text = extraMoves.ToString(); ;
            PlusMoves.color = BadColor;
            TotalMoves.color = BadColor;
        }
        else
        {
            PlusMoves.text = "+" + extraMoves.ToString();
            PlusMoves.color = NeutralColor;
            TotalMoves.color = NeutralColor;
        }
    }

    private void ColorizeHorse(int extraMoves, GameData.HorseState hs)
    {

        if (extraMoves > 0)
        {
            PlusMoves.text = "+" + extraMoves.ToString();
        }
        else if (extraMoves < 0)
        {
            PlusMoves.text = extraMoves.ToString(); ;
        }
        else
        {
            PlusMoves.text = "+" + extraMoves.ToString();
        }

        // Colour follows horse state; any state other than Healthy, Normal or Malnourished falls
        // to the dying colour.
        if (hs == GameData.HorseState.Healthy)
        {
            TotalMoves.color = HealthyColor;
            PlusMoves.color = HealthyColor;
        }
        else if (hs == GameData.HorseState.Normal)
        {
            TotalMoves.color = NormalColor;
            PlusMoves.color = NormalColor;
        }
        else if (hs == GameData.HorseState.Malnourished)
        {
            TotalMoves.color = MalnColor;
            PlusMoves.color = MalnColor;
        }
        else
        {
            TotalMoves.color = DyingColor;
            PlusMoves.color = DyingColor;
        }
    }

    private void OnChangeMovesEvent(EventData e)
    {
        // Text-only updates write the given string and skip the count animation and the warning
        // logic.
        if (e.Data.ContainsKey("textonly"))
        {
            CounterText.text = (string)e.Data["count"];
            return;
        }

        if (e.Data.ContainsKey("UsePowerUpEffect"))
        {
			// Boots effect: a trail spawns 170 units below the counter and follows the
			// "chip_get_2" spline to the counter over 0.5 seconds. The "+20" popup starts as it
			// arrives.
			GameObject bootsTrailEff = MatchAnimFabrik.InstantiateBoardEffect("BootsTrail_particle", gameObject);

            Vector3 localPos = bootsTrailEff.transform.localPosition;
            localPos.y -= 170f;
            bootsTrailEff.transform.localPosition = localPos;

            var splineArray = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", 2)];
            MoveSplineAction moveAction = new MoveSplineAction(bootsTrailEff, splineArray, localPos, Vector3.zero, 0.5f);
            _actionWorker.AddParalelAction(moveAction);

            Destroy(bootsTrailEff, 2.5f);
            Invoke("PlayPopupAddEffect", 0.5f);
        }

        int totalMoves = Singleton<GameManager>.Instance.Player.MatchBoardData.MoveCount;
        LeanTween.cancel(CounterText.gameObject);
        // Counts from the shown value to the board's move count at 0.005 seconds per move, so 30
        // to 10 takes 0.1 seconds; each step feeds the truncated value to UpdateCount.
        LeanTween.value(CounterText.gameObject, (float)_currentCount, (float)totalMoves, CHANGE_SPEED * Mathf.Abs(totalMoves - _currentCount)).setOnUpdate((float val) => { UpdateCount((int)val); });
    }

    private void UpdateCount(int count)
    {
        if (CounterText != null)
        {
            CounterText.text = count.ToString();
            _currentCount = count;
            // Strength grows as moves run out: 10 moves give (11 - 10) × 0.3 = 0.3, and 1 move
            // gives 3. Zero, or more than ten moves, stops the warning.
            if (count <= MIN_MOVES_TO_START_SHAKE && count > 0)
            {
                _updateBlinkShake = true;
                _shakeStrength = ((float)(11 - count) * 0.3f);
            }
            else
            {
                _updateBlinkShake = false;
            }
        }
    }

    void Update()
    {
        _actionWorker.UpdateActions(Time.deltaTime);

        if (_updateBlinkShake)
        {
            // Every 2 seconds the labels flash white to red and back, 0.4 seconds each way.
            _blickTimer += Time.deltaTime;
            if (_blickTimer >= 2f)
            {
                LeanTween.value(gameObject, Color.white, Color.red, 0.4f).setOnUpdateColor((Color val) =>
                {
                    MovesText.color = val;
                    CounterText.color = val;
                }).setOnComplete(() =>
                {
                    LeanTween.value(gameObject, Color.red, Color.white, 0.4f).setOnUpdateColor((Color val) =>
                    {
                        MovesText.color = val;
                        CounterText.color = val;
                    });
                });
                _blickTimer = 0f;
            }
            // The shake moves x only leftward, in [-strength, 0], and y both ways; z stays 0.
            BackImage.transform.localPosition = _startShakePos + new Vector3(UnityEngine.Random.Range(-_shakeStrength, 0), UnityEngine.Random.Range(-_shakeStrength, _shakeStrength));

        }
    }

    private void FadeToGameObject(GameObject obj, float toAlpha)
    {
        // Only Graphic components on the object itself are faded, not its children. The start
        // alpha comes from the first one and is applied to all. With none, nothing happens.
        Component[] tmp = obj.GetComponents(typeof(Graphic));

        if (tmp.Length > 0)
        {
            Graphic graph = tmp[0] as Graphic;
            float originAlpha = graph.color.a;
            LeanTween.value(obj, originAlpha, toAlpha, 0.2f).setOnUpdate((float val) =>
            {
                foreach (Component com in tmp)
                {
                    Graphic gr = com as Graphic;
                    Color newCol = gr.color;
                    newCol.a = val;
                    gr.color = newCol;
                }
            });
        }
    }

    /// <summary>
    /// Cross-fades the move counter and its label out and the morningstar icon and counter in; the
    /// hide handler reverses it.
    /// </summary>
    private void OnMorningstarCounterShowEvent(EventData e)
    {
        FadeToGameObject(CounterText.gameObject, 0f);
        FadeToGameObject(_textLabel, 0f);
        FadeToGameObject(_morningstarCounter, 1f);
        FadeToGameObject(_morningstarIcon, 1f);
    }

    private void OnMorningstarCounterHideEvent(EventData e)
    {
        FadeToGameObject(CounterText.gameObject, 1f);
        FadeToGameObject(_textLabel, 1f);
        FadeToGameObject(_morningstarCounter, 0f);
        FadeToGameObject(_morningstarIcon, 0f);
    }

    private void OnMorningstarCounterUpdateEvent(EventData e)
    {
        // Writes the "count" value through ToString, so any value type is shown.
        _morningstarCounter.GetComponent<Text>().text = e.Data["count"].ToString();
    }

    private void OnOpenFormNeededEvent(EventData e)
    {
    }

    /// <summary>
    /// Subscriptions live between OnEnable and OnDisable, so a disabled counter ignores all of
    /// these events.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnChangeMovesEvent += OnChangeMovesEvent;
        EventManager.OnPowerUpUsedEvent += OnPowerUpUsedEvent;
        EventManager.OnMorningstarCounterShowEvent += OnMorningstarCounterShowEvent;
        EventManager.OnMorningstarCounterHideEvent += OnMorningstarCounterHideEvent;
        EventManager.OnMorningstarCounterUpdateEvent += OnMorningstarCounterUpdateEvent;
        EventManager.OnOpenFormNeededEvent += OnOpenFormNeededEvent;
    }

    void OnDisable()
    {
        EventManager.OnChangeMovesEvent -= OnChangeMovesEvent;
        EventManager.OnPowerUpUsedEvent -= OnPowerUpUsedEvent;
        EventManager.OnMorningstarCounterShowEvent -= OnMorningstarCounterShowEvent;
        EventManager.OnMorningstarCounterHideEvent -= OnMorningstarCounterHideEvent;
        EventManager.OnMorningstarCounterUpdateEvent -= OnMorningstarCounterUpdateEvent;
        EventManager.OnOpenFormNeededEvent -= OnOpenFormNeededEvent;
    }
}
