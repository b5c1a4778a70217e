/*
 * Converts Consts.ConvertResourcesRate units of food, wood or stone into one gold. Start registers
 * pointer enter and exit handlers that track _isOver, localizes the bottom text and hides the
 * popup. While the popup is shown, Update closes it on a left mouse release that happens outside
 * it. UpdatePopup dims and disables each option whose resource is below the rate. ConvertResources
 * deducts the resource, reports the new total, adds gold and refreshes both the popup and the
 * map's quest states.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;

public class TradePopup : MonoBehaviour
{
	public List<CanvasGroup> Groups;
	public UnityEngine.UI.Text DownText;

	bool _isOver;
	
	void Start()
	{
		_isOver = false;
	
		EventTrigger trigger = transform.GetComponent<EventTrigger>();
		if(trigger == null) {
			trigger = gameObject.AddComponent<EventTrigger>();
		}
	
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerEnter;
		entry.callback = new EventTrigger.TriggerEvent();
		// Pointer enter and exit keep _isOver current, so Update knows whether a mouse release
		// happened over the popup.
		UnityEngine.Events.UnityAction<BaseEventData> enterCallback = new UnityEngine.Events.UnityAction<BaseEventData>(OnEnter);
		entry.callback.AddListener(enterCallback);
		trigger.triggers.Add(entry);
		
		EventTrigger.Entry exitEntry = new EventTrigger.Entry();
		exitEntry.eventID = EventTriggerType.PointerExit;
		exitEntry.callback = new EventTrigger.TriggerEvent();
		UnityEngine.Events.UnityAction<BaseEventData> exitCallback = new UnityEngine.Events.UnityAction<BaseEventData>(OnExit);
		exitEntry.callback.AddListener(exitCallback);
		trigger.triggers.Add(exitEntry);

		string text		= Localer.GetText("ConvertText");
		text = text.Replace("{0}", Consts.ConvertResourcesRate.ToString());
		DownText.text	= text;
		
		HideForce();
	}
	
	void OnEnter(BaseEventData baseEvent)
	{
		_isOver = true;
	}
	
	void OnExit(BaseEventData baseEvent)
	{
		_isOver = false;
	}
	
	public void HideForce()
	{
		gameObject.SetActive(false);
	}
	
	public void ShowPopup()
	{
		// Setting _isOver first keeps Update from closing the popup on a mouse release before any
		// PointerExit arrives.
		_isOver = true;

		UpdatePopup();
		
		gameObject.SetActive(true);
	}
	
	public void UpdatePopup()
	{
		// Groups 0, 1 and 2 map to food, wood and stone, in the same order as Button_0, Button_1
		// and Button_2.
		if(Singleton<GameManager>.Instance.Player.Resources[ResourceType.Food] >= Consts.ConvertResourcesRate) {
			Groups[0].interactable = true;
			Groups[0].alpha = 1f;
		} else {
			Groups[0].interactable = false;
			Groups[0].alpha = 0.5f;
		}
		
		if(Singleton<GameManager>.Instance.Player.Resources[ResourceType.Wood] >= Consts.ConvertResourcesRate) {
			Groups[1].interactable = true;
			Groups[1].alpha = 1f;
		} else {
			Groups[1].interactable = false;
			Groups[1].alpha = 0.5f;
		}
		
		if(Singleton<GameManager>.Instance.Player.Resources[ResourceType.Stone] >= Consts.ConvertResourcesRate) {
			Groups[2].interactable = true;
			Groups[2].alpha = 1f;
		} else {
			Groups[2].interactable = false;
			Groups[2].alpha = 0.5f;
		}
	}
	
	public void Button_0OnClick()
	{
		ConvertResources(ResourceType.Food);
	}
	
	public void Button_1OnClick()
	{
		ConvertResources(ResourceType.Wood);
	}
	
	public void Button_2OnClick()
	{
		ConvertResources(ResourceType.Stone);
	}
	
	/// <summary>
	/// Does not check the balance itself; it relies on UpdatePopup having disabled the option when
	/// the resource is below the rate. With a rate of 10 and 25 food, food drops to 15, the event
	/// reports 15 and gold grows by 1.
	/// </summary>
	private void ConvertResources(ResourceType rType)
	{
		MusicManager.playSound ("buy_item_from_shop");

		Singleton<GameManager>.Instance.Player.Resources[rType] -= Consts.ConvertResourcesRate;

        EventData eData = new EventData("OnResourceCollectedEvent");
        eData.Data["type"] = rType;
        eData.Data["amount"] = (int)Singleton<GameManager>.Instance.Player.Resources[rType];
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eData);

		Singleton<GameManager>.Instance.Player.AddGold(1);
		UpdatePopup();
		
		MapScript map = Camera.main.transform.GetComponent<MapScript>();
		// Asks the map on the main camera to refresh quest states after the resources have
		// changed.
		map.SetMapValue(MapValueType.MVT_UpdateQuestStates, 0, 0f, string.Empty, Vector2.zero);
	}
	
	void Update()
	{
		if(!_isOver) {
			if(Input.GetMouseButtonUp(0)) {
				HideForce();
			}
		}
	}
}
