/*
 * Offers the player a way to continue or leave after a failed level, built around the Boots
 * power-up. OpenForm chooses between a resurrect button, a buy button or a locked notice, based on
 * the Boots unlock state, how many the user owns and their gold. Button handlers hide the window
 * and, after the show-tween delay, send a command string through OnEventFromResurrectWindowEvent.
 * Retry and exit clear the saved level, spend a life and change scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResurrectWindowUIController : BaseUIController
{
    #region Properties

    private GameObject _resurrectButton;
    private GameObject _buyResurrectButton;
    private GameObject _lockedInfoText;

    #endregion

    #region Methods

    /// <summary>
    /// Child objects are looked up by name here, so OpenForm depends on Awake having run.
    /// </summary>
    protected override void Awake()
    {
        _resurrectButton = transform.Find("ResurrectButton").gameObject;
        _buyResurrectButton = transform.Find("BuyResurrectButton").gameObject;
        _lockedInfoText = transform.Find("ResurrectLockedInfo").gameObject;
    }

    public override bool OpenForm(EventData e)
    {
        // A PowerUpsState value above zero counts as unlocked, and a PowerUpCounter value above
        // zero counts as owned.
        bool isPowerUpUnlocked = Singleton<GameManager>.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Boots] > 0;
        if (isPowerUpUnlocked)
        {
            bool isOwned = Singleton<GameManager>.Instance.Settings.User.PowerUpCounter[GameData.PowerUpType.Boots] > 0;
            _resurrectButton.SetActive(isOwned);
            _buyResurrectButton.SetActive(!isOwned);
            if (!isOwned)
            {
                // Gold below the Boots price in GoldBarsCosts turns the price text red. Example: 3
                // gold against a cost of 5 gives red, and 5 gold gives white.
                if (Singleton<GameManager>.Instance.Player.GetGoldCount() < Singleton<GameManager>.Instance.GameData.XMLPowerUpData[GameData.PowerUpType.Boots].GoldBarsCosts)
                {
                    _buyResurrectButton.transform.Find("BootsPriceText").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    _buyResurrectButton.transform.Find("BootsPriceText").GetComponent<Text>().color = Color.white;
                }
            }
            _lockedInfoText.SetActive(false);
        }
        else
        {
            // When Boots are locked, both buttons are hidden and only the info text is shown.
            _resurrectButton.SetActive(false);
            _buyResurrectButton.SetActive(false);
            _lockedInfoText.SetActive(true);
        }
        return true;
    }

    public void ResurrectButtonOnClick()
    {
        Hide();
		// The handler is delayed by SHOW_TWEEN_TIME so the hide tween can run before the next
		// window is opened.
		Invoke("ResurrectButtonOnClickHandler", UIConsts.SHOW_TWEEN_TIME);
    }
    
    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the delayed call.
    /// </summary>
    public void ResurrectButtonOnClickHandler()
    {
        EventData eData = new EventData("OnEventFromResurrectWindowEvent");
        eData.Data["command"] = "resurrect";
        Singleton<GameManager>.Instance.EventManager.CallOnEventFromResurrectWindowEvent(eData);
    }

    public void BuyResurrectButtonOnClick()
    { 
        Hide();
        Invoke("BuyResurrectButtonOnClickHandler", UIConsts.SHOW_TWEEN_TIME);	
    }

    public void BuyResurrectButtonOnClickHandler()
    {
        EventData eData = new EventData("OnEventFromResurrectWindowEvent");
        eData.Data["command"] = "buyresurrect";
        // Adds the "resurrect_patch" flag when gold is short of the Boots price;
        // ShopUIController.OpenForm checks for that same key.
        if (Singleton<GameManager>.Instance.Player.GetGoldCount() < Singleton<GameManager>.Instance.GameData.XMLPowerUpData[GameData.PowerUpType.Boots].GoldBarsCosts)
        {
            eData.Data["resurrect_patch"] = true;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnEventFromResurrectWindowEvent(eData);
    }

    /// <summary>
    /// Sends the exit-or-retry command first; a life is only taken when Lives is above zero, so the
    /// count never goes below zero here.
    /// </summary>
    private void UseLife()
    {
        EventData eData = new EventData("OnEventFromResurrectWindowEvent");
        eData.Data["command"] = "exitorretry_resurrect";
        Singleton<GameManager>.Instance.EventManager.CallOnEventFromResurrectWindowEvent(eData);
        if (Singleton<GameManager>.Instance.Settings.User.Lives > 0)
        {
            Singleton<GameManager>.Instance.Settings.User.Lives--;
            var eventData = new EventData("OnLivesCountChangedEvent");
            eventData.Data["sign"] = "-";
            Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(eventData);			
        }
    }

    public void RetryButtonOnClick()
    {
        // The saved level is cleared before the life is spent and the scene changes, so the next
        // level load starts fresh.
        Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
        UseLife();
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
    }

    public void ExitButtonOnClick()
    {
        Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
        UseLife();
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAP);
    }

    #endregion
}
