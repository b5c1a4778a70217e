/*
 * A popup that offers to revive the horse with a feather. ShowPopup fades it in and refreshes the
 * feather count, ShowForce and HideForce switch it instantly, and HidePopup fades it out and
 * raises a feather-popup event with state -1. Update closes it on a mouse release outside the
 * popup, but only once a short delay has set _canClose.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorseFeatherPopup : MonoBehaviour 
{
	private const float SHOW_HIDE_SPEED = 0.2f;

	private Transform _button;
	private bool _isOver;
	/// <summary>
	/// Stays false for 0.05 seconds after each show, so the release of the click that opened the
	/// popup cannot close it at once.
	/// </summary>
	private bool _canClose;

	public bool IsShowing {get;set;}

	public void InitPopup() 
	{
		_button = transform.Find("FeatherButton");
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	private void UpdateButton() 
	{
		int feathersCount = Singleton<GameManager>.Instance.Settings.User.Feathers;
		_button.Find("CountText").GetComponent<Text>().text = feathersCount.ToString();

		if(feathersCount > 0) 
		{
			_button.Find("CountText").GetComponent<Text>().color = Color.white;
		}
		else 
		{
			_button.Find("CountText").GetComponent<Text>().color = Color.red;
		}
	}

	public void HideForce()
	{
		LeanTween.cancel(gameObject);

		IsShowing = false;
		transform.GetComponent<CanvasGroup>().alpha = 0.0f;
		transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
	}

	public void ShowForce()
	{
		LeanTween.cancel(gameObject);

		IsShowing = true;
		UpdateButton();
		transform.GetComponent<CanvasGroup>().alpha = 1.0f;
		transform.GetComponent<CanvasGroup>().blocksRaycasts = true;

		ReInit();

		_canClose = false;
		Invoke("SetCanClose", 0.05f);
	}

	private void SetCanClose() 
	{
		_canClose = true;
	}
	
	public void ShowPopup()
	{
		// If it is already showing, this only restarts the close delay and returns.
		if(IsShowing) 
		{
			_canClose = false;
			Invoke("SetCanClose", 0.05f);
			return;
		} 

		// Drops any pending SetCanClose before a new one is scheduled.
		CancelInvoke();
		_canClose = false;
		Invoke("SetCanClose", 0.05f);

		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		LeanTween.cancel(gameObject);

		IsShowing = true;
		UpdateButton();
		transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
		// Fade time scales with the alpha still missing: from alpha 0.5 it takes 0.1 seconds, from
		// 0 the full 0.2.
		float t = SHOW_HIDE_SPEED * (1.0f - gameObject.GetComponent<CanvasGroup>().alpha);
		LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 1, t)
		.setOnUpdate((float val)=> {
			gameObject.GetComponent<CanvasGroup>().alpha = val;
		});

		ReInit();
	}

	public void HidePopup()
	{
		CancelInvoke();

		EventData e = new EventData("OnHorseFeatherPopupEvent");
		e.Data["state"] = -1;
		Singleton<GameManager>.Instance.EventManager.CallOnHorseFeatherPopupEvent(e);

		LeanTween.cancel(gameObject);

		IsShowing = false;
		transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
		// Fade-out time is proportional to the current alpha, so a half-visible popup hides in 0.1
		// seconds.
		float t = SHOW_HIDE_SPEED * gameObject.GetComponent<CanvasGroup>().alpha;
		LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 0, t)
		.setOnUpdate((float val)=> {
			gameObject.GetComponent<CanvasGroup>().alpha = val;
		});
	}

	public void FeatherButtonOnClick() 
	{
		// The popup closes in both branches. With no feathers, the shop form opens on its feathers
		// tab. Otherwise one feather is spent, the horse is revived, and a particle effect is
		// placed at the origin of the popup's grandparent.
		HidePopup();

		int feathersCount = Singleton<GameManager>.Instance.Settings.User.Feathers;
		if(feathersCount <= 0)
		{
			EventData ed = new EventData("OnOpenFormNeededEvent");
			ed.Data["tab"] = "feathers";
			ed.Data["form"] = UIConsts.FORM_ID.SHOP;
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
		}
		else 
		{	
			MusicManager.playSound("horse");
			Singleton<GameManager>.Instance.Settings.User.Feathers--;
			Singleton<GameManager>.Instance.Settings.ReviveHorse();

			GameObject particlesObject = (GameObject)Instantiate(Resources.Load("Prefabs/Map/PhoenixFeatherEffect"));
			particlesObject.transform.SetParent(transform.parent.parent);
			particlesObject.transform.localPosition = new Vector3(0, 0, 0);
		}
	}

	public void ReInit() 
	{
		Text text = transform.Find("Text").GetComponent<Text>();
		text.text = Localer.GetText("HorseFeatherPopupText");
	}

	private void OnEnterPopup() 
	{
		_isOver = true;
	}
	
	private void OnExitPopup() 
	{
		_isOver = false;
	}

	private void Update()
	{
		// Closes on a left-button release while shown, after the delay, when not over the popup;
		// _isOver is set only by OnEnterPopup and OnExitPopup.
		if(IsShowing && _canClose && !_isOver)
		{
			if(Input.GetMouseButtonUp(0))
			{
				HidePopup();	
			}
		}
	}

	private void Start() 
	{
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
}
