/*
 * Asks the player whether to turn relaxed mode on and stores the answer on the player. OpenForm
 * keeps the "parameter" value from the event. After either answer the window hides, and the user
 * selection window is requested unless that value is the string "true".
 */
using UnityEngine;

public class RelaxedModeUIController : BaseUIController
{
    #region Properties

    private string _parameter;

    #endregion

    public override bool OpenForm(EventData e)
    {
        ReInit();
        // Stored for TryCallChosePlayerWindow; any value other than "true", including null, leads
        // on to user selection.
        _parameter = (string)e.Data["parameter"];

        return true;
    }

    private void Start()
    {
        gameObject.SetActive(false);
    }

    public override void ReInit() 
    {
        base.ReInit();
    }

    private void RelaxedButtonYesOnClick()
    {
        Hide();
        Singleton<GameManager>.Instance.Player.RelaxedMode = true;
        TryCallChosePlayerWindow();
    }

    private void RelaxedButtonNoOnClick()
    {
        Hide();
        Singleton<GameManager>.Instance.Player.RelaxedMode = false;
        TryCallChosePlayerWindow();
    }

    private void TryCallChosePlayerWindow()
    {
        // Example: parameter "true" stops after setting the mode, while parameter "false" opens
        // USER_SELECTION_WINDOW.
        if (_parameter != "true")
        {
            var eData = new EventData("OnOpenFormNeededEvent");
            eData.Data["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
        }
    }

}
