/*
 * Drives one required-item slot in a quest window: it shows an item icon and the needed count, and
 * it owns a hover popup saying how many of that item the player has. InitSlot must run once first.
 * It finds the child Icon and Text and creates the popup beside the slot under the same parent.
 * RefillSlot then fills the slot for an item type, colours the count red or white by stock, and
 * rebuilds the popup text. Show and hide calls cancel any running tween on the popup before
 * starting a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class QuestSlot : MonoBehaviour
{
	const float SHOW_HIDE_SPEED = 0.2f;

	public GameObject LittlePopupPrefab;

	public Text Text {
		get;
		set;
	}

	public Image Icon {
		get;
		set;
	}

	public GameObject Popup {
		get;
		set;
	}

	/// <summary>
	/// Item type from the last RefillSlot; ReInit uses it for the popup's name and count.
	/// </summary>
	protected GameData.ItemType	_type;

	/// <summary>
	/// Set true when the popup is shown and false on every hide path.
	/// </summary>
	protected bool _isOver;

	/// <summary>
	/// Guards the one-time tenfold scaling of the popup offsets in RefillSlot.
	/// </summary>
	protected bool _extraScaled;

	/// <summary>
	/// Must run before RefillSlot, because Icon, Text and Popup stay null until it has run. The
	/// EventTrigger stays off until a refill, so an empty slot does not react to pointer events.
	/// </summary>
	public void InitSlot() {
		transform.localScale = new Vector3( 1,1,1);
		Icon = transform.Find("Icon").GetComponent<Image>();
		Text = transform.Find("Text").GetComponent<Text>();
		Popup = Instantiate( LittlePopupPrefab );
		// The popup is placed under the slot's parent, not under the slot. Hiding the slot
		// therefore leaves the popup active, which is why every hide path zeroes its alpha.
		Popup.transform.SetParent( transform.parent, false );
		// Being the last sibling, the popup draws above the slots that were created before it.
		Popup.transform.SetAsLastSibling();
		Popup.GetComponent<AutosizedPopup> ().HidePopupForce ();
		transform.GetComponent<EventTrigger> ().enabled = false;
		_isOver = false;
	}

	/// <summary>
	/// Returns false when the player lacks enough of the item. The count text then turns red.
	/// Example: needed 5 while holding 3 gives a red "5" and false.
	/// </summary>
	public bool RefillSlot(GameData.ItemType atype, int needed, bool isScreenCoords = false) {
		bool result = true;
		gameObject.SetActive(true);
		transform.GetComponent<EventTrigger> ().enabled = true;
		Icon.sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", atype.ToString() + ".png");
		// Sprites narrower or shorter than 54 px take their native size; larger ones keep the
		// Image's existing rect.
		if (Icon.sprite.rect.width < 54 || Icon.sprite.rect.height < 54) {
			Icon.SetNativeSize ();
		} 

		_type = atype;
		Text.text = needed.ToString();
		if (!IsEnoughItems (atype, needed)) { 
			Text.color = Color.red;  
			result = false;
		} else { 
			Text.color = Color.white;
			result = true;
		}
		Popup.GetComponent<AutosizedPopup> ().ScreenCoords = isScreenCoords;
		if (isScreenCoords && !_extraScaled) {
			// Offsets are scaled tenfold only once, on the first refill in screen coordinates.
			Popup.GetComponent<AutosizedPopup> ().ExtraDX *= 10;
			Popup.GetComponent<AutosizedPopup> ().ExtraDY *= 10;
			_extraScaled = true;
		}
		// The popup is hidden before ReInit, so a popup left open by the previous item does not
		// stay visible.
		HidePopupForce ();
		ReInit ();
		return result;
	}

	public void HidePopupForce() {
		LeanTween.cancel( Popup );
		Popup.GetComponent<CanvasGroup>().alpha = 0;
		_isOver = false;
	}

	/// <summary>
	/// This works on any given popup, yet it still clears this slot's _isOver.
	/// </summary>
	public void HidePopupForce(GameObject popup) {
		LeanTween.cancel( popup );
		popup.GetComponent<CanvasGroup>().alpha = 0;
		_isOver = false;
	}

	public void HideSlot() {
		gameObject.SetActive (false);
		transform.GetComponent<EventTrigger> ().enabled = false;
		HidePopupForce ();
	}

	void OnEnterSlot() {
		ShowPopup();
	}

	void OnExitSlot() {
		HidePopup();
	}

	/// <summary>
	/// The tween is cancelled first so a hide still in progress cannot fade out the popup that is
	/// now being shown.
	/// </summary>
	protected void ShowPopup() {
		LeanTween.cancel( Popup );
		Popup.GetComponent<AutosizedPopup> ().ShowPopup();
		_isOver = true;
	}

	protected void HidePopup() {
		LeanTween.cancel( Popup );
		Popup.GetComponent<AutosizedPopup> ().HidePopup();
		_isOver = false;
	}

	/// <summary>
	/// Wood, Stone and Food are checked against the user's Resources table, and every other type
	/// against the item count. Owning exactly the needed amount passes: have 3, need 3 gives true.
	/// </summary>
	public bool IsEnoughItems(GameData.ItemType itemType, int itemsNeeded) {
		if (itemType == GameData.ItemType.Wood) {
			if (Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood] < itemsNeeded) {
				return false;
			}
		}
		else if (itemType == GameData.ItemType.Stone) {
			if (Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone] < itemsNeeded) {
				return false;
			}
		}
		else if (itemType == GameData.ItemType.Food) {
			if (Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Food] < itemsNeeded) {
				return false;
			}
		}
		else {
			if (Singleton<GameManager>.Instance.Settings.User.GetItemsCount(itemType) < itemsNeeded) {
				return false;
			}
		}
		return true;
	}

	void Start () {
	}

	/// <summary>
	/// Fills the localized "YouHave" template, putting the item name in {0} and the count in {1},
	/// and copies the slot icon into the popup.
	/// </summary>
	void ReInit() {
		int itemCount = Singleton<GameManager>.Instance.Settings.User.GetItemsCount(_type);
		string text = Localer.GetText("YouHave");
		string resCount = itemCount.ToString();
		string resName = Localer.GetText(_type.ToString());
		text = text.Replace("{0}", resName);
		text = text.Replace("{1}", resCount);
		Popup.GetComponent<AutosizedPopup> ().SetText(text);
		Popup.transform.Find("Icon").GetComponent<Image>().sprite = Icon.sprite;
	}
}
