/*
 * Displays one material requirement of a recipe: its icon, the required count (red when the player
 * has too few), and a small hover popup showing how many of that item the player holds. InitSlot
 * runs once to create the hover popup. RefillSlot loads each requirement and reports whether it is
 * met, and HideSlot clears the slot. OnEnterSlot and OnExitSlot show and hide the hover popup, and
 * the slot's EventTrigger is enabled only while the slot holds a requirement.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BlacksmithPopupSlot : MonoBehaviour
{
	private const float SHOW_HIDE_SPEED = 0.2f;
	
	public GameObject LittlePopupPrefab;

	public Text 		Text { get; set; }
	public Image 		Icon { get; set; }
	public GameObject	LittlePopup { get; set; }
	
	protected GameData.ItemType	_type;
	protected bool				_isOver;
	
	/// <summary>
	/// Called once by BlacksmithPopup after instantiation. The hover popup is parented beside the
	/// slot rather than inside it, and placed last so it draws over the slots. Slot events stay off
	/// until RefillSlot.
	/// </summary>
	public void InitSlot()
	{
		Icon = transform.Find("Icon").GetComponent<UnityEngine.UI.Image>();
		Text = transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
		
		LittlePopup = Instantiate(LittlePopupPrefab);
		LittlePopup.transform.SetParent(transform.parent, false);
        LittlePopup.transform.SetAsLastSibling();
		LittlePopup.GetComponent<AutosizedPopup>().HidePopupForce();
		
		transform.GetComponent<EventTrigger>().enabled = false;
		
		_isOver = false;
	}
	
	/// <summary>
	/// Returns false when the player has fewer than needed of atype, which also turns the count
	/// red.
	/// </summary>
	public bool RefillSlot(GameData.ItemType atype, int needed)
	{
		bool res = true;
		
		gameObject.SetActive(true);
	
		transform.GetComponent<EventTrigger>().enabled = true;
		
		Icon.sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", atype.ToString() + ".png");
		// Icons start at 64 by 64, and only a sprite smaller in both dimensions keeps its native
		// size: a 48 by 40 sprite shows at 48 by 40, while an 80 by 50 one is squeezed into 64 by
		// 64.
		Icon.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(64f, 64f);
		if(Icon.sprite.rect.height < 64f) {
		    if(Icon.sprite.rect.width < 64f) {
			    Icon.SetNativeSize();
			}
		}
		
		_type = atype;
		
		Text.text		= needed.ToString();
		
		if(!IsEnoughItems(atype, needed)) {
			Text.color	= Color.red;
			res = false;
		} else {
			Text.color	= Color.white;
			res = true;
		}
		
		// Refreshes the hover text after _type has been set, because ReInit reads it.
		ReInit();
		
		return res;
	}
	
	/// <summary>
	/// Hides the popup at once by cancelling its tweens and zeroing the CanvasGroup alpha, unlike
	/// HidePopup, which goes through AutosizedPopup.HidePopup.
	/// </summary>
	public void HidePopupForce()
	{
		LeanTween.cancel(LittlePopup);
		LittlePopup.GetComponent<CanvasGroup>().alpha = 0f;
		
		_isOver = false;
	}
	
	public void HidePopupForce(GameObject popup)
	{
		LeanTween.cancel(popup);
		popup.GetComponent<CanvasGroup>().alpha = 0f;
		
		_isOver = false;
	}
	
	public void HideSlot()
	{
		gameObject.SetActive(false);
	
		transform.GetComponent<EventTrigger>().enabled = false;
		
		HidePopupForce();
	}
	
	void OnEnterSlot()
	{
		ShowPopup(LittlePopup);
	}
	
	void OnExitSlot()
	{
		HidePopup(LittlePopup);
	}
	
	protected void ShowPopup(GameObject popup)
	{
		LeanTween.cancel(popup);
		popup.GetComponent<AutosizedPopup>().ShowPopup();
		
		_isOver = true;
	}
	
	protected void HidePopup(GameObject popup)
	{
		LeanTween.cancel(popup);
		popup.GetComponent<AutosizedPopup>().HidePopup();
		
		_isOver = false;
	}
	
	/// <summary>
	/// Wood, stone and food are checked against the resource store; every other type is checked
	/// against the item count.
	/// </summary>
	public bool IsEnoughItems(GameData.ItemType itemType, int itemsNeeded)
	{
		if(itemType == GameData.ItemType.Wood) {
			if(Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood] < itemsNeeded) {
				return false;
			}
		} else if(itemType == GameData.ItemType.Stone) {
			if(Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone] < itemsNeeded) {
				return false;
			}
		} else if(itemType == GameData.ItemType.Food) {
			if(Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Food] < itemsNeeded) {
				return false;
			}
		} else {
			if(Singleton<GameManager>.Instance.Settings.User.GetItemsCount(itemType) < itemsNeeded) {
				return false;
			}
		}
		
		return true;
	}
	
	void Start () {
	}
	
	/// <summary>
	/// Fills the YouHave template with the localized item name for {0} and the GetItemsCount value
	/// for {1}, then copies the slot icon into the popup.
	/// </summary>
	private void ReInit()
	{
		int itemCount = Singleton<GameManager>.Instance.Settings.User.GetItemsCount(_type);
		
		string message = Localer.GetText("YouHave");
		string cntStr = itemCount.ToString();
		string typeStr = Localer.GetText(_type.ToString());
		message = message.Replace("{0}", typeStr);
		message = message.Replace("{1}", cntStr);
		
		LittlePopup.GetComponent<AutosizedPopup>().SetText(message);
		LittlePopup.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite = Icon.sprite;
	}
}
