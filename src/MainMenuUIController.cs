/*
 * Main menu form. It opens other forms by raising OnOpenFormNeededEvent with a form id and shows a
 * welcome button for the current user. A user named "default" counts as having no profile: the
 * user button is hidden, the new-user window is forced open, and Play, Options and the user button
 * do nothing. Start also chooses between the more-games button and a logo image read from
 * streaming assets.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUIController : BaseUIController
{
    public GameObject UserButton;

    protected override void Awake()
    {
        base.Awake();
        // Unsubscribed in OnDestroy, so the event does not keep calling a destroyed form.
        EventManager.OnUserChangedEvent += OnUserChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.OnUserChangedEvent -= OnUserChanged;
    }

    /// <summary>
    /// Refreshes the horse state and the user button whenever the active user changes.
    /// </summary>
    protected void OnUserChanged(EventData e)
    {
        Singleton<GameManager>.Instance.Settings.UpdateHorse();
        UpdateUserButton();
    }

    private void UpdateUserButton()
    {
        string userName = Singleton<GameManager>.Instance.Settings.User.Name;
        if (userName == "default")
        {
            UserButton.SetActive(value: false);
        }
        else
        {
            UserButton.SetActive(value: true);
            // The localized WelcomeUser text is a format string that receives the user name as
            // {0}.
            UserButton.transform.Find("Text").GetComponent<Text>().text = string.Format(Localer.GetText("WelcomeUser"), userName);
        }
    }

    public void ButtonScriptPlayGameOnClick()
    {
        EventData data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.SCRIPT_PLAY_REPORT;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

    public void UserButtonOnClick()
    {
        if (!(Singleton<GameManager>.Instance.Settings.User.Name == "default"))
        {
            EventData data = new EventData("OnOpenFormNeededEvent");
            data.Data["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
        }
    }

    private void Start()
    {
        ReInit();
        // Replaces any Inspector reference with the child named UserButton.
        UserButton = base.transform.Find("UserButton").gameObject;
        if (Singleton<GameManager>.Instance.Settings.User.Name == "default")
        {
            // Delayed by one second. ButtonResetSettingsOnClick reuses the same method with a
            // shorter delay.
            Invoke("OpenNewUserWindow", 1f);
        }
        UpdateUserButton();
        Singleton<GameManager>.Instance.Settings.UpdateHorse();
        // When more games are shown, the logo is hidden. Otherwise the button is hidden, and the
        // logo is either hidden or loaded depending on ShowLogo.
        if (!Singleton<GameManager>.Instance.GameData.ShowMoreGames)
        {
            base.transform.Find("ButtonMoreGames").gameObject.SetActive(value: false);
            if (!Singleton<GameManager>.Instance.GameData.ShowLogo)
            {
                base.transform.Find("MGLogo").gameObject.SetActive(value: false);
            }
            else
            {
                StartCoroutine("LoadLogo");
            }
        }
        else
        {
            base.transform.Find("MGLogo").gameObject.SetActive(value: false);
        }
    }

    private IEnumerator LoadLogo()
    {
        string filePath = Application.streamingAssetsPath + "/logo.png";
        string finalPath = "file://" + filePath;
        WWW loader = new WWW(finalPath);
        yield return loader;
        Sprite logoSprite = Sprite.Create(loader.texture, new Rect(0f, 0f, loader.texture.width, loader.texture.height), new Vector2(0f, 0f));
        Image logoImage = base.transform.Find("MGLogo").GetComponent<Image>();
        logoImage.sprite = logoSprite;
        logoImage.SetNativeSize();
    }

    private void OpenNewUserWindow()
    {
        EventData data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.NEW_USER_WINDOW;
        data.Data["isforce"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

    private void Update()
    {
        // Once the manager and its settings exist, horse meters advance by 1 each frame; before
        // that, a log line is written instead.
        if (Singleton<GameManager>.Instance == null || Singleton<GameManager>.Instance.Settings == null)
        {
            Debug.Log("ERROR_A --------------------------------------------" + (Singleton<GameManager>.Instance == null) + "   " + (Singleton<GameManager>.Instance.Settings == null));
        }
        else
        {
            Singleton<GameManager>.Instance.Settings.UpdateHorseMeters(1f);
        }
    }

    public void ButtonPlayOnClick()
    {
        if (!(Singleton<GameManager>.Instance.Settings.User.Name == "default"))
        {
            Debug.Log("------------------------------------------------------------------------------------------------------- Play");
            Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
        }
    }

    public void ButtonOptionsOnClick()
    {
        if (!(Singleton<GameManager>.Instance.Settings.User.Name == "default"))
        {
            EventData data = new EventData("OnOpenFormNeededEvent");
            data.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
            // Tells the options form that it was opened from the main menu.
            data.Data["scene"] = "mainmenu";
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
        }
    }

    public void ButtonMoreGamesOnClick()
    {
        EventData data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.MORE_GAMES;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

    public void ButtonExitOnClick()
    {
        EventData data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.EXIT_GAME_WINDOW;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

    public void ButtonResetSettingsOnClick()
    {
        // Settings are reset at once. The new-user window opens 0.1 s later, and the user button
        // is refreshed immediately.
        Singleton<GameManager>.Instance.Settings.ResetSettings();
        Invoke("OpenNewUserWindow", 0.1f);
        UpdateUserButton();
    }

    /// <summary>
    /// Show and Hide move the panel between two positions instead of toggling the GameObject.
    /// </summary>
    public override void Show()
    {
        base.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
    }

    public override void Hide()
    {
        base.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
    }

    public override void ReInit()
    {
        base.ReInit();
        HelperFunctions.GetChildGameObject(base.gameObject, "ButtonPlay").GetComponent<UIButton>().Label = Localer.GetText("play");
        HelperFunctions.GetChildGameObject(base.gameObject, "ButtonOptions").GetComponent<UIButton>().Label = Localer.GetText("options");
        HelperFunctions.GetChildGameObject(base.gameObject, "ButtonExit").GetComponent<UIButton>().Label = Localer.GetText("exit");
        // The reset button is always hidden. The script-play button is shown only while
        // MatchCheats.IsCheatEnabled is true.
        HelperFunctions.GetChildGameObject(base.gameObject, "ButtonResetSettings").SetActive(value: false);
        HelperFunctions.GetChildGameObject(base.gameObject, "ButtonScriptPlayGame").SetActive(MatchCheats.IsCheatEnabled);
    }

    /// <summary>
    /// Activation changes are passed on to the user button's colorizer.
    /// </summary>
    protected override void OnDeactivate()
    {
        UserButton.GetComponent<UserNameButtonColorizer>().Deactivate();
    }

    protected override void OnActivate()
    {
        UserButton.GetComponent<UserNameButtonColorizer>().Activate();
    }
}
