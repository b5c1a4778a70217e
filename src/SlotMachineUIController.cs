/*
 * Controls the slot machine window. OpenForm either shows a tutorial arrow and returns false, or
 * moves pending slot tokens into the user's balance and activates the window. Closing is refused
 * while the machine is playing.
 */
using UnityEngine;

public class SlotMachineUIController : BaseUIController
{
	#region Properties
	
	private Transform _slotMachine;
	ArrowScript _arrowAtButton;
	#endregion
	
	#region Methods
	// Use this for initialization
	private void Start()
	{		
		_slotMachine = transform.Find("SlotMachineObj");
		
		ReInit();
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}
	
	public override bool OpenForm(EventData e)	
	{		
		// The "arrow" key is read and cast to bool, so every open event must include it.
		if ((bool)e.Data["arrow"])
		{
			ShowArrowAtButton();
			return false;
		}
		
		// Pending tokens are added to SlotTokens and then zeroed. Example: 3 pending and 10 owned
		// give 13 owned and 0 pending.
		if (Singleton<GameManager>.Instance.Settings.User.availableDRSlotToken > 0)
		{
			Singleton<GameManager>.Instance.Settings.User.SlotTokens += Singleton<GameManager>.Instance.Settings.User.availableDRSlotToken;
			Singleton<GameManager>.Instance.Settings.User.availableDRSlotToken = 0;
		}
		gameObject.SetActive(true);
		return true;
	}
	
    public void ButtonCloseOnClick()
	{
        // The window stays open while the nested SlotMachineController reports isPlay.
        if (!_slotMachine.Find("SlotMachine").GetComponent<SlotMachineController>().isPlay) 
        {
            Hide();
        }
	}
	
	private void ShowArrowAtButton()
	{
		// The arrow is created once, placed at a fixed local offset and reused for every later
		// call.
		if (_arrowAtButton == null)
		{
			_arrowAtButton = Tutor.CreateArrow(true, transform);
			_arrowAtButton.transform.localPosition = new Vector3(260f, -100f, 0f);
		}
		_arrowAtButton.ShowArrow();
	}
	
	public void HideArrowAtButton()
	{
		if (_arrowAtButton != null)
		{
			_arrowAtButton.HideArrow();
		}
	}
	
	public override void ReInit()
	{
		base.ReInit();
	}
	
	#endregion
}
