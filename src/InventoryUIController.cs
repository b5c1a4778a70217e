/*
 * Shows the inventory window. Start builds a fixed 4×7 grid of slot prefabs once. Reset refreshes
 * the currency counters, splits the user's positive item counts within one item-type range into
 * pages of up to 28, and shows page 0. The arrow buttons step through the pages and are hidden at
 * the ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryUIController : BaseUIController 
{
	/// <summary>
	/// Grid layout: slot (row i, col j) sits at (106·j, −106·i) inside a container placed at (−320,
	/// 146). For example, row 1, col 2 lands at (212, −106), which is (−108, 40) in the window.
	/// </summary>
	private const int SLOTS_ROWS = 4;
	private const int SLOTS_COLS = 7;
	private const float SLOTS_DX_DY = 106;
	private const float SLOTS_START_X = -320;
	private const float SLOTS_START_Y = 146;

	private GameObject _slotsContainer;

	private int _currentPage;
	/// <summary>
	/// Each page maps item type to count with at most 28 entries; after InitSlots there is always
	/// at least one page, possibly empty.
	/// </summary>
	private List<Dictionary<GameData.ItemType, int>> _pages;

	private GameObject _leftButton;
	private GameObject _rightButton;
	private Transform _inventoryFon;

	private List<InventorySlot> Slots
	{
		get;
		set;
	}

	void Start () 
	{
		_currentPage = 0;

		_pages = new List<Dictionary<GameData.ItemType, int>>();
		_leftButton = transform.Find("InventoryButtonLeft").gameObject;
		_rightButton = transform.Find("InventoryButtonRight").gameObject;
		_inventoryFon = transform.Find("InventoryFon");
		CreateSlots();
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Slots are added row by row, so index = row·7 + col; RefillSlots fills them in that order.
	/// </summary>
	private void CreateSlots()
	{
		Slots = new List<InventorySlot>();

		_slotsContainer = new GameObject();
		_slotsContainer.name = "SlotsContainer";
		_slotsContainer.transform.parent = transform;
		_slotsContainer.transform.localScale = new Vector3(1, 1, 1);		
	    _slotsContainer.transform.localPosition = new Vector3(SLOTS_START_X, SLOTS_START_Y, 0);
		                                                      

		for(int i = 0; i < SLOTS_ROWS; i++)
		{
			for(int j = 0; j < SLOTS_COLS; j++)
			{
				GameObject go =(GameObject)Instantiate(Resources.Load("Prefabs/UI/inventory/InventorySlot"));
				go.name = "InventorySlot";
				// With worldPositionStays false, the prefab keeps its local transform relative to
				// the container.
				go.transform.SetParent(_slotsContainer.transform, false);
				go.transform.localPosition = new Vector3(SLOTS_DX_DY * j, -(i * SLOTS_DX_DY), 0);

				InventorySlot inventorySlotScript = go.GetComponent<InventorySlot>();
				inventorySlotScript.InitSlot();				
				Slots.Add(inventorySlotScript);
			}
		}

	}

	public void InventoryButtonCloseOnClick()
	{
		Hide();
	}

	/// <summary>
	/// Counters are refreshed first, then pages are rebuilt from scratch.
	/// </summary>
	private void InitSlots()
	{
		UpdateRoyalCommodation();
		UpdateStars();        	
		UpdateBadges();
		UpdateSilverKeys();
		UpdateGoldKeys();
		UpdatePhoenixFeathers();
		UpdateTokens();
		UpdateTickets();

		_pages.Clear();
		
		Dictionary<GameData.ItemType, int> page = new Dictionary<GameData.ItemType, int>();
		foreach(KeyValuePair<GameData.ItemType, int> entry in Singleton<GameManager>.Instance.Settings.User.InventoryItems) 
		{
			// Only item types strictly between IKEventTotest and boost_energy in enum order are
			// paged, and only with a count above 0.
			if(entry.Key < GameData.ItemType.boost_energy && entry.Key > GameData.ItemType.IKEventTotest)
			{
				int cnt = Singleton<GameManager>.Instance.Settings.User.InventoryItems[entry.Key];
				if(cnt > 0)
				{
					page[entry.Key] = cnt;
					// A full page is pushed and a new one started. 30 items give pages of 28 and
					// 2; exactly 28 give one page, since the empty remainder is skipped below.
					if(page.Count == (SLOTS_ROWS * SLOTS_COLS))
					{
						_pages.Add(page);
						page = new Dictionary<GameData.ItemType, int>();
					}
				}		
			}
		}

		if(page.Count > 0)
		{
			_pages.Add(page);
		}

		// Guarantees page 0 exists so RefillSlots can index it; an empty page clears every slot.
		if(_pages.Count == 0)
		{
			_pages.Add(page);
		}

		RefillSlots();
	}

	/// <summary>
	/// Fills the first slots in the page dictionary's enumeration order, then clears the rest with
	/// None and 0.
	/// </summary>
	private void RefillSlots()
	{
		int index = 0;
		foreach (KeyValuePair<GameData.ItemType, int> entry in _pages[_currentPage]) 
		{
			InventorySlot slot = Slots[index];
			slot.RefillSlot(entry.Key, entry.Value);
			index++;
		}

		for(int i = index; i < Slots.Count; i++)
		{
			InventorySlot slot = Slots[i];
			slot.RefillSlot(GameData.ItemType.None, 0);
		}

		UpdateArrowButtons();
	}	

	/// <summary>
	/// Returns to page 0 before rebuilding, because the page count may have shrunk.
	/// </summary>
	public override void Reset()
	{
		_currentPage = 0;
		InitSlots();
	}

	public void UpdateRoyalCommodation()
	{		
		Transform t = _inventoryFon.Find("SCommodations");
		UnityEngine.UI.Text text = t.Find("Text").GetComponent<UnityEngine.UI.Text>();
		text.text = Singleton<GameManager>.Instance.Settings.User.RoyalCommendation.ToString();
	}

	public void UpdateBadges()
	{
		Transform t = _inventoryFon.Find("SBadges");
		UnityEngine.UI.Text text = t.Find("Text").GetComponent<UnityEngine.UI.Text>();
		text.text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();
	}

	public void UpdateStars()
	{
		Transform t = _inventoryFon.Find("SStars");
		UnityEngine.UI.Text text = t.Find("Text").GetComponent<UnityEngine.UI.Text>();
		text.text = Singleton<GameManager>.Instance.Settings.User.Stars.ToString();
	}

	public void UpdateSilverKeys()
	{
		Transform t = _inventoryFon.Find("SSilverKeys");
		UnityEngine.UI.Text text = t.Find("Text").GetComponent<UnityEngine.UI.Text>();
		text.text = Singleton<GameManager>.Instance.Settings.User.GetItemsCount(GameData.ItemType.silver_treasure_chest_key).ToString();
	}



	public void UpdateGoldKeys()
	{
		Transform t = _inventoryFon.Find("SGoldKeys");
		UnityEngine.UI.Text text = t.Find("Text").GetComponent<UnityEngine.UI.Text>();
		text.text = Singleton<GameManager>.Instance.Settings.User.GetItemsCount(GameData.ItemType.gold_treasure_chest_key).ToString();
	}

	public void UpdatePhoenixFeathers()
	{
		Transform t = _inventoryFon.Find("SPhoenixFeathers");
		UnityEngine.UI.Text text = t.Find("Text").GetComponent<UnityEngine.UI.Text>();
		text.text = Singleton<GameManager>.Instance.Settings.User.Feathers.ToString();
	}

	public void UpdateTokens()
	{
		Transform t = _inventoryFon.Find("STokens");
		UnityEngine.UI.Text text = t.Find("Text").GetComponent<UnityEngine.UI.Text>();
		text.text = Singleton<GameManager>.Instance.Settings.User.SlotTokens.ToString();
	}

	/// <summary>
	/// Unlike the other counters, this one tolerates a missing child and only hides the tickets
	/// entry.
	/// </summary>
	public void UpdateTickets()
	{        
        Transform t = _inventoryFon.Find("STickets");
        if (t!= null) {
            t.gameObject.SetActive(false);
        }        
    }


	/// <summary>
	/// With a single page both arrows are hidden; the last page hides the right arrow.
	/// </summary>
	public void UpdateArrowButtons()
	{
		if(_currentPage == 0)
		{
			_leftButton.SetActive(false);
		}
		else
		{
			_leftButton.SetActive(true);
			_leftButton.transform.GetComponent<UIButton>().Enable();
		}

		if(_currentPage >= _pages.Count - 1)
		{
			_rightButton.SetActive(false);
		}
		else
		{
			_rightButton.SetActive(true);
			_rightButton.transform.GetComponent<UIButton>().Enable();
		}
	}

	/// <summary>
	/// Bounds are checked here, so a stray click at either end changes nothing.
	/// </summary>
	public void InventoryButtonLeftOnClick()
	{
		if(_currentPage > 0)
		{
			_currentPage--;
			RefillSlots();
		}
	}

	public void InventoryButtonRightOnClick()
	{
		if(_currentPage < _pages.Count - 1)
		{
			_currentPage++;
			RefillSlots();
		}
	}
}
