/*
 * Serializable shop entry: item type, amount, tab, cost, cost type and resources.
 */
using UnityEngine;


[System.Serializable]
public class ShopItemData {
	public GameData.ShopItemType Id;
	public int Amount;
	public int Tab;
	public float Cost;
	public string CostType;
	public bool BestDeal;
	public int Wood;
	public int Stone;
}
