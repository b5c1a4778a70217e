/*
 * Runs a three-reel slot machine screen. A spin spends one slot token, animates the knob, picks a
 * landing icon for each reel and hands it to that reel's SlotController. When OnStopSpin finds no
 * reel still tweening, GetRewards highlights matches, grants a reward and schedules
 * ShowRewardPopup. After a delay, ShowRewardPopup flushes any pending lives and resource updates
 * and shows the shared AfterQuestPopup. Closing that popup clears isPlay and, through
 * OnRewardReceived, re-enables the knob and refreshes the token display; blink coroutines are kept
 * as handles so they can be stopped and their sprites reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class SlotMachineController : MonoBehaviour {

	public GameObject[] Slots;
	public GameObject knobeUp;
	public Sprite knobeUpN;
	public Sprite knobeUpH;
	public GameObject knobeDown;
	public GameObject token;

	public Button btnDailyRewards;
	public Sprite btnDailyRewardN;
	public Sprite btnDailyRewardH;
	public Image imgExclamation;

	public AfterQuestPopup AAfterQuestPopup { get; set; }
	public GameObject noMatch;

	/// <summary>
	/// Set true when a spin starts and cleared only in OnClosePopup. While it is true, further
	/// spins, the daily-reward button and the buy-more button do nothing.
	/// </summary>
	public bool isPlay = false;

	/// <summary>
	/// One landing index per reel, written by StartTween and read by GetRewards, which indexes
	/// reels 0 to 2 directly, so three reels are assumed.
	/// </summary>
	int[] winPositions = new int[3];
	/// <summary>
	/// Maps an icon index to how many reels landed on it; it is rebuilt on every GetRewards call.
	/// </summary>
	Dictionary<int, int> iconsCount = new Dictionary<int, int>();
	public AudioSource spinningSound;

	/// <summary>
	/// Null whenever no daily-reward blink is running; the stop methods reset it so a new blink can
	/// start.
	/// </summary>
	private Coroutine _blinkDailyReward;
	private Coroutine _blinkKnobeUp;

	/// <summary>
	/// Starts from whether tutorial "24" was already shown. While false, ShowTokenAmount makes the
	/// spin knob blink; SpinKnobDown sets it true.
	/// </summary>
	private bool isFirstSpinMade;
	/// <summary>
	/// Set when the no-match consolation grants a life, then consumed and cleared by
	/// ShowRewardPopup so the lives event fires only once.
	/// </summary>
	private bool _livesAdded;
	private GameObject _heartDockPlusPopupPrefab;

	/// <summary>
	/// Reel landing indices map onto these values in order, GoldBar being 0; StartTween draws only
	/// 0 to 4.
	/// </summary>
	enum icons
	{
		GoldBar,
		PhoenixFeather,
		Resources,
		PowerUps,
		Seven,
		RoyalCommendation,
	}

	/// <summary>
	/// Built when a resource reward is granted and sent by UpdateResourceBar when the popup
	/// appears, then set back to null.
	/// </summary>
	private EventData _resourcesEventData;

	void Start() {
		isFirstSpinMade = GameManager.Instance.Settings.User.IsTutorialShowed("24");

        // The popup is created once, parented under this object, reset to unit scale and origin,
        // and hidden at once, so each reward later only re-shows it.
        GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/Quests/AfterQuestPopup"));
        _heartDockPlusPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/HeartDockPlusPopup", typeof(GameObject)) as GameObject;
        popup.transform.parent = this.transform;
		popup.transform.localScale = Vector3.one;
        popup.transform.localPosition = Vector3.zero;
        AAfterQuestPopup = popup.GetComponent<AfterQuestPopup>();
        AAfterQuestPopup.HidePopupForce();
	}
    
	void OnEnable() {
		ShowTokenAmount();

		if (!GameManager.Instance.Settings.User.IsAllDailyRewardsCollected()) {
			// The null check keeps a second blink coroutine from starting when OnEnable is called
			// again from OnRewardReceived. Blinking waits until tutorial "24" is done, but the
			// exclamation mark shows either way.
			if (_blinkDailyReward == null && GameManager.Instance.Settings.User.IsTutorialShowed("24")) {
				_blinkDailyReward = StartCoroutine(BlibkDailyRewardButton());
			}
			imgExclamation.enabled = true; 
		}
		else {
			StopDailyRewardBlink();
			imgExclamation.enabled = false; 
		}
	}

	void OnDisable() {
		// Both handles return to null and the sprites go back to normal, so a later OnEnable can
		// start fresh.
		StopDailyRewardBlink();
		StopSpinBlink();
	}

	private void ShowTokenAmount() {
		// The label is looked up by object name on every call; its parent button acts as the
		// buy-more button.
		Text textElement = GameObject.Find("TokenCount").transform.GetComponent<Text>();
		
		// Stopping first means repeated calls never leave two spin-blink coroutines running.
		StopSpinBlink();
		
		float buyMoreAlpha = 1;
		float tweenStartDelay = 0;

		//spin is available
		if (GameManager.Instance.Settings.User.SlotTokens > 0) {
			// The knob blinks only until the first spin has been made.
			if (!isFirstSpinMade) {
				_blinkKnobeUp = StartCoroutine(BlinkSpinButton());
			}

			textElement.text = GameManager.Instance.Settings.User.SlotTokens.ToString();
			// With tokens left, buying more is switched off and the knob is usable; the else
			// branch reverses both.
			textElement.transform.parent.GetComponent<Button>().interactable = false;

			knobeUp.GetComponent<Button>().interactable = true;
		}
		else {
			// With no tokens, the "txtSpin" labels fade to 0.1 alpha after a 2 second delay. With
			// tokens, they return to full alpha at once.
			buyMoreAlpha = 0.1f;
			tweenStartDelay = 2;

			textElement.text = Localer.GetText("SM_BuyMore");
			textElement.transform.parent.GetComponent<Button>().interactable = true;

			knobeUp.GetComponent<Button>().interactable = false;
		}
        
		LeanTween.textAlpha(knobeUp.transform.FindChild("txtSpin").GetComponent<RectTransform>(), buyMoreAlpha, 0.3f).setDelay(tweenStartDelay); 
		LeanTween.textAlpha(knobeDown.transform.FindChild("txtSpin").GetComponent<RectTransform>(), buyMoreAlpha, 0.3f).setDelay(tweenStartDelay); 
	}

	private IEnumerator BlibkDailyRewardButton() {
		// Odd steps show the highlighted sprite and even steps the normal one, switching every 0.5
		// s. The loop effectively never ends, so only StopDailyRewardBlink ends it.
		for (int i=0; i<int.MaxValue; i++) {
			if (i % 2 != 0) {
				btnDailyRewards.image.sprite = btnDailyRewardH;
			}
			else {
				btnDailyRewards.image.sprite = btnDailyRewardN;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}

	private void StopDailyRewardBlink() {
		if (_blinkDailyReward != null) {
			StopCoroutine(_blinkDailyReward);
			_blinkDailyReward = null;
		}
		
		// Reset even when no blink was running, so the button never stays on the highlighted
		// frame.
		btnDailyRewards.image.sprite = btnDailyRewardN;
	}

	private IEnumerator BlinkSpinButton() {
		// Same half-second alternation as the daily-reward blink, but for the spin knob; only
		// StopSpinBlink ends it.
		for (int i=0; i<int.MaxValue; i++) {
			if (i % 2 != 0) {
				knobeUp.GetComponent<Button>().image.sprite = knobeUpH;
			}
			else {
				knobeUp.GetComponent<Button>().image.sprite = knobeUpN;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	private void StopSpinBlink() {
		if (_blinkKnobeUp != null) {
			StopCoroutine(_blinkKnobeUp);
			_blinkKnobeUp = null;
		}
		
		knobeUp.GetComponent<Button>().image.sprite = knobeUpN;
	}

	public void StartTween() {
		spinningSound.volume = GameManager.Instance.Settings.User.SoundVolume;
		spinningSound.Play();

		for (int i=0; i<Slots.Length; i++){
			SlotController slotController = Slots[i].GetComponent<SlotController>();
			// Reel 1 copies reel 0's result with 40% probability, so this relies on reel 0 being
			// filled in the earlier iteration. Otherwise it draws 0 to 4 (the int upper bound is
			// exclusive). For example, reel 0 = 2 and a draw of 0.3 gives reel 1 = 2, so at least
			// a pair is guaranteed. Reel 2 is always independent.
			if(i == 1 )
				winPositions[i] = UnityEngine.Random.Range(0.0f, 1.0f) < 0.4f ? winPositions[i-1] : UnityEngine.Random.Range(0, 5);
			else
				winPositions[i] = UnityEngine.Random.Range(0, 5);

			slotController.winPosition = winPositions[i];
            slotController.StartTween();
		}
	}

	IEnumerator ShowRewardPopup(GameData.RewardType rewardType, string rewardInfo) {
		// The 2.4 s wait matches the length of the no-match flashing tween in GetRewards, so the
		// popup appears after the reel highlight or flash.
		yield return new WaitForSeconds(2.4f);

		if (_livesAdded) {
			// The lives-changed event and heart effect fire only when the consolation reward added
			// a life.
			GameManager.Instance.EventManager.CallOnLivesCountChangedEvent(null);
			PlayPopupAddEffect();

			_livesAdded = false;
		}

        // Any resource event queued by GetRewards is sent here, so the resource bar updates as the
        // popup opens rather than when the reels stop.
        UpdateResourceBar();
        GameManager.Instance.EventManager.CallOnNeedUpdateBlacksmithBubbleEvent(null);

        AAfterQuestPopup.transform.SetAsLastSibling();
        AAfterQuestPopup.SetSlotMachineType();
        AAfterQuestPopup.ShowAfterQuestPopup(rewardType, rewardInfo);
        // When the popup hides, OnClosePopup ends the spin.
        AAfterQuestPopup.onHide += OnClosePopup;
	}

	private void PlayPopupAddEffect() {
        MusicManager.playSound("rewarding_chime_2");

        GameObject heartDockPlusPopup = Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		// Passing false keeps local coordinates, so the (-45, -10) offset is measured from the
		// heart dock and not from world space.
		heartDockPlusPopup.transform.SetParent(transform.root.Find("/UICanvas/map_main_menu/HeartDock"), false);
		heartDockPlusPopup.transform.localPosition = new Vector3(-45, -10, 0);
		heartDockPlusPopup.GetComponent<HeartDockPlusPopup>().StartAnimation();

        heartDockPlusPopup.transform.SetAsLastSibling();
	}

	private void OnClosePopup() {
		// Clearing isPlay here, rather than when the reels stop, keeps the screen locked until the
		// reward popup is dismissed.
		isPlay = false;
		// The call is delayed 0.1 s by method name.
		Invoke("OnRewardReceived", 0.1f);
	}

    private IEnumerator PlaySound3Times() {
        for (int i = 0; i < 3; i++) {
            MusicManager.playSound("rewarding chime 33");
            yield return new WaitForSeconds(0.8f);
        }
    }

	private void GetRewards() {
        // All three equal blinks every reel; otherwise the first matching pair found, in the order
        // 0-1, 0-2, 1-2, blinks. With no match at all, the no-match panel flashes.
        if( winPositions[0] == winPositions[1] && winPositions[0] == winPositions[2] ) {
			Slots[0].GetComponent<SlotController>().Blink();
			Slots[1].GetComponent<SlotController>().Blink();
			Slots[2].GetComponent<SlotController>().Blink();
		}
		else if( winPositions[0] == winPositions[1] ) {
			Slots[0].GetComponent<SlotController>().Blink();
			Slots[1].GetComponent<SlotController>().Blink();
		}
		else if( winPositions[0] == winPositions[2] ) {
			Slots[0].GetComponent<SlotController>().Blink();
			Slots[2].GetComponent<SlotController>().Blink();
		}
		else if( winPositions[1] == winPositions[2] ) {
			Slots[1].GetComponent<SlotController>().Blink();
			Slots[2].GetComponent<SlotController>().Blink();
		}
		else {
			noMatch.SetActive(true);
		    var txtL2 = noMatch.transform.FindChild("Container/txtLine2").GetComponent<CanvasRenderer>();
		    var txtL2Outline = noMatch.transform.FindChild("Container/txtLine2Outline").GetComponent<CanvasRenderer>();
            // The value falls from 7 to 1 over 2.4 s, and the parity of its integer part toggles
            // alpha. For example, 6.5 gives 6 (even) and full alpha, while 5.2 gives 5 (odd) and
            // 0.4. Below 2 the text is held at full alpha, so it ends visible before the panel
            // hides.
            LeanTween.value( gameObject, 7f, 1f, 2.4f ).setOnUpdate( ( float val ) => {
		        if ((int)val%2 == 0) {
		            txtL2.SetAlpha(1f);
                    txtL2Outline.SetAlpha(1f);
		        }
		        else {
                    txtL2.SetAlpha(0.4f);
                    txtL2Outline.SetAlpha(0.4f);
                }
		        if ( val < 2f )	{
                    txtL2.SetAlpha(1f);
                    txtL2Outline.SetAlpha(1f);
		        }
            }).setOnComplete(() => {
		        noMatch.SetActive(false);
            });
        }

        StartCoroutine(PlaySound3Times());
	
	    iconsCount.Clear();
	    // For example, reels [3,3,1] give {3:2, 1:1}. The number of keys then picks the branch:
	    // three keys means all different, one means all the same, and two means a pair.
	    for (int i = 0; i < winPositions.Length; i++) {
	        if (iconsCount.ContainsKey(winPositions[i])) {
	            iconsCount[winPositions[i]]++;
	        }
	        else {
	            iconsCount.Add(winPositions[i], 1);
	        }
	    }

	    List<int> keys = new List<int>(iconsCount.Keys);
        //1st compensation - all icons are different
        //2st compensation - all icons are same
        //3st compensation - there are two different icons
	    if (keys.Count == 3) {
	        // The consolation reward is drawn from 0 to 3. Once lives are at or above the maximum,
	        // the draw is limited to 0 to 2, so no life is given.
	        int rewardType = UnityEngine.Random.Range(0, 4);

	        if (GameManager.Instance.Settings.User.Lives >= Consts.MAX_LIVES_COUNT) {
	            rewardType = UnityEngine.Random.Range(0, 3);
	        }
            
	        switch (rewardType) {
                case 0: {
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Gold, "2"));
                    break;
                }
                case 1: {
                    // A random one of food, wood or stone gets +50. The event carries that
                    // resource's index and its new total, not the amount added.
                    int resourceAmount = 0;
                    int res = UnityEngine.Random.Range(0, 3);
                    if (res == 0) {
                        GameManager.Instance.Settings.User.Resources[ResourceType.Food] += 50;
                        resourceAmount = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Food];
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "food 50"));
                    }
                    else if (res == 1) {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "wood 50"));
                        GameManager.Instance.Settings.User.Resources[ResourceType.Wood] += 50;
                        resourceAmount = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Wood];
                    }
                    else {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "stone 50"));
                        GameManager.Instance.Settings.User.Resources[ResourceType.Stone] += 50;
                        resourceAmount = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Stone];
                    }

                    _resourcesEventData = new EventData("OnResourceCollectedEvent");
                    _resourcesEventData.Data["type"] = res;
                    _resourcesEventData.Data["amount"] = resourceAmount;

                    break;
                }
                case 2: {
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_CraftItem, "SilverKey"));
                    GameManager.Instance.Settings.User.AddItem(GameData.ItemType.silver_treasure_chest_key, 1);
                    break;
                }
                case 3: {
                    // Only Player.Lives changes here; the lives event waits for ShowRewardPopup
                    // through _livesAdded.
                    GameManager.Instance.Player.Lives++;
                    _livesAdded = true;
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Live, "1 live"));
                    break;
                }
            }
	    }
	    else if (keys.Count == 1) {
            int multiplier = 1;

            // A triple of Seven (index 4) is turned into a random icon from 0 to 3 before the
            // switch, so it pays as one of those.
            if (keys[0] == 4) {
                keys[0] = UnityEngine.Random.Range(0, 4);
            }

            switch (keys[0]) {
                case (int)icons.GoldBar: {
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Gold, "" + (5 * multiplier)));
                    break;
                }
                case (int)icons.PhoenixFeather: {
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_CraftItem, "PhoenixFeather " + (1 * multiplier)));
                    GameManager.Instance.Settings.User.Feathers += 1 * multiplier;
                    break;
                }
                case (int)icons.RoyalCommendation: {
                    int commendationCount = 1;
                    GameManager.Instance.Settings.User.RoyalCommendation += commendationCount;
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_RoyalCommendation, "" + commendationCount));
                    break;
                }
                case (int)icons.Resources: {
                    int resourceAmount = 0;
                    // This amount is between 600 and 1500 inclusive and is used for whichever
                    // resource is drawn, despite the variable's name.
                    int foodAmount = UnityEngine.Random.Range(600, 1501);
                    int res = UnityEngine.Random.Range(0, 3);
                    if (res == 0) {
                        GameManager.Instance.Settings.User.Resources[ResourceType.Food] += foodAmount;
                        resourceAmount = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Food];
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "food " + foodAmount));
                    }
                    else if (res == 1) {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "wood " + foodAmount));
                        GameManager.Instance.Settings.User.Resources[ResourceType.Wood] += foodAmount;
                        resourceAmount = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Wood];
                    }
                    else {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "stone " + foodAmount));
                        GameManager.Instance.Settings.User.Resources[ResourceType.Stone] += foodAmount;
                        resourceAmount = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Stone];
                    }

                    _resourcesEventData = new EventData("OnResourceCollectedEvent");
                    _resourcesEventData.Data["type"] = res;
                    _resourcesEventData.Data["amount"] = resourceAmount;

                    break;
                }
                case (int)icons.PowerUps: {
                    // A triple of power-ups gives 5 of one random power-up.
                    AddRandomPowerUp(1 * multiplier * 5);
                    break;
                }
            }
        }
        else {
	        int resource;
	        // With two distinct keys, the pair is the first key if its count is 2, and otherwise
	        // the second. For example, {3:2, 1:1} picks icon 3 (PowerUps), which gives one
	        // power-up.
	        if (iconsCount[keys[0]] == 2) {
	            resource = 0;
	        }
	        else {
	            resource = 1;
	        }

            if (keys[resource] == 4) {
                keys[resource] = UnityEngine.Random.Range(0, 4);
            }

            switch (keys[resource]) {
                case (int) icons.GoldBar: {
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Gold, "5"));
                    break;
                }
                case (int) icons.PhoenixFeather: {
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_CraftItem, "PhoenixFeather 1"));
                    GameManager.Instance.Settings.User.Feathers += 1;
                    break;
                }
                case (int)icons.RoyalCommendation: {
                    int commendationCount = 1;
                    GameManager.Instance.Settings.User.RoyalCommendation += commendationCount;
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_RoyalCommendation, "" + commendationCount));
                    break;
                }
                case (int) icons.Resources: {
                    int resourceAmount = 0;
                    // A pair pays a smaller range than a triple: 200 to 600 inclusive.
                    int foodAmount = UnityEngine.Random.Range(200,601);
                    int res = UnityEngine.Random.Range(0, 3);
                    if (res == 0) {
                        GameManager.Instance.Settings.User.Resources[ResourceType.Food] += foodAmount;
                        resourceAmount = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Food];
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "food " + foodAmount));
                    }
                    else if (res == 1) {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "wood " + foodAmount));
                        GameManager.Instance.Settings.User.Resources[ResourceType.Wood] += foodAmount;
                        resourceAmount = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Wood];
                    }
                    else {
                        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Resource, "stone " + foodAmount));
                        GameManager.Instance.Settings.User.Resources[ResourceType.Stone] += foodAmount;
                        resourceAmount = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Stone];
                    }

                    _resourcesEventData = new EventData("OnResourceCollectedEvent");
                    _resourcesEventData.Data["type"] = res;
                    _resourcesEventData.Data["amount"] = resourceAmount;

                    break;
                }
                case (int) icons.PowerUps: {
                    AddRandomPowerUp(1);
                    break;
                }
            }
        }
    }

    private void OnRewardReceived() {
	    // The first reward finishes tutorial "24". It is shown if tutorials are enabled and
	    // otherwise just marked shown. OnEnable is then rerun so the daily-reward blink, which
	    // waits for that tutorial, can start.
	    if (!GameManager.Instance.Settings.User.IsTutorialShowed("24")) {
            if (GameManager.Instance.Settings.User.Tutorials) {
                GameManager.Instance.ShowTutorialOnTopOfWindow("24");
            }
            else {
                GameManager.Instance.Settings.User.SetTutorialShowed("24");
            }

            OnEnable();
        }

        knobeUp.SetActive(true);
        btnDailyRewards.interactable = true;
        // Re-enables the knob button if tokens remain, or switches to the buy-more state, undoing
        // the locks set in SpinKnobDown.
        ShowTokenAmount();  
    }

    private void UpdateResourceBar() { 
        // The null check and reset mean a queued resource event is sent at most once, and nothing
        // is sent for non-resource rewards.
        if (_resourcesEventData != null) {
            GameManager.Instance.EventManager.CallOnResourceCollectedEvent(_resourcesEventData);
            _resourcesEventData = null;
        }
    }

    private void AddRandomPowerUp(int amount) {
        List<GameData.PowerUpType> powerUpTypes = new List<GameData.PowerUpType>();
        // Only power-up types whose state is above -1 can be drawn. If none qualify, Bomb is used,
        // so the random pick below always has at least one choice.
        foreach (GameData.PowerUpType powerUpType in Enum.GetValues(typeof(GameData.PowerUpType))) {
            print("powerupstate="+GameManager.Instance.Settings.User.PowerUpsState[powerUpType]);
            if (GameManager.Instance.Settings.User.PowerUpsState[powerUpType] > -1) {
                powerUpTypes.Add(powerUpType);
            }
        }

        if (powerUpTypes.Count == 0) {
            powerUpTypes.Add(GameData.PowerUpType.Bomb);
        }
        
        var rnd = UnityEngine.Random.Range(0, powerUpTypes.Count);
        // The popup text is the power-up type name followed by the amount, and the same amount is
        // added to that type's counter.
        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_PowerUp, powerUpTypes[rnd] + " " + amount));
        GameManager.Instance.Settings.User.PowerUpCounter[powerUpTypes[rnd]] += amount;
    }
	
    private bool IsRotate(){
		bool result = false;
        foreach (GameObject slot in Slots) {
			// True if any reel is still tweening; all reels are checked.
			if(slot.GetComponent<SlotController>().isTween)
				result = true;
		}
		return result;
	}
	
	public void OnStopSpin() {
        MusicManager.playSound("slow_machine_slot_stop");

		// The stop sound plays on every call, but rewards are worked out only on a call made when
		// no reel is still tweening.
		bool isRotate = IsRotate();
		if( !isRotate ){
			spinningSound.Stop();
		    GetRewards();
		}
	}
	
	public void SpinKnobDown() {
		if (!isPlay) {
			// Ignored while a spin is in progress or when no tokens remain.
			if (GameManager.Instance.Settings.User.SlotTokens > 0) {
				isFirstSpinMade = true;

                MusicManager.playSound("slow_machine_coin_drop");
                isPlay = true;
				GameManager.Instance.Settings.User.SlotTokens--;
				// The token is spent before refreshing the display, so the count shown is the new
				// one.
				ShowTokenAmount();

				token.transform.localPosition = Vector2.zero;
				// The coin graphic is reset to the origin and slid 150 units left in 0.5 s.
				LeanTween.moveLocal(token, new Vector2(-150,0), 0.5f);

				// These locks come after ShowTokenAmount, which may have just enabled the knob, so
				// they win; OnRewardReceived lifts them.
				knobeUp.GetComponent<Button>().interactable = false;
		        GameObject.Find("RemainingTokens").transform.GetComponent<Button>().interactable = false;
				btnDailyRewards.interactable = false;

				// The knob-pull coroutine is started by method name.
				StartCoroutine("WaitAnkPickUpKnobe");
			}
		}
	}

	private IEnumerator WaitAnkPickUpKnobe() {
        // After the coin drop the knob shows as pulled for 0.9 s while the reels start, then the
        // up knob returns. OnRewardReceived re-activates it as well.
        yield return new WaitForSeconds(1.1f);

        MusicManager.playSound("slot_machine_level_pull");
        knobeUp.gameObject.SetActive(false);
        knobeDown.gameObject.SetActive(true);
        StartTween();

        yield return new WaitForSeconds(0.9f);
        knobeDown.gameObject.SetActive(false);
        knobeUp.gameObject.SetActive(true);
    }

    public void OnDailyRewardsClick() {
        // Leaving during a spin is blocked. Otherwise the screen hides and asks for the daily
        // rewards form, naming the slot machine as initiator.
        if (!isPlay) { 
            Hide();

            EventData eData = new EventData("OnOpenFormNeededEvent");
            eData.Data["form"] = UIConsts.FORM_ID.DAILY_REWARDS;
            eData.Data["initiator"] = UIConsts.FORM_ID.SLOT_MACHINE;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
        }
    }

    public void OnBuyMoreButtonClick() {
        // Opens the shop on its slot token tab after hiding this screen, but only when no spin is
        // in progress.
        if (!isPlay) {
            Hide();

            EventData eData = new EventData("OnOpenFormNeededEvent");
            eData.Data["form"] = UIConsts.FORM_ID.SHOP;
			eData.Data["tab"] = "SlotToken";
			eData.Data["fromScreen"] = "slotmachine";
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
        }
    }

    private void Hide() {
        // Expects a SlotMachineUIController on this object's grandparent.
        SlotMachineUIController controller = transform.parent.parent.GetComponent<SlotMachineUIController>() as SlotMachineUIController;
        controller.HideArrowAtButton();
        controller.Hide();
    }

}
