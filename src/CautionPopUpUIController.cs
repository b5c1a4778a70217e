/*
 * Shows and hides a caution popup in response to show and hide events, which it subscribes to in
 * Awake and removes in OnDestroy. While showing, Update pins the object to the point from the show
 * event, raised 0.45 on y. Hiding returns the object to START_POSITION. There are also helpers
 * that convert positions into design-resolution space.
 */
using UnityEngine;
using UnityEngine.UI;

public class CautionPopUpUIController : BasePopUpController
{
	bool _showing;
	Vector3 _startPos;
	AutosizedPopup Popup;
	
	void Start() 
	{
		FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "CautionPopUpFon");
		ClickOutside = false;
		_dWidth = 0.0f;
		_dHeight = 0.0f;
		ReInit();

		Popup = transform.Find("CautionPopUpFon").GetComponent<AutosizedPopup>();
		
		_showing = false;
    }

	void Update() 
	{
		UpdatePosition();
		UpdateInput();
	}
	
	protected void UpdatePosition()
	{
		// Applied every frame while showing, so the popup stays fixed at the event's point.
		if(_showing)
			transform.position = _startPos;
	}

	public override void Show(Vector3 pos)
	{
		_showing = true;
		
		Popup.ShowPopup();
	}

	public override void Hide()
	{
		_showing = false;
		
		Popup.HidePopup();

		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
	}

	void OnShowCautionPopupEvent(EventData e)
	{
		// The event's x and y must be boxed floats.
		Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"] + 0.45f, 0);
			_startPos = pos;

		Show(pos);
	}

	void OnHideCautionPopupEvent(EventData e)
	{
		Hide();
	}

	public override void ReInit() {
		base.ReInit();
	}
	
	void Awake() 
	{
		EventManager.OnShowCautionPopupEvent += OnShowCautionPopupEvent;
		EventManager.OnHideCautionPopupEvent += OnHideCautionPopupEvent;
	}
	
	void OnDestroy() 
	{
		EventManager.OnShowCautionPopupEvent -= OnShowCautionPopupEvent;
		EventManager.OnHideCautionPopupEvent -= OnHideCautionPopupEvent;
	}

	/// <summary>
	/// Converts a top-left-origin design position to a centre origin, giving x minus half the width
	/// and half the height minus y.
	/// </summary>
	private Vector3 LocalToFixed(Vector3 pos)
	{
		pos.x = (UIConsts.DESIGN_RESOLUTION.x / 2.0f - pos.x) * -1;
		pos.y = (UIConsts.DESIGN_RESOLUTION.y / 2.0f - pos.y) * 1;
		
		return pos;
	}

	/// <summary>
	/// World units are scaled by 100, made relative to the camera, then shifted by half the design
	/// width. The y result is the absolute value of y*100 minus half the design height.
	/// </summary>
	public Vector3 ConvertPositionFromGameToScreenSpace(Vector3 localPos)
	{
		Vector3 fixedPos = localPos * 100;
		Vector2 cameraPos = Camera.main.transform.position * 100;
		
		fixedPos.x = fixedPos.x - cameraPos.x;
		fixedPos.y = fixedPos.y - cameraPos.y;

		fixedPos.x = fixedPos.x + UIConsts.DESIGN_RESOLUTION.x / 2.0f;
		fixedPos.y = Mathf.Abs(-UIConsts.DESIGN_RESOLUTION.y / 2.0f + fixedPos.y);

		return fixedPos;
	}
}
