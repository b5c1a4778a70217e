/*
 * Runs the end-of-level sequence and controls the finish button. A goal-achieved event does one of
 * three things: it fades out and disables the button, it shows the button at once, or it starts
 * the coroutine. In the coroutine the popup slides to the centre and fades in, and after 3 s its
 * back and text fade while the check flies to the button. The check then shrinks, the button pops
 * in, and the popup is deactivated. FinishButtonOnClick opens the finish-level window through the
 * event manager after 0.1 s.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FinishLevelAnim : MonoBehaviour
{
    private const float MOVE_SPEED = 0.5f;
    public GameObject Popup;
    public CanvasGroup PopupCanvasGroup;
    public GameObject PopupCheck;
    public GameObject PopupBackAndText;
    public GameObject FinishButton;

    private void Awake()
    {
        EventManager.OnShowGoalAchievedPopup += OnShowGoalAchievedPopup;
    }

    private void OnDestroy()
    {
        EventManager.OnShowGoalAchievedPopup -= OnShowGoalAchievedPopup;
    }

    private void OnShowGoalAchievedPopup(EventData e)
    {
        if (e.Data.ContainsKey("HideButton"))
        {
            // Disables clicks at once, so the button can't be pressed while it fades.
            var btn = FinishButton.GetComponent<Button>();
            btn.interactable = false;

            var cGroup = btn.GetComponent<CanvasGroup>();
            MatchHelperTools.FadeOutCanvasGroup(cGroup, 0.2f);

            return;
        }

        if (e.Data.ContainsKey("ShowButtonWothoutAnim"))
        {
            ShowButtonWithoutAnimation();
            return;
        }

        StartCoroutine(StartFinishLevelAnimationCoroutine());
    }

    private void Start()
    {
        // Stays hidden until the sequence or the instant-show event reveals it.
        FinishButton.SetActive(false);
	}

	private void FinishButtonOnClick()
	{
        Invoke("ShowFinishWindow", 0.1f);
	}

	private void ShowFinishWindow()
	{
        EventData openFinishLevelWindowEventData = new EventData("OnOpenFormNeededEvent");
        openFinishLevelWindowEventData.Data["form"] = UIConsts.FORM_ID.FINISHLEVEL_WINDOW;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(openFinishLevelWindowEventData);
	}

    private IEnumerator StartFinishLevelAnimationCoroutine()
    {
        // show "Goal acheived"
        LeanTween.moveLocal(Popup, Vector3.zero, 0.5f).setEase(LeanTweenType.easeOutBack);
        LeanTween.value(gameObject, 0.0f, 1.0f, 0.25f).setOnUpdate((float val) => {
            PopupCanvasGroup.alpha = val;
        });

        yield return new WaitForSeconds(3.0f);

        // show check and hide "Goal acheived" 
        var popupBackAndTextCanvasGroup = PopupBackAndText.GetComponent<CanvasGroup>();
        LeanTween.value(Popup, 1.0f, 0.0f, 1.0f).setOnUpdate((float val) => {
            popupBackAndTextCanvasGroup.alpha = val;
        });
        // Targets the button's local position, so the check lands on the button when both share a
        // parent.
        LeanTween.moveLocal(PopupCheck, FinishButton.transform.localPosition, 1.0f).setEase(LeanTweenType.easeInOutBack);

        yield return new WaitForSeconds(1.0f);

        // hide check and show 'FinishButton'
        LeanTween.scale(PopupCheck, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack);

        // This wait is shorter than the 0.5 s shrink, so the button starts growing while the check
        // is still vanishing.
        yield return new WaitForSeconds(0.3f);

        // Scale is set to zero before activation, so the button grows from nothing instead of
        // flashing at full size.
        FinishButton.transform.localScale = Vector3.zero;
        FinishButton.SetActive(true);
        LeanTween.scale(FinishButton, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
        Popup.SetActive(false);

        // Shows tutorial "26" only while user settings report it as not yet shown.
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed( "26" ) )
        {
            Singleton<GameManager>.Instance.ShowTutorial("26", false);    
        }
        
    }

    private void ShowButtonWithoutAnimation()
    {
        // Sets the final state without tweens, for when the button must be present at once.
        PopupCanvasGroup.alpha = 1.0f;
        FinishButton.SetActive(true);
        FinishButton.transform.localScale = Vector3.one;
    }
}
