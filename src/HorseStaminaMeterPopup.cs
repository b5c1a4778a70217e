/*
 * Popup with four horse-item buttons and a blacksmith link. InitPopup must run before any show,
 * since the buttons are looked up once by child name into _buttons. Each show refreshes the
 * counts, enabling an item button only when the user holds one and the blacksmith button only once
 * "Blacksmith" appears in the upgrade progress. Using an item goes through Settings and then
 * redraws that one button. A mouse release anywhere outside the popup closes it once _canClose is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HorseStaminaMeterPopup : MonoBehaviour
{
	private const float SHOW_HIDE_SPEED = 0.2f;

	private Dictionary<GameData.CraftItemType, Transform> _buttons;

	/// <summary>
	/// Set and cleared by OnEnterPopup and OnExitPopup; while true, a mouse release does not close
	/// the popup.
	/// </summary>
	private bool _isOver;
	/// <summary>
	/// False for 0.05 s after each show, so a mouse release in that window does not close the popup
	/// that was just opened.
	/// </summary>
	private bool _canClose;

	private GameData.CraftItemType _itemType;

	public bool IsShowing { get; set; } 

	public void InitPopup()
	{
		_buttons = new Dictionary<GameData.CraftItemType, Transform>();
		_buttons.Add(GameData.CraftItemType.Saddle, transform.Find("SaddleButton"));
		_buttons.Add(GameData.CraftItemType.Horseshoe, transform.Find("HorseshoeButton"));
		_buttons.Add(GameData.CraftItemType.Reins, transform.Find("ReinsButton"));
		_buttons.Add(GameData.CraftItemType.Brush, transform.Find("BrushButton"));
	}

	private void UpdateAllButtons()
	{
		UpdateButton(GameData.CraftItemType.Saddle);
		UpdateButton(GameData.CraftItemType.Horseshoe);
		UpdateButton(GameData.CraftItemType.Reins);
		UpdateButton(GameData.CraftItemType.Brush);

		Transform blacksmithButton = transform.Find("ButtonToBlacksmith");
		UIButton button = blacksmithButton.GetComponent<UIButton>();
		UserNameButtonColorizer colorizer = blacksmithButton.GetComponent<UserNameButtonColorizer>();

		if (GameManager.Instance.Settings.User.UpgradesProgress.ContainsKey("Blacksmith")) {
			button.Enable();
			colorizer.Activate();
		}
		else {
			button.Disable();
			colorizer.Deactivate();
		}
	}

	private void UpdateButton(GameData.CraftItemType atype)
	{
		int count = GameManager.Instance.Settings.User.HorseItems[atype];

		Transform button = _buttons[atype];
		button.GetComponent<UIButton>().AllowInteractableAfterAntiClick = false;
		// Zero shows an empty label rather than "0".
		if (count == 0) {
			button.Find("CountText").GetComponent<Text>().text = string.Empty;
		}
		else {
			button.Find("CountText").GetComponent<Text>().text = count.ToString();
		}

		if (count > 0) {
			button.GetComponent<UIButton>().Enable();
		}
		else {
			button.GetComponent<UIButton>().Disable();
		}
	}

	/// <summary>
	/// Hides at once, with no tween and without notifying the parent, unlike HidePopup.
	/// </summary>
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
		UpdateAllButtons();
		
		transform.GetComponent<CanvasGroup>().alpha = 1;
		transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
		
		ReInit();

		_canClose = false;
		Invoke("SetCanClose", 0.05f);
	}

	public void ShowPopup()
	{
		// Drops any SetCanClose still pending from an earlier show before a new one is scheduled.
		CancelInvoke();
		
		transform.localScale = new Vector3(1, 1, 1);
		LeanTween.cancel(gameObject);
		
		IsShowing = true;
		UpdateAllButtons();
		
		transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
		
		// Tween time scales with how far alpha has to go: from 0.5 the fade-in takes 0.1 s, from 0
		// the full 0.2 s.
		float time = SHOW_HIDE_SPEED * (1 - gameObject.GetComponent<CanvasGroup>().alpha);
		LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 1, time).setOnUpdate(
			(float val) => { gameObject.GetComponent<CanvasGroup>().alpha = val;});
		
		ReInit();
		
		_canClose = false;
		Invoke("SetCanClose", 0.05f);
	}

	private void SetCanClose()
	{
		_canClose = true;
	}

	public void HidePopup()
	{
		CancelInvoke();
		LeanTween.cancel(gameObject);
		
		IsShowing = false;
		
		transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
		// From alpha 1 the fade-out takes 0.2 s; an already hidden popup gets a zero-length tween.
		float time = SHOW_HIDE_SPEED * gameObject.GetComponent<CanvasGroup>().alpha;
		LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 0, time).setOnUpdate(
			(float val) => { gameObject.GetComponent<CanvasGroup>().alpha = val;});

		// SendMessage requires a receiver by default, so the parent needs an OnClosePopup method.
		transform.parent.SendMessage("OnClosePopup");
	}

	public void SaddleButtonOnClick()
	{
		GameManager.Instance.Settings.UseHorseItem(GameData.CraftItemType.Saddle);
		UpdateButton(GameData.CraftItemType.Saddle);
	}

	public void HorseshoeButtonOnClick()
	{
		GameManager.Instance.Settings.UseHorseItem(GameData.CraftItemType.Horseshoe);
		UpdateButton(GameData.CraftItemType.Horseshoe);
	}

	public void ReinsButtonOnClick()
	{
		GameManager.Instance.Settings.UseHorseItem(GameData.CraftItemType.Reins);
		UpdateButton(GameData.CraftItemType.Reins);
	}

	public void BrushButtonOnClick()
	{
		GameManager.Instance.Settings.UseHorseItem(GameData.CraftItemType.Brush);
		UpdateButton(GameData.CraftItemType.Brush);
	}

	public void ButtonToBlacksmithOnClick()
	{
		// Hidden first, so the parent receives OnClosePopup before the blacksmith form is
		// requested.
		HidePopup();

		EventData eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] = UIConsts.FORM_ID.BLACKSMITH;
		GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}

	public void ReInit()
	{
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
