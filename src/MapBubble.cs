/*
 * Clickable map marker driven by Unity's mouse callbacks on its PolygonCollider2D. Hover, press
 * and release move _mouseState between Normal, Over and Down. Each state is drawn in one of two
 * ways: with IsBouncing it shows one of three layered objects, otherwise it swaps Back to
 * StateSprites index 0, 1 or 2. A full press and release raises OnClickBubble, delayed 0.15 s for
 * bouncing bubbles. InitBubble resets the visuals, hides the bubble, blocks clicks for 0.5 s and
 * places it from quest data. Update keeps the hover look in step with whether the pointer is over
 * UI.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class MapBubble : MonoBehaviour 
{
	public delegate void OnClickBubbleDelegate(MapBubble bubble);

	/// <summary>
	/// Seconds for a full 0-to-1 fade; partial fades take the matching fraction. For example, alpha
	/// 0.4 shows in (1 − 0.4) × 0.25 = 0.15 s.
	/// </summary>
	protected const float CHANGE_SPEED = 0.25f;
	
	public GameObject Back;
	public bool IsBouncing;
	public List<Sprite> StateSprites;
	public PolygonCollider2D PolygonCollider;
	public AudioClip ClickSound;

    public GameObject CommonObj;
	public GameObject NormalObj;
	public GameObject OverObj;
	public GameObject DownObj;

    /// <summary>
    /// Set while a bouncing bubble's click callback is pending, so neither a new press nor a second
    /// release can queue another one.
    /// </summary>
    private bool _disabled = false;
	
	public GameObject Icon;  
    /// <summary>
    /// Called without a null check, so it must be assigned before the bubble can be clicked.
    /// </summary>
    public MapBubble.OnClickBubbleDelegate OnClickBubble;

	protected MouseState _mouseState;
	protected string _id = string.Empty;
	protected float _overSpeed;
	protected bool _canBeClicked;
	/// <summary>
	/// Whether the pointer was over a UI element at the last check; InitBubble and every Update
	/// refresh it.
	/// </summary>
	protected bool _isOverGameObject;
	/// <summary>
	/// Tracks collider hover separately from _mouseState, so Update can restore the Over look once
	/// the pointer leaves UI.
	/// </summary>
	protected bool _isOver;

	/// <summary>
	/// IconSprites and IconPositions run parallel to IconNames, and SetIconByName uses the same
	/// index into all three.
	/// </summary>
	public List<Sprite> IconSprites;
	public List<string> IconNames;
	public List<Vector2> IconPositions;

	public virtual void InitBubble(string id, bool isNew, bool affectFlip = true)
	{
		_id = id;
		ToNormalForce();
		_overSpeed = 0.2f;
		_canBeClicked = false;
		// Captured now so that a pointer already over UI blocks hover and press until Update sees
		// it leave.
		_isOverGameObject = EventSystem.current.IsPointerOverGameObject();
		HideBubbleForce();
		Disable();
		_isOver = false;
		// Clicks stay blocked for 0.5 s. Invoke finds SetCanBeClicked by name, so renaming it
		// leaves clicks blocked.
		Invoke("SetCanBeClicked", 0.5f);
		
		if (Singleton<GameManager>.Instance.GameData.XMLquestsData.ContainsKey(id))
		{
			Vector3 pos = transform.position;
			
			// isNew picks the X/Y position, otherwise X2/Y2 is used; the current z is kept.
			if (isNew)
			{
				pos.x = Singleton<GameManager>.Instance.GameData.XMLquestsData[id].X;
				pos.y = Singleton<GameManager>.Instance.GameData.XMLquestsData[id].Y;
			}
			else
			{
				pos.x = Singleton<GameManager>.Instance.GameData.XMLquestsData[id].X2;
				pos.y = Singleton<GameManager>.Instance.GameData.XMLquestsData[id].Y2;
			}
			
			transform.position = pos;
			if (affectFlip && Singleton<GameManager>.Instance.GameData.XMLquestsData[id].Flip)
			{
				Vector3 scale = transform.localScale;
				scale.x *= -1;
				transform.localScale = scale;
			}
		}
	}
	
	public void SetIconByName(string aname)
	{
		// Stops at the first matching name; an unknown name leaves the icon unchanged. Only x and
		// y come from IconPositions, and z is kept.
		for (int i = 0; i < IconNames.Count; ++i)
		{
			if (IconNames[i] == aname)
			{
				Icon.GetComponent<SpriteRenderer>().sprite = IconSprites[i];
				Icon.transform.localPosition = new Vector3(IconPositions[i].x, IconPositions[i].y, Icon.transform.localPosition.z);
				break;
			}
		}
	}
	
	public string GetId()
	{
		return _id;
	}
	
	protected void PlayClickedAnimation()
	{
		// Cancels any running dip first so repeated clicks don't stack tweens. The target is local
		// y −0.1, an absolute value, not an offset.
		LeanTween.cancel(CommonObj);
		LeanTween.moveLocalY(CommonObj, -0.1f, 0.075f)
			.setLoopPingPong()
			.setLoopCount(2)
			.setEase(LeanTweenType.easeInOutBounce);
	}
	
	protected virtual void ToOver()
	{
		_mouseState = MouseState.Over;
		
		// _mouseState is already Over when this returns. The visuals lag until Update calls ToOver
		// again after the pointer leaves UI.
		if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() || _isOverGameObject)
		{
			return;
		}
		
		if (IsBouncing)
		{
			// Cancels fades started by ShowBubble or HideBubble so they can't overwrite the alphas
			// set below.
			LeanTween.cancel(NormalObj);
			LeanTween.cancel(OverObj);
			LeanTween.cancel(DownObj);
			
			Helpers.SetAlpha(NormalObj, 0);
			Helpers.SetAlpha(OverObj, 1);
			Helpers.SetAlpha(DownObj, 0);
		}
		else if (StateSprites.Count > 1)
		{
			Back.GetComponent<SpriteRenderer>().sprite = StateSprites[1];
		}
	}
	
	protected virtual void ToNormal()
	{
		_mouseState = MouseState.Normal;
		
		// With a window open only the state changes, and the visuals stay as they were.
		if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow())
		{
			return;
		}
		
		if (IsBouncing)
		{
			LeanTween.cancel(NormalObj);
			LeanTween.cancel(OverObj);
			LeanTween.cancel(DownObj);
			
			Helpers.SetAlpha(NormalObj, 1);
			Helpers.SetAlpha(OverObj, 0);
			Helpers.SetAlpha(DownObj, 0);
		}
		else if (StateSprites.Count > 0)
		{
			Back.GetComponent<SpriteRenderer>().sprite = StateSprites[0];
		}	
	}
	
	/// <summary>
	/// Unlike ToNormal, this applies even with a window open and cancels no tweens; InitBubble uses
	/// it to reset.
	/// </summary>
	protected virtual void ToNormalForce()
	{
		_mouseState = MouseState.Normal;
		
		if (IsBouncing)
		{			
			Helpers.SetAlpha(NormalObj, 1);
			Helpers.SetAlpha(OverObj, 0);
			Helpers.SetAlpha(DownObj, 0);
		}
		else if (StateSprites.Count > 0)
		{
			Back.GetComponent<SpriteRenderer>().sprite = StateSprites[0];
		}
	}
	
	protected virtual void ToDown()
	{
		_mouseState = MouseState.Down;
		
		if (IsBouncing)
		{
			LeanTween.cancel(NormalObj);
			LeanTween.cancel(OverObj);
			LeanTween.cancel(DownObj);
			
			Helpers.SetAlpha(NormalObj, 0);
			Helpers.SetAlpha(OverObj, 0);
			Helpers.SetAlpha(DownObj, 1);
		}
		else if (StateSprites.Count > 2)
		{
			Back.GetComponent<SpriteRenderer>().sprite = StateSprites[2];
		}
	}
	
	protected virtual void OnMouseDown ()
	{
		// Input.GetKey("mouse 0") limits presses to the left button. Presses over UI or while a
		// window is open are ignored.
		if (!(Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() || _isOverGameObject) && Input.GetKey("mouse 0"))
		{
			if (!_canBeClicked)
			{
				return;
			}
			
			// A press starts only from Normal or Over, and not while a bouncing click is pending.
			if ((_mouseState == MouseState.Normal || _mouseState == MouseState.Over) && !_disabled)
			{
				ToDown();
			}
		}
	}
	
	protected virtual void OnMouseUp ()
	{
		// Only a release after an accepted press counts. OnMouseExit returns Down to Normal, so
		// dragging off the bubble cancels the click.
		if (_mouseState == MouseState.Down)
		{
			if (_canBeClicked)
			{
				ToNormal();
				if (ClickSound != null)
				{
					MusicManager.playSound(ClickSound);
				}

                if (IsBouncing)
                {
                    if (!_disabled)
                    {
                        PlayClickedAnimation();
                        _disabled = true;
                        // The delay is 0.15 s, twice the 0.075 s leg of the dip. CallOnClickBubble
                        // clears _disabled before raising the click.
                        Invoke("CallOnClickBubble", 0.15f);
                    }
                }
                else
                {
                    OnClickBubble(this);
                }
			}

			else
			{
				// If clicks were blocked after the press, through Disable or SetCantBeClicked, the
				// release shows the Over look without raising the click.
				ToOver();
			}
		}
	}


    void CallOnClickBubble()
    {
        _disabled = false;
        OnClickBubble(this);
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
		// Returns true for Over and Down but false for Normal.
		return (_mouseState == MouseState.Over || _mouseState == MouseState.Down);
	}
	
	/// <summary>
	/// Instant version of HideBubble: alphas jump to 0, and the collider is disabled so the hidden
	/// bubble gets no mouse events.
	/// </summary>
	public virtual void HideBubbleForce()
	{
		PolygonCollider.enabled = false;
		
		if (IsBouncing)
		{
			Helpers.SetAlpha(NormalObj, 0);
			Helpers.SetAlpha(OverObj, 0);
			Helpers.SetAlpha(DownObj, 0);
		}
		else
		{
			Helpers.SetAlpha(Back, 0);			
		}
		
		if (Icon != null)
		{
			Helpers.SetAlpha(Icon, 0);
		}
	}
	
	public virtual void ShowBubbleForce()
	{
		PolygonCollider.enabled = true;
		
		if (IsBouncing)
		{
			Helpers.SetAlpha(NormalObj, 1);
			Helpers.SetAlpha(OverObj, 0);
			Helpers.SetAlpha(DownObj, 0);
		}
		else
		{
			Helpers.SetAlpha(Back, 1);			
		}
		
		if (Icon != null)
		{
			Helpers.SetAlpha(Icon, 1);
		}
	}
	
	public virtual void HideBubble()
	{
		PolygonCollider.enabled = false;

		if (IsBouncing)
		{
			// Fade time is the current alpha times CHANGE_SPEED, so a layer at alpha 0.5 fades out
			// in 0.125 s.
			LeanTween.alpha(NormalObj, 0, (NormalObj.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
			LeanTween.alpha(OverObj, 0, (OverObj.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
			LeanTween.alpha(DownObj, 0, (DownObj.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
		}
		else
		{
			LeanTween.alpha(Back, 0, 0.5f);
		}
		
		if (Icon != null)
		{
			LeanTween.alpha(Icon, 0, (Icon.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
		}

		// An optional child named "particle" shrinks to zero over 1 s and is destroyed at 1.1 s,
		// after its tween has ended.
		Transform particle = transform.Find("particle");
		if (particle != null)
		{
			LeanTween.scale(particle.gameObject, new Vector3(0, 0, 1), 1.0f);
			Destroy(particle.gameObject, 1.1f);
		}
	}	
	
	public virtual void ShowBubble()
	{
		PolygonCollider.enabled = true;
		
		if (IsBouncing)
		{
			// Only the Normal layer fades in; Over and Down are zeroed at once, so the bubble
			// reappears in its normal look.
			LeanTween.alpha(NormalObj, 1, (1 - NormalObj.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
			Helpers.SetAlpha(OverObj, 0);
			Helpers.SetAlpha(DownObj, 0);
		}
		else
		{
			LeanTween.alpha(Back, 1, 0.5f);			
		}
		
		if (Icon != null)
		{
			LeanTween.alpha(Icon, 1, (1 - Icon.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
		}
	}
	
	public void SetCanBeClicked()
	{
		_canBeClicked = true;
	}
	
	public void SetCantBeClicked()
	{
		_canBeClicked = false;
	}
	
	/// <summary>
	/// Disable and Enable only change _canBeClicked, exactly like SetCantBeClicked and
	/// SetCanBeClicked; the collider stays on.
	/// </summary>
	public void Disable()
	{
		_canBeClicked = false;
	}
	
	public void Enable()
	{
		_canBeClicked = true;
	}
	
	private void Update()
	{
		// Keeps last frame's value so the code can spot the frame on which the pointer leaves UI.
		bool wasOverObject = _isOverGameObject;
		_isOverGameObject = EventSystem.current.IsPointerOverGameObject();
		
		if (_mouseState == MouseState.Normal)
		{
			// While Normal and over UI, ToNormal applies the normal look again every frame.
			if (_isOverGameObject)
			{
				ToNormal();
			}
		}
		else
		{
			// The pointer has just left UI while still over the collider, so ToOver runs again to
			// show the hover look it skipped.
			if (wasOverObject && !_isOverGameObject && _isOver)
			{
				ToOver();
			}
		}
	}
	
	void Start () 
	{
	}
	
	/// <summary>
	/// Stops mouse events without touching the visuals or _canBeClicked.
	/// </summary>
	public void DisableCollider()
	{
		PolygonCollider.enabled = false;
	}
	
	public void EnableCollider()
	{
		PolygonCollider.enabled = true;
	}
}
