/*
 * The stamina version of the stick meter, which also owns a stamina popup spawned in Start. The
 * plus button toggles: a second press hides what the first opened. The first press shows the
 * stamina popup or, for a dying horse, asks for the feather popup. A change to the dying state, or
 * a feather-popup event, forces the stamina popup hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorseStaminaMeterDock : HorseMeterBase 
{
	public GameObject HorseStaminaMeterPopupPrefab;

	private HorseStaminaMeterPopup _popup;

	private void Awake()
	{
		EventManager.OnHorseStaminaMeterChangedEvent += OnMeterChanged;
		EventManager.OnHorseStateChangedEvent += OnHorseStateChange;
		EventManager.OnHorseFeatherPopupEvent += OnHorseFeatherPopup;
		EventManager.OnHorseAddedEvent += OnHorseAdded;
	}

	private void OnDestroy()
	{
		EventManager.OnHorseStaminaMeterChangedEvent -= OnMeterChanged;
		EventManager.OnHorseStateChangedEvent -= OnHorseStateChange;
		EventManager.OnHorseFeatherPopupEvent -= OnHorseFeatherPopup;
		EventManager.OnHorseAddedEvent -= OnHorseAdded;
	}

	protected void Start() 
	{
		StartMeter();
		CreateSticks();
		
		UpdateMeterForce(Singleton<GameManager>.Instance.Settings.User.HorseStaminaTimer / MapConsts.HORSE_STAMINA_MAX_TIME);

		GameObject obj = Instantiate(HorseStaminaMeterPopupPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		obj.transform.SetParent(transform);
		obj.transform.localPosition = new Vector3(80.0f, -100.0f, 0);
		obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		obj.transform.SetAsLastSibling();

		_popup = obj.GetComponent<HorseStaminaMeterPopup>();
		_popup.InitPopup();
		_popup.HideForce();

		// Tracks whether the last plus press opened something, so that the next press closes it
		// instead.
		_showindSomething = false;

		if(Singleton<GameManager>.Instance.Settings.User.HorseType < 0) 
		{
			HideMeterForce();
		}
	}

	public override void PlusButtonOnClick() 
	{
		if(!IsOpened()) 
		{
			return;
		}
		if(_showindSomething) 
		{
			_showindSomething = false;

			// If the popup already closed on its own, this press only clears the flag.
			if(_popup.IsShowing) 
			{
				_popup.HidePopup();
			}
			else 
			{
			}
		}
		else 
		{
			if(Singleton<GameManager>.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Dying) 
			{
				_showindSomething = true;

				EventData e = new EventData("OnHorseFeatherPopupEvent");
				e.Data["state"] = 1;
				Singleton<GameManager>.Instance.EventManager.CallOnHorseFeatherPopupEvent(e);
			}
			else 
			{
				_showindSomething = true;
				_popup.ShowPopup();
			}
		}
	}

	/// <summary>
	/// Clears the flag so the next plus press opens again.
	/// </summary>
	public void OnClosePopup() 
	{
		_showindSomething = false;
	}

	public void ReInit() 
	{
		_popup.ReInit();
	}

	public void OnHorseStateChange(EventData e) 
	{
		if(Singleton<GameManager>.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Dying) 
		{
			_popup.HideForce();
		}
	}

	public void OnHorseFeatherPopup(EventData e) 
	{
		int state = (int)e.Data["state"];

		// When the feather popup is requested, the stamina popup closes and the flag is cleared,
		// so it is not left open under it.
		if(state == 1) 
		{
			_showindSomething = false;
			_popup.HideForce();
		}
		else 
		{
		}
	}

	public void OnHorseAdded(EventData e) 
	{
		ShowMeter();
	}
}
