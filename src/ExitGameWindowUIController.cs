/*
 * Confirmation window for quitting the game. ReInit fills the Yes and No labels and the message
 * with localised text. No and close only hide the window, while Yes saves settings, raises the
 * save-level event and quits the application shortly after.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGameWindowUIController : BaseUIController
{
	public override bool OpenForm(EventData e)
	{
		return true;
	}

	private void Start()
	{
		ReInit();
		// When Dynamic is false the window starts inactive.
		if(!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	public void ButtonCloseOnClick()
	{
		Hide();
	}

	public void ButtonYesOnClick()
	{
		Singleton<GameManager>.Instance.Settings.Save(false);
		Singleton<GameManager>.Instance.allowQuit = true;

		if (Singleton<GameManager>.Instance.isNeedReminder)
		{
			this.Hide();
		}

		EventData eventData = new EventData("OnNeedSaveLevelEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnNeedSaveLevelEvent(eventData);

		// Quit is invoked by name 0.1 s later, after the calls above have returned, so renaming
		// the method breaks this.
		Invoke("Quit",0.1f);		
	}

	private void Quit()
	{
		Application.Quit();
	}

	public void ButtonNoOnClick()
	{
		Hide();
	}

	public override void ReInit()
	{
		base.ReInit();
		
		GameObject buttonYes = HelperFunctions.GetChildGameObject(this.gameObject, "ButtonYes" );
		buttonYes.GetComponent<UIButton>().Label = Localer.GetText("yes");
		
		GameObject buttonNo = HelperFunctions.GetChildGameObject(this.gameObject, "ButtonNo" );
		buttonNo.GetComponent<UIButton>().Label = Localer.GetText("no");

		GameObject fon = HelperFunctions.GetChildGameObject(this.gameObject, "ExitWindowFon" );
		GameObject goText = HelperFunctions.GetChildGameObject(fon, "Text" );
		Text txt = goText.GetComponent<Text>();
		txt.text = Localer.GetText("exit_game");
	}
}
