/*
 * Shows the horse's portrait, its localized state label and a state button, and hosts a feather
 * popup. Start finds the Base images and spawns the popup as a child. If no horse type is set
 * (HorseType below zero), it hides the panel; otherwise it draws the current state at once. After
 * that, global events drive it: a state change cross-fades to the new sprite, a feather-popup
 * event with state 1 shows the popup, and a horse-added event fades the panel in and subscribes
 * the state and feather handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HorseAvatarDock : MonoBehaviour 
{
	public GameObject HorseFeatherPopupPrefab;

	public List<Sprite> HealthySprites;
	public List<Sprite> NormalSprites;
	public List<Sprite> MalnourishedSprites;
	public List<Sprite> DyingSprites;

	private HorseFeatherPopup _popupFeather;

	GameData.HorseState _prevState;

	Image _imagePrev;
	Image _imageCurrent;
	Transform _base;

	public Color HealthyColor;
	public Color NormalColor;
	public Color MalnourishedColor;
	public Color DyingColor;

	public Text NameText;
	public Text StateText;

	/// <summary>
	/// One object per horse state, indexed by the state's integer value; UpdateOverSprite activates
	/// only the matching one.
	/// </summary>
	public List<GameObject> Buttons;

	private void Awake()
	{
		EventManager.OnHorseStateChangedEvent += OnHorseStateChange;
		EventManager.OnHorseFeatherPopupEvent += OnHorseFeatherPopup;
		EventManager.OnHorseAddedEvent += OnHorseAdded;
	}

	private void OnDestroy()
	{
		EventManager.OnHorseStateChangedEvent -= OnHorseStateChange;
		EventManager.OnHorseFeatherPopupEvent -= OnHorseFeatherPopup;
		EventManager.OnHorseAddedEvent -= OnHorseAdded;
	}

	protected void Start () 
	{
		_base = transform.Find("Base");

		_imagePrev = _base.Find("ImagePrev").GetComponent<Image>();
		_imageCurrent = _base.Find("ImageCurrent").GetComponent<Image>();

		NameText.text = Singleton<GameManager>.Instance.Settings.User.HorseName;

		GameObject obj = Instantiate(HorseFeatherPopupPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		obj.transform.SetParent(transform);
		obj.transform.localPosition = new Vector3(-100, -100.0f, 0);
		obj.transform.SetAsLastSibling();

		_popupFeather = obj.GetComponent<HorseFeatherPopup>();
		_popupFeather.InitPopup();
		// The popup starts hidden with raycasts blocked, so it stays out of the way until a
		// feather event shows it.
		_popupFeather.HideForce();

		if(Singleton<GameManager>.Instance.Settings.User.HorseType < 0)
		{
			HideMeterForce();
			NameText.text = string.Empty;
			
			// Calling OnDestroy here only drops all three event subscriptions. Just the
			// horse-added handler is restored, so a horseless dock ignores state and feather
			// events until ShowMeter subscribes them again.
			OnDestroy();

			EventManager.OnHorseAddedEvent += OnHorseAdded;
		}
		else
		{
			SetHorseStateForce(Singleton<GameManager>.Instance.Settings.User.HorseCurrentState);
		}
	}

	public void OnHorseFeatherPopup(EventData e) 
	{
		// Only state 1 acts; HorseFeatherPopup.HidePopup raises this event with -1, which is
		// ignored here.
		int state = (int)e.Data["state"];

		if(state == 1)
		{
			_popupFeather.ShowPopup();
		}
		else 
		{
		}
	}

	public void OnHorseAdded(EventData e) 
	{
		ShowMeter();
	}

	public void OnHorseStateChange(EventData e)
	{
		SetHorseState(Singleton<GameManager>.Instance.Settings.User.HorseCurrentState);
	}

	/// <summary>
	/// Any state other than Healthy, Dying or Malnourished falls through to the Normal text and
	/// color.
	/// </summary>
	private void UpdateHorseStateForTexts(GameData.HorseState state) 
	{
		if(state == GameData.HorseState.Healthy) 
		{
			StateText.text = Localer.GetText("Healthy");
			StateText.color = HealthyColor;
		}
		else if(state == GameData.HorseState.Dying) 
		{
			StateText.text = Localer.GetText("Dying");
			StateText.color = DyingColor;
		}
		else if(state == GameData.HorseState.Malnourished) 
		{
			StateText.text = Localer.GetText("Malnourished");
			StateText.color = MalnourishedColor;
		}
		else 
		{
			StateText.text = Localer.GetText("Normal");
			StateText.color = NormalColor;
		}
	}

	private void SetHorseStateForce(GameData.HorseState state) 
	{
		// A duration of 0 applies the alphas immediately, so only the current image is visible and
		// there is no transition.
		_imagePrev.CrossFadeAlpha(0.0f, 0, false);
		_imageCurrent.CrossFadeAlpha(1.0f, 0, false);

		_imageCurrent.sprite = GetSpriteByType(state);
		UpdateHorseStateForTexts(state);
		UpdateOverSprite(state);
	}

	private Sprite GetSpriteByType(GameData.HorseState state) 
	{
		// HorseType indexes all four sprite lists, so each list needs an entry per horse type; a
		// state not matched above gets the dying sprite.
		int horseType = Singleton<GameManager>.Instance.Settings.User.HorseType;
		if(state == GameData.HorseState.Healthy) 
		{
			return HealthySprites[horseType];
		}
		else if(state == GameData.HorseState.Normal) 
		{
			return NormalSprites[horseType];
		}
		else if(state == GameData.HorseState.Malnourished) 
		{
			return MalnourishedSprites[horseType];
		}
		return DyingSprites[horseType];
	}

	private void SetHorseState(GameData.HorseState state) 
	{
		_imagePrev.sprite = _imageCurrent.sprite;
		_imageCurrent.sprite = GetSpriteByType(state);

		// Previous is snapped to opaque and current to transparent, then both fade the other way
		// over 0.2 seconds, so every change starts from the old sprite fully shown.
		_imagePrev.CrossFadeAlpha(1.0f, 0, false);
		_imageCurrent.CrossFadeAlpha(0.0f, 0, false);

		_imagePrev.CrossFadeAlpha(0.0f, 0.2f, false);
		_imageCurrent.CrossFadeAlpha(1.0f, 0.2f, false);

		UpdateHorseStateForTexts(state);
		UpdateOverSprite(state);
	}

	private void ShowMeter()
	{
		LeanTween.cancel(_base.gameObject);
		// Cancelling first stops any earlier tween on Base; the fade then runs from the present
		// alpha to 1 over 0.3 seconds.
		LeanTween.value(_base.gameObject, _base.gameObject.GetComponent<CanvasGroup>().alpha, 1, 0.3f)
		.setOnUpdate((float val)=> {
			_base.gameObject.GetComponent<CanvasGroup>().alpha = val;
		});

		NameText.text = Singleton<GameManager>.Instance.Settings.User.HorseName;
		SetHorseStateForce(Singleton<GameManager>.Instance.Settings.User.HorseCurrentState);

		// If the horse existed at Start, these handlers are already subscribed, so they are
		// removed first to keep a single subscription each.
		EventManager.OnHorseStateChangedEvent -= OnHorseStateChange;
		EventManager.OnHorseFeatherPopupEvent -= OnHorseFeatherPopup;
		EventManager.OnHorseStateChangedEvent += OnHorseStateChange;
		EventManager.OnHorseFeatherPopupEvent += OnHorseFeatherPopup;
	}

	private void HideMeterForce()
	{
		_base.GetComponent<CanvasGroup>().alpha = 0;
	}

	private void UpdateOverSprite(GameData.HorseState state) 
	{
		// Buttons must be ordered like the state enum, because the state's value picks the one
		// button left active.
		for(int i = 0; i < Buttons.Count; i++) 
		{
			Buttons[i].SetActive(false);
		}
		Buttons[(int)state].SetActive(true);
	}

	public void Button_0OnClick() 
	{
		ShowState();
	}

	public void Button_1OnClick() 
	{
		ShowState();
	}

	public void Button_2OnClick() 
	{
		ShowState();
	}

	public void Button_3OnClick() 
	{
		ShowState();
	}

	private void ShowState() 
	{
		// While the last-level-win flag is set, clicks are ignored and no form opens.
		if(Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger) 
		{
			return;
		}
		
		EventData ed = new EventData("OnOpenFormNeededEvent");
		ed.Data["form"] = UIConsts.FORM_ID.HORSE_STATE;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
	}
}
