/*
 * Runs the blacksmith crafting window. Awake unlocks craft items by levels completed, builds a 4x4
 * grid of slot prefabs and attaches a hidden after-quest popup. OpenForm plays a random greeting,
 * or on the first visit runs a scripted dialog that locks the close and trade buttons and then
 * uses arrows to push the player to craft a bomb. Clicking a slot opens the craft popup. Crafting
 * spends one royal commendation and locks input for about five seconds, then OnCraftingEnded
 * removes the ingredients and grants the item. Dialog speeches come from game data and show in a
 * bubble with voice clips, advanced by click or automatically.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BlacksmithUIController : BaseUIController
{
	/// <summary>
	/// The grid is 4 rows by 4 columns, so there are 16 slots, spaced 111 units apart and laid out
	/// from the container origin at (-314, 125).
	/// </summary>
	private const int SLOTS_ROWS = 4;
	private const int SLOTS_COLS = 4;
	private const float SLOTS_DX_DY = 111.0f;
	private const float SLOTS_START_X = -314.0f;
	private const float SLOTS_START_Y = 125.0f;
	
	/// <summary>
	/// CraftItem sets this, and the delayed OnCraftingEnded, CollectRewardAnim and
	/// OnCloseAfterQuestsPopup read it later, so it always holds the most recent craft.
	/// </summary>
	private GameData.CraftItemType          _craftedType;
	private GameObject                      _slotsContainer;
	private BlacksmithPopup					_popup;
	private TradePopup						_tradePopup;
	
	/// <summary>
	/// Set when a craft uses up an item's last stock, so OnCraftingEnded closes the craft popup
	/// instead of refreshing it.
	/// </summary>
	private bool							_needClosePopup;
	/// <summary>
	/// True from CraftItem until OnCraftingEnded, and again while the reward popup is open.
	/// ClickOnSlot ignores clicks while it is set.
	/// </summary>
	private bool							_isCraftingNow;
	private Transform						_closeButton;
	private Transform						_tradeButton;

	protected DialogBubble m_Bubble;
    private List<Speech> _speeches;
	/// <summary>
	/// Index into _speeches. It starts at -1 so the first ShowNextSpeech moves it to 0.
	/// </summary>
	private int _currentSpeech;
    private bool _isDialog;
    /// <summary>
    /// Becomes true only once a speech's voice has started. Both the click handler in Update and
    /// the auto-advance check require it, so a click during the lead-in delay does nothing.
    /// </summary>
    private bool _canClick;
    private bool _fliped;
	private string _dialogName;
	
	/// <summary>
	/// Set when the first dialog ends. While it is set, slot clicks steer the player to the bomb,
	/// and a finished bomb craft starts the second dialog.
	/// </summary>
	private bool _forceCraftBomb;

	private ArrowScript _arrowAtBomb;
	private ArrowScript _arrowAtButton;
	
	private AudioSource _aSource;

	//	--------------------------------------------------------------

	private List<BlacksmithSlot> Slots
	{
		get;
		set;
	}

	public AfterQuestPopup AAfterQuestPopup
	{
		get;
		set;
	}

	void Awake()
	{
		_closeButton = transform.Find ("ButtonClose");
		_tradeButton = transform.Find ("ButtonTrade");

		_isDialog = false;
		
		_popup = transform.Find ("BlacksmithPopup").GetComponent<BlacksmithPopup>();
		_tradePopup = transform.Find ("TradePopup").GetComponent<TradePopup>();
		
		// Unlocks are applied before CreateSlots, whose InitSlots call fills the grid from the
		// user's craft progress.
		UpdateItemsAvailability();
		
		CreateSlots();
		
		// The popup is made from a prefab, parented to this window and centred, and its scale is
		// set again after reparenting. It starts hidden, and its onHide hook clears the crafting
		// lock.
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Quests/AfterQuestPopup"));
		
		go.transform.localScale = new Vector3(1,1,1);
		go.transform.parent = transform;
		
		go.transform.localScale = new Vector3(1,1,1);
		go.transform.localPosition = new Vector3(0,0,0);
		
		AAfterQuestPopup = go.GetComponent<AfterQuestPopup>();
		
		AAfterQuestPopup.HidePopupForce();
		
		AAfterQuestPopup.onHide+= OnCloseAfterQuestsPopup;

		// Unless the base class marks the window as Dynamic, it starts inactive until opened.
		if(!this.Dynamic)
			gameObject.SetActive(false);

		// One AudioSource carries both greetings and dialog voices. OpenForm reads the voice
		// volume again on each open.
		_aSource = gameObject.AddComponent<AudioSource>();
		_aSource.volume = GameManager.Instance.Settings.User.VoiceVolume;
	}

	//	--------------------------------------------------------------

	public override bool OpenForm(EventData e)
	{
		// Clears any slot selection left over from the previous visit.
		for(int i = 0; i < Slots.Count; i++)
		{
			Slots[i].UnSelectSlot();
		}
		
		if(!GameManager.Instance.Settings.User.IsTutorialShowed("killian"))
		{
			
			// The flag is saved before the dialog starts, so the dialog runs only while
			// IsTutorialShowed reports false, even if it was left unfinished.
			GameManager.Instance.Settings.User.SetTutorialShowed("killian");
			
			_isDialog = true;
			
			gameObject.SetActive(true);
			
			_closeButton.GetComponent<UIButton>().Disable();
			_tradeButton.GetComponent<UIButton>().Disable();
			
			// Invoke is called by method name. Close and trade stay disabled until a later
			// dialog's OnEndDialog enables them again.
			Invoke("StartDialogs",0.5f);
		}
		else
		{			
			Invoke("Greeting", 0.25f);
		}
		
		_aSource.volume = GameManager.Instance.Settings.User.VoiceVolume;

		return true;
	}

	private void Greeting() {
		// Integer Random.Range excludes its maximum, so quote runs from 1 to 7, giving clips
		// blacksmith_greeting_1 through blacksmith_greeting_7.
		int quote = Random.Range(1, 8);
		AudioClip clip = MusicManager.getSoundClip("blacksmith_greeting_" + quote);
		_aSource.clip = clip;
		_aSource.Play();
	}
	
	void StartDialogs()
	{
		ShowDialog("KillianDialog_1");
	}
	
	void Update()
	{
		// A left click advances the dialog only after the current speech's voice has started.
		if(_isDialog && _canClick && Input.GetMouseButtonDown(0))
		{
			CompleteSpeech();
		}
	}
	
	/// <summary>
	/// Called when the after-quest popup hides. After the forced bomb craft it starts the second
	/// dialog, and the end of that dialog clears _forceCraftBomb and enables the buttons again.
	/// </summary>
	public void OnCloseAfterQuestsPopup()
	{
		_isCraftingNow = false;
		
		if(_craftedType == GameData.CraftItemType.Bomb && _forceCraftBomb)
		{
			ShowDialog("KillianDialog_2");
		}
	}
	
	private void UpdateItemsAvailability()
	{
		// Unlock thresholds by levels completed are 10 for PhoenixFeather, 15 for Morningstar and
		// 20 for ShieldGamePiece2. For example, 12 completed levels unlocks only the feather.
		if(GameManager.Instance.Settings.User.LevelsCompleted >= 15)
			GameManager.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Morningstar);

		if(GameManager.Instance.Settings.User.LevelsCompleted >= 10)
			GameManager.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.PhoenixFeather);

		if(GameManager.Instance.Settings.User.LevelsCompleted >= 20)
			GameManager.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.ShieldGamePiece2);
	}
	
	private void CreateSlots()
    {
		Slots = new List<BlacksmithSlot>();
		
		_slotsContainer = new GameObject();

		_slotsContainer.name = "SlotsContainer";
		_slotsContainer.transform.SetParent(transform);
		_slotsContainer.transform.localPosition = new Vector3(SLOTS_START_X, SLOTS_START_Y, 0.0f);
		_slotsContainer.transform.localScale = new Vector3(1,1,1);
		
		Object blacksmithSlotPrefab = Resources.Load("Prefabs/UI/blacksmith/BlacksmithSlot");
		
		for(int i = 0; i < SLOTS_ROWS; i++)
		{
			for(int j = 0; j < SLOTS_COLS; j++)
			{

				GameObject blacksmithSlotObject = (GameObject)Instantiate(blacksmithSlotPrefab);
				blacksmithSlotObject.name = "BlacksmithSlot";
				blacksmithSlotObject.transform.SetParent(_slotsContainer.transform);
				blacksmithSlotObject.transform.localScale = new Vector3(1, 1, 1);
				// Slot (i, j) sits at (111*j, -111*i) inside the container. For example, row 2,
				// column 3 lands at (333, -222), which is (19, -97) from the window centre. Slots
				// are added row by row, so a slot's list index is i*4+j.
				blacksmithSlotObject.transform.localPosition = new Vector3(SLOTS_DX_DY * j, -(i * SLOTS_DX_DY), 0.0f);
				
				BlacksmithSlot blacksmithSlot = blacksmithSlotObject.GetComponent<BlacksmithSlot>();
				Slots.Add(blacksmithSlot);
			}
		}
		
		InitSlots();
    }

	public void ButtonCloseOnClick()
	{
		// Both popups are forced shut and the map's blacksmith bubble is asked to refresh before
		// the hide tween starts.
		_popup.HideForce();
		_tradePopup.HideForce();
		CallUpdateBubble();
		Hide();
	}
	
	public void ClickOnSlot(object obj)
	{
		// Slot clicks are ignored while a craft is running or any dialog is active.
		if(_isCraftingNow || _isDialog)
		{
			return;
		}
		
		for(int i = 0; i < Slots.Count; i++)
		{
			Slots[i].UnSelectSlot();
		}
		
		// obj is expected to be a BlacksmithSlot.
		BlacksmithSlot slot = obj as BlacksmithSlot;
		slot.SelectSlot();
		
		GameData.CraftItemType slotType = slot.ItemType;
		
		// For each type, X is the remaining stock and Y is 1 while the item is still new. The
		// first click rewrites Y to -1, keeps X, and hides the slot's new label.
		bool slotIsNew = GameManager.Instance.Settings.User.CraftItemsProgress[slotType].Y == 1;
		int slotCount = GameManager.Instance.Settings.User.CraftItemsProgress[slotType].X;
		
		if(slotIsNew)
		{
			GameManager.Instance.Settings.User.CraftItemsProgress[slotType] = new SerVect2i(slotCount, -1);
			slot.HideNewText();
		}

		// The popup is raised above the other children, then the button arrow is raised above the
		// popup so it stays visible.
		_popup.transform.SetAsLastSibling();
		if(_arrowAtButton != null)
			_arrowAtButton.transform.SetAsLastSibling();
		
		// During the forced-bomb step, any non-bomb slot opens the popup in restricted mode and
		// the arrow points back to the bomb. Picking the bomb moves the arrow to the craft button.
		bool forceBomb = _forceCraftBomb && slotType != GameData.CraftItemType.Bomb;
		
		_popup.ShowPopup(slotType, forceBomb);
		
		if(forceBomb)
		{
			HideArrowAtButton();
			ShowArrowAtBomb();
		}
		else if(_forceCraftBomb)// slotType == GameData.CraftItemType.Bomb
		{
			HideArrowAtBomb();
			ShowArrowAtButton();
		}
	}
	
	public void CraftItem(object obj)
	{
		// Each craft costs one royal commendation, and the label is refreshed straight away.
		GameManager.Instance.Settings.User.RoyalCommendation -= 1;
		UpdateRoyalCommodation();
		
		if(_arrowAtButton != null)
			_arrowAtButton.HideArrow();
		
		MusicManager.playSound("crafting_item");
		
		_isCraftingNow = true;
		_needClosePopup = false;
		
		// obj must unbox to a CraftItemType.
		_craftedType = (GameData.CraftItemType)obj;
		
		// Close is disabled for the craft and enabled again by OnCraftingEnded after 5.01 s.
		transform.Find ("ButtonClose").GetComponent<Button>().enabled = false;
		
		Invoke("OnCraftingEnded", 5.01f);
		
		// Only a positive X is counted down. A stock of 3 becomes 2, and a stock of 1 becomes 0,
		// which hides the slot and closes the popup when the craft ends. A stock of 0 or less is
		// left untouched.
		int slotCount = GameManager.Instance.Settings.User.CraftItemsProgress[_craftedType].X;
		
		if(slotCount > 0)
		{
			GameManager.Instance.Settings.User.CraftItemsProgress[_craftedType] = new SerVect2i(slotCount - 1, -1);
			
			if (GameManager.Instance.Settings.User.CraftItemsProgress[_craftedType].X == 0)
			{
				_needClosePopup = true;
				HideSlot(_craftedType);
			}
		}

		// These types fly an icon at 4.9 s, just before OnCraftingEnded runs at 5.01 s. Other
		// types get no flying icon.
		if(_craftedType == GameData.CraftItemType.Brush
		   || _craftedType == GameData.CraftItemType.Dynamite
		   || _craftedType == GameData.CraftItemType.Horseshoe
		   || _craftedType == GameData.CraftItemType.Reins
		   || _craftedType == GameData.CraftItemType.PhoenixFeather
		   || _craftedType == GameData.CraftItemType.GoldKey
		   || _craftedType == GameData.CraftItemType.OilCan
		   || _craftedType == GameData.CraftItemType.Saddle)
		{				
			Invoke("CollectRewardAnim", 4.9f);
		}

	}
	
	/// <summary>
	/// Deducts every ingredient listed for the crafted type in the XML craft data. Wood, stone and
	/// food come from the resource pool, and each deduction raises OnResourceCollectedEvent. Any
	/// other ingredient is removed from the inventory.
	/// </summary>
	private void RemoveItemsFoCraft(GameData.CraftItemType cType)
	{
		int tigMax = GameManager.Instance.GameData.XMLcraftItemsData[_craftedType].RequiredItems.Count;

		for(int i = 0; i < tigMax; i++)
		{
			QuestItemData cQuestInData = GameManager.Instance.GameData.XMLcraftItemsData[_craftedType].RequiredItems[i];
			
			GameData.ItemType type = cQuestInData.Id;
			int count = cQuestInData.Count;

			if(type == GameData.ItemType.Wood)
			{
				GameManager.Instance.Settings.User.Resources[ResourceType.Wood] 
					-= count;
				
				EventData eventData;
				eventData = new EventData("OnResourceCollectedEvent");
				eventData.Data["type"] = (int)ResourceType.Wood;
				// The event carries the total after deduction. For example, 40 wood with 15
				// required sends an amount of 25.
				eventData.Data["amount"] = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Wood];
				GameManager.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
			}
			else if(type == GameData.ItemType.Stone)
			{
				GameManager.Instance.Settings.User.Resources[ResourceType.Stone] 
					-= count;
				
				EventData eventData;
				eventData = new EventData("OnResourceCollectedEvent");
				eventData.Data["type"] = (int)ResourceType.Stone;
				eventData.Data["amount"] = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Stone];
				GameManager.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
			}
			else if(type == GameData.ItemType.Food)
			{
				GameManager.Instance.Settings.User.Resources[ResourceType.Food] 
					-= count;
				
				EventData eventData;
				eventData = new EventData("OnResourceCollectedEvent");
				eventData.Data["type"] = (int)ResourceType.Food;
				eventData.Data["amount"] = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Food];
				GameManager.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
			}
			else
			{
				GameManager.Instance.Settings.User.RemoveItem(type, count);
			}
		}
	}
	
	/// <summary>
	/// The icon flies from this window's local position to (480, 348) in the shared parent's space.
	/// After the flight it fades over 0.5 s and shrinks over 0.55 s, and when the shrink completes
	/// it is detached and destroyed a second later. The bag event is raised at once with a time of
	/// 1.6.
	/// </summary>
	private void CollectRewardAnim()
	{
		GameData.CraftItemType cType = _craftedType;
		Vector3 iStart = transform.localPosition;
		Vector3 iStop = new Vector3(480, 348, 0);
		
		GameObject currentTreasureImage = addRewardImage(iStart, cType.ToString() );
		
		LeanTween.value(currentTreasureImage, iStart, iStop, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
			.setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
				.setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME )
				.setOnUpdate( (Vector3 val) => 
					{ 
						currentTreasureImage.transform.localPosition = val;
					} );
		
		CanvasGroup cg = currentTreasureImage.AddComponent<CanvasGroup>();
		LeanTween.value(currentTreasureImage, 1f, 0f, 0.5f)
				.setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME )
				.setOnUpdate( (float val) => 
					{ 
						cg.alpha = val; 
					} );
		
		LeanTween.scale(currentTreasureImage,	Vector3.zero, 0.55f).
			setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnComplete(() => 
			{
				currentTreasureImage.transform.SetParent(null);				

				// Any tween still running on the icon is cancelled before the delayed destroy.
				LeanTween.cancel(currentTreasureImage);
				
				Destroy(currentTreasureImage, 1.0f);

			} );

		EventData eventData = new EventData("OnNeedAddItemToBagEvent");
		eventData.Data["time"] = 1.6f;
		GameManager.Instance.EventManager.CallOnNeedAddItemToBagEvent(eventData);
	}
	
	/// <summary>
	/// The icon copies the craft popup's current sprite. This call runs at 4.9 s, before
	/// OnCraftingEnded can close or refresh the popup, so the sprite still belongs to the crafted
	/// item.
	/// </summary>
	GameObject addRewardImage(Vector3 pos, string itemName)
	{
		GameObject newImage = new GameObject();
		newImage.name = "_iconTreasure";
		newImage.transform.parent = gameObject.transform.parent;
		
		Image tim = newImage.AddComponent<Image>();

		tim.sprite = _popup.Icon.sprite;
		tim.SetNativeSize();
		tim.transform.localScale = new Vector3(1.0f, 1.0f, 1);
		
		newImage.transform.SetAsLastSibling();
		
		return newImage;
	}

	private void ShowRewardPopup(GameData.CraftItemType craftedType)
	{
		// Sets the lock again so slot clicks stay blocked until the popup's onHide reaches
		// OnCloseAfterQuestsPopup.
		_isCraftingNow = true;

		AAfterQuestPopup.transform.SetAsLastSibling();
		AAfterQuestPopup.SetBlacksmithType();
		AAfterQuestPopup.ShowAfterQuestPopup(craftedType);
	}
	
	/// <summary>
	/// Runs 5.01 s after CraftItem. Ingredients are removed only at this point, then the reward is
	/// granted by type. A Morningstar also resets the beacon counter, unlocks and shows
	/// MorningstarUpgrade, and sets its power-up state to 0. Each shield piece adds one to
	/// ChipUpgrades[4], and pieces 2 and 3 also set ShieldGamePieceTrigger to 3 and 4.
	/// </summary>
	private void OnCraftingEnded()
	{
		_isCraftingNow = false;

		RemoveItemsFoCraft(_craftedType);

		if(_craftedType == GameData.CraftItemType.Morningstar)
		{
			ShowRewardPopup(_craftedType);

			GameManager.Instance.Settings.User.BringingHomeTheBeaconCounter = 0;
			
			GameManager.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.MorningstarUpgrade);
			
			ShowSlot(GameData.CraftItemType.MorningstarUpgrade);
			
			GameManager.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Morningstar] = 0;
		}
		else if(_craftedType == GameData.CraftItemType.Bomb)
		{
			ShowRewardPopup(_craftedType);
			GameManager.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Bomb] = 0;
		}
		else if(_craftedType == GameData.CraftItemType.ShieldGamePiece2)
		{
			ShowRewardPopup(_craftedType);
			GameManager.Instance.Settings.User.ShieldGamePieceTrigger = 3;
			GameManager.Instance.Settings.User.ChipUpgrades[4] += 1;
		}
		else if(_craftedType == GameData.CraftItemType.ShieldGamePiece3)
		{
			ShowRewardPopup(_craftedType);
			GameManager.Instance.Settings.User.ShieldGamePieceTrigger = 4;
			GameManager.Instance.Settings.User.ChipUpgrades[4] += 1;
		}
		else if(_craftedType == GameData.CraftItemType.ShieldGamePiece4)
		{
			ShowRewardPopup(_craftedType);
			GameManager.Instance.Settings.User.ChipUpgrades[4] += 1;
		}
		else 
		{
			// These types go straight to item counters or the inventory with no reward popup. The
			// exception is MorningstarUpgrade, which shows the popup and raises the Morningstar
			// upgrade level by one.
			if(_craftedType == GameData.CraftItemType.Brush)
			{
				++GameManager.Instance.Settings.User.HorseItems[GameData.CraftItemType.Brush];
			}
			else if(_craftedType == GameData.CraftItemType.Dynamite)
			{
				GameManager.Instance.Settings.User.AddItem(GameData.ItemType.Dynamite);
			}
			else if(_craftedType == GameData.CraftItemType.Horseshoe)
			{
				++GameManager.Instance.Settings.User.HorseItems[GameData.CraftItemType.Horseshoe];
			}
			else if(_craftedType == GameData.CraftItemType.Reins)
			{
				++GameManager.Instance.Settings.User.HorseItems[GameData.CraftItemType.Reins];
			}
			else if(_craftedType == GameData.CraftItemType.PhoenixFeather)
			{
				++GameManager.Instance.Settings.User.Feathers;
			}
			else if(_craftedType == GameData.CraftItemType.GoldKey)
			{
				GameManager.Instance.Settings.User.AddItem(GameData.ItemType.gold_treasure_chest_key);
			}
			else if(_craftedType == GameData.CraftItemType.OilCan)
			{
				GameManager.Instance.Settings.User.AddItem(GameData.ItemType.OilCan);
			}
			else if(_craftedType == GameData.CraftItemType.MorningstarUpgrade)
			{
				ShowRewardPopup(_craftedType);
				
				++GameManager.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar];
			}
			else if(_craftedType == GameData.CraftItemType.Saddle)
			{
				++GameManager.Instance.Settings.User.HorseItems[GameData.CraftItemType.Saddle];
			}
			else if(_craftedType == GameData.CraftItemType.Lantern)
			{
				++GameManager.Instance.Settings.User.Lantern;
			}
		}
		
		MapScript mapscript;
		mapscript = Camera.main.transform.GetComponent<MapScript>();
		// The map is asked to refresh quest states after the inventory change.
		mapscript.SetMapValue(MapValueType.MVT_UpdateQuestStates, 0, 0f, string.Empty, default(Vector2));

		transform.Find("ButtonClose").GetComponent<Button>().enabled = true;
		
		// The grid is rebuilt from progress, then the popup closes if the last stock was used and
		// is refreshed otherwise.
		InitSlots();
		
		if(_needClosePopup)
		{
			_popup.HideForce();
		}
		else
		{
			_popup.UpdatePopup(false);
		}
	}
	
	/// <summary>
	/// The nth entry of CraftItemsProgress, in enumeration order, fills slot n, and any leftover
	/// slots get None. For example, 11 entries fill slots 0 to 10 and blank slots 11 to 15. The
	/// grid has 16 slots, so this expects at most 16 entries.
	/// </summary>
	private void InitSlots()
	{
		UpdateRoyalCommodation();
		
		int index = 0;
		
		foreach(KeyValuePair<GameData.CraftItemType, SerVect2i> kvp in GameManager.Instance.Settings.User.CraftItemsProgress)
		{
			BlacksmithSlot slot = Slots[index];
			
			slot.InitSlot(kvp.Key); // Key=slotType
			
			index ++;
		}
		
		for(int i = index; i < Slots.Count; i++)
		{
			Slots[i].InitSlot(GameData.CraftItemType.None);
		}
	}
	
	public override void Reset()
	{
		InitSlots();
		ReInit();
	}
	
	/// <summary>
	/// Writes the current RoyalCommendation count into the Text child of BlacksmithCommodation.
	/// </summary>
	public void UpdateRoyalCommodation()
	{
		Transform RoyalCommodationPanel;
		RoyalCommodationPanel = transform.Find ("BlacksmithCommodation");
		Transform text;
		text = RoyalCommodationPanel.Find ("Text");
		Text tso;
		tso = text.GetComponent<Text>();
		tso.text = GameManager.Instance.Settings.User.RoyalCommendation.ToString();
	}
	
	/// <summary>
	/// Only the first slot with a matching type is shown. HideSlot below acts the same way.
	/// </summary>
	private void ShowSlot(GameData.CraftItemType itemType)
	{
		for(int i = 0; i < Slots.Count; i++)
		{
			if(Slots[i].ItemType == itemType)
			{
				Slots[i].ShowSlot();
				break;
			}
		}
	}

	private void HideSlot(GameData.CraftItemType itemType)
	{
		for(int i = 0; i < Slots.Count; i++)
		{
			if(Slots[i].ItemType == itemType)
			{
				Slots[i].HideSlot();
				break;
			}
		}
	}
	
	public override void ReInit()
	{
		base.ReInit();
		
		for (int i = 0; i < Slots.Count; i++)
		{
			Slots[i].ReInit();
		}
	}
	
	#region private dialogs
	
	/// <summary>
	/// Loads the named dialog's speeches from XML game data. Setting _isDialog blocks slot clicks
	/// and turns on click-to-advance.
	/// </summary>
	private void ShowDialog( string dialogName )
    {
		_isDialog = true;
		
        _currentSpeech = -1;
        _canClick = false;

        _dialogName = dialogName;
        DialogsData diallogData = GameManager.Instance.GameData.XMLdialogsData[_dialogName];
        _speeches = diallogData.Speeches;

        ShowNextSpeech();
    }
	
	protected void ShowNextSpeech()
    {
        _currentSpeech++;
        _canClick = false;
        // Passing the last speech ends the dialog. With 3 speeches, indices 0 to 2 show text and
        // index 3 calls OnEndDialog.
        if (_currentSpeech >= _speeches.Count)
        {
            OnEndDialog();
            return;
        }

        Speech speech = _speeches[_currentSpeech];
        if (speech.speaker != null && speech.text != null)
        {
            // The localisation key and the voice file name are both built as the dialog name, an
            // underscore, and the speech's text id.
            string txt = Localer.GetText(_dialogName + "_" + speech.text);

            float speechDelay = 0.3f;

            // If a bubble is already showing, the voice waits 0.6 s instead of 0.3 s.
            if (IsBubbleShowing())
                speechDelay *= 2;

            ShowText(txt, speech.bubbleSize);
            StartCoroutine(PlayVoiceCoroutine(speechDelay, _dialogName, _currentSpeech));
        }
        else
        {
            Debug.LogError("Something wrong with dialogs");
        }
    }
	
	/// <summary>
	/// Starts the voice after the delay and then allows clicks. It waits for the clip's length, or
	/// 1 s if no clip loaded. It auto-advances only when auto-dialogs is on, no click has taken
	/// over, and the same dialog and speech are still current.
	/// </summary>
	protected IEnumerator PlayVoiceCoroutine(float adelay, string dialogName, int currentSpeech)
    {
        yield return new WaitForSeconds(adelay);

        string file = dialogName + "_" + _speeches[_currentSpeech].text;
        AudioClip clip = Resources.Load("Sounds/Dialogs/" + file) as AudioClip;
        _aSource.clip = clip;
        _aSource.Play();
       

        _canClick = true;
        if (clip != null)
            yield return new WaitForSeconds(clip.length);
        else
            yield return new WaitForSeconds(1);

        if (GameManager.Instance.Settings.User.AutoDialogs && _canClick && _dialogName == dialogName && _currentSpeech == currentSpeech)
        {
            CompleteSpeech();
        }
    }
	
	/// <summary>
	/// Clearing _canClick first stops a second click or the pending auto-advance from queuing
	/// another step. The next speech follows after 0.3 s if a bubble had to be hidden, and after
	/// 0.1 s otherwise.
	/// </summary>
	protected void CompleteSpeech()
    {
        _canClick = false;
        _aSource.Stop();

        float speechDelay = 0.1f;
        if (HideBubble())
        {
            speechDelay = 0.3f;
        }
        Invoke("ShowNextSpeech", speechDelay);
    }
	
	/// <summary>
	/// Returns true only if a bubble existed and was showing.
	/// </summary>
	public bool HideBubble()
    {
        if (m_Bubble != null && m_Bubble.IsShowing())
        {
            m_Bubble.HideBubble();
            return true;
        }
        return false;
    }
	
	/// <summary>
	/// The bubble is made once and reused. bubbleSize only becomes the object's name, since the
	/// prefab loaded is always DialogBigBubble.
	/// </summary>
	protected void CreateBubble(string bubbleSize)
    {
        if(m_Bubble != null)
            return;

        GameObject _bubbleObj = null;
        _bubbleObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Dialogues/DialogBigBubble"));
        _bubbleObj.name = bubbleSize;
        m_Bubble = (DialogBubble)_bubbleObj.GetComponent<DialogBubble>();
        m_Bubble.InitBubble();
        if (_fliped)
        {
            m_Bubble.Flip();
        }
		
		m_Bubble.transform.parent = transform;
		m_Bubble.transform.localScale = new Vector3(1, 1, 1);
		m_Bubble.transform.localPosition = new Vector3(190, 128, 0);
    }
	
	public bool IsBubbleShowing()
    {
        if (m_Bubble == null)
            return false;
        return m_Bubble.IsShowing();
    }

    public void ShowText(string realText, string bubbleSize)
    {
        CreateBubble(bubbleSize);
        StartCoroutine(m_Bubble.ShowText(realText));
    }

	#endregion
	
    /// <summary>
    /// The first dialog leads into the forced bomb step and leaves the buttons disabled. Any other
    /// dialog clears forced mode, enables close and trade, and restores the music volume.
    /// </summary>
    private void OnEndDialog()
    {
		_isDialog = false;
		_canClick = false;
		
		if(_dialogName == "KillianDialog_1")
		{
			_forceCraftBomb = true;
			
			ShowArrowAtBomb();
		}
		else
		{
			_forceCraftBomb = false;
			
			_closeButton.GetComponent<UIButton>().Enable();
			_tradeButton.GetComponent<UIButton>().Enable();

			MusicManager.setMusicVolume(GameManager.Instance.Settings.User.MusicVolume);
		}
    }

	//	--------------------------------------------------------------
	
	private void ShowArrowAtBomb()
	{
		// Each arrow is made on first use at a fixed position, then reused.
		if(_arrowAtBomb == null)
		{
			_arrowAtBomb = Tutor.CreateArrow(true, transform);
			_arrowAtBomb.SetFromRightToLeft();
			_arrowAtBomb.transform.localPosition = new Vector3(-270, 140, 0);
		}
		
		_arrowAtBomb.ShowArrow();
	}

	private void HideArrowAtBomb()
	{
		if(_arrowAtBomb != null)
		{
			_arrowAtBomb.HideArrow();
		}
	}
	
	private void ShowArrowAtButton()
	{
		if(_arrowAtButton == null)
		{
			_arrowAtButton = Tutor.CreateArrow(true, transform);
			_arrowAtButton.SetFromRightToLeft();
			_arrowAtButton.transform.localPosition = new Vector3(320, -270, 0);
		}
		
		_arrowAtButton.ShowArrow();
	}

	private void HideArrowAtButton()
	{
		if(_arrowAtButton != null)
		{
			_arrowAtButton.HideArrow();
		}
	}

	/// <summary>
	/// Stops the voice, announces the hide, and slides the window from STOP_POSITION to
	/// START_POSITION. When the tween ends, the map re-enables the blacksmith, the window
	/// deactivates, and OnHided runs.
	/// </summary>
	public override void Hide() {
		_aSource.Stop();
		_aSource.clip = null;
		
		GameManager.Instance.EventManager.CallOnHideWindowEvent(null);
		MusicManager.playSound("menu_slide_in");
		LeanTween.value(gameObject, UIConsts.STOP_POSITION, UIConsts.START_POSITION, UIConsts.HIDE_TWEEN_TIME)
			.setEase(UIConsts.HIDE_EASE)
				.setDelay(UIConsts.HIDE_DELAY_TIME )
				.setOnUpdate( (Vector3 val) => 
				{ 
					gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
				} ).setOnComplete( () => 
				                  {
									  MapScript mapscript;
									  mapscript = Camera.main.transform.GetComponent<MapScript>();
									  mapscript.EnableBlacksmith();
									  gameObject.SetActive(false);
									  OnHided();
				                  } );
	}

	void CallUpdateBubble()
	{
		EventData eventData;
		eventData = new EventData("OnNeedUpdateBlacksmithBubbleEvent");
		GameManager.Instance.EventManager.CallOnNeedUpdateBlacksmithBubbleEvent(eventData);
	}
	
	public void ButtonTradeOnClick()
	{
		_tradePopup.transform.SetAsLastSibling();
		_tradePopup.ShowPopup();
	}
}
