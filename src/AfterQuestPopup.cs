/*
 * Shows and hides a post-quest popup by fading the CanvasGroup alpha on this object with
 * LeanTween. Start instantiates the inner content prefab as a child and keeps its
 * AfterQuestWindowInnerData. Each ShowAfterQuestPopup overload fills that content and then fades
 * in, so these overloads and the Set...Type methods need Start to have run first. While the popup
 * is showing, a left click schedules HidePopup, which fades out and calls onHide.
 */
using UnityEngine;

public class AfterQuestPopup : MonoBehaviour
{
	public delegate void OnHide();

    /// <summary>
    /// Duration in seconds of each fade, not a rate.
    /// </summary>
    public const float CHANGE_SPEED = 0.3f;
    public OnHide onHide;

    private AfterQuestWindowInnerData _innerData;
    private bool _isShowing;


    public void ShowAfterQuestPopup(string id)
    {
        _innerData.Init(id);
        ShowPopup();
    }

    public void ShowAfterQuestPopup(GameData.CraftItemType craftedType)
    {
        _innerData.Init(craftedType);
        ShowPopup();
    }

    public void ShowAfterQuestPopup(GameData.RewardType rewardType, string rewardInfo)
    {
        _innerData.InitBase(rewardType, rewardInfo);
        ShowPopup();
    }

    public void HidePopupForce()
    {
        _isShowing = false;
        // Cancelling stops any running fade, so it cannot raise alpha again after this instant
        // hide. Unlike HidePopup, onHide is not called here.
        LeanTween.cancel(gameObject);
        transform.GetComponent<CanvasGroup>().alpha = 0f;
    }

    public void HidePopup()
    {
        CanvasGroup group = transform.GetComponent<CanvasGroup>();

        // Cancelling first keeps a fade-in that is still running from fighting the fade-out. The
        // tween starts from the current alpha, so a half-shown popup fades out from where it is.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, group.alpha, 0f, CHANGE_SPEED).setOnUpdate((float val) =>
        {
            group.alpha = val;
        });

        // The flag drops at once, before the fade ends, so Update stops scheduling further hides.
        _isShowing = false;
        onHide();
    }

    public void ShowPopup()
    {
        _isShowing = true;
        CanvasGroup group = transform.GetComponent<CanvasGroup>();
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, group.alpha, 1f, CHANGE_SPEED).setOnUpdate((float val) =>
        {
            group.alpha = val;
        });
    }

    public void SetBlacksmithType()
    {
        _innerData.SetBlacksmithType();
    }

    public void SetSlotMachineType()
    {
        _innerData.SetSlotMachineType();
    }

    //Just for hide on click
    void Update()
    {
        if (_isShowing)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The hide is delayed 0.1s and is invoked by method name, so renaming HidePopup
                // would break this without a compile error.
                Invoke("HidePopup", 0.1f);
            }
        }
    }

    void Start()
    {
        GameObject windowObj = Resources.Load("Prefabs/UI/afterquest_window/AfterQuestWindowInnerData", typeof(GameObject)) as GameObject;
        GameObject instantiatedForm = Instantiate(windowObj, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        instantiatedForm.transform.SetParent(transform);
        // A local z of -0.1 places the content slightly in front of the popup.
        instantiatedForm.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        instantiatedForm.transform.SetAsLastSibling();
        instantiatedForm.transform.localScale = new Vector3(1f, 1f, 1f);

        _innerData = instantiatedForm.GetComponent<AfterQuestWindowInnerData>();
    }
}
