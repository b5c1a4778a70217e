/*
 * Runs the confirmation dialog. OpenForm takes the message type, its parameter and an optional
 * shadow object from the event data and fills the texts; Start sets the No label and keeps a form
 * made with the scene inactive until opened. Each button hides the dialog first and then acts by
 * type: Yes clears or saves the level, spends a life, toggles relaxed mode, leaves for the map,
 * deletes a user or records the final message, while No reopens the window that asked through an
 * open-form event. A type with no case only hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player to confirm the action named by "type"; "parameter" says what it acts on (the
/// play window for "confirm_abandon", the user for "delete_user"). No goes back to the window that
/// asked. The "final_..." messages have only the Yes button, as OK, and close the outro's "shadow".
/// </summary>
public class ConfirmWindowUIController : BaseUIController
{
    private string _type;
    private string _parameter;
    private GameObject _shadow;

    public override bool OpenForm(EventData e)
    {
        _type = (string)e.Data["type"];
        _parameter = (string)e.Data["parameter"];
        // The shadow is optional; without the key it stays null and Yes destroys nothing.
        _shadow = e.Data.ContainsKey("shadow") ? (GameObject)e.Data["shadow"] : null;
        Refill();
        return true;
    }

    private void Start()
    {
        ReInit();
        // A dynamic form is made when it is opened, so it stays active.
        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
    }

    private bool IsFinal
    {
        get { return _type == "final_200" || _type == "final_not_200"; }
    }

    private void Refill()
    {
        GameObject fon = HelperFunctions.GetChildGameObject(gameObject, "ConfirmWindowFon");
        // The parameter replaces "{0}" in the localized message, for example the user's name in
        // the "delete_user" text.
        HelperFunctions.GetChildGameObject(fon, "Text").GetComponent<Text>().text = Localer.GetText(_type).Replace("{0}", _parameter);

        // The final messages hide No and relabel Yes as OK; every other type shows both buttons.
        HelperFunctions.GetChildGameObject(gameObject, "ButtonNo").SetActive(!IsFinal);
        HelperFunctions.GetChildGameObject(gameObject, "ButtonYes").GetComponent<UIButton>().Label = Localer.GetText(IsFinal ? "ok" : "yes");
    }

    public void ButtonYesOnClick()
    {
        // Hide raises this form's hide event before any window the chosen action opens.
        Hide();
        UserData user = GameManager.Instance.Settings.User;
        switch (_type)
        {
            case "confirm_abandon":
                user.ClearSavedLevel();
                OpenPlayWindow("play");
                break;
            case "confirm_restart":
                user.ClearSavedLevel();
                // With no lives left the restart costs nothing and no lives event is raised.
                if (user.Lives > 0)
                {
                    user.Lives--;
                    EventData livesData = new EventData("OnLivesCountChangedEvent");
                    livesData.Data["sign"] = "-";
                    GameManager.Instance.EventManager.CallOnLivesCountChangedEvent(livesData);
                }
                // Invoke calls CallRestartEvent by name after the hide slide's length, so renaming
                // that method silently stops the restart.
                Invoke("CallRestartEvent", UIConsts.HIDE_TWEEN_TIME);
                break;
            case "relaxed_mode":
                // Toggles the mode and drops the saved level so the restarted level begins fresh.
                GameManager.Instance.Player.RelaxedMode = !GameManager.Instance.Player.RelaxedMode;
                user.ClearSavedLevel();
                Invoke("CallRestartEvent", UIConsts.HIDE_TWEEN_TIME);
                break;
            case "confirm_quit":
                // The level is saved, so the map offers to resume it.
                GameManager.Instance.EventManager.CallOnNeedSaveLevelEvent(new EventData("OnNeedSaveLevelEvent"));
                GameManager.Instance.Settings.Save(false);
                GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
                break;
            case "delete_user":
                DeleteUser(_parameter);
                break;
            // Only final_200 is recorded; final_not_200 has no case and just closes the shadow
            // below.
            case "final_200":
                user.SetTutorialShowed("final_200");
                GameManager.Instance.Settings.Save(false);
                break;
        }
        // Yes removes the shadow after any type; No leaves it.
        if (_shadow != null)
        {
            Destroy(_shadow);
        }
    }

    public void ButtonNoOnClick()
    {
        Hide();
        switch (_type)
        {
            case "confirm_abandon":
                OpenPlayWindow("justopen");
                break;
            case "confirm_restart":
            case "relaxed_mode":
            case "confirm_quit":
                // These three types are asked from the options window in the match3 scene, so No
                // goes back there.
                EventData e = new EventData("OnOpenFormNeededEvent");
                e.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
                e.Data["scene"] = "match3";
                GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
                break;
            case "delete_user":
                OpenWindow(UIConsts.FORM_ID.USER_SELECTION_WINDOW);
                break;
        }
    }

    /// <summary>
    /// The parameter names the play window that asked: "normal", "challenge" or "cave".
    /// </summary>
    private void OpenPlayWindow(string mode)
    {
        // "normal" and any other parameter fall back to the ordinary play window.
        UIConsts.FORM_ID form = UIConsts.FORM_ID.PLAY_WINDOW;
        if (_parameter == "challenge")
        {
            form = UIConsts.FORM_ID.CHALLENGE_PLAY_WINDOW;
        }
        else if (_parameter == "cave")
        {
            form = UIConsts.FORM_ID.SPECIAL_PLAY_WINDOW;
        }
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = form;
        // The mode key is "play" after Yes on an abandon and "justopen" after No, each set to
        // true.
        e.Data[mode] = true;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    private void OpenWindow(UIConsts.FORM_ID form)
    {
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = form;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    /// <summary>
    /// A deleted current user gives way to the first one left. With none left the game starts
    /// over with "default" and the forced new user window; else the user selection window opens.
    /// </summary>
    private void DeleteUser(string name)
    {
        PlayerSettings settings = GameManager.Instance.Settings;
        // Read before RemoveUser, while settings.User can still be the deleted user.
        bool wasCurrent = settings.User.Name == name;
        settings.RemoveUser(name);
        if (settings.Users.Count == 0)
        {
            settings.AddUser("default");
            settings.ChangeUser("default");
        }
        else if (wasCurrent)
        {
            // Takes only the first key the enumeration yields and stops.
            foreach (string left in settings.Users.Keys)
            {
                settings.ChangeUser(left);
                break;
            }
        }
        settings.Save(false);
        GameManager.Instance.EventManager.CallOnUserChangedEvent(new EventData("OnUserChangedEvent"));

        // Also taken when the remaining current user is itself named "default", not only after the
        // list was emptied.
        if (settings.User.Name == "default")
        {
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.NEW_USER_WINDOW;
            e.Data["isforce"] = true;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
        else
        {
            OpenWindow(UIConsts.FORM_ID.USER_SELECTION_WINDOW);
        }
    }

    private void CallRestartEvent()
    {
        GameManager.Instance.EventManager.CallOnQuickRestartLevelPressed(new EventData("OnQuickRestartLevelPressed"));
    }

    public override void ReInit()
    {
        base.ReInit();
        // Only No's label is fixed here; Refill sets Yes's label, which depends on the type.
        HelperFunctions.GetChildGameObject(gameObject, "ButtonNo").GetComponent<UIButton>().Label = Localer.GetText("no");
    }
}
