/*
 * Shows a floating popup for one map gate. It listens for the gate-popup event. The event either
 * hides it ("tryhide" only when the pointer is not over it, "hide" always) or, when the popup is
 * inactive, fills in the star and badge requirements, enables or dims the open button according to
 * "unlock", and stores the gate's position raised by 2.5 units. While active, Update re-projects
 * that point from the main camera into the UI camera every frame and clamps it to the screen area
 * plus a margin. Clicking the open button records the gate's progress, opens the gate, tells the
 * map script and hides the popup.
 */
using UnityEngine;

public class GatesPopUpUIController : BasePopUpController 
{
	/// <summary>
	/// Anchor in main-camera world space: the event's x and y, with y raised by 2.5 and z at 0,
	/// re-projected every frame by UpdatePosition.
	/// </summary>
	private Vector3 _startPos;
	private GameObject _gate;
	private MapGateData _gateData; 
	private Camera Cam;
	private GameObject StarsObj;
	private GameObject BadgesObj;
	/// <summary>
	/// Layout reference taken from the stars block at start; when both blocks show, stars sit at
	/// its x and badges at the mirrored -x.
	/// </summary>
	private Vector3 _startStarPos;
	private GameObject _buttonOpenGate;

	/// <summary>
	/// Child lookups by name throw if a child is missing, because Find returns null before
	/// .gameObject is read.
	/// </summary>
	void Start () 
	{
		FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "GatesPopUpFon");
		StarsObj = FonGameObject.transform.Find("Stars").gameObject;
		BadgesObj = FonGameObject.transform.Find("Badges").gameObject;
		_buttonOpenGate = FonGameObject.transform.Find("ButtonOpenGate").gameObject;
		_startStarPos = StarsObj.transform.localPosition;
		ClickOutside = false;
		_dWidth = 0;
		_dHeight = 0;
		_gate = null;
		_gateData = null;
		ReInit();
		MouseOutside = true;
		// The UI camera is found by the object name "UICamera" and is the target space for
		// UpdatePosition.
		Cam = GameObject.Find ("UICamera").GetComponent<Camera>();
	}

	// Update is called once per frame
	void Update () 
	{
		UpdatePosition();
		UpdateInput();
	}

	/// <summary>
	/// _isOver lets a "tryhide" request be ignored while the pointer is still over the popup.
	/// </summary>
	protected override void OnPointerEnter() 
	{
		_isOver = true;
	}

	protected override void OnPointerExit() 
	{
		// Leaving the popup only requests a conditional hide, flagged "tryhide", so the handler
		// can still keep it open.
		_isOver = false;
		if(MouseOutside)
		{
			EventData ed = new EventData("OnHideObstaclePopupEvent");
			ed.Data["tryhide"] = true;
			Singleton<GameManager>.Instance.EventManager.CallOnHideGatePopupEvent(ed);
		}
	}
	
	/// <summary>
	/// Maps the anchor to screen pixels with the main camera, then into UI-camera world units, then
	/// clamps each axis.
	/// </summary>
	protected void UpdatePosition()
	{
		if(_active)
		{
			Vector3 screenPoint = Camera.main.WorldToScreenPoint(_startPos);
			Vector3 localPoint = Cam.ScreenToWorldPoint(screenPoint);

			// The bound is half the design size divided by 100, plus a margin; for a design width
			// of 1200 that is 600/100 + 1.2 = 7.2 on either side.
			if(localPoint.x > UIConsts.DESIGN_RESOLUTION.x / 2 / 100 + 1.2f)
			{
				localPoint.x = UIConsts.DESIGN_RESOLUTION.x / 2 / 100 + 1.2f;
			}
			else if(localPoint.x < -UIConsts.DESIGN_RESOLUTION.x / 2 / 100 - 1.2f)
			{
				localPoint.x = -UIConsts.DESIGN_RESOLUTION.x / 2 / 100 -1.2f;
			}

			// The vertical margin is 0.7; for a design height of 800 the bound is 400/100 + 0.7 =
			// 4.7.
			if(localPoint.y > UIConsts.DESIGN_RESOLUTION.y / 2 / 100 + 0.7f)
			{
				localPoint.y =  UIConsts.DESIGN_RESOLUTION.y /2 / 100 + 0.7f;
			}
			else if(localPoint.y < -UIConsts.DESIGN_RESOLUTION.y / 2 / 100 - 0.7f)
			{
				localPoint.y = -UIConsts.DESIGN_RESOLUTION.y / 2 / 100 - 0.7f;
			}

			// Fixed depth, overwriting the projected z.
			localPoint.z = -9;
			transform.position = localPoint;
		}
	}
	
	public Vector3 UiCorrect(Vector3 pos)
	{
		return pos;
	}

	/// <summary>
	/// The pos argument is ignored; the position comes from _startPos, which must be set first.
	/// Updating at once avoids showing one frame at the old position.
	/// </summary>
	public override void Show(Vector3 pos)
	{
		_active = true;
		UpdatePosition();
	}

	/// <summary>
	/// Drops the gate references, parks the popup at UIConsts.START_POSITION and raises the hide
	/// event with no flags.
	/// </summary>
	public override void Hide()
	{
		_active = false;
		_gate = null;
		_gateData = null;
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		EventData ed = new EventData("OnHideObstaclePopupEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnHideGatePopupEvent(ed);
	}	

	/// <summary>
	/// The checks run in order: tryhide, then hide, then the active guard, so a show request while
	/// already shown is dropped until the popup is hidden.
	/// </summary>
	private void OnShowGatePopupEvent(EventData e)
	{
		if(e.Data.ContainsKey("tryhide"))
		{
			if(_isOver == false)
			{
				Hide();
			}
			return;
		}
		
		if(e.Data.ContainsKey("hide"))
		{
			Hide();
			return;
		}

		if(_active)
			return;

		// A show event must carry "gateData", "gate", "unlock", "x" and "y".
		_gateData = (MapGateData)e.Data["gateData"];
		ChangeTexts(_gateData);
		_gate = (GameObject)e.Data["gate"];
		bool unlock = (bool)e.Data["unlock"];		
		if(unlock)
		{
			_buttonOpenGate.GetComponent<UIButton>().Enable();
			_buttonOpenGate.GetComponent<CanvasGroup>().alpha = 1.0f;
			_buttonOpenGate.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().text = Localer.GetText("UnlockGate");
		}
		else
		{
			_buttonOpenGate.GetComponent<UIButton>().Disable();
			_buttonOpenGate.GetComponent<CanvasGroup>().alpha = 0.6f;
			_buttonOpenGate.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().text = Localer.GetText("LockedGate");
		}


		Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"] + 2.5f, 0);
		_startPos = pos;
		Show(Vector3.zero);
	}

	/// <summary>
	/// Picks one of three layouts; if both requirements are zero, neither block is touched and the
	/// previous visibility and positions remain.
	/// </summary>
	private void ChangeTexts(MapGateData data)
	{
		if(data.StarsNeeded > 0)
		{
			if(data.BadgesNeeded > 0)
			{
				StarsObj.SetActive(true);
				BadgesObj.SetActive(true);
				UpdateStars(data.StarsNeeded);
				UpdateBadges(data.BadgesNeeded);
				// Both blocks visible: placed side by side, mirrored around the centre.
				StarsObj.transform.localPosition =  new Vector3(_startStarPos.x, _startStarPos.y, _startStarPos.z);
				BadgesObj.transform.localPosition = new Vector3(-_startStarPos.x, _startStarPos.y, _startStarPos.z);
			}
			else
			{
				StarsObj.SetActive(true);
				BadgesObj.SetActive(false);
				UpdateStars(data.StarsNeeded);				
				StarsObj.transform.localPosition = new Vector3(0, _startStarPos.y, _startStarPos.z);
			}
		}
		else if(data.BadgesNeeded > 0)
		{
			StarsObj.SetActive(false);
			BadgesObj.SetActive(true);
			UpdateBadges(data.BadgesNeeded);
			BadgesObj.transform.localPosition = new Vector3(0, _startStarPos.y, _startStarPos.z);
		}
	}

	/// <summary>
	/// The user's count turns red when short, e.g. 12 stars against 15 needed; it stays white at 15
	/// or more.
	/// </summary>
	private void UpdateStars(int needed)
	{		
		int starCnt = Singleton<GameManager>.Instance.Settings.User.Stars;
		StarsObj.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = starCnt.ToString();
		StarsObj.transform.Find("StarsNeededText").GetComponent<UnityEngine.UI.Text>().text = string.Format(Localer.GetText("StarsNeededForGates"), needed);
		if(starCnt < needed)
		{
			StarsObj.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().color = Color.red;
		}
		else
		{
			StarsObj.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().color = Color.white;
		}
	}

	private void UpdateBadges(int needed)
	{
		int badgesCnt = Singleton<GameManager>.Instance.Settings.User.Badges;
		BadgesObj.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text =  badgesCnt.ToString();
		BadgesObj.transform.Find("BadgesNeededText").GetComponent<UnityEngine.UI.Text>().text = string.Format(Localer.GetText("BadgesNeededForGates"), needed);
		if(badgesCnt < needed)
		{
			BadgesObj.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().color = Color.red;
		}
		else
		{
			BadgesObj.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().color = Color.white;
		}
	}

	public override void ReInit()
	{
		base.ReInit();
	}

	/// <summary>
	/// Subscribes in Awake and unsubscribes in OnDestroy, so a destroyed popup no longer receives
	/// gate events.
	/// </summary>
	void Awake()
	{
		EventManager.OnShowGatePopupEvent += OnShowGatePopupEvent;
	}

	void OnDestroy()
	{
		EventManager.OnShowGatePopupEvent -= OnShowGatePopupEvent;
	}

	public Vector3 ConvertPositionFromGameToScreenSpace(Vector3 localPos)
	{		
		return Camera.main.WorldToScreenPoint(localPos);
	}

	/// <summary>
	/// Needs a shown popup, since _gate and _gateData are null after Hide. Progress is written as 2
	/// before OpenGate and the map notification run.
	/// </summary>
	public void ButtonOpenGateOnClick()
	{
		MapGate mapGate =  _gate.GetComponent<MapGate>();
		Singleton<GameManager>.Instance.Settings.User.MapGatesProgress[_gateData.GateId] = 2;
		mapGate.OpenGate();
		MapScript map = Camera.main.transform.GetComponent<MapScript>();
		map.SetMapValue(MapValueType.MVT_GateUnlocked, 0, 0, mapGate.GetPointId(), new Vector2());
		Hide();
	}
}
