/*
 * Drives an options window. Start finds each child control by name, fills it from GameManager
 * settings and wires listeners, so later user changes are written straight back through
 * GameManager.Instance.Settings. OpenForm records the calling scene, and Refill re-syncs the
 * buttons and controls each time the window opens. Update polls the real screen mode and corrects
 * the fullscreen box. UpdateTextOnAspectRatioPopup ties the aspect-ratio box to the fullscreen
 * state and uses _ignoreAspectCheck so that forced changes are not saved as user choices. The
 * button handlers hide this window and then either change scene or raise an event asking for
 * another form.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OptionsWindowUIController : BaseUIController
{
    public GameObject ButtonQuit { get; set; }
    public GameObject ButtonCredits { get; set; }
    public GameObject ButtonHelp { get; set; }
    public GameObject ButtonRestart { get; set; }
    public Scrollbar ScrollbarMusic { get; set; }
    public Scrollbar ScrollbarSound { get; set; }
    public Scrollbar ScrollbarVoice { get; set; }
    public Toggle CheckboxFullscreen { get; set; }
    public Toggle CheckboxAspectRatio { get; set; }
    public Toggle CheckboxAutoDialogs { get; set; }
    public Toggle CheckboxTutorials { get; set; }
    public Toggle CheckboxCustomCursor { get; set; }
    public Toggle CheckboxMode { get; set; }
    public Text ScrollbarMusicText { get; set; }
    public Text ScrollbarSoundText { get; set; }
    public Text ScrollbarVoiceText { get; set; }
    public Text VersionInfoText { get; set; }

    /// <summary>
    /// Scene key passed in by OpenForm; Refill shows the in-match buttons only when it equals
    /// "match3".
    /// </summary>
    private string _currentScene = null;
    /// <summary>
    /// Set just before this class changes the aspect-ratio box itself. The next
    /// OnAspectRatioValueChanged call consumes it and skips saving, and the code also clears it
    /// afterwards in case no callback fired.
    /// </summary>
    private bool _ignoreAspectCheck = false;

    /// <summary>
    /// Kept apart from the other popup triggers because its text id switches between a windowed and
    /// a fullscreen variant.
    /// </summary>
    private PopupTrigger _aspectPopupTrigger = null;

    /// <summary>
    /// Filled in Start from three children named CustomCursorSelector_0 to CustomCursorSelector_2;
    /// if a child is missing, Find returns null and Start throws.
    /// </summary>
    private List<CustomCursorSelector> _cursorSelectors;

    /// <summary>
    /// Seconds of frame time during which the fullscreen box has disagreed with Screen.fullScreen.
    /// It is reset whenever they agree or after a correction.
    /// </summary>
    private float _refreshTimer;

    private void Start()
    {
        this.ClickOutside = false;

        _ignoreAspectCheck = false;

        this.ButtonQuit = HelperFunctions.GetChildGameObject(gameObject, "ButtonQuit");
        this.ButtonCredits = HelperFunctions.GetChildGameObject(gameObject, "ButtonCredits");
        this.ButtonHelp = HelperFunctions.GetChildGameObject(gameObject, "ButtonHelp");
        this.ButtonRestart = HelperFunctions.GetChildGameObject(gameObject, "ButtonRestart");

        _cursorSelectors = new List<CustomCursorSelector>();
        // The loop expects exactly three selector children. Each is initialised before being
        // stored, so Refill and the click handlers can later update them.
        for (int i = 0; i < 3; i++)
        {
            var cursor = transform.Find("CustomCursorSelector_" + i).GetComponent<CustomCursorSelector>();
            cursor.InitSelector();
            _cursorSelectors.Add(cursor);
        }

        this.ScrollbarMusicText = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_MusicText").GetComponent<Text>();
        this.ScrollbarSoundText = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_SoundText").GetComponent<Text>();
        this.ScrollbarVoiceText = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_VoiceText").GetComponent<Text>();

        this.ScrollbarMusic = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Music").GetComponent<Scrollbar>();
        this.ScrollbarMusic.onValueChanged.AddListener(OnMusicValueChanged);

        this.ScrollbarSound = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Sound").GetComponent<Scrollbar>();
        this.ScrollbarSound.onValueChanged.AddListener(OnSoundValueChanged);

        this.ScrollbarVoice = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Voice").GetComponent<Scrollbar>();
        this.ScrollbarVoice.onValueChanged.AddListener(OnVoiceValueChanged);

        this.CheckboxFullscreen = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_Fullscreen").GetComponent<Toggle>();
        // The initial isOn is assigned before AddListener, so the startup value does not call
        // SetFullScreen or SetAspectRatio.
        this.CheckboxFullscreen.isOn = GameManager.Instance.Settings.User.Fullscreen;
        this.CheckboxFullscreen.onValueChanged.AddListener(OnFullscreenValueChanged);

        this.CheckboxAspectRatio = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_AspectRatio").GetComponent<Toggle>();
        this.CheckboxAspectRatio.isOn = GameManager.Instance.Settings.User.AspectRatio;
        this.CheckboxAspectRatio.onValueChanged.AddListener(OnAspectRatioValueChanged);

        this.CheckboxAutoDialogs = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_AutoDialogs").GetComponent<Toggle>();
        this.CheckboxAutoDialogs.onValueChanged.AddListener(OnAutoDialogsValueChanged);

        this.CheckboxTutorials = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_Tutorials").GetComponent<Toggle>();
        this.CheckboxTutorials.onValueChanged.AddListener(OnTutorialsValueChanged);

        this.CheckboxCustomCursor = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_CustomCursor").GetComponent<Toggle>();
        this.CheckboxCustomCursor.onValueChanged.AddListener(OnCustomCursorValueChanged);

        this.CheckboxMode = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_Mode").GetComponent<Toggle>();

        this.VersionInfoText = HelperFunctions.GetChildGameObject(gameObject, "VersionInfoText").GetComponent<Text>();

        this.VersionInfoText.text = Application.version;

        // Must run after all checkboxes are found, since it attaches triggers to them and already
        // calls UpdateTextOnAspectRatioPopup, which needs _aspectPopupTrigger.
        AddPopupsTriggers();

        // Applies the localized labels now that every button, text and checkbox it touches has
        // been resolved.
        ReInit();    

        // Setup runs once while the object is active; unless Dynamic is set, the object is then
        // deactivated.
        if (!this.Dynamic)
        {
            gameObject.SetActive(false);
        }            
    }

    private void Update()
    {
        UpdateInput();

        // Corrects the box only after a mismatch lasts more than 0.1 seconds of accumulated frame
        // time. Example: at 60 frames per second each frame adds about 0.0167, so the box is reset
        // on about the seventh mismatched frame. Setting isOn here also runs
        // OnFullscreenValueChanged.
        if (Screen.fullScreen != CheckboxFullscreen.isOn)
        {
            if (_refreshTimer > 0.1f)
            {
                CheckboxFullscreen.isOn = Screen.fullScreen;
                _refreshTimer = 0;
            }
            else
            {
                _refreshTimer += Time.deltaTime;
            }
        }
        else
        {
            // Each mismatch gets its own 0.1 seconds.
            _refreshTimer = 0;
        }
    }


    /// <summary>
    /// Expects e.Data["scene"] to hold the scene key as a string. It always returns true after
    /// Refill.
    /// </summary>
    public override bool OpenForm(EventData e)
    {
        _currentScene = (string)e.Data["scene"];
        Refill();
        return true;
    }

    /// <summary>
    /// Rebuilds the window's buttons and controls from the current game state on each open.
    /// </summary>
    private void Refill()
    {
        // In a match, Quit replaces Credits, and Restart is offered except in Challenge levels.
        if (_currentScene == "match3")
        {
            ButtonQuit.SetActive(true);
            ButtonCredits.SetActive(false);

            if (GameManager.Instance.Player.MatchBoardData.LevelType != LevelType.Challenge)
            {
                ButtonRestart.SetActive(true);
            }
            else
            {
                ButtonRestart.SetActive(false);
            }

            // With no lives left, Restart stays visible but is dimmed to half alpha and made
            // non-interactable.
            if (GameManager.Instance.Player.Lives <= 0)
            {
                ButtonRestart.GetComponent<Button>().interactable = false;
                ButtonRestart.GetComponent<CanvasGroup>().alpha = 0.5f;
            }
            else
            {
                ButtonRestart.GetComponent<Button>().interactable = true;
                ButtonRestart.GetComponent<CanvasGroup>().alpha = 1.0f;
            }

        }
        else
        {
            ButtonCredits.SetActive(true);
            ButtonQuit.SetActive(false);
            ButtonRestart.SetActive(false);            
        }

        // Assigning these values can fire the listeners wired in Start, which then write the same
        // values back to the settings.
        CheckboxCustomCursor.isOn = GameManager.Instance.Settings.User.CustomCursor;

        for (int i = 0; i < _cursorSelectors.Count; i++)
        {
            _cursorSelectors[i].SetStateForce();
        }

        // The box follows the actual screen mode, not the stored setting.
        CheckboxFullscreen.isOn = Screen.fullScreen;
        CheckboxAutoDialogs.isOn = GameManager.Instance.Settings.User.AutoDialogs;
        CheckboxTutorials.isOn = GameManager.Instance.Settings.User.Tutorials;

        CheckboxAspectRatio.isOn = GameManager.Instance.Settings.User.AspectRatio;

        CheckboxMode.isOn = GameManager.Instance.Settings.User.RelaxedMode;

        ScrollbarMusic.value = GameManager.Instance.Settings.User.MusicVolume;
        ScrollbarSound.value = GameManager.Instance.Settings.User.SoundVolume;
        ScrollbarVoice.value = GameManager.Instance.Settings.User.VoiceVolume;

        // Runs last so that in windowed mode it overrides the stored aspect value loaded above,
        // forcing the box on and disabled.
        UpdateTextOnAspectRatioPopup();
    }

    public void ButtonCloseOnClick()
    {        
        Hide();
    }
    public void ButtonCreditsOnClick()
    {
        Hide();
        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.CREDITS_SCENE);
    }
    /// <summary>
    /// Opens the help form at page 0 and names options as the caller.
    /// </summary>
    public void ButtonHelpOnClick()
    {
        Hide();
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.HELP;
        e.Data["caller"] = "options";
        e.Data["page"] = 0;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }
    /// <summary>
    /// Restart is not done here. A confirm window of type confirm_restart is requested instead.
    /// </summary>
    public void ButtonRestartOnClick()
    {
        Hide();
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        e.Data["type"] = "confirm_restart";
        e.Data["parameter"] = string.Empty;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }
    /// <summary>
    /// Quitting likewise goes through a confirm window, here of type confirm_quit.
    /// </summary>
    public void ButtonQuitOnClick()
    {
        Hide();
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        e.Data["type"] = "confirm_quit";
        e.Data["parameter"] = string.Empty;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    /// <summary>
    /// obj is the cursor name as a string and is passed unchanged to SetCustomCursorName.
    /// </summary>
    public void CursorSelectorClicked(object obj)
    {
        string index = ((string)obj);
        // Turning the box on runs OnCustomCursorValueChanged, which raises the cursor event and
        // shows the selectors before the name is stored.
        if (!CheckboxCustomCursor.isOn)
        {
            CheckboxCustomCursor.isOn = true;
        }
        GameManager.Instance.Settings.SetCustomCursorName(index);
        GameManager.Instance.Settings.SetCustomCursor(true);

        // Each selector then refreshes its state against the newly stored name.
        for (int i = 0; i < _cursorSelectors.Count; i++)
        {
            _cursorSelectors[i].UpdateState();
        }
    }

    /// <summary>
    /// Scrollbar values, which Unity's Scrollbar keeps in the 0 to 1 range, go to the settings
    /// unchanged.
    /// </summary>
    private void OnMusicValueChanged(float value)
    {
        GameManager.Instance.Settings.SetMusicVolume(value);
    }
    private void OnSoundValueChanged(float value)
    {
        GameManager.Instance.Settings.SetSoundVolume(value);
    }
    private void OnVoiceValueChanged(float value)
    {
        GameManager.Instance.Settings.SetVoiceVolume(value);
    }

    /// <summary>
    /// Refreshes the aspect box because whether it is usable depends on fullscreen.
    /// </summary>
    private void OnFullscreenValueChanged(bool value)
    {
        GameManager.Instance.Settings.SetFullScreen(value);
        UpdateTextOnAspectRatioPopup();
    }
    private void OnAspectRatioValueChanged(bool value)
    {
        // When the flag is set, the change came from UpdateTextOnAspectRatioPopup. It is then not
        // saved, and the flag is cleared so the next real click is saved.
        if (!_ignoreAspectCheck)
        {
            GameManager.Instance.Settings.SetAspectRatio(value);
            UpdateTextOnAspectRatioPopup();
        }
        else
        {
            _ignoreAspectCheck = false;
        }
    }

    private void OnAutoDialogsValueChanged(bool value)
    {
        GameManager.Instance.Settings.SetAutoDialogs(value);
    }

    private void OnTutorialsValueChanged(bool value)
    {
        GameManager.Instance.Settings.SetTutorials(value);
    }

    /// <summary>
    /// Raises OnChangeCursorSystemCustom before saving the setting, then shows or hides every
    /// cursor selector to match the new value.
    /// </summary>
    private void OnCustomCursorValueChanged(bool value)
    {
        EventData e = new EventData("OnChangeCursorSystemCustom");
        e.Data["custom"] = value;
        GameManager.Instance.EventManager.CallOnChangeCursorSystemCustom(e);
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

    /// <summary>
    /// Inside either match3 scene the change goes through a relaxed_mode confirm window. Elsewhere
    /// Player.RelaxedMode flips at once and the mode box mirrors it.
    /// </summary>
    private void ModeButtonOnClick()
    {
        if (GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE ||
            GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3)
          {
            Hide();
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            e.Data["type"] = "relaxed_mode";
            e.Data["parameter"] = string.Empty;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
        else
        {
            bool val = !GameManager.Instance.Player.RelaxedMode;
            GameManager.Instance.Player.RelaxedMode = val;
            CheckboxMode.isOn = val;
        }
    }

    /// <summary>
    /// Loads the popup prefab once and attaches a PopupTrigger to each checkbox, with every popup
    /// parented to this window.
    /// </summary>
    private void AddPopupsTriggers()
    {
        var popupPrefab = Resources.Load("Prefabs/UI/options_window/AutosizedPopup");
        var popupParent = transform;

        var fullscreenPopup = CheckboxFullscreen.gameObject.AddComponent<PopupTrigger>();
        fullscreenPopup.SetPopupPrefab(popupPrefab);
        fullscreenPopup.SetParentForPopup(popupParent);
        fullscreenPopup.SetTextId("FullscreenPopup");

        var AutoDialogsPopup = CheckboxAutoDialogs.gameObject.AddComponent<PopupTrigger>();
        AutoDialogsPopup.SetPopupPrefab(popupPrefab);
        AutoDialogsPopup.SetParentForPopup(popupParent);
        AutoDialogsPopup.SetTextId("AutoDialogsPopup");

        var TutorialsPopup = CheckboxTutorials.gameObject.AddComponent<PopupTrigger>();
        TutorialsPopup.SetPopupPrefab(popupPrefab);
        TutorialsPopup.SetParentForPopup(popupParent);
        TutorialsPopup.SetTextId("TutorialsPopup");

        var CustomCursorPopup = CheckboxCustomCursor.gameObject.AddComponent<PopupTrigger>();
        CustomCursorPopup.SetPopupPrefab(popupPrefab);
        CustomCursorPopup.SetParentForPopup(popupParent);
        CustomCursorPopup.SetTextId("CustomCursorPopup");

        var ModePopup = CheckboxMode.gameObject.AddComponent<PopupTrigger>();
        ModePopup.SetPopupPrefab(popupPrefab);
        ModePopup.SetParentForPopup(popupParent);
        ModePopup.SetTextId("ModePopup");

        _aspectPopupTrigger = CheckboxAspectRatio.gameObject.AddComponent<PopupTrigger>();
        _aspectPopupTrigger.SetPopupPrefab(popupPrefab);
        _aspectPopupTrigger.SetParentForPopup(popupParent);
        // The aspect trigger gets no fixed text id. Its id is chosen here from the fullscreen
        // state and rechosen on every later fullscreen change.
        UpdateTextOnAspectRatioPopup();
    }

    /// <summary>
    /// Rewrites the labels from Localer. Each checkbox must have a child named Label carrying a
    /// Text component.
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();

        ButtonCredits.GetComponent<UIButton>().Label = Localer.GetText("Credits");
        ButtonQuit.GetComponent<UIButton>().Label = Localer.GetText("Quit");
        ButtonHelp.GetComponent<UIButton>().Label = Localer.GetText("Help");

        ScrollbarMusicText.text = Localer.GetText("MusicVolume");
        ScrollbarSoundText.text = Localer.GetText("SoundVolume");
        ScrollbarVoiceText.text = Localer.GetText("VoiceVolume");

        CheckboxFullscreen.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("Fullscreen");
        CheckboxAspectRatio.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("MaintainAspect");
        CheckboxAutoDialogs.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("AutoDialogs");
        CheckboxTutorials.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("Tutorials");
        CheckboxCustomCursor.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("CustomCursor");
        CheckboxMode.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("OptionsMode");
    }

    private void UpdateTextOnAspectRatioPopup()
    {
        // Windowed mode: aspect ratio is always kept, so the box is forced on, dimmed to half
        // alpha and disabled without changing the saved setting.
        if (!CheckboxFullscreen.isOn)
        {
            _aspectPopupTrigger.SetTextId("MaintainAspectPopup_no");

            // The flag is raised before isOn may change and cleared after, because the callback
            // clears it only when isOn actually changes.
            _ignoreAspectCheck = true;
            if (!CheckboxAspectRatio.isOn)
            {
                CheckboxAspectRatio.isOn = true;
            }
            CheckboxAspectRatio.transform.GetComponent<CanvasGroup>().alpha = 0.5f;
            CheckboxAspectRatio.enabled = false;
            _ignoreAspectCheck = false;
        }
        else
        {
            // Fullscreen mode: the box becomes usable again and returns to the stored AspectRatio
            // value, still without writing that value back.
            _aspectPopupTrigger.SetTextId("MaintainAspectPopup_yes");
            CheckboxAspectRatio.transform.GetComponent<CanvasGroup>().alpha = 1f;
            CheckboxAspectRatio.enabled = true;

            _ignoreAspectCheck = true;
            if (CheckboxAspectRatio.isOn != GameManager.Instance.Settings.User.AspectRatio)
            {
                CheckboxAspectRatio.isOn = GameManager.Instance.Settings.User.AspectRatio;
            }
            _ignoreAspectCheck = false;
        }
    }
}
