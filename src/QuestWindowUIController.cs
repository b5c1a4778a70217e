/*
 * Shows a single quest in a popup and lets the player complete it. OpenForm receives the quest id,
 * fills the inner data panel and sets the complete button to active or dimmed depending on whether
 * the settings allow completion. Update closes the window on a mouse click while _isOver is false.
 * The complete handler removes the quest from the user's current list, hides the window and raises
 * the quest-completed event with the same id.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestWindowUIController : BaseUIController
{
    #region Properties
    /// <summary>
    /// Child panel that renders the quest text; looked up by name in Start, so Start must run
    /// before OpenForm.
    /// </summary>
    private QuestWindowInnerData _innerData;
    private Button _conpleteButton;
    /// <summary>
    /// Set by OpenForm and cleared on close; it blocks a second OpenForm while the window is
    /// already up.
    /// </summary>
    private bool _isShowing;
    /// <summary>
    /// Quest id taken from the open event; reused by Update and by the complete handler.
    /// </summary>
    private string _quest = string.Empty;
    #endregion

    public override bool OpenForm(EventData e)
    {
        // Returning false here leaves the current quest and button state untouched.
        if (_isShowing)
        {
            return false;
        }
        _quest = ((string)e.Data["quest"]);
        _innerData.Init(_quest, false);
        _isOver = false;
        _isShowing = true;
        if (Singleton<GameManager>.Instance.Settings.IsCanCompleteQuest(_quest))
        {
            _conpleteButton.gameObject.SetActive(true);
            _conpleteButton.transform.GetComponent<UIButton>().Enable();
            _conpleteButton.transform.GetComponent<CanvasRenderer>().SetAlpha(1f);
            _conpleteButton.enabled = true;
        }
        else
        {
            // The button stays visible even when completion is not allowed, but it is disabled and
            // drawn at half alpha so the player sees it is unavailable.
            _conpleteButton.gameObject.SetActive(true);
            _conpleteButton.transform.GetComponent<UIButton>().Disable();
            _conpleteButton.transform.GetComponent<CanvasRenderer>().SetAlpha(0.5f);
            _conpleteButton.enabled = false;
        }
        return true;
    }

    // Use this for initialization
    private void Start()
    {
        _isShowing = false;
        _isOver = false;
        
        Transform innerDataTransform = transform.Find("QuestWindowInnerData");
        _innerData = innerDataTransform.GetComponent<QuestWindowInnerData>();
        _innerData.HideNewQuestText();

        _conpleteButton = transform.Find("QuestWindowButton").GetComponent<Button>();
        // The label is set here and again in ReInit, so a language change through ReInit also
        // relabels the button.
        _conpleteButton.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("Complete");
        ReInit();
        // The window starts hidden and only appears through OpenForm.
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // For this one quest id, a completable window ignores click-to-close, so the player has to
        // use the complete button.
        if (_conpleteButton.enabled && _quest == "ForgedInTheFire")
        {
            return;
        }
        if ((_isShowing) && (!_isOver) && (Input.GetMouseButtonDown(0)))
        {
            _isShowing = false;
            Hide();
        }
    }

    public void QuestWindowButtonOnClick()
    {
        EventData eData = new EventData("OnQuestCompletedEvent");
        // Removes only the first matching entry; if the id is absent the list is left unchanged
        // and the event is still raised.
        for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.CurrentQuests.Count; i++)
        {
            if (Singleton<GameManager>.Instance.Settings.User.CurrentQuests[i] == _quest)
            {
                Singleton<GameManager>.Instance.Settings.User.CurrentQuests.RemoveAt(i);
                break;
            }
        }
        Hide();
        eData.Data["quest"] = _quest;
        Singleton<GameManager>.Instance.EventManager.CallOnQuestCompletedEvent(eData);
        // Cleared after the event so Update stops treating the window as open.
        _isShowing = false;
        MusicManager.playSound("quest_completed");
    }

    public void HideCompleteButton()
    {
        _conpleteButton.gameObject.SetActive(false);
    }

    public override void ReInit()
    {
        base.ReInit();
        _innerData.ReInit();
        _conpleteButton.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("Complete");
    }
}
