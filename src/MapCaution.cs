/*
 * Hover-triggered caution marker. Once the pointer has rested on its collider for 0.2 s, counted
 * only while not over UI, it raises the show-popup event with its position relative to the main
 * camera. Leaving the collider closes the popup. Show activates and places the marker, Hide
 * deactivates it, and _popupVisible stops repeated show events.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapCaution : MonoBehaviour 
{
	private const float CHANGE_SPEED = 0.25f;


	public PolygonCollider2D PolygonCollider;

	private bool _isOver;
	private bool _isOverGameObject;

	protected MouseState _mouseState;

	private bool _popupVisible;
	private float _overTimer;
		
	public void Show(Vector2 pos)
	{
		gameObject.SetActive(true);
		PolygonCollider.enabled = true;
		_isOverGameObject = EventSystem.current.IsPointerOverGameObject();
		_isOver = false;
		// Only x and y move; the current z is kept.
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}
		
	public void Hide()
	{
		gameObject.SetActive(false);
		PolygonCollider.enabled = false;
	}
	
	protected virtual void ToOver()
	{
		_mouseState = MouseState.Over;
		
		if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() || _isOverGameObject)
		{
			return;
		}
	}
	
	protected virtual void ToNormal()
	{
		_mouseState = MouseState.Normal;
		
		if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow())
		{
			return;
		}

		// With a window open, the popup stays up and the hover timer isn't reset.
		ClosePopup();
	}

	private void ShowPopup()
	{
		if (_popupVisible)
		{
			return;
		}
		
		Vector3 center = transform.localPosition;
		
		EventData e = new EventData("OnCautionPopupEvent");
		// Each offset is the marker's local position minus the main camera's world position.
		e.Data["x"] = center.x - Camera.main.transform.position.x;
		e.Data["y"] = center.y - Camera.main.transform.position.y;		
		
		Singleton<GameManager>.Instance.EventManager.CallOnShowCautionPopupEvent(e);
		_popupVisible = true;
	}

	public void ClosePopup()
	{
		EventData e = new EventData("OnHideObstaclePopupEvent");		
		Singleton<GameManager>.Instance.EventManager.CallOnHideCautionPopupEvent(e);
		_popupVisible = false;
		// Resetting the timer means the next hover needs a fresh 0.2 s.
		_overTimer = 0;
	}
		
	protected virtual void ToNormalForce()
	{
		_mouseState = MouseState.Normal;
	}
	
	protected virtual void ToDown()
	{
		_mouseState = MouseState.Down;
	}
	
	private void OnMouseEnter()
	{
		_isOver = true;
		
		if (_mouseState == MouseState.Normal)
		{
			ToOver();
		}
	}
	
	private void OnMouseExit()
	{
		_isOver = false;
		
		if (_mouseState == MouseState.Over)
		{
			ToNormal();
		}
		else if (_mouseState == MouseState.Down)
		{
			ToNormal();
		}
	}
	
	public bool IsMouseOver()
	{
		return (_mouseState == MouseState.Normal || _mouseState == MouseState.Down);
	}
	
	private void Update()
	{
		// Over UI the timer pauses rather than resets, so hover time before and after a UI overlap
		// adds up.
		if (_isOver && !_popupVisible && !EventSystem.current.IsPointerOverGameObject())
		{
			_overTimer += Time.deltaTime;
			
			// At 60 frames per second, about 12 frames reach 0.2 s.
			if (_overTimer >= 0.2f)
			{
				ShowPopup();
				_overTimer = 0;
			}
		}
	}

	private void Awake()
	{
		// The collider starts off, so the marker gets no mouse events until Show enables it.
		PolygonCollider.enabled = false;
	}
	
	private void Start () 
	{
		_popupVisible = false;
		_overTimer = 0;
	}
}
