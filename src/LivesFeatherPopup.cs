/*
 * Popup offering a phoenix feather. The count label turns red at zero; the button opens the shop's
 * feather tab when none are left, or spends one feather, refills lives to the maximum, announces
 * the change and spawns the feather effect. It closes on any mouse release outside it once
 * _canClose is set, 0.05 s after each show. InitPopup must run first so _button is found.
 */
using UnityEngine;
using UnityEngine.UI;

public class LivesFeatherPopup : MonoBehaviour
{
	private const float SHOW_HIDE_SPEED = 0.2f;
	
	private Transform _button;
	
	private bool _isOver;
	private bool _canClose;
	
	public bool IsShowing { get; set; }
	
	public void InitPopup()
	{
		_button = transform.Find("FeatherButton");
	}
	
	private void UpdateButton()
	{
		int count = GameManager.Instance.Settings.User.Feathers;
		
		_button.Find("CountText").GetComponent<Text>().text = count.ToString();
		
		if (count > 0) {
			_button.Find("CountText").GetComponent<Text>().color = Color.white;
		}
		else {
			_button.Find("CountText").GetComponent<Text>().color = Color.red;
		}
	}
	
	public void HideForce()
	{
		LeanTween.cancel(gameObject);
		
		IsShowing = false;
		
		transform.GetComponent<CanvasGroup>().alpha = 0;
		transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
	}
	
	public void ShowForce()
	{
		transform.localScale = new Vector3(1, 1, 1);
		LeanTween.cancel(gameObject);
		
		IsShowing = true;
		UpdateButton();
		
		transform.GetComponent<CanvasGroup>().alpha = 1;
		transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
		
		ReInit();
		
		_canClose = false;
		Invoke("SetCanClose", 0.05f);
	}
	
	public void ShowPopup()
	{
		// The close delay restarts even when the popup is already showing; the early return then
		// skips the refresh and fade-in.
		CancelInvoke();
		
		_canClose = false;
		Invoke("SetCanClose", 0.05f);
		
		if (IsShowing) {
			return;
		}
		
		transform.localScale = new Vector3(1, 1, 1);
		LeanTween.cancel(gameObject);
		
		IsShowing = true;
		UpdateButton();
		
		transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
		
		// Fade-in time scales with the missing alpha: from 0.5 it takes 0.1 s.
		float time = SHOW_HIDE_SPEED * (1 - gameObject.GetComponent<CanvasGroup>().alpha);
		LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 1, time).setOnUpdate(
			(float val) => { gameObject.GetComponent<CanvasGroup>().alpha = val;});
		
		ReInit();
	}
	
	public void HidePopup()
	{
		LeanTween.cancel(gameObject);
		// A pending SetCanClose is dropped; the next show schedules it again.
		CancelInvoke();
		
		IsShowing = false;
		
		transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
		float time = SHOW_HIDE_SPEED * gameObject.GetComponent<CanvasGroup>().alpha;
		LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 0, time).setOnUpdate(
			(float val) => { gameObject.GetComponent<CanvasGroup>().alpha = val;});
	}

	private void SetCanClose()
	{
		_canClose = true;
	}
	
	public void FeatherButtonOnClick()
	{
		HidePopup();

		int count = GameManager.Instance.Settings.User.Feathers;
		if (count <= 0) {
			EventData eventData = new EventData("OnOpenFormNeededEvent");
			eventData.Data["tab"] = "feathers";
			eventData.Data["form"] = UIConsts.FORM_ID.SHOP;
			GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
		}
		else
		{
			// One feather gives a full refill however many lives remain.
			GameManager.Instance.Settings.User.Feathers--;

			GameManager.Instance.Settings.User.Lives = Consts.MAX_LIVES_COUNT;
			GameManager.Instance.EventManager.CallOnLivesCountChangedEvent(null);

			GameObject effect = (GameObject)Instantiate(Resources.Load("Prefabs/Map/PhoenixFeatherEffect"));
			// Parented two levels up, outside this popup, and centered there.
			effect.transform.SetParent(transform.parent.parent);
			effect.transform.localPosition = new Vector3(0, 0, 0);
		}
	}
	
	public void ReInit()
	{
		// Re-reads the localized text on every show.
		Text aText = transform.Find("Text").GetComponent<Text>();
		aText.text = Localer.GetText("LivesFeatherPopupText");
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
		if (IsShowing && _canClose && !_isOver && Input.GetMouseButtonUp(0)) {
			HidePopup();
		}
	}
	
	private void Start()
	{
	}
}
