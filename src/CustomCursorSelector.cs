/*
 * Drives one cursor choice tile: it highlights on hover, reports its CursorName to its parent on
 * click, and shows either the selected or the unselected cursor image. InitSelector must run
 * first, because it looks up the child images named Selection, CursorSelected and CursorUnselected
 * and wires the pointer events; the other methods use those references. SetStateForce derives the
 * state from the user settings, while TurnOnForce sets it directly. Dimming goes through a
 * CanvasGroup that must sit on the same object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CustomCursorSelector : MonoBehaviour 
{
	public string CursorName = string.Empty;

	private bool _isSelected = false;
	private bool _isHided = false;

	private EventTrigger _eventTrigger = null;
	
	
	public Image Selection { get; set; }
	public Image CursorSelected { get; set; }
	public Image CursorUnselected { get; set; }

	public void InitSelector()
	{
		Selection = transform.Find("Selection").GetComponent<Image>();
		CursorSelected = transform.Find("CursorSelected").GetComponent<Image>();
		CursorUnselected = transform.Find("CursorUnselected").GetComponent<Image>();
		
		_eventTrigger = transform.GetComponent<EventTrigger>();
        // The trigger's entry list may be null, so a list is made before entries are added to it.
        if (_eventTrigger.triggers == null)
        {
            _eventTrigger.triggers = new List<EventTrigger.Entry>();
        }
		
		AddEventTrigger(OnEnterSelector, EventTriggerType.PointerEnter);
        AddEventTrigger(OnExitSelector, EventTriggerType.PointerExit);
        AddEventTrigger(OnClickSelector, EventTriggerType.PointerClick);

		UnhighlightForce();
	}

	private void AddEventTrigger(UnityAction action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
		// The pointer event data is dropped so that parameterless methods can serve as handlers.
		trigger.AddListener((eventData) => action.Invoke());

		EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
		_eventTrigger.triggers.Add(entry);
	}

    public void SetStateForce()
    {
        // The tile counts as selected when its CursorName equals the saved custom cursor name, and
        // as hidden when custom cursors are turned off in the settings.
        _isSelected = CursorName == Singleton<GameManager>.Instance.Settings.User.CustomCursorName;
        _isHided = !Singleton<GameManager>.Instance.Settings.User.CustomCursor;

        if (_isSelected)
        {
            CursorSelected.gameObject.SetActive(true);
            CursorUnselected.gameObject.SetActive(false);
        }
        else
        {
            CursorUnselected.gameObject.SetActive(true);
            CursorSelected.gameObject.SetActive(false);
        }

        if (_isHided)
        {
            // A hidden tile loses its hover highlight and is drawn at half opacity rather than
            // being removed.
            UnhighlightForce();
            HideForce();
        }
        else
        {
            ShowForce();
        }
    }

    public void TurnOnForce(bool isSelected)
    {
        // The state is taken from the caller instead of the settings, and the tile is always shown
        // at full opacity.
        _isSelected = isSelected;
        _isHided = false;

        if (_isSelected)
        {
            CursorSelected.gameObject.SetActive(true);
            CursorUnselected.gameObject.SetActive(false);
        }
        else
        {
            CursorUnselected.gameObject.SetActive(true);
            CursorSelected.gameObject.SetActive(false);
        }

        ShowForce();
    }

    public void UpdateState()
    {
        SetStateForce();
    }

	private void UnhighlightForce()
	{
		Selection.gameObject.SetActive(false);
	}

	private void Unhighlight()
	{
		Selection.gameObject.SetActive(false);
	}

	private void Highlight()
	{
		Selection.gameObject.SetActive(true);
	}

    public void HideForce()
    {
        transform.GetComponent<CanvasGroup>().alpha = 0.5f;
    }

    public void ShowForce()
    {
        transform.GetComponent<CanvasGroup>().alpha = 1.0f;
    }
	
	private void OnEnterSelector()
    {
		Highlight();
    }

    private void OnExitSelector()
    {
		Unhighlight();
    }

	private void OnClickSelector()
	{
		// The parent needs a CursorSelectorClicked method that takes a string. SendMessage reports
		// an error if nothing there receives it.
		transform.parent.SendMessage("CursorSelectorClicked", CursorName);
	}
}
