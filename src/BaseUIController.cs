using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of the forms that GameFlow shows by id. A form waits parked at UIConsts.START_POSITION;
/// Show slides it down to STOP_POSITION and Hide slides it back up and deactivates it.
/// </summary>
public abstract class BaseUIController : MonoBehaviour
{
	/// <summary>
	/// Set by GameFlow: a dynamic form is made when it is opened and destroyed once hidden; the
	/// others are made with the scene and hide themselves until opened.
	/// </summary>
	public bool Dynamic;

	/// <summary>
	/// A left click outside the form hides it while the form is Active.
	/// </summary>
	protected bool ClickOutside;

	/// <summary>
	/// The form takes input; Hide clears it.
	/// </summary>
	protected bool Active;

	/// <summary>
	/// The pointer is over the form.
	/// </summary>
	protected bool _isOver;

	private int _slide;

	protected virtual void Awake()
	{
		ListenToPointer(gameObject);
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>
	/// The pointer entering and leaving the object (or anything under it) reaches OnPointerEnter
	/// and OnPointerExit.
	/// </summary>
	protected void ListenToPointer(GameObject target)
	{
		EventTrigger trigger = target.AddComponent<EventTrigger>();
		EventTrigger.Entry enter = new EventTrigger.Entry();
		enter.eventID = EventTriggerType.PointerEnter;
		enter.callback.AddListener((data) => OnPointerEnter());
		trigger.triggers.Add(enter);
		EventTrigger.Entry exit = new EventTrigger.Entry();
		exit.eventID = EventTriggerType.PointerExit;
		exit.callback.AddListener((data) => OnPointerExit());
		trigger.triggers.Add(exit);
	}

	/// <summary>
	/// Takes the opening event's data; false keeps the form closed.
	/// </summary>
	public virtual bool OpenForm(EventData e)
	{
		return true;
	}

	/// <summary>
	/// Sets the form's texts.
	/// </summary>
	public virtual void ReInit()
	{
	}

	/// <summary>
	/// Refills the form's content; Show calls it.
	/// </summary>
	public virtual void Reset()
	{
	}

	public virtual void Show()
	{
		Reset();
		Invoke("PlaySlideSound", UIConsts.SHOW_DELAY_TIME);
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		Slide(UIConsts.START_POSITION, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME, UIConsts.SHOW_EASE, UIConsts.SHOW_DELAY_TIME);
	}

	public virtual void Hide()
	{
		Active = false;
		EventData eventData = new EventData("OnHideWindowEvent");
		eventData.Data["form"] = (UIConsts.FORM_ID)System.Array.IndexOf(UIConsts.CLASS_NAMES, GetType());
		Singleton<GameManager>.Instance.EventManager.CallOnHideWindowEvent(eventData);
		MusicManager.playSound("menu_slide_in");
		Slide(UIConsts.STOP_POSITION, UIConsts.START_POSITION, UIConsts.HIDE_TWEEN_TIME, UIConsts.HIDE_EASE, UIConsts.HIDE_DELAY_TIME, () =>
		{
			gameObject.SetActive(false);
			OnHided();
		});
	}

	/// <summary>
	/// Slides the form, then calls done; a later slide takes over from this one, which then calls nothing.
	/// </summary>
	private void Slide(Vector3 from, Vector3 to, float time, LeanTweenType ease, float delay, System.Action done = null)
	{
		RectTransform rect = GetComponent<RectTransform>();
		int slide = ++_slide;
		LeanTween.value(gameObject, from, to, time).setEase(ease).setDelay(delay)
			.setOnUpdate((Vector3 val) =>
			{
				if (slide == _slide)
				{
					rect.anchoredPosition3D = val;
				}
			})
			.setOnComplete(() =>
			{
				if (slide == _slide && done != null)
				{
					done();
				}
			});
	}

	/// <summary>
	/// The hide has ended; a dynamic form goes away.
	/// </summary>
	protected void OnHided()
	{
		if (Dynamic)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Called on the scene's menu form when the last window over it closes, and when the first one
	/// opens.
	/// </summary>
	internal void SetMenuActive(bool active)
	{
		if (active)
		{
			OnActivate();
		}
		else
		{
			OnDeactivate();
		}
	}

	protected virtual void OnActivate()
	{
	}

	protected virtual void OnDeactivate()
	{
	}

	protected virtual void OnPointerEnter()
	{
		_isOver = true;
	}

	protected virtual void OnPointerExit()
	{
		_isOver = false;
	}

	/// <summary>
	/// Called from the forms' Update: a left click outside a ClickOutside form hides it.
	/// </summary>
	protected void UpdateInput()
	{
		if (ClickOutside && Active && !_isOver && Input.GetMouseButtonDown(0))
		{
			Hide();
		}
	}

	private void PlaySlideSound()
	{
		MusicManager.playSound("menu_slide_in");
	}
}
