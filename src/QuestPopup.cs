/*
 * Shows a quest card by fading its CanvasGroup in, and hides it after a left click. Start loads
 * and attaches the inner data view, which ShowQuestPopup fills, so showing needs Start to have
 * run. On a click, Update clears the showing flag and schedules HidePopup.
 */
using UnityEngine;

/// <summary>
/// A quest offer shown in a dialogue: the quest card fades in and any left click hides it, which
/// calls onHide.
/// </summary>
public class QuestPopup : MonoBehaviour
{
    public delegate void OnHide();

    public const float CHANGE_SPEED = 0.3f;
    public OnHide onHide;

    private QuestWindowInnerData _innerData;
    private bool _isShowing;

    public void ShowQuestPopup(string quest)
    {
        _innerData.Init(quest);
        _isShowing = true;
        LeanTween.cancel(gameObject);
        MatchHelperTools.FadeInCanvasGroup(GetComponent<CanvasGroup>(), CHANGE_SPEED);
    }

    public void HidePopupForce()
    {
        _isShowing = false;
        transform.GetComponent<CanvasGroup>().alpha = 0f;
    }

    private void HidePopup()
    {
        LeanTween.cancel(gameObject);
        MatchHelperTools.FadeOutCanvasGroup(GetComponent<CanvasGroup>(), CHANGE_SPEED);
        // onHide is invoked with no null check, so it must be assigned before a click hides the
        // popup.
        onHide();
    }

    private void Update()
    {
        if (_isShowing && Input.GetMouseButtonDown(0))
        {
            // The flag is cleared first, so one click schedules only one hide.
            _isShowing = false;
            // HidePopup is invoked by name after 0.1 seconds.
            Invoke("HidePopup", 0.1f);
        }
    }

    private void Start()
    {
        GameObject windowObj = Resources.Load("Prefabs/UI/quest_window/QuestWindowInnerData", typeof(GameObject)) as GameObject;
        GameObject innerData = Instantiate(windowObj, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        innerData.transform.SetParent(transform);
        // A z of -0.1 places the inner data slightly in front of its parent.
        innerData.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        innerData.transform.SetAsLastSibling();
        innerData.transform.localScale = new Vector3(1f, 1f, 1f);

        _innerData = innerData.GetComponent<QuestWindowInnerData>();
    }
}
