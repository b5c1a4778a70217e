/*
 * Populates a quest window from quest data loaded from XML. Start builds four QuestSlot children
 * in a 2×2 grid and writes the static headers. Init then fills one slot for each required item. It
 * also sets the name and description and picks a reward sprite and description from the reward
 * type and its info string. Init depends on the list that Start creates, so it can only run after
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuestWindowInnerData : MonoBehaviour {
	/// <summary>
	/// Key of the current quest. It indexes XMLquestsData and prefixes the localization keys.
	/// </summary>
	string _quest = string.Empty;
	Vector3 _slotsPos;
	float _slotSize;
	public GameObject SlotPrefab;
	List<QuestSlot> _requiredSlots;

	Text _newQuestText;

	/// <summary>
	/// Indexed by fixed positions in Init. The RT_Piece range reaches index 30, so the list needs
	/// enough entries for every case that can be hit.
	/// </summary>
	public List<Sprite> RewardSprites;

	/// <summary>
	/// All four slots are deactivated first. RefillSlot reactivates one slot for each required
	/// item, in list order, so leftover slots stay hidden.
	/// </summary>
	public void Init(string quest, bool isScreenCoords = false) {
		_quest = quest;
		for (int i = 0; i < 4; i++) {
			_requiredSlots [i].gameObject.SetActive (false);
			_requiredSlots[i].gameObject.SetActive(false);
		}
		QuestData questData = Singleton<GameManager>.Instance.GameData.XMLquestsData[_quest];
		GameData.RewardType reward = questData.Reward;
		string rewardInfo = questData.RewardInfo;
		// Slots fill in row-major order: the first two items go on the top row, the next two on
		// the bottom row.
		for (int i = 0; i < questData.RequiredItems.Count; i++) {
			GameData.ItemType itemType = questData.RequiredItems[i].Id;
			int count = questData.RequiredItems[i].Count;
			_requiredSlots[i].RefillSlot(itemType, count, isScreenCoords);
		}
		transform.Find("QuestDescription").GetComponent<Text>().text =  Localer.GetText("descr_" + _quest);
		transform.Find("QuestName").GetComponent<Text>().text =  Localer.GetText(_quest);
		// Once every artifact is collected, an artifact reward is shown as gold with the
		// REWARD_FOR_ARTIFACT info instead.
		if (reward == GameData.RewardType.RT_Artifact) {
			if (Singleton<GameManager>.Instance.Settings.IsAllArtifactsCollected()) {
				reward = GameData.RewardType.RT_Gold;
				rewardInfo = Consts.REWARD_FOR_ARTIFACT;
			}
		}
		// Stays null when no branch matches, for example an RT_PowerUp whose info is none of the
		// four names. The reward image is then cleared.
		Sprite rewardSpr = null;
		switch (reward) {
		case GameData.RewardType.RT_Gold:
			rewardSpr = RewardSprites[0];
			transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
			break;
		case GameData.RewardType.RT_Blacksmith:
			rewardSpr = RewardSprites[18];
			transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
			break;
		case GameData.RewardType.RT_PowerUp:
			if (rewardInfo == "Boots") {
				rewardSpr = RewardSprites[4];
			}
			else if (rewardInfo == "Fire") {
				rewardSpr = RewardSprites[5];
			}
			else if (rewardInfo == "Lightning") {
				rewardSpr = RewardSprites[6];
			}
			else if (rewardInfo == "Wind") {
				rewardSpr = RewardSprites[7];
			}
			transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
			break;
		case GameData.RewardType.RT_CraftItem:
			// Only the first space-separated word selects the sprite. The description key still
			// uses the whole info string.
			string[] splittedRewardInfo = rewardInfo.Split(new char[]{' '});
			string itemName = splittedRewardInfo[0];
			if (itemName == "OilCan") {
				rewardSpr = RewardSprites[8];
				transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
			}
			else if (itemName == "PhoenixFeather") {
				rewardSpr = RewardSprites[1];
				transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
			}
			else if (itemName == "Lantern") {
				rewardSpr = RewardSprites[9];
				transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
			}
			else if (itemName == "GoldKey") {
				rewardSpr = RewardSprites[2];
				transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
			}
			break;
		case GameData.RewardType.RT_SlotTocken:
			rewardSpr = RewardSprites[3];
			transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
			break;
		case GameData.RewardType.RT_Artifact:
			rewardSpr = RewardSprites[10];
			transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
			break;
		// The sprite index is a base offset for each chip kind plus that chip's upgrade level.
		// Example: "wood" at upgrade level 2 gives index 25 + 2 = 27.
		case GameData.RewardType.RT_Piece:
			if (rewardInfo == "food") {
				int chipUpgradeLevel = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[0];
				rewardSpr = RewardSprites[22 + chipUpgradeLevel];
			}
			else if (rewardInfo == "wood") {
				int chipUpgradeLevel = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[1];
				rewardSpr = RewardSprites[25 + chipUpgradeLevel];
			}
			else if (rewardInfo == "stone") {
				int chipUpgradeLevel = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[2];
				rewardSpr = RewardSprites[28 + chipUpgradeLevel];
			}
			else if (rewardInfo == "powerup") {
				int chipUpgradeLevel = Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[3];
				rewardSpr = RewardSprites[19 + chipUpgradeLevel];
			}
			string rewardDescr = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
			// The "[horse name]" placeholder in the localized text is replaced with the user's
			// horse name.
			rewardDescr = rewardDescr.Replace("[horse name]", Singleton<GameManager>.Instance.Settings.User.HorseName);
			transform.Find("RewardDescription").GetComponent<Text>().text = rewardDescr;
			break;
		case GameData.RewardType.RT_Map:
			rewardSpr = RewardSprites[12];
			transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
			break;
		case GameData.RewardType.RT_Upgrade:
			if (rewardInfo == "Morningstar") {
				rewardSpr = RewardSprites[13];
				transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString() + "_" + rewardInfo);
			}
			break;
		case GameData.RewardType.RT_Extractor:
			rewardSpr = RewardSprites[14];
			transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
			break;
		case GameData.RewardType.RT_Casino:
			rewardSpr = RewardSprites[15];
			transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
			break;
		case GameData.RewardType.RT_DowsingRod:
			rewardSpr = RewardSprites[16];
			transform.Find("RewardDescription").GetComponent<Text>().text = Localer.GetText("reward_descr_" + reward.ToString());
			break;
		}
		Image rewardimg = transform.Find("RewardImage").GetComponent<Image>();
		rewardimg.sprite = rewardSpr;
	}

	/// <summary>
	/// Lays out the slots from (-140, -68) in 60-unit steps: i moves down and j moves right.
	/// Example: i=1, j=1 gives (-80, -128).
	/// </summary>
	void Start () {
		_slotsPos = new Vector3(-140,-68,-0.1f);
		_slotSize = 60;
		_newQuestText = transform.Find("NewQuestText").GetComponent<Text>();
		_requiredSlots = new List<QuestSlot>();
		for (int i = 0; i < 2; i++) {
			for (int j = 0; j < 2; j++) {
				GameObject Slot = Instantiate (SlotPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				Slot.transform.parent = transform;
				QuestSlot slot = Slot.GetComponent<QuestSlot> ();
				Vector3 pos = _slotsPos;
				pos.y -= i * _slotSize;
				pos.x += j * _slotSize;
				Slot.transform.localPosition = pos;
				// Names use column before row, so "Slot_1 0" is the top-right slot.
				Slot.name = "Slot_" + j.ToString() + " " + i.ToString();
				slot.InitSlot ();
				Slot.transform.SetAsLastSibling();
				_requiredSlots.Add (slot);
			}
		}
		ReInit ();
	}

	public void HideNewQuestText() {
		_newQuestText.gameObject.SetActive (false);
	}

	void Update() {
	}

	/// <summary>
	/// Writes only the static localized headers. Quest-specific text comes from Init.
	/// </summary>
	public void ReInit() {
		_newQuestText.text = Localer.GetText("NewQuest");
		transform.Find("RequiredText").GetComponent<Text>().text =  Localer.GetText("Required");
		transform.Find("RewardText").GetComponent<Text>().text =  Localer.GetText("Reward");
	}
}
