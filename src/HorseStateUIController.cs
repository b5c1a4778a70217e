/*
 * Shows the horse's condition: the icon and text are rebuilt from the user's horse type and state
 * on open and on every horse-state-changed event. OpenForm works only while the form is inactive,
 * and Active turns true half a second later through Invoke.
 */
using System;
using UnityEngine;

public class HorseStateUIController : BaseUIController 
{
	private UnityEngine.UI.Image Icon;
	private UnityEngine.UI.Text AText;
	private Transform Fon;

	public override bool OpenForm(EventData e)
	{
		if(Active == false)
		{
			Refill();
			// Until the delayed SetActiveUI runs, Active stays false, so another OpenForm within
			// that 0.5 s still passes the check.
			Invoke("SetActiveUI", 0.5f);
			return true;
		}

		return false;
	}

	private void SetActiveUI()
	{
		Active = true;
	}

	// Use this for initialization
	void Start () 
	{		
		ReInit();
		ClickOutside = true;
		Fon = transform.Find("HorseStateWindowFon");
		AText = Fon.Find("Text").GetComponent<UnityEngine.UI.Text>();
		Icon = Fon.Find("Icon").GetComponent<UnityEngine.UI.Image>();
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{	
		UpdateInput();
	}

	void Awake()
	{
		// Calls the base Awake and OnDestroy explicitly, so base setup and teardown still run
		// alongside the subscription.
		base.Awake();
		EventManager.OnHorseStateChangedEvent += OnHorseStateChange;
	}
	
	void OnDestroy()
	{
		base.OnDestroy();
		EventManager.OnHorseStateChangedEvent -= OnHorseStateChange;
	}

	private void OnHorseStateChange(EventData e)
	{
		Refill();
	}

	/// <summary>
	/// The icon is indexed by HorseType, so SpritesKeeper needs a sprite for every type index. The
	/// text joins a name sentence, a moves-bonus sentence and a closing hint; any state other than
	/// the first three falls to the Dying texts.
	/// </summary>
	private void Refill()
	{
		GameData.HorseState hs = Singleton<GameManager>.Instance.Settings.User.HorseCurrentState;
		Icon.sprite = Fon.GetComponent<SpritesKeeper>().Sprites[Singleton<GameManager>.Instance.Settings.User.HorseType];
		string text = string.Empty;
		string statetext = string.Empty;

		if(hs == GameData.HorseState.Healthy)
		{
			text = String.Format(Localer.GetText("HorseNameIsHealthy"), Singleton<GameManager>.Instance.Player.HorseName);
			// Only the healthy bonus gets an explicit "+" prefix.
			statetext = String.Format(Localer.GetText("HorseStateBonus_Halthy"), "+" + MatchConsts.HORSE_HEALTHY_MOVES_BONUS);
		}
		else if(hs == GameData.HorseState.Normal)
		{
			text = String.Format(Localer.GetText("HorseNameIsNormal"), Singleton<GameManager>.Instance.Player.HorseName);
			statetext = String.Format(Localer.GetText("HorseStateBonus_Normal"), MatchConsts.HORSE_NORMAL_MOVES_BONUS);
		}
		else if(hs == GameData.HorseState.Malnourished)
		{
			text = String.Format(Localer.GetText("HorseNameIsMalnourished"), Singleton<GameManager>.Instance.Player.HorseName);
			statetext = String.Format(Localer.GetText("HorseStateBonus_Malnourished"), MatchConsts.HORSE_MALNOURISHED_MOVES_BONUS.ToString());
		}
		else
		{
			text = String.Format(Localer.GetText("HorseNameIsDying"), Singleton<GameManager>.Instance.Player.HorseName);
			statetext = String.Format(Localer.GetText("HorseStateBonus_Dying"), MatchConsts.HORSE_DYING_MOVES_BONUS.ToString());
		}
		text += statetext;

		text += Localer.GetText("KeepHorseHealthy");

		AText.text = text;
	}
}
