/*
 * Shared logic for the stick meters. StartMeter must run before CreateSticks, because it finds
 * Base. A fill fraction from 0 to 1 maps to 0 to 15 colored sticks. UpdateMeterForce sets them at
 * once, while UpdateMeter changes _sticksNeeded and lets TryAddOrRemoveStick step one stick every
 * 0.05 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HorseMeterBase : MonoBehaviour 
{
	protected const float STICKS_DX = 5.0f;
	protected const int RED_STICKS = 3;
	protected const int YELLOW_STICKS = 4;
	protected const int ORANGE_STICKS = 4;
	protected const int GREEN_STICKS = 4;
	/// <summary>
	/// Equals the red, orange, yellow and green counts added together: 3+4+4+4.
	/// </summary>
	public const int ALL_STICKS = 15;
	protected const float STICKS_REFILL_SPEED = 0.05f;
	
	public Sprite RedStick;
	public Sprite YellowStick;
	public Sprite OrangeStick;
	public Sprite GreenStick;
	public Sprite GreyStick;

	protected Transform _base;
	protected Transform _sticks_container;
	/// <summary>
	/// Only colored sticks are kept, red first, so list order is fill order.
	/// </summary>
	protected List<GameObject> _sticks;
	protected int _currentSticks;
	protected int _sticksNeeded;

	protected Transform _button;

	protected bool _showindSomething;
	
	private void Awake()
	{
	}

	private void OnDestroy()
	{
	}

	protected void OnMeterChanged(EventData e) 
	{
		float norm = (float)e.Data["norm"];
		UpdateMeter(norm);
	}

	protected void Start () 
	{
		StartMeter();
	}

	protected void CreateSticks() 
	{
		_sticks_container = _base.Find("SticksContainer");
		_sticks = new List<GameObject>();

		float px = 0.0f;
		
		// Grey sticks are created first and not stored, so they sit behind the colored ones as a
		// track that shows through where colored sticks are hidden.
		for(int i = 0; i < ALL_STICKS; i++) 
		{
			CreateStick(ref px, GreyStick);
		}

		// px is reset so each colored stick lands on the grey one at the same index.
		px = 0.0f;
		for(int i = 0; i < RED_STICKS; i++) 
		{
			_sticks.Add(CreateStick(ref px, RedStick));
		}
		for(int i = 0; i < ORANGE_STICKS; i++) 
		{
			_sticks.Add(CreateStick(ref px, OrangeStick));
		}
		for(int i = 0; i < YELLOW_STICKS; i++) 
		{
			_sticks.Add(CreateStick(ref px, YellowStick));
		}
		for(int i = 0; i < GREEN_STICKS; i++) 
		{
			_sticks.Add(CreateStick(ref px, GreenStick));
		}
	}

	protected GameObject CreateStick(ref float x, Sprite sprite) 
	{
		GameObject stick = new GameObject();
		stick.AddComponent<RectTransform>();
		stick.AddComponent<CanvasRenderer>();
		Image image = stick.AddComponent<Image>();

		image.sprite = sprite;
		image.SetNativeSize();

		stick.transform.SetParent(_sticks_container);
		stick.transform.localPosition = new Vector3(x, 0.0f, -0.1f);
		stick.transform.localScale = Vector3.one;
		// Each stick is placed 5 units right of the previous one, advancing the caller's position.
		x += STICKS_DX;

		return stick;
	}

	protected void StartMeter() 
	{
		_base = transform.Find("Base");
		_button = _base.Find("PlusButton");

		_currentSticks = ALL_STICKS;
		_sticksNeeded = ALL_STICKS;
	}

	protected void UpdateMeterBase(float norm) 
	{
		// Rounds to nearest: norm 0.5 gives (int)(7.5+0.5) = 8 sticks, and norm 0.4 gives 6.
		int sticksCount = (int)(ALL_STICKS * norm + 0.5f);

		if(sticksCount != _sticksNeeded)
		{
			_sticksNeeded = sticksCount;
			
			// Only a changed target starts stepping; each call moves the count one stick toward
			// it.
			Invoke("TryAddOrRemoveStick", STICKS_REFILL_SPEED);
		}
	}
	
	protected virtual void UpdateMeter(float norm) 
	{
		UpdateMeterBase(norm);
	}
	
	protected void UpdateMeterForce(float norm) 
	{
		// Negative values clamp to 0; above 1, the loop simply activates every stick.
		if(norm < 0.0f)
		{
			norm = 0.0f;
		}
		int sticksCount = (int)(ALL_STICKS * norm + 0.5f);

		_currentSticks = sticksCount;
		_sticksNeeded = sticksCount;
		
		for(int i = 0; i < _sticks.Count; i++) 
		{
			_sticks[i].SetActive(i < _sticksNeeded);
		}
	}

	public virtual void PlusButtonOnClick() 
	{
	}

	protected virtual void ShowMeter()
	{
		LeanTween.cancel(_base.gameObject);
		LeanTween.value(_base.gameObject, _base.gameObject.GetComponent<CanvasGroup>().alpha, 1, 0.3f)
		.setOnUpdate((float val)=> {
			_base.gameObject.GetComponent<CanvasGroup>().alpha = val;
		});
	}
	
	protected virtual void HideMeterForce()
	{
		_base.GetComponent<CanvasGroup>().alpha = 0;
	}

	private void TryAddOrRemoveStick()
	{
		// Example: with current 8 and needed 5, three calls hide indices 7, 6 and 5 over about
		// 0.15 seconds.
		if(_sticksNeeded > _currentSticks)
		{
			_sticks[_currentSticks].SetActive(true);
			_currentSticks++;

			if(_sticksNeeded != _currentSticks)
			{
				Invoke("TryAddOrRemoveStick", STICKS_REFILL_SPEED);
			}
		}
		else if(_sticksNeeded < _currentSticks)
		{
			_sticks[_currentSticks-1].SetActive(false);
			_currentSticks--;

			if(_sticksNeeded != _currentSticks)
			{
				Invoke("TryAddOrRemoveStick", STICKS_REFILL_SPEED);
			}
		}
	}

	public bool IsOpened() 
	{
		// Open means alpha exactly 1, so a panel that is still fading in ignores clicks.
		return _base.GetComponent<CanvasGroup>().alpha == 1;
	}
}
