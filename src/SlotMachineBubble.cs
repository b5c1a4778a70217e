/*
 * A map bubble with a NewText badge that is shown while the user still has daily rewards to
 * collect. The badge is refreshed at Start and whenever OnNeedUpdateSlotMachineBubbleEvent fires.
 * The base show and hide routines are overridden so that NewText fades and hides together with the
 * rest of the bubble.
 */
using UnityEngine;

public class SlotMachineBubble : MapBubble
{
    public GameObject NewText;

    //------------------------------------------------------------------------------------
    //  Awake
    //------------------------------------------------------------------------------------
    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so the event does not call into a
        // destroyed bubble.
        EventManager.OnNeedUpdateSlotMachineBubbleEvent += OnNeedUpdateSlotMachineBubble;
    }

    //------------------------------------------------------------------------------------
    //  OnDestroy
    //------------------------------------------------------------------------------------
    private void OnDestroy()
    {
        EventManager.OnNeedUpdateSlotMachineBubbleEvent -= OnNeedUpdateSlotMachineBubble;
    }

    //------------------------------------------------------------------------------------
    //  OnNeedUpdateSlotMachineBubble
    //------------------------------------------------------------------------------------
    public void OnNeedUpdateSlotMachineBubble(EventData e)
    {
        UpdateState();
    }

	//------------------------------------------------------------------------------------
    //  Start    
    //------------------------------------------------------------------------------------
	void Start () 
    {
                 
        UpdateState();

	}

    public void UpdateState()
    {
        // NewText is active only while IsAllDailyRewardsCollected returns false.
        if (!Singleton<GameManager>.Instance.Settings.User.IsAllDailyRewardsCollected())
        {
            NewText.SetActive(true);
        }
        else
        {
            NewText.SetActive(false);
        }        
    }

    public override void ShowBubble()
    {
        
        // The collider is enabled here and in ShowBubbleForce and disabled in HideBubbleForce, so
        // a hidden bubble takes no clicks.
        PolygonCollider.enabled = true;
        if (IsBouncing)
        {
            // Fade time scales with the alpha still missing: at alpha 0.25 it takes 0.75 ×
            // CHANGE_SPEED, and at full alpha it takes 0.
            LeanTween.alpha(NormalObj, 1f, (1-NormalObj.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
            Helpers.SetAlpha(OverObj, 0f);
            Helpers.SetAlpha(DownObj, 0f);
        }
        else
        {
            // Bubbles that do not bounce fade only Back in, over a fixed 0.5 s.
            LeanTween.alpha(Back, 1f, 0.5f);
        }

        if (Icon != null)
        {
            LeanTween.alpha(Icon, 1f, (1-Icon.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
        }

        if (NewText != null)
        {
            LeanTween.alpha(NewText, 1f, (1-NewText.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
        }
    }

    public override void HideBubbleForce()
    {
        PolygonCollider.enabled = false;
        if (IsBouncing)
        {
            Helpers.SetAlpha(NormalObj, 0f);
            Helpers.SetAlpha(OverObj, 0f);
            Helpers.SetAlpha(DownObj, 0f);
        }
        else
        {
            Helpers.SetAlpha(Back, 0f);
        }
        if (Icon != null)
        {
            Helpers.SetAlpha(Icon, 0f);
        }
        // The force versions set every alpha instantly, with no tween.
        Helpers.SetAlpha(NewText, 0f);
    }

    public override void ShowBubbleForce()
    {
        PolygonCollider.enabled = true;
        if (IsBouncing)
        {
            Helpers.SetAlpha(NormalObj, 1f);
            Helpers.SetAlpha(OverObj, 0f);
            Helpers.SetAlpha(DownObj, 0f);
        }
        else
        {
            Helpers.SetAlpha(Back, 1f);
        }
        if (Icon != null)
        {
            Helpers.SetAlpha(Icon, 1f);
        }

        Helpers.SetAlpha(NewText, 1f);
    }
}
