/*
 * Shows the "no moves" window with retry and exit choices. Retry hides the window and raises the
 * quick-restart event after a delay. Exit clears the saved level, records the level as won with
 * zero values, saves, and moves to the map scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class NoMoveWindowUIController : BaseUIController
{

    public override bool OpenForm(EventData e)
    {
        return true;
    }

    void Start()
    {
        ReInit();
        // Non-dynamic instances set their caption and then start hidden.
        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
    }

    #region callback
    public void NoMoveRetryButtonOnClick()
    {
        // Invoke looks the method up by name and waits UIConsts.HIDE_TWEEN_TIME seconds, so the
        // restart fires after Hide has begun.
        Invoke("CallRestartEvent", UIConsts.HIDE_TWEEN_TIME);
        Hide();
    }

    public void NoMoveExitButtonOnClick()
    {
        GameManager.Instance.Settings.User.ClearSavedLevel();
        GameManager.Instance.Settings.User.LastLevelWinTrigger = true;
        // Saved only after the win is recorded, so the map scene loads the updated progress.
        GameManager.Instance.Player.OnWinLevel(GameManager.Instance.Player.CurrentLevelNumber.ToString(), 0, false, 0);
        GameManager.Instance.Settings.Save(true);
        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
    }

    public void CallRestartEvent()
    {
        EventData gameMessageData = new EventData("OnQuickRestartLevelPressed");
        GameManager.Instance.EventManager.CallOnQuickRestartLevelPressed(gameMessageData);
    }
    #endregion

    #region implemented abstract members of BaseUIController
    public override void ReInit()
    {
        base.ReInit();
        transform.Find("NoMoveCaptionText").GetComponent<Text>().text = Localer.GetText("NoMove");
    }
    #endregion


    private void ReinitTabsDescription()
    {
    }
}
