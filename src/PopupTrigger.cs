/*
 * Shows a hover popup for this object, driven by pointer events, and makes that popup lazily in
 * CheckPopup. Awake adds pointer-enter and pointer-exit entries to an EventTrigger. Enter calls
 * ShowPopup, and exit calls HidePopup. Both go through CheckPopup, which instantiates, parents,
 * sorts, hides and labels the popup the first time only. Start calls CheckPopup too, so the popup
 * already exists, hidden, before the first hover. Text comes from SetText, or else TextId is
 * localized once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows a popup made from PopupPrefab while the pointer is over this object and hides it on exit.
/// The popup is made once, under the parent given by SetParentForPopup or else
/// ParentForPopupCascade levels up; a CanvasLayer puts it on its own sorting layer. It shows only
/// while the trigger is enabled and active (SetActive).
/// </summary>
public class PopupTrigger : MonoBehaviour
{
    public GameObject PopupPrefab;
    public string TextId = string.Empty;
    public string CanvasLayer = string.Empty;
    public int CanvasSortingOrder;
    public int ParentForPopupCascade;

    [System.NonSerialized]
    public GameObject Popup;

    /// <summary>
    /// This parent is read only when the popup is first made, so setting it after Start does not
    /// move an existing popup.
    /// </summary>
    protected Transform _parentForPopup;
    /// <summary>
    /// Set by ShowPopup and cleared by HidePopup. OnExit checks it, so an exit after an enter that
    /// showed nothing does nothing.
    /// </summary>
    protected bool _isOver;

    /// <summary>
    /// Gates only showing. A popup already shown still hides on pointer exit after
    /// SetActive(false).
    /// </summary>
    private bool _isActive = true;
    /// <summary>
    /// Stays null until SetText runs or TextId is localized. Once it is non-null, CheckPopup no
    /// longer reads TextId.
    /// </summary>
    private string _text;

    private void Awake()
    {
        // An existing EventTrigger is reused and its entries are kept, with these two appended.
        EventTrigger trigger = GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = gameObject.AddComponent<EventTrigger>();
        }
        AddEventTrigger(trigger, EventTriggerType.PointerEnter, OnEnter);
        AddEventTrigger(trigger, EventTriggerType.PointerExit, OnExit);
    }

    private void Start()
    {
        CheckPopup();
    }

    private void AddEventTrigger(EventTrigger trigger, EventTriggerType triggerType, UnityEngine.Events.UnityAction<BaseEventData> action)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = triggerType;
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(action);
        trigger.triggers.Add(entry);
    }

    private void OnEnter(BaseEventData e)
    {
        if (isActiveAndEnabled && _isActive)
        {
            ShowPopup();
        }
    }

    private void OnExit(BaseEventData e)
    {
        if (_isOver)
        {
            HidePopup();
        }
    }

    protected virtual void ShowPopup()
    {
        _isOver = true;
        CheckPopup();
        // The popup moves to the last sibling again so it draws above siblings added since it was
        // made.
        Popup.transform.SetAsLastSibling();
        Popup.GetComponent<AutosizedPopup>().ShowPopup();
    }

    protected virtual void HidePopup()
    {
        _isOver = false;
        CheckPopup();
        Popup.GetComponent<AutosizedPopup>().HidePopup();
    }

    private void CheckPopup()
    {
        if (Popup != null)
        {
            return;
        }
        Popup = (GameObject)Instantiate(PopupPrefab);
        if (_parentForPopup != null)
        {
            Popup.transform.SetParent(_parentForPopup, false);
        }
        else
        {
            Transform parent = transform;
            // Climbs ParentForPopupCascade levels. With 0 the popup goes under this object, and
            // with 2 under its grandparent.
            for (int i = 0; i < ParentForPopupCascade; i++)
            {
                parent = parent.parent;
            }
            // The one-argument SetParent keeps the popup's world position, unlike the explicit
            // parent above, which keeps local values.
            Popup.transform.SetParent(parent);
        }

        if (CanvasLayer != string.Empty)
        {
            // Its own Canvas with overrideSorting lets the popup sort by CanvasLayer and
            // CanvasSortingOrder apart from its parent canvas.
            Canvas canvas = Popup.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingLayerName = CanvasLayer;
            canvas.sortingOrder = CanvasSortingOrder;
        }
        Popup.transform.SetAsLastSibling();
        AutosizedPopup popup = Popup.GetComponent<AutosizedPopup>();
        // A freshly made popup always starts hidden, whatever state the prefab has.
        popup.HidePopupForce();
        if (_text == null && TextId != string.Empty)
        {
            _text = Localer.GetText(TextId);
        }
        popup.SetText(_text ?? string.Empty);
    }

    /// <summary>
    /// The popup's script; the popup is made here if it is not yet.
    /// </summary>
    public AutosizedPopup GetPopupScript()
    {
        CheckPopup();
        return Popup.GetComponent<AutosizedPopup>();
    }

    public void SetActive(bool value)
    {
        _isActive = value;
    }

    public void SetPopupPrefab(Object prefab)
    {
        PopupPrefab = (GameObject)prefab;
    }

    public void SetParentForPopup(Transform parent)
    {
        _parentForPopup = parent;
    }

    public void SetText(string text)
    {
        _text = text;
        // With no popup yet, the text is only stored and CheckPopup applies it later.
        if (Popup != null)
        {
            Popup.GetComponent<AutosizedPopup>().SetText(text);
        }
    }

    public void SetTextId(string textId)
    {
        TextId = textId;
        SetText(Localer.GetText(textId));
    }
}
