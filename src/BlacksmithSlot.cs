/*
 * Represents one craft item in the blacksmith list. InitSlot picks one of three states from
 * CraftItemsProgress for the item. The hidden state covers None, SomeLast or an X of -666; the
 * sold-out state is an X of 0; otherwise the slot is available, with its trigger on and a NEW
 * label when Y is 1. ShowSlot and HideSlot animate between the available and sold-out states.
 * Selection swaps the back sprite between StateSprites[0] and StateSprites[1], and a click reports
 * the slot upward.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BlacksmithSlot : MonoBehaviour
{
	public Image Icon;
	public List<Sprite>	AveilableIcons;
	
	public GameData.CraftItemType ItemType { get; set; }

	private Image				_backImage;
	public EventTrigger			_trigger;

	public List<Sprite>			StateSprites;

	public void InitSlot(GameData.CraftItemType itemType)
	{
		_backImage = transform.GetComponent<UnityEngine.UI.Image>();

		ItemType = itemType;
	
		// Hidden state: no icon, no labels and no interaction.
		if(itemType == GameData.CraftItemType.None || itemType == GameData.CraftItemType.SomeLast || Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress[itemType].X == -666) {
			Icon.CrossFadeAlpha(0f, 0f, false);
			transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>().alpha = 0f;
			DisableSlot();
			transform.Find("SoldOutText").GetComponent<CanvasGroup>().alpha = 0f;
		} else if(Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress[itemType].X == 0) {
			Icon.CrossFadeAlpha(0.5f, 0f, false);
			Icon.sprite = AveilableIcons[(int)ItemType];
			Icon.SetNativeSize();
			transform.Find("SoldOutText").GetComponent<CanvasGroup>().alpha = 1f;
			transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>().alpha = 0f;
			DisableSlot();
		} else {
			Icon.CrossFadeAlpha(1f, 0f, false);
			Icon.sprite = AveilableIcons[(int)ItemType];
			Icon.SetNativeSize();
			transform.Find("SoldOutText").GetComponent<CanvasGroup>().alpha = 0f;
			EnableSlot();
			
			// A Y of 1 shows the NEW label on an available slot.
			if(Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress[itemType].Y == 1) {
				transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>().alpha = 1f;
			} else {
				transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>().alpha = 0f;
			}
		}
	}
	
	public void ShowSlot()
	{
		Icon.CrossFadeAlpha(1f, 0.5f, false);
		EnableSlot();
				
		StartCoroutine(Helpers.FadeInCanvasGroup(transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>(), 0.5f));
	}
	
	public void HideSlot()
	{
		Icon.CrossFadeAlpha(0.5f, 0.5f, false);
		
		DisableSlot();
		// Resets the back sprite to StateSprites[0] before the sold-out label fades in.
		OnExitSlot();
		
		StartCoroutine(Helpers.FadeInCanvasGroup(transform.Find("SoldOutText").GetComponent<CanvasGroup>(), 0.5f));
	}
	
	public void HideNewText()
	{
		StartCoroutine(Helpers.FadeOutCanvasGroup(transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>(), 0.5f));
	}
	
	public void ReInit()
	{
		transform.Find("BlacksmithNewText").GetComponent<Text>().text = Localer.GetText("NEW");
		transform.Find("SoldOutText").GetComponent<Text>().text = Localer.GetText("SoldOut");
	}
	
	private void EnableSlot()
	{
		_trigger.enabled = true;
	}
	
	private void DisableSlot()
	{
		_trigger.enabled = false;
	}
	
	/// <summary>
	/// Turning the trigger off before highlighting leaves StateSprites[1] in place until
	/// UnSelectSlot turns the trigger back on.
	/// </summary>
	public void SelectSlot()
	{
		DisableSlot();
		OnEnterSlot();
	}
	
	public void UnSelectSlot()
	{
		// Hidden and sold-out slots return without re-enabling the trigger, which keeps the state
		// InitSlot gave them.
		if(ItemType == GameData.CraftItemType.None || ItemType == GameData.CraftItemType.SomeLast || Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress[ItemType].X == -666 || Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress[ItemType].X == 0) {
			return;
		}
		
		EnableSlot();
		OnExitSlot();
	}
	
	public void OnEnterSlot()
	{
		_backImage.sprite = StateSprites[1];
	}
	
	public void OnExitSlot()
	{
		_backImage.sprite = StateSprites[0];
	}
	
	/// <summary>
	/// Sends this slot to ClickOnSlot on the grandparent, so the slot must sit two levels below
	/// that receiver.
	/// </summary>
	public void OnClickSlot()
	{
		transform.parent.parent.SendMessage("ClickOnSlot", this);
	}
}
