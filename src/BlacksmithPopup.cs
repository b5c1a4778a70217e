/*
 * Shows the crafting details for one craft item: its icon, localized name and description, a
 * centered row of up to four material slots, and a craft button. Start finds the child UI,
 * InitPopup builds a fixed pool of four BlacksmithPopupSlot objects and sorts the button's two
 * PopupTriggers, and then the popup hides itself. ShowPopup lays out the slots for the recipe and
 * hands over to UpdatePopup. UpdatePopup refills the slots, enables the button only when crafting
 * is allowed, and picks which hint trigger is active. ButtonCraftOnClick sends CraftItem to the
 * parent and animates a five-second filler.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class BlacksmithPopup : MonoBehaviour
{
	public GameObject SlotPrefab;
	/// <summary>
	/// Indexed by the integer value of GameData.CraftItemType, so the list order must follow that
	/// enum.
	/// </summary>
	public List<Sprite> AveilableIcons;

	/// <summary>
	/// InitPopup assigns here any button trigger whose TextId is not MissingMaterials; UpdatePopup
	/// enables it when materials suffice but the button is still blocked.
	/// </summary>
	private PopupTrigger	_NoCommedationTrigger;
	private PopupTrigger	_NoMaterialsTrigger;

	/// <summary>
	/// Base local position of the slot row; ShowPopup keeps its y and recomputes x for each recipe.
	/// </summary>
	private Vector3	_slotsPos;
	private float _slotWidth;
	
	public Image Icon { get; set; }
	public GameObject AButtonCraft { get; set; }
	public Text TextName { get; set; }
	public Text TextDescription { get; set; }
	public Text TextMaterials { get; set; }
	public List<BlacksmithPopupSlot> Slots { get; set; }
	
	public GameData.CraftItemType ItemType { get; set; }

	/// <summary>
	/// Must run after Start has found AButtonCraft, because it reorders the button and reads
	/// triggers from it. It creates a fixed pool of four slots, so any recipe shown later must need
	/// at most four items.
	/// </summary>
	void InitPopup()
	{
		_slotsPos = new Vector3(0, -60, 0);
		_slotWidth = 74;
		
		ItemType = GameData.CraftItemType.None;
		
		Slots = new List<BlacksmithPopupSlot>();
		
		for(int i = 0; i < 4; i++) {
			GameObject newObj = Instantiate(SlotPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
			newObj.transform.parent = transform;
			newObj.transform.localScale = new Vector3(1f, 1f, 1f);
			
			BlacksmithPopupSlot slotScript = newObj.GetComponent<BlacksmithPopupSlot>();
			Slots.Add (slotScript);
			
			newObj.transform.localPosition = _slotsPos;
			
			slotScript.InitSlot();
		}

		// Moving the button to the last sibling draws it above the newly instantiated slots.
		AButtonCraft.transform.SetAsLastSibling();

		// If the button carries more than two triggers, the last one whose TextId is not
		// MissingMaterials wins.
		PopupTrigger[] triggers = AButtonCraft.GetComponents<PopupTrigger>();
		for(int i = 0; i < triggers.Length; ++i) {
			PopupTrigger currentTrigger = triggers[i];
		
			if(currentTrigger.TextId == "MissingMaterials") {
				_NoMaterialsTrigger = triggers[i];
			} else {
				_NoCommedationTrigger = triggers[i];
			}
		}
	}

	public void HideForce()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Lays out the slot row for the recipe, then lets UpdatePopup fill the slots and set the
	/// button and hint state; itemType must have an entry in XMLcraftItemsData.
	/// </summary>
	public void ShowPopup(GameData.CraftItemType itemType, bool forceBlockCraft)
	{
		gameObject.SetActive(true);
		
		ItemType = itemType;

		// Resets the progress filler to zero width so an earlier craft animation does not remain
		// visible.
		AButtonCraft.transform.Find("Filler").transform.localScale = new Vector3(0f, 1f, 1f);
		
		if(itemType == GameData.CraftItemType.None) {
			Icon.gameObject.SetActive(false);
		} else {
			Icon.gameObject.SetActive(true);
			
			Icon.sprite = AveilableIcons[(int)ItemType];
			Icon.SetNativeSize();
		}
		
		// Hides all four slots first, so slots a shorter recipe does not use stay hidden.
		for(int i = 0; i < 4; ++i) {
			Slots[i].HideSlot();
		}
		
		int count = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[itemType].RequiredItems.Count;
		Vector3 slotPos = _slotsPos;
		// Centers the row on x = 0: with 3 items and a width of 74, x starts at -74, which gives
		// positions -74, 0 and 74.
		slotPos.x = -((count - 1) * _slotWidth / 2);
		
		bool isAllEnough	= true;
		for(int i = 0; i < count; ++i) {
			bool isEnough = Slots[i].RefillSlot(Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[itemType].RequiredItems[i].Id, Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[itemType].RequiredItems[i].Count);
			isAllEnough = isAllEnough && isEnough;
			
			Slots[i].transform.localPosition = slotPos;
			
			slotPos.x += _slotWidth;
		}
		
		float RoyalCommendation = Singleton<GameManager>.Instance.Settings.User.RoyalCommendation;
		if(isAllEnough && RoyalCommendation > 0 && !forceBlockCraft) {
			AButtonCraft.GetComponent<UnityEngine.UI.Button>().enabled = true;
		} else {
			AButtonCraft.GetComponent<UnityEngine.UI.Button>().enabled = false;
		}
		
		UpdatePopup(forceBlockCraft);
	
	}
	
	/// <summary>
	/// Re-reads the inventory for the current ItemType, so it can refresh after resources change
	/// without laying out the slots again; it also cancels the running filler tween.
	/// </summary>
	public void UpdatePopup(bool forceBlockCraft)
	{
        gameObject.SetActive(true);
    
		ReInit ();
		LeanTween.cancel(gameObject);
		
		AButtonCraft.transform.Find("Filler").transform.localScale = new Vector3(0f, 1f, 1f);
		
		int count = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[ItemType].RequiredItems.Count;
		bool isAllEnough	= true;
		for(int i = 0; i < count; ++i) {
			bool isEnough = Slots[i].RefillSlot(Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[ItemType].RequiredItems[i].Id, Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[ItemType].RequiredItems[i].Count);
			isAllEnough = isAllEnough && isEnough;
		}
		
		float RoyalCommendation = Singleton<GameManager>.Instance.Settings.User.RoyalCommendation;
		
		// Crafting is allowed only when every material is present, RoyalCommendation is above zero
		// and the caller did not block it.
		if(isAllEnough && RoyalCommendation > 0 && !forceBlockCraft) {
			AButtonCraft.GetComponent<UnityEngine.UI.Button>().interactable	= true;
			AButtonCraft.GetComponent<UnityEngine.UI.Button>().enabled 		= true;
			// A zero-duration CrossFadeAlpha sets alpha at once: 1 when crafting is possible, 0.6
			// when it is not.
			AButtonCraft.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(1f, 0f, false);
			AButtonCraft.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(1f, 0f, false);
			
			AutosizedPopup popup = _NoCommedationTrigger.GetPopupScript();
			if(popup != null) {
			    popup.HidePopupForce();
			}
			popup = _NoMaterialsTrigger.GetPopupScript();
			if(popup != null) {
			    popup.HidePopupForce();
			}
			
			_NoCommedationTrigger.enabled = false;
			_NoMaterialsTrigger.enabled = false;
		} else {
			AButtonCraft.GetComponent<UnityEngine.UI.Button>().interactable = false;
			AButtonCraft.GetComponent<UnityEngine.UI.Button>().enabled = false;
			AButtonCraft.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(0.6f, 0f, false);
			AButtonCraft.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(0.6f, 0f, false);
			
			// With no forced block, exactly one hint trigger is enabled. Missing materials takes
			// precedence; otherwise the failure must be RoyalCommendation, so the commendation
			// hint is used.
			if(!forceBlockCraft) {
				if(!isAllEnough) {
					_NoCommedationTrigger.enabled = false;
					_NoMaterialsTrigger.enabled = true;
				} else {
					_NoCommedationTrigger.enabled = true;
					_NoMaterialsTrigger.enabled = false;
				}
			} else {
				// A forced block shows no hint: any open hint popup is hidden and both triggers
				// are disabled.
				AutosizedPopup popup = _NoCommedationTrigger.GetPopupScript();
				if(popup != null) {
				    popup.HidePopupForce();
				}
				popup = _NoMaterialsTrigger.GetPopupScript();
				if(popup != null) {
				    popup.HidePopupForce();
				}
				
				_NoCommedationTrigger.enabled = false;
				_NoMaterialsTrigger.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Disables the button so it cannot fire again, asks the parent to craft through SendMessage,
	/// and grows the filler's x scale from 0 to 1 over five seconds. UpdatePopup cancels that tween
	/// and resets the filler.
	/// </summary>
	public void ButtonCraftOnClick()
	{
		AButtonCraft.GetComponent<UnityEngine.UI.Button>().enabled = false;
	
		transform.parent.SendMessage("CraftItem", ItemType);
		
		LeanTween.value(gameObject, new Vector3(0f, 1f, 1f), new Vector3(1f, 1f, 1f), 5f).setOnUpdate(  (Vector3 val)=>{
			AButtonCraft.transform.Find("Filler").transform.localScale = val;
		} );
		
	}
	
	public void ReInit()
	{
		TextMaterials.text = Localer.GetText("Materials");
		
		if(ItemType == GameData.CraftItemType.None) {
			TextName.text = string.Empty;
			TextDescription.text = string.Empty;
		} else {
			TextName.text	= Localer.GetText("CI_" + ItemType.ToString());
			
			string text = Localer.GetText("CI_" + ItemType.ToString() + "_descr");
			// Morningstar descriptions fill {0} with the power-up upgrade level plus 3, so level 2
			// shows 5.
			if(ItemType == GameData.CraftItemType.Morningstar) {
				text = text.Replace("{0}", (Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3).ToString());
			}
			TextDescription.text = text;
		}
		
		AButtonCraft.GetComponent<UIButton>().Label = Localer.GetText("Craft");
	}
	
	void Update () {
	}
	
	/// <summary>
	/// Looks up the child UI by name before InitPopup needs it, then starts hidden until ShowPopup
	/// is called.
	/// </summary>
	void Start()
	{
		TextMaterials	= transform.Find("Text_Materials").GetComponent<UnityEngine.UI.Text>();
		TextName		= transform.Find("Text_Name").GetComponent<UnityEngine.UI.Text>();
		TextDescription	= transform.Find("Text_Description").GetComponent<UnityEngine.UI.Text>();

		AButtonCraft	= HelperFunctions.GetChildGameObject(this.gameObject, "ButtonCraft");
		Icon 			= HelperFunctions.GetChildGameObject(this.gameObject, "Icon").GetComponent<UnityEngine.UI.Image>();
		
		InitPopup();
		
		HideForce();
	}
}
