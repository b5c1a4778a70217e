/*
 * End-of-level window: OpenForm refreshes the statistics child each time it opens, and the finish
 * button hides the window, then raises the finish-level event once the show tween time has passed.
 */
using UnityEngine;

public class FinishLevelWindowController : BaseUIController 
{
	public override bool OpenForm(EventData e)
	{
		FinishLevelWindowStatistic statistic = transform.Find("FinishLevelBack").GetComponent<FinishLevelWindowStatistic>();
		statistic.InitData();

		return true;
	}

	private void Start()
	{
		ReInit();
		gameObject.SetActive(false);	
	}

	private void Update()
	{
	}

	public void ButtonCloseOnClick()
	{
		Hide();
	}

	bool btnFinishClicked;

	public void FinishLevelButtonOnClick()
	{
		// The flag ignores further clicks until FinishLevel runs and clears it.
		if (!btnFinishClicked)
		{
			Hide();
			
			Invoke("FinishLevel", UIConsts.SHOW_TWEEN_TIME);
			btnFinishClicked = true;
		}
	}
	
	private void FinishLevel()
	{
		btnFinishClicked = false;

		EventData eventData = new EventData("OnFinishLevelButtonPressed");
		Singleton<GameManager>.Instance.EventManager.CallOnFinishLevelButtonPressed(eventData);
	}

	public void KeepPlayButtonOnClick()
	{
		Hide();
	}

	public override void ReInit()
	{
		base.ReInit ();
	}
}
