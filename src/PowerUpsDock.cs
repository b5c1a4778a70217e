/*
 * Drives a dock of six power-up slots (Boots, Bomb, Lightning, Tornado, Morningstar, Fire). Each
 * slot is built from five child objects: an empty placeholder, the usable button, a counter
 * holding a LabelCount text, an add button and a lock. Start finds these children by name, hides
 * them all, and then calls OnPowerUpChangedEvent. That call writes the counts from
 * Player.PowerUpCounter and picks one visual state per slot from Settings.User.PowerUpsState and
 * the written count. Slot clicks either add a power-up from the full blue potion meter (while the
 * arrows are visible) or raise click and buy-window events through the EventManager. Handlers
 * subscribed in Awake re-enable buttons after use, toggle the arrows, fly insta-charge icons to
 * their slot, and run the arrow shared by tutorials "8" and "35" through the static
 * _tutor_8_state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PowerUpsDock : MonoBehaviour
{
	/// <summary>
	/// Instantiated in AddPowerupFromMeter as a child of the chosen button; it must contain a child
	/// named "Text", whose alpha is tweened, or Find returns null there.
	/// </summary>
	public GameObject PlusPowerUpPrefab;
	/// <summary>
	/// Each slot keeps the same six references (empty, button, counter, counter label, add, lock),
	/// and the Set*PowerUpButton helpers switch the five objects as one group.
	/// </summary>
	GameObject _PowerUpJumpEmpty;
	GameObject _PowerUpJump;
	GameObject _PowerUpJumpCounter;
	/// <summary>
	/// CheckPowerUpBtnState reads the slot count back from this label with int.Parse, so the label
	/// must always hold integer text; Reset writes "-1" and OnPowerUpChangedEvent writes the real
	/// count.
	/// </summary>
	Text _PowerUpJumpCounterLabelCount;
	GameObject _PowerUpJumpAdd;
	GameObject _PowerUpJumpLock;
	GameObject _PowerUpBombEmpty;
	GameObject _PowerUpBomb;
	GameObject _PowerUpBombCounter;
	Text _PowerUpBombCounterLabelCount;
	GameObject _PowerUpBombAdd;
	GameObject _PowerUpBombLock;
	GameObject _PowerUpLightningEmpty;
	GameObject _PowerUpLightning;
	/// <summary>
	/// The "Lighting" and "Morning" spellings in these field names match the child object names
	/// searched for in Start.
	/// </summary>
	GameObject _PowerUpLightingCounter;
	Text _PowerUpLightingCounterLabelCount;
	GameObject _PowerUpLightingAdd;
	GameObject _PowerUpLightingLock;
	GameObject _PowerUpTornadoEmpty;
	GameObject _PowerUpTornado;
	GameObject _PowerUpTornadoCounter;
	Text _PowerUpTornadoCounterLabelCount;
	GameObject _PowerUpTornadoAdd;
	GameObject _PowerUpTornadoLock;
	GameObject _PowerUpMorningstarEmpty;
	GameObject _PowerUpMorningstar;
	GameObject _PowerUpMorningCounter;
	Text _PowerUpMorningCounterLabelCount;
	GameObject _PowerUpMorningAdd;
	GameObject _PowerUpMorningLock;
	GameObject _PowerUpFireEmpty;
	GameObject _PowerUpFire;
	GameObject _PowerUpFireCounter;
	Text _PowerUpFireCounterLabelCount;
	GameObject _PowerUpFireAdd;
	GameObject _PowerUpFireLock;
	
	// Unlock effect
	GameObject _unlockEffectPrefab;
	GameObject _unlockEffectPrefab2;

	// Arrows
	Dictionary<GameData.PowerUpType, Button> _buttonsByType;
	/// <summary>
	/// Filled by CreateArrows, which Start schedules 0.1 s later; ShowHideArrows iterates it, so it
	/// needs CreateArrows to have run first.
	/// </summary>
	List<CanvasGroup> _arrows;
	/// <summary>
	/// True while the free-power-up arrows are hidden. False means free mode, in which slot clicks
	/// take a power-up from the meter instead of using or buying one; only ShowHideArrows flips it.
	/// </summary>
	bool _arrowsNotVisible;

	// Arrow for tutor 8 & 35
	CanvasGroup _arrowForTutors_8_35;
	/// <summary>
	/// 0 means no tutorial step, 1 means the arrow is shown and waits for a Bomb click, 2 means
	/// Bomb was clicked. In state 2, OnPowerUpDropedOnFieldEvent leaves buttons disabled and
	/// PowerUpBombOnClick returns early. The field is static, so it is shared by all docks; Start
	/// sets it back to 0.
	/// </summary>
	public static int _tutor_8_state;
	// Use this for initialization
	void Start()
	{
		// Arrows start hidden, so clicks begin in normal (non-free) mode.
		_arrowsNotVisible = true;

		// All lookups must finish before Reset and OnPowerUpChangedEvent below, because both
		// dereference every slot field.
		_buttonsByType = new Dictionary<GameData.PowerUpType, Button>();
		_PowerUpJumpEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpJumpEmpty");
		_PowerUpJump = HelperFunctions.GetChildGameObject(gameObject, "PowerUpJump");
		_buttonsByType[GameData.PowerUpType.Boots] = _PowerUpJump.GetComponent<Button>();
		_PowerUpJumpCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpJumpCounter");
		_PowerUpJumpCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpJumpCounter, "LabelCount").GetComponent<Text>();
		_PowerUpJumpAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpJumpAdd");
		_PowerUpJumpLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpJumpLock");
		_PowerUpBombEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombEmpty");
		_PowerUpBomb = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBomb");
		_buttonsByType[GameData.PowerUpType.Bomb] = _PowerUpBomb.GetComponent<Button>();
		_PowerUpBombCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombCounter");
		_PowerUpBombCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpBombCounter, "LabelCount").GetComponent<Text>();
		_PowerUpBombAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombAdd");
		_PowerUpBombLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombLock");
		// The Lightning fields are found under the child names spelled "PowerUpLighting...".
		_PowerUpLightningEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpLightingEmpty");
		_PowerUpLightning = HelperFunctions.GetChildGameObject(gameObject, "PowerUpLighting");
		_buttonsByType[GameData.PowerUpType.Lightning] = _PowerUpLightning.GetComponent<Button>();
		_PowerUpLightingCounter	 = HelperFunctions.GetChildGameObject(gameObject, "PowerUpLightingCounter");
		_PowerUpLightingCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpLightingCounter, "LabelCount").GetComponent<Text>();
		_PowerUpLightingAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpLightingAdd");
		_PowerUpLightingLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpLightingLock");
		_PowerUpTornadoEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpTornadoEmpty");
		_PowerUpTornado = HelperFunctions.GetChildGameObject(gameObject, "PowerUpTornado");
		_buttonsByType[GameData.PowerUpType.Tornado] = _PowerUpTornado.GetComponent<Button>();
		_PowerUpTornadoCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpTornadoCounter");
		_PowerUpTornadoCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpTornadoCounter, "LabelCount").GetComponent<Text>();
		_PowerUpTornadoAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpTornadoAdd");
		_PowerUpTornadoLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpTornadoLock");
		_PowerUpMorningstarEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpMorningstarEmpty");
		_PowerUpMorningstar = HelperFunctions.GetChildGameObject(gameObject, "PowerUpMorningstar");
		_buttonsByType[GameData.PowerUpType.Morningstar] = _PowerUpMorningstar.GetComponent<Button>();
		_PowerUpMorningCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpMorningCounter");
		_PowerUpMorningCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpMorningCounter, "LabelCount").GetComponent<Text>();
		_PowerUpMorningAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpMorningAdd");
		_PowerUpMorningLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpMorningLock");
		_PowerUpFireEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpFireEmpty");
		_PowerUpFire = HelperFunctions.GetChildGameObject(gameObject, "PowerUpFire");
		_buttonsByType[GameData.PowerUpType.Fire] = _PowerUpFire.GetComponent<Button>();
		_PowerUpFireCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpFireCounter");
		_PowerUpFireCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpFireCounter, "LabelCount").GetComponent<Text>();
		_PowerUpFireAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpFireAdd");
		_PowerUpFireLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpFireLock");

		// Load effects
		_unlockEffectPrefab = Resources.Load<GameObject>("Prefabs/Match3/Board/Effects/Bonus_unlock_particle");
		_unlockEffectPrefab2 = Resources.Load<GameObject>("Prefabs/Match3/Board/Effects/PowerUpSlotOpen_particle");

		// Invoke locates the method by its string name, so renaming ChangeMorningstarPopupText
		// breaks this call silently.
		Invoke("ChangeMorningstarPopupText", 0.01f);
		// Reset hides every object, and then OnPowerUpChangedEvent with a null event (couldUnlock
		// false) shows the right set; a slot in state 0 therefore ends up locked rather than
		// animating.
		Reset();
		OnPowerUpChangedEvent();
		// The arrows are built 0.1 s later; until then _arrows is null.
		Invoke("CreateArrows", 0.1f);
		_tutor_8_state = 0;
	}
	
	/// <summary>
	/// Builds the Morningstar tooltip by replacing {0} in the localized "Powerup_Morningstar" text
	/// with the upgrade level plus MatchConsts.MORNING_STAR_START_HIT. For example, level 2 shows 2
	/// + MORNING_STAR_START_HIT. The same text is set on both the usable and the empty object, so
	/// both popups agree; each must carry a PopupTrigger.
	/// </summary>
	void ChangeMorningstarPopupText()
	{
		var popupScript = _PowerUpMorningstar.GetComponent<PopupTrigger>();
		var text = Localer.GetText("Powerup_Morningstar");
		text = text.Replace("{0}", (Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + MatchConsts.MORNING_STAR_START_HIT).ToString());
		popupScript.SetText(text);
		popupScript = _PowerUpMorningstarEmpty.GetComponent<PopupTrigger>();
		popupScript.SetText(text);		
	}
	
	/// <summary>
	/// Labels get "-1" rather than empty text so that int.Parse in CheckPowerUpBtnState still
	/// succeeds. All 30 slot objects are hidden, leaving OnPowerUpChangedEvent to decide what
	/// becomes visible.
	/// </summary>
	void Reset()
	{
		_PowerUpJumpCounterLabelCount.text = "-1";
		_PowerUpBombCounterLabelCount.text = "-1";
		_PowerUpLightingCounterLabelCount.text = "-1";
		_PowerUpTornadoCounterLabelCount.text = "-1";
		_PowerUpMorningCounterLabelCount.text = "-1";
		_PowerUpFireCounterLabelCount.text = "-1";

		_PowerUpJumpEmpty.SetActive(false);
		_PowerUpJump.SetActive(false);
		_PowerUpJumpCounter.SetActive(false);
		_PowerUpJumpAdd.SetActive(false);
		_PowerUpJumpLock.SetActive(false);
		_PowerUpBombEmpty.SetActive(false);
		_PowerUpBomb.SetActive(false);
		_PowerUpBombCounter.SetActive(false);
		_PowerUpBombAdd.SetActive(false);
		_PowerUpBombLock.SetActive(false);
		_PowerUpLightningEmpty.SetActive(false);
		_PowerUpLightning.SetActive(false);
		_PowerUpLightingCounter.SetActive(false);
		_PowerUpLightingAdd.SetActive(false);
		_PowerUpLightingLock.SetActive(false);
		_PowerUpTornadoEmpty.SetActive(false);
		_PowerUpTornado.SetActive(false);
		_PowerUpTornadoCounter.SetActive(false);
		_PowerUpTornadoAdd.SetActive(false);
		_PowerUpTornadoLock.SetActive(false);
		_PowerUpMorningstarEmpty.SetActive(false);
		_PowerUpMorningstar.SetActive(false);
		_PowerUpMorningCounter.SetActive(false);
		_PowerUpMorningAdd.SetActive(false);
		_PowerUpMorningLock.SetActive(false);
		_PowerUpFireEmpty.SetActive(false);
		_PowerUpFire.SetActive(false);
		_PowerUpFireCounter.SetActive(false);
		_PowerUpFireAdd.SetActive(false);
		_PowerUpFireLock.SetActive(false);
	}
	
	/// <summary>
	/// Usable state: the button and counter are shown, and empty, add and lock are hidden. The
	/// button's popup is enabled, while the empty object's popup is disabled and any open one is
	/// force-hidden, so a stale tooltip cannot remain. btn must carry a PopupTrigger, because that
	/// lookup is not null-checked.
	/// </summary>
	void SetActivePowerUpButton(GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker)
	{
		empty.SetActive(false);
		btn.SetActive(true);
		counter.SetActive(true);
		addBtn.SetActive(false);
		locker.SetActive(false);
		var ppt = btn.GetComponent<PopupTrigger>();
		ppt.enabled = true;

		PopupTrigger emptyPopup = empty.GetComponent<PopupTrigger>();
		if (emptyPopup)
		{
			emptyPopup.enabled = false;
			if (emptyPopup.GetPopupScript())
			{
				emptyPopup.GetPopupScript().HidePopupForce();
			}
		}
	}
	
	/// <summary>
	/// Unlocked with a zero count: the empty placeholder and an interactable add button are shown.
	/// The button's popup is turned off and closed, and the empty object's popup is turned on so
	/// hovering the placeholder still explains the power-up.
	/// </summary>
	void SetNonActivePowerUpButton(GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker)
	{
		empty.SetActive(true);
		btn.SetActive(false);
		counter.SetActive(false);
		addBtn.SetActive(true);
		addBtn.GetComponent<Button>().interactable = true;
		locker.SetActive(false);
		PopupTrigger btnPopup = btn.GetComponent<PopupTrigger>();
		if (btnPopup)
		{
			btnPopup.enabled = false;
			if (btnPopup.GetPopupScript()) 
			{
				btnPopup.GetPopupScript().HidePopupForce();
			}
		}

		PopupTrigger emptyPopup = empty.GetComponent<PopupTrigger>();
		if (emptyPopup)
		{
			emptyPopup.enabled = true;
		}
	}
	
	/// <summary>
	/// Locked: only the empty placeholder and the lock are shown, the add button is hidden, and
	/// both popups are disabled and force-closed.
	/// </summary>
	void SetLockedPowerUpButton(GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker)
	{
		empty.SetActive(true);
		btn.SetActive(false);
		counter.SetActive(false);
		addBtn.SetActive(false);
		locker.SetActive(true);
		PopupTrigger btnPopup = btn.GetComponent<PopupTrigger>();
		if (btnPopup)
		{
			btnPopup.enabled = false;
			if (btnPopup.GetPopupScript()) 
			{
				btnPopup.GetPopupScript().HidePopupForce();
			}
		}
		
		PopupTrigger emptyPopup = empty.GetComponent<PopupTrigger>();
		if (emptyPopup)
		{
			emptyPopup.enabled = false;
			if (emptyPopup.GetPopupScript()) 
			{
				emptyPopup.GetPopupScript().HidePopupForce();
			}
		}
	}
	
	/// <summary>
	/// Chooses a slot's look from the user's PowerUpsState. A state above 0 means unlocked: a
	/// parsed count above 0 gives the usable look, otherwise the add look. A state of -1, or 0
	/// without couldUnlock, gives the locked look. A state of 0 with couldUnlock plays the unlock
	/// animation. A state below -1 matches no branch and leaves the slot as it was.
	/// </summary>
	void CheckPowerUpBtnState(GameData.PowerUpType type, Text counterText, GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker, bool couldUnlock = false)
	{
		var curState = Singleton<GameManager>.Instance.Settings.User.PowerUpsState[type];
		if (curState > 0) 
		{
			// The label was written just before by OnPowerUpChangedEvent; for example, "3" gives
			// the usable look and "0" gives the add look.
			if (int.Parse(counterText.text) > 0)
			{
				SetActivePowerUpButton(empty, btn, counter, addBtn, locker);
			}
			else
			{
				SetNonActivePowerUpButton(empty, btn, counter, addBtn, locker);
			}
		}
		else if (curState == -1 || (curState == 0 && !couldUnlock))
		{
			SetLockedPowerUpButton(empty, btn, counter, addBtn, locker);
		}
		else if (curState == 0 && couldUnlock == true)
		{
			
			// Effect
			var tmpEffect = (GameObject)Instantiate(_unlockEffectPrefab, btn.transform.position, Quaternion.identity);
			// The effect is parented to the dock, so it moves with the dock while it plays.
			tmpEffect.transform.SetParent(transform);
			
			// Anim
			LeanTween.alpha(locker, 0.0f, 0.1f).setOnComplete(()=>{
				Singleton<GameManager>.Instance.Settings.User.PowerUpsState[type] = 1;
				OnPowerUpChangedEvent();
			});
			Destroy(tmpEffect, 3.0f);
			MusicManager.playSound("new_power-up_unlock");
			
			// Popup Effect
			var tmpEffectPopup = (GameObject)Instantiate(_unlockEffectPrefab2, btn.transform.position, Quaternion.identity);
			tmpEffectPopup.transform.SetParent(transform);
			Destroy(tmpEffectPopup, 5.0f);
		}
	}

	/// <summary>
	/// couldUnlock depends only on the presence of the "ShowUnlockAnim" key; its value is not read.
	/// A null event, as from Start or the unlock callback, never animates.
	/// </summary>
	void OnPowerUpChangedEvent(EventData e = null)
	{
		bool couldUnlock = e != null && e.Data.ContainsKey("ShowUnlockAnim");

		// Text
		_PowerUpJumpCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Boots].ToString();
		_PowerUpBombCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb].ToString();
		_PowerUpLightingCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Lightning].ToString();
		_PowerUpTornadoCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Tornado].ToString();
		_PowerUpMorningCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Morningstar].ToString();
		_PowerUpFireCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Fire].ToString();

		CheckPowerUpBtnState (GameData.PowerUpType.Boots, _PowerUpJumpCounterLabelCount, _PowerUpJumpEmpty, _PowerUpJump, _PowerUpJumpCounter, _PowerUpJumpAdd, _PowerUpJumpLock, couldUnlock);
		CheckPowerUpBtnState (GameData.PowerUpType.Bomb, _PowerUpBombCounterLabelCount, _PowerUpBombEmpty, _PowerUpBomb, _PowerUpBombCounter, _PowerUpBombAdd, _PowerUpBombLock, couldUnlock);
		CheckPowerUpBtnState (GameData.PowerUpType.Lightning, _PowerUpLightingCounterLabelCount, _PowerUpLightningEmpty, _PowerUpLightning, _PowerUpLightingCounter, _PowerUpLightingAdd, _PowerUpLightingLock, couldUnlock);
		CheckPowerUpBtnState (GameData.PowerUpType.Tornado, _PowerUpTornadoCounterLabelCount, _PowerUpTornadoEmpty, _PowerUpTornado, _PowerUpTornadoCounter, _PowerUpTornadoAdd, _PowerUpTornadoLock, couldUnlock);
		CheckPowerUpBtnState (GameData.PowerUpType.Morningstar, _PowerUpMorningCounterLabelCount, _PowerUpMorningstarEmpty, _PowerUpMorningstar, _PowerUpMorningCounter, _PowerUpMorningAdd, _PowerUpMorningLock, couldUnlock);
		CheckPowerUpBtnState (GameData.PowerUpType.Fire, _PowerUpFireCounterLabelCount, _PowerUpFireEmpty, _PowerUpFire, _PowerUpFireCounter, _PowerUpFireAdd, _PowerUpFireLock, couldUnlock);
	}

	/// <summary>
	/// Each slot has two entry points: the empty placeholder's click goes to
	/// OnEmptyPowerupButtonClicked, and the usable button's click goes to
	/// OnAvailablePowerupButtonClicked.
	/// </summary>
	public void PowerUpJumpEmptyOnClick()
	{
		OnEmptyPowerupButtonClicked (GameData.PowerUpType.Boots);
	}
	
	public void PowerUpJumpOnClick()
	{
		OnAvailablePowerupButtonClicked (GameData.PowerUpType.Boots);
	}

	public void PowerUpBombEmptyOnClick()
	{
		OnEmptyPowerupButtonClicked (GameData.PowerUpType.Bomb);
	}

	/// <summary>
	/// In tutorial state 1, the first Bomb click moves the state to 2, hides tutorial "8" and its
	/// arrow, disables the main menu form, and raises Tutor8HintEvent. It then falls through to the
	/// normal click. Any other non-zero state returns without using the Bomb, and state 0 behaves
	/// normally.
	/// </summary>
	public void PowerUpBombOnClick()
	{
		// Tutorial 8 state hint
		if (_tutor_8_state == 1)
		{
			_tutor_8_state = 2;
			Singleton<GameManager>.Instance.HideTutorial("8");
			HideArrowForTutor_8_35 ();
			GameObject tmpForm = Singleton<GameManager>.Instance.GameFlow.GetFormFromID (UIConsts.FORM_ID.MATCH3_MAIN_MENU);
			Match3MainMenuWindowUIController mainMenuWindow = tmpForm.GetComponent<Match3MainMenuWindowUIController>();
			mainMenuWindow.DisableMenu ();
			EventData e = new EventData ("Tutor8HintEvent");
			Singleton<GameManager>.Instance.EventManager.CallTutor8HintEvent (e);
		}
		else if (_tutor_8_state != 0)
		{
			return;
		}
		// EOF Tutorial 8 state hint
		OnAvailablePowerupButtonClicked (GameData.PowerUpType.Bomb);
	}
	
	public void PowerUpLightingEmptyOnClick()
	{
		OnEmptyPowerupButtonClicked (GameData.PowerUpType.Lightning);
	}
	
	public void PowerUpLightingOnClick()
	{
		OnAvailablePowerupButtonClicked (GameData.PowerUpType.Lightning);
	}

	/// <summary>
	/// Disables the button, waits timeDelay seconds of scaled time, and then re-enables it
	/// unconditionally, even if other code changed interactable in the meantime.
	/// </summary>
	IEnumerator DisableEnableButton(Button btn, float timeDelay)
	{
		btn.interactable = false;
		yield return new WaitForSeconds(timeDelay);
		btn.interactable = true;
	}

	public void PowerUpTornadoEmptyOnClick()
	{
		OnEmptyPowerupButtonClicked (GameData.PowerUpType.Tornado);
	}
	
	public void PowerUpTornadoOnClick()
	{
		// Started before the click is handled, so the Tornado button stays disabled for
		// Tornado.Duration from this click.
		StartCoroutine (DisableEnableButton (_PowerUpTornado.GetComponent<Button>(), Tornado.Duration));
		OnAvailablePowerupButtonClicked (GameData.PowerUpType.Tornado);
	}
	public void PowerUpMorningstarEmptyOnClick()
	{
		OnEmptyPowerupButtonClicked (GameData.PowerUpType.Morningstar);
	}
	
	public void PowerUpMorningstarOnClick()
	{
		OnAvailablePowerupButtonClicked (GameData.PowerUpType.Morningstar);
	}
	public void PowerUpFireEmptyOnClick()
	{
		OnEmptyPowerupButtonClicked (GameData.PowerUpType.Fire);
	}
	
	public void PowerUpFireOnClick()
	{
		OnAvailablePowerupButtonClicked (GameData.PowerUpType.Fire);
	}
	// ----------------------------------------------------------------
	void OnEmptyPowerupButtonClicked(GameData.PowerUpType type)
	{
		if (_arrowsNotVisible == false && Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE)
		{
			AddPowerupFromMeter (type);
		}
	}
	// ----------------------------------------------------------------
	void AddPowerupFromMeter(GameData.PowerUpType type)
	{
		ShowHideArrows ();
		var b = _buttonsByType[type];
		RectTransform rt = b.GetComponent<RectTransform>();
		RectTransform parentRt = gameObject.GetComponent<RectTransform>();
		EventData e = new EventData("OnAddPowerUpFromMeterEvent");
		e.Data["type"] = (int) type;
		// The event position is the button's anchored position plus the dock's anchored position,
		// sent as floats together with the type as an int.
		e.Data["x"] = (float) (rt.anchoredPosition3D.x + parentRt.anchoredPosition3D.x);
		e.Data["y"] = (float) (rt.anchoredPosition3D.y + parentRt.anchoredPosition3D.y);
		Singleton<GameManager>.Instance.EventManager.CallOnAddPowerUpFromMeterEvent(e);
		GameObject tmpEffect = (GameObject) Instantiate(PlusPowerUpPrefab, b.transform.position, b.transform.rotation);
		tmpEffect.transform.SetParent (b.transform, false);
		GameObject textEffect = tmpEffect.transform.Find("Text").gameObject;
		
		// For Bomb, the y of delta is halved before the move, so a y of 100 becomes 50.
		var delta = PowerupBuyWindowUIController.BUY_POWERUP_EFFECT_DISTANCE;
		if (type == GameData.PowerUpType.Bomb) {
			delta.y = delta.y / 2;
		}
		LeanTween.moveLocal(tmpEffect, delta, 1.0f).setEase (LeanTweenType.easeOutQuad);
		// The text fades in over 0.2 s and starts fading out at 0.75 s, reaching zero at 0.95 s;
		// the object is destroyed at 1.1 s, after the 1.0 s move.
		LeanTween.textAlpha (textEffect.GetComponent<RectTransform>(), 1.0f, 0.2f);
		LeanTween.textAlpha (textEffect.GetComponent<RectTransform>(), 0.0f, 0.2f).setDelay (0.75f);
		Destroy (tmpEffect, 1.1f);
	}

	/// <summary>
	/// In free mode the click adds from the meter, without checking the meter or the count.
	/// Otherwise it raises OnPowerUpClickedEvent with the type. Before that it disables the button,
	/// unless the XML data marks the type RunWithoutClick; Morningstar is always disabled.
	/// OnPowerUpDropedOnFieldEvent or OnPowerUpUsedEvent re-enables it.
	/// </summary>
	void OnAvailablePowerupButtonClicked(GameData.PowerUpType type)
	{
		// If free powerup in level.
		if (_arrowsNotVisible == false)
		{
			AddPowerupFromMeter (type);
		}
		else
		{
			if (!Singleton<GameManager>.Instance.GameData.XMLPowerUpData [type].RunWithoutClick || type == GameData.PowerUpType.Morningstar)
			{
				var _b = _buttonsByType [type];
				_b.interactable = false;
			}

			EventData e = new EventData ("OnPowerUpClickedEvent");
			e.Data ["type"] = (int)type;
			Singleton<GameManager>.Instance.EventManager.CallOnPowerUpClickedEvent (e);
		}
	}

	/// <summary>
	/// Asks whatever listens to OnOpenFormNeededEvent to open the POWERUP_BUY form for atype.
	/// fromScreen is empty from the dock's own add buttons and "resurrect" from the resurrect
	/// window.
	/// </summary>
	void OpenPowerupBuyWindow(GameData.PowerUpType atype, string fromScreen = "")
	{
		EventData boughtEvent = new EventData("OnOpenFormNeededEvent");
		boughtEvent.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
		boughtEvent.Data["powerup"] = atype;
		boughtEvent.Data["fromScreen"] = fromScreen;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent (boughtEvent);
	}
	
	/// <summary>
	/// Same request as OpenPowerupBuyWindow, with an extra "resurrect_patch" entry set to true.
	/// </summary>
	void OpenPowerupBuyWindowNoGold(GameData.PowerUpType atype, string fromScreen = "")
	{
		EventData boughtEvent = new EventData("OnOpenFormNeededEvent");
		boughtEvent.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
		boughtEvent.Data["powerup"] = atype;
		boughtEvent.Data["fromScreen"] = fromScreen;
		boughtEvent.Data["resurrect_patch"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent (boughtEvent);
	}
	
	/// <summary>
	/// The comparison is inclusive, so gold exactly equal to the XML GoldBarsCosts counts as
	/// enough.
	/// </summary>
	bool IsEnoughGold(GameData.PowerUpType atype)
	{
		return Singleton<GameManager>.Instance.Settings.User.GetGoldCount() >= Singleton<GameManager>.Instance.GameData.XMLPowerUpData [atype].GoldBarsCosts;
	}

	/// <summary>
	/// A free add needs all three conditions: free mode, a full meter, and a Boots count of exactly
	/// 0. For example, with a count of 1 and a full meter, the click opens the buy window instead.
	/// </summary>
	public void PowerUpJumpAddOnClick()
	{
		if (_arrowsNotVisible == false && 
			Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE && Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Boots] == 0)
		{
			AddPowerupFromMeter(GameData.PowerUpType.Boots);
		}
		else
		{
			OpenPowerupBuyWindow (GameData.PowerUpType.Boots, string.Empty);
		}
	}

	/// <summary>
	/// Same rule as the other add buttons. The buy path also hides tutorial "35" and the shared
	/// tutorial arrow before opening the window.
	/// </summary>
	public void PowerUpBombAddOnClick()
	{
		if (_arrowsNotVisible == false && 
			Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE && Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb] == 0)
		{
			AddPowerupFromMeter(GameData.PowerUpType.Bomb);
		}
		else
		{
			Singleton<GameManager>.Instance.HideTutorial("35");
			HideArrowForTutor_8_35 ();
			OpenPowerupBuyWindow (GameData.PowerUpType.Bomb, string.Empty);
		}
	}

	public void PowerUpLightingAddOnClick()
	{
		if (_arrowsNotVisible == false && 
			Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE && Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Lightning] == 0)
		{
			AddPowerupFromMeter(GameData.PowerUpType.Lightning);
		}
		else
		{
			OpenPowerupBuyWindow (GameData.PowerUpType.Lightning, string.Empty);
		}
	}

	public void PowerUpTornadoAddOnClick()
	{
		if (_arrowsNotVisible == false && 
			Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE && Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Tornado] == 0)
		{
			AddPowerupFromMeter(GameData.PowerUpType.Tornado);
		}
		else
		{
			OpenPowerupBuyWindow (GameData.PowerUpType.Tornado, string.Empty);
		}
	}

	public void PowerUpMorningAddOnClick()
	{
		if (_arrowsNotVisible == false && 
			Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE && Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Morningstar] == 0)
		{
			AddPowerupFromMeter(GameData.PowerUpType.Morningstar);
		}
		else
		{
			OpenPowerupBuyWindow (GameData.PowerUpType.Morningstar, string.Empty);
		}
	}

	public void PowerUpFireAddOnClick()
	{
		if (_arrowsNotVisible == false && 
			Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE && Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Fire] == 0)
		{
			AddPowerupFromMeter(GameData.PowerUpType.Fire);
		}
		else
		{
			OpenPowerupBuyWindow (GameData.PowerUpType.Fire, string.Empty);
		}
	}
	// ----------------------------------------------------------------
	IEnumerator EnableButtonOnMouseUp(Button btn)
	{
		while (Input.GetMouseButton (0))
		{
			yield return null;
		}
		btn.interactable = true;
	}
	
	/// <summary>
	/// In tutorial state 2, the button is deliberately left disabled. Otherwise it is re-enabled at
	/// once or after mouse release, depending on "waitformouseup". Both keys are unboxed with
	/// casts, so a missing key or a different boxed type throws.
	/// </summary>
	void OnPowerUpDropedOnFieldEvent(EventData e)
	{
		if (_tutor_8_state == 2) {
			return;
		}
		// "type" is stored as a boxed int (see OnAvailablePowerupButtonClicked), so it is unboxed
		// to int before the enum cast.
		GameData.PowerUpType type = (GameData.PowerUpType) (int) e.Data["type"];
		var b = _buttonsByType[type];
		bool waitformouseup = (bool) e.Data["waitformouseup"];
		if (waitformouseup)
		{
			StartCoroutine(EnableButtonOnMouseUp(b));
		}
		else
		{
			b.interactable = true;
		}
	}
	
	/// <summary>
	/// Re-enables the button that OnAvailablePowerupButtonClicked disabled when the power-up was
	/// clicked.
	/// </summary>
	void OnPowerUpUsedEvent(EventData e)
	{
		GameData.PowerUpType type = (GameData.PowerUpType) (int) e.Data["type"];
		var b = _buttonsByType[type];
		b.interactable = true;
	}

	void OnEventFromResurrectWindowEvent(EventData e)
	{
		// "resurrect" acts exactly like a click on the Boots button, including the free-mode path.
		// "buyresurrect" opens the Boots buy window, choosing the NoGold variant when the event
		// has "resurrect_patch". Any other command is ignored.
		string command = (string) e.Data["command"];
		if (command == "resurrect")
		{
			this.PowerUpJumpOnClick();
		}
		else if (command == "buyresurrect")
		{
			if(e.Data.ContainsKey("resurrect_patch"))
				this.OpenPowerupBuyWindowNoGold(GameData.PowerUpType.Boots, "resurrect");
			else
				this.OpenPowerupBuyWindow(GameData.PowerUpType.Boots, "resurrect");
		}
	}
	
	/// <summary>
	/// Calls PopupTrigger.SetActive on the six usable buttons only; this is separate from the
	/// enabled flag that the Set*PowerUpButton helpers toggle. Each button must carry a
	/// PopupTrigger.
	/// </summary>
	public void ActivateTriggers()
	{
		_PowerUpJump		.GetComponent<PopupTrigger>().SetActive(true);
		_PowerUpBomb		.GetComponent<PopupTrigger>().SetActive(true);
		_PowerUpLightning	.GetComponent<PopupTrigger>().SetActive(true);
		_PowerUpTornado		.GetComponent<PopupTrigger>().SetActive(true);
		_PowerUpMorningstar	.GetComponent<PopupTrigger>().SetActive(true);
		_PowerUpFire		.GetComponent<PopupTrigger>().SetActive(true);
	}
	
	public void DeactivateTriggers()
	{
		_PowerUpJump		.GetComponent<PopupTrigger>().SetActive(false);
		_PowerUpBomb		.GetComponent<PopupTrigger>().SetActive(false);
		_PowerUpLightning	.GetComponent<PopupTrigger>().SetActive(false);
		_PowerUpTornado		.GetComponent<PopupTrigger>().SetActive(false);
		_PowerUpMorningstar	.GetComponent<PopupTrigger>().SetActive(false);
		_PowerUpFire		.GetComponent<PopupTrigger>().SetActive(false);
	}
	
	/// <summary>
	/// Closes any open popup on the six usable buttons; a popup that belongs to an empty
	/// placeholder is not touched here.
	/// </summary>
	public void HidePowerupPopups()
	{
		if(_PowerUpJump.GetComponent<PopupTrigger>().GetPopupScript() != null)
			_PowerUpJump		.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		if(_PowerUpBomb.GetComponent<PopupTrigger>().GetPopupScript() != null)
			_PowerUpBomb		.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		if(_PowerUpLightning.GetComponent<PopupTrigger>().GetPopupScript() != null)
			_PowerUpLightning	.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		if(_PowerUpTornado.GetComponent<PopupTrigger>().GetPopupScript() != null)
			_PowerUpTornado		.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		if(_PowerUpMorningstar.GetComponent<PopupTrigger>().GetPopupScript() != null)
			_PowerUpMorningstar	.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
		if(_PowerUpFire.GetComponent<PopupTrigger>().GetPopupScript() != null)
			_PowerUpFire		.GetComponent<PopupTrigger>().GetPopupScript().HidePopupForce();
	}
	// ----------------------------------------------------------------
	void CreateArrows()
	{
		_arrows = new List<CanvasGroup> ();

		foreach (var button in _buttonsByType)
		{
			if (Singleton<GameManager>.Instance.Player.PowerUpsState[button.Key] >= 0)
			{
				var btn = button.Value;

				// notification
				GameObject ancor = MatchAnimFabrik.InstantiateObjectWithName (
					                   "Prefabs/UI/match_3_main_menu/FreePowerupArrowNew",
					                   gameObject,
					                   false);

				// Each arrow is a child of the dock, placed 0.3 world units to the right of its
				// button at 0.7 scale, and starts fully transparent and inactive so ShowHideArrows
				// can fade it in.
				ancor.name = "arrow_" + button.Value.gameObject.name;
				ancor.transform.position = btn.transform.position + new Vector3 (0.3f, 0f, 0f);
				ancor.transform.localScale = new Vector3 (0.7f, 0.7f, 1f);
				
				var cg = ancor.GetComponent<CanvasGroup> ();
				cg.alpha = 0f;
				ancor.SetActive (false);
				
				_arrows.Add (cg);
			}
		}

		// Arrow for tutor 8 with bg
		{
			// The tutorial arrow gets no position here; ShowArrowForTutor_8 or
			// ShowArrowForTutor_35 sets one when showing it.
			var _ancor = MatchAnimFabrik.InstantiateObjectWithName (
				                "Prefabs/UI/match_3_main_menu/FreePowerupArrowNew",
				                gameObject,
				                false);
			_ancor.name = "arrow_tutor_8";
			_ancor.transform.localScale = new Vector3 (0.7f, 0.7f, 1f);
			_arrowForTutors_8_35 = _ancor.GetComponent<CanvasGroup> ();
			_arrowForTutors_8_35.alpha = 0f;
			_ancor.SetActive (false);
		}
		// EOF Arrow for tutor 8 with bg
	}
	
	/// <summary>
	/// _arrowsNotVisible describes the state before the call. When true, every arrow fades in over
	/// 0.25 s and the flag becomes false (free mode on). When false, every arrow fades out and is
	/// deactivated on completion, and the flag becomes true. Each arrow is activated first so that
	/// either fade runs on an active object.
	/// </summary>
	void ShowHideArrows()
	{
		for (int i = 0;i < _arrows.Count; i ++)
		{
			var a = _arrows [i];
			var arrowGO = a.gameObject;
			arrowGO.SetActive (true);
			if (_arrowsNotVisible)
			{
				LeanTween.cancel(arrowGO);
				MatchHelperTools.FadeInCanvasGroup(a, 0.25f);
			}
			else 
			{
				LeanTween.cancel(arrowGO);
				MatchHelperTools.FadeOutCanvasGroup(a, 0.25f).setOnComplete(()=>{
					a.gameObject.SetActive(false);
				});
			}
		}
		
		_arrowsNotVisible = !_arrowsNotVisible;
	}

	/// <summary>
	/// With "tutor9", popups are activated and each slot's usable button (count above 0) or empty
	/// button (count 0) is made interactable; the empty object must carry a Button. Then
	/// "FinishLevel" only closes popups, while any other event toggles the arrows, so a "tutor9"
	/// event without "FinishLevel" does both.
	/// </summary>
	void OnFreePowerUpClickedEvent(EventData e)
	{
		// Make sure to activate Triggers powering dock items
		if (e.Data.ContainsKey ("tutor9"))
		{
			ActivateTriggers();
			if(Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Boots] > 0)
				_PowerUpJump.GetComponent<Button>().interactable = true;
			else
				_PowerUpJumpEmpty.GetComponent<Button>().interactable = true;
			if(Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb] > 0)
				_PowerUpBomb.GetComponent<Button>().interactable = true;
			else
				_PowerUpBombEmpty.GetComponent<Button>().interactable = true;
			if(Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Lightning] > 0)
				_PowerUpLightning.GetComponent<Button>().interactable = true;
			else
				_PowerUpLightningEmpty.GetComponent<Button>().interactable = true;
			if(Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Tornado] > 0)
				_PowerUpTornado.GetComponent<Button>().interactable = true;
			else
				_PowerUpTornadoEmpty.GetComponent<Button>().interactable = true;
			if(Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Morningstar] > 0)
				_PowerUpMorningstar.GetComponent<Button>().interactable = true;
			else
				_PowerUpMorningstarEmpty.GetComponent<Button>().interactable = true;
			if(Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Fire] > 0)
				_PowerUpFire.GetComponent<Button>().interactable = true;
			else
				_PowerUpFireEmpty.GetComponent<Button>().interactable = true;
		}
		
		if (e.Data.ContainsKey ("FinishLevel"))
		{
			HidePowerupPopups();
		}
		else
		{
			ShowHideArrows();
		}
	}
	
	void OnInstaChargeCollectedEvent(EventData e)
	{
		Debug.Log ("OnInstaChargeCollectedEvent");
		// Converts the event point into the dock's space: y is negated, the dock's local position
		// is subtracted, and the point is shifted by half of DESIGN_RESOLUTION. With the dock at
		// local (0,0), an event point (100, 50) becomes (100 − W/2, H/2 − 50), where W and H are
		// the design resolution.
		Vector3 pos = new Vector3 ((float)e.Data ["x"], (float)e.Data ["y"], 0);
		pos.y *= -1;
		pos += transform.localPosition * -1;
		pos.x -= UIConsts.DESIGN_RESOLUTION.x / 2;
		pos.y += UIConsts.DESIGN_RESOLUTION.y / 2;
		
		string itemName = (string)e.Data ["itemName"];
		GameObject currentTreasureImage = addInstaImage (pos, itemName);
		Image iconImage = currentTreasureImage.GetComponent<Image> ();
		// The item name is mapped to an inventory item and then to its power-up, and that
		// power-up's usable button is the target of the flight.
		GameData.ItemType item = GameData.GetInventoryItemFromString (itemName);
		GameData.PowerUpType powerup = MatchHelperTools.GetPowerUpForInsta (item);
		var btn = _buttonsByType[powerup];
		Vector3 target = btn.transform.localPosition;
		// The icon flies from pos to the button's local position with cubic easing, starting after
		// EFFECTS_FLY_OBSTACLE_DELAY_TIME and lasting EFFECTS_FLY_OBSTACLE_TWEEN_TIME.
		LeanTween.value (currentTreasureImage, pos, target, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
			.setEase (LeanTweenType.easeInOutCubic)
				.setDelay (UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
				.setOnUpdate ((Vector3 val) => {
					currentTreasureImage.GetComponent<RectTransform> ().anchoredPosition3D = val;
		});
		
		// The fade and the shrink are delayed by the flight duration alone, not by flight delay
		// plus duration, and both last 0.5 s.
		LeanTween.value (currentTreasureImage, 1.0f, 0.0f, 0.5f)
			.setDelay (UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
			.setOnUpdate ((float val) => {
				Color col = iconImage.color;
				col.a = val;
				iconImage.color = col;
		});
		
		// The scale tween's completion detaches and destroys the icon, and no other code removes
		// it.
		LeanTween.scale (currentTreasureImage, Vector3.zero, 0.5f)
			.setDelay (UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnComplete (() => {
				currentTreasureImage.transform.SetParent (null);
				Destroy (currentTreasureImage);
		});
	}
	
	/// <summary>
	/// Builds a bare UI object under the dock that shows the atlas frame named itemName plus ".png"
	/// at its native size, centered on pos. blocksRaycasts is false so the flying icon does not
	/// catch clicks meant for the controls beneath it.
	/// </summary>
	GameObject addInstaImage(Vector3 pos, string itemName)
	{
		RectTransform rectTransform;
		Image image;
		var tc = new GameObject ();
		tc.name = "_iconInstaCharge";
		var group = tc.AddComponent<CanvasGroup> ();
		group.blocksRaycasts = false;
		tc.transform.parent = gameObject.transform;
		rectTransform = tc.AddComponent<RectTransform> ();
		image = tc.AddComponent<Image> ();
		Sprite super = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas (MatchConsts.ITEMS_ATLAS, itemName + ".png");
		image.sprite = super;
		rectTransform.anchoredPosition3D = new Vector3 (0, 0, 0);
		rectTransform.pivot = new Vector2 (0.5f, 0.5f);
		rectTransform.anchorMin = new Vector2 (0.5f, 0.5f);
		rectTransform.anchorMax = new Vector2 (0.5f, 0.5f);
		rectTransform.sizeDelta = new Vector2 (0, 0);
		rectTransform.anchoredPosition3D = pos;
		image.SetNativeSize ();
		image.transform.localScale = new Vector3 (1, 1, 1);
		return tc;
	}

	/// <summary>
	/// Subscribes to eight static EventManager events. This happens in Awake, before Start has
	/// filled the fields that these handlers use.
	/// </summary>
	void Awake()
	{
		EventManager.OnPowerUpChangedEvent += OnPowerUpChangedEvent;
		EventManager.OnPowerUpDropedOnFieldEvent += OnPowerUpDropedOnFieldEvent;
		EventManager.OnPowerUpUsedEvent += OnPowerUpUsedEvent;
		EventManager.OnEventFromResurrectWindowEvent += OnEventFromResurrectWindowEvent;
		EventManager.OnFreePowerUpClickedEvent += OnFreePowerUpClickedEvent;
		EventManager.OnInstaChargeCollectedEvent += OnInstaChargeCollectedEvent;
		EventManager.OnNeedTutor8Event += OnNeedTutor8;
		EventManager.OnTutor35Event += OnTutor35;
	}
	
	/// <summary>
	/// Removes exactly the eight handlers added in Awake, so the static events keep no reference to
	/// a destroyed dock.
	/// </summary>
	void OnDestroy()
	{
		EventManager.OnPowerUpChangedEvent -= OnPowerUpChangedEvent;
		EventManager.OnPowerUpDropedOnFieldEvent -= OnPowerUpDropedOnFieldEvent;
		EventManager.OnPowerUpUsedEvent -= OnPowerUpUsedEvent;
		EventManager.OnEventFromResurrectWindowEvent -= OnEventFromResurrectWindowEvent;
		EventManager.OnFreePowerUpClickedEvent -= OnFreePowerUpClickedEvent;
		EventManager.OnInstaChargeCollectedEvent -= OnInstaChargeCollectedEvent;
		EventManager.OnNeedTutor8Event -= OnNeedTutor8;
		EventManager.OnTutor35Event -= OnTutor35;
	}
	// ----------------------------------------------------------------
	void OnNeedTutor8(EventData e = null)
	{
		if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb] == 0 &&
			!Singleton<GameManager>.Instance.Player.IsTutorialShowed("35"))
		{
			Singleton<GameManager>.Instance.ShowTutorial("35", false);
			Singleton<GameManager>.Instance.Player.SetTutorialShowed("8");
			Singleton<GameManager>.Instance.Player.SetTutorialShowed("34");
		}
		else if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("8"))
		{
			foreach (var pair in Singleton<GameManager>.Instance.Settings.User.PowerUpsState)
			{
				if (pair.Value >= 0)
				{
					if (!Singleton<GameManager>.Instance.Player.Tutorials)
					{
						Singleton<GameManager>.Instance.Player.SetTutorialShowed("8");
					}
					else
					{
						Singleton<GameManager>.Instance.ShowTutorial("8", false);
						ShowArrowForTutor_8 ();
					}
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Only shows the arrow; it does not change _tutor_8_state.
	/// </summary>
	void OnTutor35(EventData e = null)
	{
		ShowArrowForTutor_35 ();
	}
	
	/// <summary>
	/// Sets state 1, so the next Bomb click takes the tutorial path in PowerUpBombOnClick. It also
	/// activates the Bomb popup and makes the Bomb button clickable, even if it had been disabled.
	/// </summary>
	void ShowArrowForTutor_8()
	{
		_tutor_8_state = 1;
		var arrowGO = _arrowForTutors_8_35.gameObject;
		_arrowForTutors_8_35.transform.localPosition = new Vector3 (20, 185, 0);
		arrowGO.SetActive (true);
		LeanTween.cancel(arrowGO);
		MatchHelperTools.FadeInCanvasGroup(_arrowForTutors_8_35, 0.25f);
		_PowerUpBomb.GetComponent<PopupTrigger>().SetActive(true);
		_PowerUpBomb.GetComponent<Button>().interactable = true;
	}
	
	/// <summary>
	/// Each call adds 10 gold before pointing at the Bomb add button and making that add button
	/// clickable.
	/// </summary>
	void ShowArrowForTutor_35()
	{
		var arrowGO = _arrowForTutors_8_35.gameObject;
		arrowGO.SetActive (true);
		_arrowForTutors_8_35.transform.localPosition = new Vector3 (40, 174, 0);
		LeanTween.cancel(arrowGO);
		MatchHelperTools.FadeInCanvasGroup(_arrowForTutors_8_35, 0.25f);
		Singleton<GameManager>.Instance.Settings.User.AddGold(10);
		_PowerUpBomb.GetComponent<PopupTrigger>().SetActive(true);
		_PowerUpBombAdd.GetComponent<Button>().interactable = true;
	}
	
	/// <summary>
	/// The arrow is activated before fading out so the fade runs even when it was already hidden;
	/// it is deactivated when the fade completes.
	/// </summary>
	void HideArrowForTutor_8_35()
	{
		var arrowGO = _arrowForTutors_8_35.gameObject;
		arrowGO.SetActive (true);
		LeanTween.cancel(arrowGO);
		MatchHelperTools.FadeOutCanvasGroup(_arrowForTutors_8_35, 0.25f).setOnComplete (()=>{
			_arrowForTutors_8_35.gameObject.SetActive(false);
		});
	}
	// ----------------------------------------------------------------
	void Update()
	{
		
	}
}
