using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script of a button object with a "Text" child. A click is handed up the hierarchy as the
/// message "[button name]OnClick" (ButtonYes calls ButtonYesOnClick on the form), then the button
/// stays locked for UIConsts.ANTI_MULTI_CKLICK_TIMEOUT against double clicks.
/// </summary>
public class UIButton : MonoBehaviour
{
    /// <summary>
    /// False keeps the button locked after the anti-click timeout, until Enable.
    /// </summary>
    public bool AllowInteractableAfterAntiClick = true;

    private bool _isEnabled = true;

    public string Label
    {
        get { return LabelText.text; }
        set { LabelText.text = value; }
    }

    private Text LabelText
    {
        get { return transform.Find("Text").GetComponent<Text>(); }
    }

    private Button AButton
    {
        get { return GetComponent<Button>(); }
    }

    private void Awake()
    {
        AButton.onClick.AddListener(OnClick);
    }

    public void Enable()
    {
        _isEnabled = true;
        AButton.interactable = UIConsts.ENABLED_INTERACTABLE;
    }

    public void Disable()
    {
        _isEnabled = false;
        AButton.interactable = false;
    }

    /// <summary>
    /// True unless Disable was called last.
    /// </summary>
    public bool IsActive()
    {
        return _isEnabled;
    }

    public void OnClick()
    {
        if (!AButton.interactable)
        {
            return;
        }
        AButton.interactable = false;
        Invoke("EndAntiClick", UIConsts.ANTI_MULTI_CKLICK_TIMEOUT);

        string handler = name + "OnClick";
        for (Transform t = transform; t != null; t = t.parent)
        {
            t.gameObject.SendMessage(handler, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void EndAntiClick()
    {
        if (AllowInteractableAfterAntiClick && _isEnabled)
        {
            AButton.interactable = UIConsts.ENABLED_INTERACTABLE;
        }
    }
}
