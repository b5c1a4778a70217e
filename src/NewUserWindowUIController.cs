/*
 * Runs the new-user dialog, which takes a name and an avatar and lets the player preview a custom
 * cursor. On open, the current user's cursor settings are saved and replaced with defaults for the
 * preview. The "isforce" event value chooses between an OK/cancel pair and a lone forced OK. Each
 * edit of the name is checked against empty text, "default" and the existing user keys, and the
 * check enables or disables the live OK button. Confirming restores the old user's cursor, adds
 * the new user and switches to it with the previewed cursor, removes "default", saves, and
 * requests the relaxed mode form. Cancel restores the cursor and, unless forced, reopens user
 * selection. Refill uses references that Start looks up, so Start must run before any OpenForm.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

using System;
using System.Collections.Generic;

public class NewUserWindowUIController : BaseUIController
{
    private GameObject _button_ok;
    private GameObject _button_ok_force;
    private GameObject _button_cancel;
    private AvatarPicker _avatarPicker;
    /// <summary>
    /// Set on each open; picks which OK button is shown, the "parameter" sent to the relaxed mode
    /// form, and whether cancel requests the user selection form.
    /// </summary>
    private bool _isForce;
    private List<CustomCursorSelector> _cursorSelectors;
    private Transform _notAvailableText;
    /// <summary>
    /// Snapshot of the current user's cursor flag and name taken in Refill, written back on both OK
    /// and cancel.
    /// </summary>
    private bool _prevUserCursor;
    private string _prevUserCursorName;
    private Text _Placeholder;


    private Toggle _checkboxCustomCursor = null;
    public Toggle CheckboxCustomCursor
    {
        get
        {
            return _checkboxCustomCursor;
        }
        set
        {
            _checkboxCustomCursor = value;
        }
    }

    

    #region implemented abstract members of BaseUIController

    /// <summary>
    /// AInputField (found in Refill) and _input (found in Start) are looked up at the same child
    /// path.
    /// </summary>
    private InputField AInputField { get; set; }
    private InputField _input { get; set; }
    /// <summary>
    /// Makes FixCarret shift the caret only once, however often it is called.
    /// </summary>
    private bool _caretFixed { get; set; }

    public override bool OpenForm(EventData e)
    {
        // The event must carry a bool under "isforce"; the unboxing cast fails for a missing key
        // or another type.
        _isForce = (bool)e.Data["isforce"];

        gameObject.SetActive(true);
        Refill();
        return true;
    }
    private void Disable()
    {
    }
    private void Enable()
    {
    }

    void Refill()
    {
        _prevUserCursor = GameManager.Instance.Settings.User.CustomCursor;
        _prevUserCursorName = GameManager.Instance.Settings.User.CustomCursorName;
        // The preview starts as "custom_cursor_0" with the custom cursor off. These writes go to
        // the current user's settings, which is why the snapshot above is taken first.
        GameManager.Instance.Settings.SetCustomCursorName("custom_cursor_0");
        GameManager.Instance.Settings.SetCustomCursor(false);

        // Toggle.isOn fires onValueChanged only when the value changes, and then
        // OnCustomCursorValueChanged hides the selectors.
        CheckboxCustomCursor.isOn = GameManager.Instance.Settings.User.CustomCursor;
        for (int j = 0; j < _cursorSelectors.Count; j++)
        {
            _cursorSelectors[j].SetStateForce();
        }

        // Both OK buttons are hidden first, then the one for this mode is shown disabled until a
        // valid name is typed.
        _button_ok.SetActive(false);
        _button_ok_force.SetActive(false);

        if (_isForce)
        {
            _button_cancel.SetActive(false);
            _button_ok_force.SetActive(true);
            _button_ok_force.GetComponent<UIButton>().Disable();
        }
        else
        {
            _button_cancel.SetActive(true);
            _button_ok.SetActive(true);
            _button_ok.GetComponent<UIButton>().Disable();
        }


        Transform trW = transform.Find("NewUserWindowFon");

        AInputField = trW.Find("InputField").GetComponent<InputField>();
        _Placeholder.text = Localer.GetText("NewUserPlaceholder"); ;
        AInputField.text = string.Empty;
        AInputField.characterLimit = MapConsts.USER_NAME_MAX_LENGTH;
        AInputField.Select();

        _notAvailableText.GetComponent<Text>().text = Localer.GetText("NotAvailableUserName");

        CheckboxCustomCursor.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("CustomCursor");
        _avatarPicker.ResetPicker();
    }

    #endregion

    #region implemented abstract members of BaseUIController

    // Use this for initialization
    void Start()
    {
        _button_ok = transform.Find("NewUserButtonOk").gameObject;
        _button_ok_force = transform.Find("NewUserButtonOkForce").gameObject;
        _button_cancel = transform.Find("NewUserButtonCancel").gameObject;
        _notAvailableText = transform.Find("NewUserWindowFon").Find("NotAvailableText");
        _notAvailableText.gameObject.SetActive(false);
        _avatarPicker = transform.Find("AvatarPicker").GetComponent<AvatarPicker>();

        _cursorSelectors = new List<CustomCursorSelector>();
        // Expects exactly three children named CustomCursorSelector_0 to _2, each drawn at 0.8
        // scale.
        for (int i = 0; i < 3; i++)
        {
            Transform tmp = transform.Find("CustomCursorSelector_" + i.ToString());
            tmp.localScale = new Vector3(0.8f, 0.8f, 1f );
            CustomCursorSelector sel = tmp.GetComponent<CustomCursorSelector>();
            sel.InitSelector();
            _cursorSelectors.Add(sel);
        }
        CheckboxCustomCursor = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_CustomCursor").GetComponent<Toggle>();
        CheckboxCustomCursor.onValueChanged.AddListener(OnCustomCursorValueChanged);

        // Assigning new event objects replaces any listeners already on the field, so only these
        // two handlers stay attached.
        _input = transform.Find("NewUserWindowFon").Find("InputField").GetComponent<InputField>();
        // Add Unity listeners for these two input field events
        InputField.SubmitEvent submitEvent = new InputField.SubmitEvent();
        submitEvent.AddListener(InputWindowOnEndEdit);
        _input.onEndEdit = submitEvent;

        InputField.OnChangeEvent changeEvent = new InputField.OnChangeEvent();
        changeEvent.AddListener(InputWindowOnValueChanged);
        _input.onValueChanged = changeEvent;

        _Placeholder = _input.transform.Find("Placeholder").GetComponent<Text>();
        _caretFixed = false;
       
    }

    private void FixCarret()
    {
        if (_caretFixed)
        {
            return;
        }

        Transform caret = _input.transform.Find("InputField Input Caret");
        Vector3 pos = caret.localPosition;
        pos.y += 13;
        caret.localPosition = pos;
        _caretFixed = true;
    }

    private void InputWindowOnEndEdit(string value)
    {
    }

    private void InputWindowOnValueChanged(string value)
    {
        // Only the OK button that matches the current mode is switched; the hidden one is left as
        // it was.
        if (IsAvailableName(value))
        {
            if (_isForce)
            {
                _button_ok_force.GetComponent<UIButton>().Enable();
            }
            else
            {
                _button_ok.GetComponent<UIButton>().Enable();
            }
        }
        else
        {
            if (_isForce)
            {
                _button_ok_force.GetComponent<UIButton>().Disable();
            }
            else
            {
                _button_ok.GetComponent<UIButton>().Disable();
            }
        }

    }

    bool IsAvailableName(string name)
    {
        // The warning is cleared on every check and shown only for a duplicate name, so empty text
        // or "default" is rejected without it.
        _notAvailableText.gameObject.SetActive(false);
        if (name == string.Empty || name == "default")
        {
            return false;
        }

        // Exact, case-sensitive match against the user keys, so "Bob" and "bob" count as different
        // names.
        foreach(KeyValuePair<string, UserData> userPair in GameManager.Instance.Settings.Users)
        {
            if (userPair.Key == name)
            {
                _notAvailableText.gameObject.SetActive(true);
                return false;
            }
        }
        return true;
    }
    #endregion

    /// <summary>
    /// Hide runs first; the cursor choice is read before ChangeUser so the preview settings carry
    /// over to the new user, and the current user gets the saved cursor settings back.
    /// </summary>
    private void NewUserButtonOkOnClick()
    {
        Hide();
        string username = AInputField.text;
        string tmpCursorName = GameManager.Instance.Settings.User.CustomCursorName;
        bool tmpCustomCursor = GameManager.Instance.Settings.User.CustomCursor;
        GameManager.Instance.Settings.SetCustomCursorName(_prevUserCursorName);
        GameManager.Instance.Settings.SetCustomCursor(_prevUserCursor);
        GameManager.Instance.Settings.AddUser(username);
        GameManager.Instance.Settings.ChangeUser(username);
        GameManager.Instance.Settings.SetCustomCursorName(tmpCursorName);
        GameManager.Instance.Settings.SetCustomCursor(tmpCustomCursor);
        // Set after ChangeUser, so the avatar goes to the new user.
        GameManager.Instance.Settings.User.AvatarId = _avatarPicker.AvatarId;
        // IsAvailableName rejects "default", so this cannot remove the user just created.
        GameManager.Instance.Settings.RemoveUser("default");
        GameManager.Instance.Settings.Save(true);
        
        EventData messageData = new EventData("OnUserChangedEvent");
        GameManager.Instance.EventManager.CallOnUserChangedEvent(messageData);
        
        EventData openEvent = new EventData("OnOpenFormNeededEvent");
        // The relaxed mode form receives "true" or "false" as a string, depending on force mode.
        openEvent.Data["form"] = UIConsts.FORM_ID.RELAXED_MODE;
        openEvent.Data["type"] = "relaxed_mode";
        if (_isForce)
        {
            openEvent.Data["parameter"] = "true";
        }
        else
        {
            openEvent.Data["parameter"] = "false";
        }
        
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(openEvent);

    }

    private void NewUserButtonOkForceOnClick()
    {
        // The forced button takes the same path; only _isForce changes the outcome.
        NewUserButtonOkOnClick();
    }

    private void NewUserButtonCancelOnClick()
    {
        // The current user has not changed on this path, so the snapshot goes back to the same
        // user whose settings were overridden.
        GameManager.Instance.Settings.SetCustomCursorName(_prevUserCursorName);
        GameManager.Instance.Settings.SetCustomCursor(_prevUserCursor);
        Hide();
        if (!_isForce)
        {
            EventData openEvent = new EventData("OnOpenFormNeededEvent");
            openEvent.Data["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(openEvent);
        }
    }

    public void CursorSelectorClicked(System.Object obj)
    {
        // The clicked selector must pass its cursor name as a string. Turning the checkbox on
        // first fires OnCustomCursorValueChanged, which shows all selectors. Then the name is
        // stored, and every selector refreshes its state.
        string tmpCursorName = (string)obj;
        if (!CheckboxCustomCursor.isOn)
        {
            CheckboxCustomCursor.isOn = true;
        }
        GameManager.Instance.Settings.SetCustomCursorName(tmpCursorName);
        GameManager.Instance.Settings.SetCustomCursor(true);
        for (int i = 0; i < _cursorSelectors.Count; i++)
        {
            _cursorSelectors[i].UpdateState();
        }
    }

    public override void ReInit()
    {
        base.ReInit();
    }

    void OnCustomCursorValueChanged(bool value)
    {
        // Mirrors the checkbox into the current user's settings, then shows or hides all three
        // selectors to match.
        GameManager.Instance.Settings.SetCustomCursor(value);
        if (value)
        {
            for (int i = 0; i < _cursorSelectors.Count; i++)
            {
                _cursorSelectors[i].ShowForce();
            }
        }
        else
        {
            for (int i = 0; i < _cursorSelectors.Count; i++)
            {
                _cursorSelectors[i].HideForce();
            }
        }
    }

    void Update()
    {
        // Input is handled only while this window is the active form.
        if (GameFlow.CurrentActiveWindowId != UIConsts.FORM_ID.NEW_USER_WINDOW)
        {
            return;
        }
        if (AInputField.text == string.Empty)
        {
            _Placeholder.enabled = true;
        }
        else
        {
            _Placeholder.enabled = false;
        }

        // Enter presses the shown OK button when its UIButton reports active, by sending it the
        // OnClick message. The normal button is checked first.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (_button_ok.activeSelf && _button_ok.GetComponent<UIButton>().IsActive())
            {
                _button_ok.SendMessage("OnClick");
            }
            else if (_button_ok_force.activeSelf && _button_ok_force.GetComponent<UIButton>().IsActive())
            {
                _button_ok_force.SendMessage("OnClick");
            }


        }

    }
}
