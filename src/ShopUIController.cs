/*
 * Runs the shop window: three tabs, each with a horizontally scrolling row of item slots. Awake
 * builds one container per tab and adds a slot for each shop item to the container of its Tab.
 * OpenForm picks the tab from the event, resets every tab's scroll position and refreshes the
 * arrows and amounts. The scroll arrows tween the current tab's container one slot width at a
 * time. Closing may open another form after the show-tween delay, depending on where the shop was
 * opened from.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopUIController : BaseUIController
{
	#region Constants
	
	/// <summary>
	/// Used as the number of tabs and also as the slot offset for the right-arrow check in
	/// UpdateArrowButtons.
	/// </summary>
	private const int TABS_COUNT = 3;
	
	#endregion
	
	#region ENUMS
	
	/// <summary>
	/// ScrollingItemsContainer subtracts these values from the slot index, so Left moves back one
	/// slot and Right moves forward one slot.
	/// </summary>
	private enum Direction
	{
		Left = 1,
		Right = -1
	}
	
	#endregion
	
	#region Properties
	
	private List<GameObject> _itemsSlotsContainers;
	/// <summary>
	/// Slot width plus one unit of spacing; every slot overwrites it, so the last slot created sets
	/// the scroll step.
	/// </summary>
	private float _itemSlotWidth;
	private List<List<GameObject>> _tabsSlots;
	private List<Button> _tabsButtons;
	/// <summary>
	/// The first visible slot index for each tab; the container's x position is minus this index
	/// times _itemSlotWidth.
	/// </summary>
	private List<int> _currentSlotsId;
	private GameObject _buttonScrollRight;
	private GameObject _buttonScrollLeft;
	/// <summary>
	/// -1 means no tab is chosen yet, so the first SetCurrentTab call always applies.
	/// </summary>
	private int _currentTab = -1;
	
	/// <summary>
	/// Non-empty only when the open event carried "fromScreen"; it decides which form
	/// ButtonCloseOnClick opens.
	/// </summary>
	private string _fromScreen;
	
	private GameData.PowerUpType _powerupType;
	/// <summary>
	/// Set when the open event contains the key at all, whatever its value.
	/// </summary>
	private bool resurrect_patch;
    #endregion
	
	#region Methods
	
	private void OnEnable()
	{
		// The subscription is paired with its removal in OnDestroy, so slot amounts refresh on
		// gold changes while this object exists.
		EventManager.OnGoldCountChangedEvent += OnGoldCountChanged;
	}
	
	protected override void OnDestroy()
	{
		EventManager.OnGoldCountChangedEvent -= OnGoldCountChanged;
	}
	
	public override bool OpenForm(EventData e)
	{
		_fromScreen = string.Empty;
		resurrect_patch = (e.Data.ContainsKey("resurrect_patch"));
		object fromScreen;
		if (e.Data.TryGetValue("fromScreen", out fromScreen))
		{
		    _fromScreen = (string)fromScreen;
		}
		
		_powerupType = GameData.PowerUpType.None;
		object powerup;
		if (e.Data.TryGetValue("powerup", out powerup))
		{
			// The value is unboxed as int before the cast, so the event must carry an int or a
			// PowerUpType-backed value.
			_powerupType = (GameData.PowerUpType)(int)powerup;
		}
		
		bool isTutor = false;
		isTutor = false;
		
		// The "tab" key is read by indexer, so callers are expected to supply it; "feathers" maps
		// to tab 1, "SlotToken" and "misc" map to tab 2, and "gold" or any other value maps to tab
		// 0.
		string selectedTab = ((string)e.Data["tab"]);
		if (selectedTab == "gold")
		{
			SetCurrentTab(0);
		}
		else if (selectedTab == "feathers")
		{
			if (isTutor)
			{
				SetCurrentTab(1);
			}
			else
			{
				SetCurrentTab(1);
			}
		}
		else if (selectedTab == "SlotToken")
		{
			if (isTutor)
			{
				SetCurrentTab(2);
			}
			else
			{
				SetCurrentTab(2);
			}
		}
		else if (selectedTab == "misc")
		{
			if (isTutor)
			{
				SetCurrentTab(2);
			}
			else
			{
				SetCurrentTab(2);
			}
		}
		else
		{
			SetCurrentTab(0);
		}
		for (int i = 0; i < TABS_COUNT; i++)
		{
			// Every tab goes back to its first slot on open, not only the selected one.
			ScrollingItemsContainerForce(i, 0);
		}
		UpdateArrowButtons();
		// Called with null so slot amounts are current as soon as the window opens.
		OnGoldCountChanged(null);
		return true;
	}
	
	private void OnGoldCountChanged(EventData e)
	{
		for (int i = 0; i < _tabsSlots.Count; i++)
		{
			for (int j = 0; j < _tabsSlots[i].Count; j++)
			{
				_tabsSlots[i][j].GetComponent<ItemSlotUIController>().UpdateAmounts();
			}
		}
	}
	
	// Use this for initialization
	private void Awake()
	{
		_tabsButtons = new List<Button>();
		_powerupType = GameData.PowerUpType.None;
		_currentSlotsId = new List<int>();
		// One scroll index per tab, all starting at slot 0.
		for (int i = 0; i < TABS_COUNT; i++)
		{
			_currentSlotsId.Add(0);
		}
		for (int i = 1; i <= TABS_COUNT; i++)
		{
			// Tab buttons are found by name with a 1-based suffix, while the lists hold them
			// 0-based.
			Button tabButton = transform.Find("ShopTabButton_" + i).GetComponent<Button>();
			_tabsButtons.Add(tabButton);
		}
		_buttonScrollRight = transform.Find("ButtonScrollRight").gameObject;
		_buttonScrollLeft = transform.Find("ButtonScrollLeft").gameObject;
		
		CreateItemSlotsContainer();
		
		Reset();
		
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	private void Update()
	{
	}
	
	private void CreateItemSlotsContainer()
	{
		//создание маски
		var itemsMask = (GameObject)Instantiate(Resources.Load("Prefabs/UI/shop/ItemsMask"));
		itemsMask.name = "ItemsMask";
		itemsMask.transform.SetParent(gameObject.transform);
		// Places the mask under this window; all tab containers are its children, so slots outside
		// it are clipped by the prefab.
		itemsMask.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-2, -88f, 0);
		itemsMask.transform.localScale = new Vector3(1f, 1f, 1f);
		
		_itemsSlotsContainers = new List<GameObject>();
		_tabsSlots = new List<List<GameObject>>();
		for (int i = 0; i < TABS_COUNT; i++)
		{
			_tabsSlots.Add(new List<GameObject>());
			var itemSlotsContainer = new GameObject();
			itemSlotsContainer.name = "ItemsSlotsContainer_" + i;
			itemSlotsContainer.transform.SetParent(itemsMask.transform);
			itemSlotsContainer.AddComponent<RectTransform>();
			itemSlotsContainer.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
			itemSlotsContainer.transform.localScale = new Vector3(1f, 1f, 1f);
			_itemsSlotsContainers.Add(itemSlotsContainer);
		}
		
		foreach (var itemData in Singleton<GameManager>.Instance.GameData.XMLshopItemsData)
		{
			var itemSlot = (GameObject)Instantiate(Resources.Load("Prefabs/UI/shop/ItemSlot"));
			itemSlot.name = "ItemSlot";
			// Each item's Tab must be 0 to 2 or indexing the container list fails.
			itemSlot.transform.SetParent(_itemsSlotsContainers[itemData.Value.Tab].transform);
			itemSlot.transform.localScale = new Vector3(1f, 1f, 1f);
			_itemSlotWidth = itemSlot.GetComponent<RectTransform>().rect.width + 1f;
			// Position uses the count before adding, minus one width. Example: width 201 puts the
			// first slot at -201, the second at 0 and the third at 201.
			itemSlot.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((_itemSlotWidth) * _tabsSlots[itemData.Value.Tab].Count - _itemSlotWidth, 0, 0);
			_tabsSlots[itemData.Value.Tab].Add(itemSlot);
			itemSlot.GetComponent<ItemSlotUIController>().InitItemSlot(itemData.Value.Id);
		}
	}
	
	private bool IsEnoughGoldForPowerUp(GameData.PowerUpType atype)
	{
		// Compares the user's gold against the power-up's GoldBarsCosts; exactly equal counts as
		// enough.
		return Singleton<GameManager>.Instance.Settings.User.GetGoldCount() >= Singleton<GameManager>.Instance.GameData.XMLPowerUpData[atype].GoldBarsCosts;
	}
	
	public void ButtonCloseOnClick()
	{
		// Each branch below waits for SHOW_TWEEN_TIME before opening the next form, so the hide
		// tween can finish first.
		Hide();
		if (!string.IsNullOrEmpty(_fromScreen) && _fromScreen == "resurrect")
		{
			if (IsEnoughGoldForPowerUp(GameData.PowerUpType.Boots))
			{
				Invoke("CallBuyBootsWindow", UIConsts.SHOW_TWEEN_TIME);
			}
			else
			{
				Invoke("CallResurrectWindow", UIConsts.SHOW_TWEEN_TIME);
			}
		}
		else if (!string.IsNullOrEmpty(_fromScreen) && _fromScreen == "slotmachine")
		{
			Invoke("CallSlotMachineWindow", UIConsts.SHOW_TWEEN_TIME);
		}
		else if (_powerupType != GameData.PowerUpType.None)
		{
			var eData = new EventData("OnOpenFormNeededEvent");
			if (resurrect_patch && Singleton<GameManager>.Instance.Player.GetGoldCount() < Singleton<GameManager>.Instance.GameData.XMLPowerUpData[GameData.PowerUpType.Boots].GoldBarsCosts)
			{
				eData.Data["form"] = UIConsts.FORM_ID.RESURRECT_WINDOW;
			}
			else
			{
				eData.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
				eData.Data["powerup"] = _powerupType;
				if (resurrect_patch)
				{
					// Marks that the buy form was reached through the resurrect flow.
					eData.Data["one_boots"] = true;
				}
			}
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
		}
	}
	
	private void CallSlotMachineWindow() 
	{
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.SLOT_MACHINE;
		eData.Data["arrow"] = false;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}
	
	private void CallResurrectWindow()
	{
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.RESURRECT_WINDOW;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}
	
	private void CallBuyBootsWindow()
	{
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
		eData.Data["powerup"] = GameData.PowerUpType.Boots;
		eData.Data["fromScreen"] = "resurrect";
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}
	
	public void ButtonScrollLeftOnClick()
	{
		ScrollingItemsContainer(Direction.Left);
	}
	
	public void ButtonScrollRightOnClick()
	{
		ScrollingItemsContainer(Direction.Right);
	}
	
	private void ScrollingItemsContainer(Direction dir)
	{
		// Example: at slot 2, Left gives 1 and Right gives 3. No bounds check is done here; the
		// hidden arrow buttons are what stop scrolling past either end.
		_currentSlotsId[_currentTab] -= (int)dir;
		// Cancels any running tween on this container so a fast second click starts from the
		// current position.
		LeanTween.cancel(_itemsSlotsContainers[_currentTab]);
		// The tab is copied so the update callback keeps moving this container even if the tab
		// changes during the tween.
		int tab = _currentTab;
		Vector3 from = _itemsSlotsContainers[_currentTab].GetComponent<RectTransform>().anchoredPosition3D;
		// Example: width 201 and slot 3 give a target x of -603.
		Vector3 to = new Vector3(_itemSlotWidth * -_currentSlotsId[_currentTab], 0, 0);
		LeanTween.value(_itemsSlotsContainers[_currentTab],
		                from,
		                to,
		                UIConsts.SCROLL_TIME).setEase(UIConsts.SCROLL_EASE).setOnUpdate((Vector3 val) =>
		                {
			_itemsSlotsContainers[tab].GetComponent<RectTransform>().anchoredPosition3D = val;
		}, null);
		UpdateArrowButtons();
	}
	
	private void ScrollingItemsContainerForce(int tabId, int slot)
	{
		// Jumps to the slot at once with no tween and stores the index, so later scrolls start
		// from there.
		_itemsSlotsContainers[tabId].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(_itemSlotWidth * -slot, 0, 0);
		_currentSlotsId[tabId] = slot;
	}
	
	private void SetCurrentTab(int newTab)
	{
		if (_currentTab != newTab)
		{
			for (int i = 0; i < _tabsButtons.Count; i++)
			{
				// Every tab button is made clickable and normal, then the chosen one is disabled
				// and shown as selected, so it cannot be clicked again.
				_tabsButtons[i].enabled = true;
				_tabsButtons[i].transform.GetComponent<ShopTab>().SetNormalState();
			}
			_tabsButtons[newTab].enabled = false;
			_tabsButtons[newTab].transform.GetComponent<ShopTab>().SetSelectedState();
			
			// Only the chosen tab's container stays active.
			for (int i = 0; i < _itemsSlotsContainers.Count; i++)
			{
				_itemsSlotsContainers[i].SetActive(false);
			}
			_itemsSlotsContainers[newTab].SetActive(true);
			_currentTab = newTab;
			// This has to run after _currentTab is set, because UpdateArrowButtons indexes by it.
			UpdateArrowButtons();
			ReinitTabsDescription();
		}
	}
	
	public void ShopTabButton_1OnClick()
	{
		// The sound only plays when the tab really changes; SetCurrentTab itself ignores the same
		// tab.
		if (_currentTab != 0)
		{
			MusicManager.playSound("shop_change_tabs");
		}
		SetCurrentTab(0);
	}
	
	public void ShopTabButton_2OnClick()
	{
		if (_currentTab != 1)
		{
			MusicManager.playSound("shop_change_tabs");
		}
		SetCurrentTab(1);
	}
	
	public void ShopTabButton_3OnClick()
	{
		if (_currentTab != 2)
		{
			MusicManager.playSound("shop_change_tabs");
		}
		SetCurrentTab(2);
	}
	
	private void UpdateArrowButtons()
	{
		// The left arrow is hidden at slot 0 or below.
		if (_currentSlotsId[_currentTab] <= 0)
		{
			_buttonScrollLeft.SetActive(false);
		}
		else if (!_buttonScrollLeft.activeSelf)
		{
			_buttonScrollLeft.SetActive(true);
		}
		
		
		// The right arrow is hidden once the index reaches the slot count minus 3. Example: with 5
		// slots it hides at index 2.
		if (_currentSlotsId[_currentTab] >= (_tabsSlots[_currentTab].Count - TABS_COUNT))
		{
			_buttonScrollRight.SetActive(false);
		}
		else if (!_buttonScrollRight.activeSelf)
		{
			_buttonScrollRight.SetActive(true);
		}
	}
	
	public override void ReInit()
	{
		base.ReInit();
		// Passes ReInit on to every item slot in every tab, then refreshes the tab text.
		for (int i = 0; i < _tabsSlots.Count; i++)
		{
			for (int j = 0; j < _tabsSlots[i].Count; j++)
			{
				_tabsSlots[i][j].GetComponent<ItemSlotUIController>().ReInit();
			}
		}
		ReinitTabsDescription();
	}
	
	private void ReinitTabsDescription()
	{
		// The localization key ends with the tab index. Example: tab 1 uses
		// "ShopTabsDescription1".
		transform.Find("ShopTabsDescription").GetComponent<Text>().text = Localer.GetText("ShopTabsDescription" + _currentTab);
	}
	
	#endregion
}
