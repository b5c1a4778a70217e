/*
 * Blacksmith map bubble. When the user's RoyalCommendation is 0 it shows NoIcon and the
 * commendation image in place of Icon. It shows NewText once the "killian" tutorial is marked
 * shown and at least one craft progress entry has Y equal to 1. UpdateState applies both rules on
 * Start and on every update event.
 */
using UnityEngine;

public class BlacksmithBubble : MapBubble 
{
	public GameObject NoIcon;
	public GameObject CommedationImage;
	public GameObject NewText;

	private void Awake()
	{
		// EventManager is reached as a type, so this is a static event. OnDestroy removes the
		// handler so the event stops calling a destroyed bubble.
		EventManager.OnNeedUpdateBlacksmithBubbleEvent += OnNeedUpdateBlacksmithBubble;
	}

	private void OnDestroy()
	{
		EventManager.OnNeedUpdateBlacksmithBubbleEvent -= OnNeedUpdateBlacksmithBubble;	
	}

	public void OnNeedUpdateBlacksmithBubble(EventData e)
	{
		UpdateState();
	}

	private void Start()
	{
		BlinkIcon();
		UpdateState();
	}

	public void UpdateState()
	{
		if(Singleton<GameManager>.Instance.Settings.User.RoyalCommendation == 0)
		{
			Icon.SetActive(false);
			NoIcon.SetActive(true);
			CommedationImage.SetActive(true);
		}
		else
		{
			Icon.SetActive(true);
			NoIcon.SetActive(false);
			CommedationImage.SetActive(false);
		}

        if (Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("killian") && IsNeedNewText())
            NewText.SetActive(true);
        else
            NewText.SetActive(false);
	}

	public void BlinkIcon()
	{
		LeanTween.alpha(CommedationImage, 0.5f, 0.15f)
			.setLoopPingPong()
			.setLoopCount(6)
			.setEase(LeanTweenType.easeInOutSine);
		// Invoke finds the method by name and runs it again every 4 s, so the blink repeats for
		// the object's lifetime. Renaming BlinkIcon stops it.
		Invoke("BlinkIcon", 4.0f);
	}

    private bool IsNeedNewText()
    {
        foreach (var pair in Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress)
        {
            // A single entry with Y == 1 is enough; an empty progress collection gives false.
            if (pair.Value.Y == 1)
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Repeats MapBubble.ShowBubble and adds the NewText fade, so any change to the base fade logic
	/// has to be copied here as well.
	/// </summary>
	public override void ShowBubble()
	{
		PolygonCollider.enabled = true;
		
		if (IsBouncing)
		{
			LeanTween.alpha(NormalObj, 1, (1 - NormalObj.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
			Helpers.SetAlpha(OverObj, 0);
			Helpers.SetAlpha(DownObj, 0);
		}
		else
		{
			LeanTween.alpha(Back, 1, 0.5f);
		}
		
		if (Icon != null)
		{
			LeanTween.alpha(Icon, 1, (1 - Icon.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
		}
		
		if (NewText != null)
		{
			LeanTween.alpha(NewText, 1, (1 - NewText.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
		}      
	}
}
