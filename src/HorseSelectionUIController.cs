/*
 * Lets the player pick a horse: each button stores the type index 0–2 in user settings, plays a
 * sound, hides the form and requests the input window form with type "horses".
 */
using UnityEngine;

public class HorseSelectionUIController : BaseUIController 
{
	public override bool OpenForm(EventData e)
	{
		return true;
	}
	// Use this for initialization
	void Start () 
	{
		Reset();
		// Non-dynamic instances start hidden until opened.
		if(Dynamic == false)
		{
			gameObject.SetActive(false);
		}
	}

	public void ButtonHorse_0OnClick() 
	{
		// Hides here and again inside OnHorseSelected.
		Hide();
		OnHorseSelected(0);
	}

	public void ButtonHorse_1OnClick() 
	{
		OnHorseSelected(1);
	}

	public void ButtonHorse_2OnClick() 
	{
		OnHorseSelected(2);
	}

	/// <summary>
	/// The index is stored before the input window is requested, so that form can already read the
	/// chosen HorseType.
	/// </summary>
	private void OnHorseSelected(int htype)
	{			
		MusicManager.playSound("horse");
		Singleton<GameManager>.Instance.Settings.User.HorseType = htype;
		Hide();
		EventData ed = new EventData("OnOpenFormNeededEvent");
		ed.Data["form"] = UIConsts.FORM_ID.INPUT_WINDOW;
		ed.Data["type"] = "horses";
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(ed);		
	}

	public override void ReInit()
	{
		base.ReInit();
    }

}
