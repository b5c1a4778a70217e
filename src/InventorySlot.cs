/*
 * Shows one inventory item as an icon with a count, plus a hover popup with the item's localized
 * name. InitSlot must run first. It finds the Icon and Text children, creates the popup as a
 * sibling of the slot and disables the EventTrigger. RefillSlot then sets the item and turns hover
 * handling on only for real items. Entering and leaving the slot show and hide the shared popup
 * through AutosizedPopup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventorySlot : MonoBehaviour
{
    private const float SHOW_HIDE_SPEED = 0.2f;
    public Text Text
    {
        get;
        set;
    }

    public Image Icon
    {
        get;
        set;
    }

    public GameObject InventoryPopupPrefab;

    public GameObject Popup
    {
        get;
        set;
    }

    #region CONSTRUCTORS
    public void InitSlot()
    {
        Icon = transform.Find("Icon").GetComponent<Image>();
        Text = transform.Find("Text").GetComponent<Text>();
        // The popup is parented to the slot's parent rather than the slot itself, so it can be
        // drawn above neighbouring slots.
        Popup = Instantiate(InventoryPopupPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        Popup.transform.SetParent(transform.parent, false);
        Popup.transform.localPosition = new Vector3(0, 0, 0);
        AutosizedPopup le_autosizedpopup = Popup.GetComponent<AutosizedPopup>();
        le_autosizedpopup.HidePopupForce();
        // Hover stays off until RefillSlot assigns an item other than None.
        transform.GetComponent<EventTrigger>().enabled = false;
        _isOver = false;
    }

    #endregion

    #region Refilling

    protected GameData.ItemType _type;

    public void RefillSlot(GameData.ItemType atype, int count)
    {
        _type = atype;
        HidePopupForce();
        // An empty slot hides its icon and count and ignores pointer events.
        if (_type == GameData.ItemType.None)
        {
            Icon.gameObject.SetActive(false);
            Text.gameObject.SetActive(false);
            transform.GetComponent<EventTrigger>().enabled = false;
        }
        else
        {
            Icon.gameObject.SetActive(true);
            // Loads the sprite named after the item type plus ".png" from the items atlas. It then
            // resizes the icon to that sprite's native size.
            Icon.sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", atype.ToString() + ".png");
            Icon.SetNativeSize();
            Text.gameObject.SetActive(true);
            Text.text = count.ToString();
            transform.GetComponent<EventTrigger>().enabled = true;
        }
        ReInit();
    }
    #endregion

    protected bool _isOver;
    private void OnEnterSlot()
    {
        // Moving the popup to the last sibling draws it on top of the other slots under the same
        // parent.
        Popup.transform.SetAsLastSibling();
        AutosizedPopup le_autosizedpopup = Popup.GetComponent<AutosizedPopup>();
        le_autosizedpopup.ShowPopup();
        _isOver = true;
    }
    private void OnExitSlot()
    {
        AutosizedPopup le_autosizedpopup = Popup.GetComponent<AutosizedPopup>();
        le_autosizedpopup.HidePopup();
        _isOver = false;
    }

    /// <summary>
    /// Stops any running tween on the popup and makes it fully transparent at once, instead of
    /// fading it out.
    /// </summary>
    private void HidePopupForce()
    {
        LeanTween.cancel(Popup);
        Popup.GetComponent<CanvasGroup>().alpha = 0;
        _isOver = false;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Sets the popup text to the localized string keyed by the item type name. This happens for
    /// None as well.
    /// </summary>
    private void ReInit()
    {
        AutosizedPopup le_autosizedpopup = Popup.GetComponent<AutosizedPopup>();
        le_autosizedpopup.SetText(Localer.GetText(_type.ToString()));
    }
}
