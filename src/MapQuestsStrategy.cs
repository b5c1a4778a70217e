/*
 * Runs the quest side of the map: it builds quest bubbles from the user's saved quest lists,
 * reacts to map values sent through OnSetValue, and grants rewards. The map's values drive it:
 * MVT_NeedAddQuest and MVT_QuestCompleted queue work in the private fields, and MVT_DialogsEnded
 * applies that work and then refreshes the completion particles. MVT_TryAddNewQuest picks at most
 * one new quest per level win, taking promoted quests first and otherwise a quest whose giver has
 * nothing open. Click handlers find the MapScript on the main camera and report back to it through
 * SetMapValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapQuestsStrategy : IMapStrategy
{

	#region Fields

	#region Publicfields

	/// <summary>
	/// Set once when the class is first initialized, to an int from 70 to 111 inclusive (the int
	/// Range excludes its upper bound) cast to ItemType. Every artifact reward in a run therefore
	/// grants this same type.
	/// </summary>
	public static GameData.ItemType NextArtifact = (GameData.ItemType)UnityEngine.Random.Range(70, 112);

	#endregion

	#region Privatefields

	/// <summary>
	/// Quest ids that MVT_NeedAddQuest queues during a dialogue; TryAddQuestsAfterDialogue drains
	/// them once the dialogs end.
	/// </summary>
	private List<string> _questsToAdd;
	/// <summary>
	/// An empty string means no reward is pending. MVT_QuestCompleted sets it, and
	/// TryAddRewardAfterDialogue consumes it and clears it.
	/// </summary>
	private string _questIdForReward;
	/// <summary>
	/// Set when a quest bubble is clicked. MVT_QuestCompleted dereferences it, so a bubble must
	/// have been clicked before that value arrives.
	/// </summary>
	private MapBubble _clickedQuestBubble;
	private ArrowScript _arrowAtQuest;

	/// <summary>
	/// World positions of bubbles whose quests can already be completed, collected as bubbles are
	/// created. It is used once, to pan the camera to one of them.
	/// </summary>
	private List<Vector3> _canCompleteQuestsPoses;
	/// <summary>
	/// Once set, MVT_TryAddNewQuest never pans to a completable or new quest again for the life of
	/// this strategy.
	/// </summary>
	private bool _movedToNewQuest;

	#endregion

	#endregion

	#region Publicmethods

	#region IMapStrategymethods

	/// <summary>
	/// The lists must exist before the bubbles are built, because building them appends to
	/// _canCompleteQuestsPoses.
	/// </summary>
	public void OnCreate(MapScript map)
	{
		_questsToAdd = new List<string>();
		_questIdForReward = string.Empty;
		_canCompleteQuestsPoses = new List<Vector3>();
		ShowQuestsPopups(map);
		ShowNewQuestsPopups(map);
		_movedToNewQuest = false;
		EventManager.OnQuestRewardNeededEvent += OnQuestRewardNeeded;
	}

	public void OnInit(MapScript map)
	{
	}

	public void Update(MapScript map, float dt)
	{
	}

	public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
	{
		// Bubbles are re-enabled first. Queued quests are then turned into active ones, and only
		// after that is the pending reward granted, with str telling it whether to skip straight
		// to the after-quest window.
		if (type == MapValueType.MVT_DialogsEnded)
		{
			EnableAllBubbles(map);
			TryAddQuestsAfterDialogue(map);
			TryAddRewardAfterDialogue(str, map);
		}
		else if (type == MapValueType.MVT_NeedAddQuest)
		{
			string str2 = str;
			_questsToAdd.Add(str2);
		}
		else if (type == MapValueType.MVT_QuestCompleted)
		{
			// Stores the finished quest for the reward step and removes the clicked bubble from
			// view.
			_questIdForReward = str;
			_clickedQuestBubble.HideBubble();
			_clickedQuestBubble = null;
		}
		else if (type == MapValueType.MVT_DialogsStarted)
		{
			DisableAllBubbles(map);
		}
		else if (type == MapValueType.MVT_TryAddNewQuest)
		{
			// On success the map is told after 1 second. On failure it may first pan to a
			// completable quest or to a new-quest bubble, and it is then told after 0.01 seconds.
			if (TryAddNewQuest(map))
			{
				map.Invoke("OnQuestsStrategyUpdated", 1f);
			}
			else
			{
				if (!map.WasMoveAfterUpgrade)
				{
					if (_canCompleteQuestsPoses.Count > 0 && !_movedToNewQuest)
					{
						// Picks a random completable position, then clears the list and sets the
						// flag so this pan happens only once.
						Vector3 questPos = _canCompleteQuestsPoses[UnityEngine.Random.Range(0, _canCompleteQuestsPoses.Count)];
						_canCompleteQuestsPoses.Clear();
						_movedToNewQuest = true;
						map.SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0f, string.Empty, questPos);
					}
					else if (map.NewQuestBubbles.Count > 0 && !_movedToNewQuest)
					{
						// Pans to whichever bubble the dictionary enumerates first, then stops the
						// loop.
						foreach (KeyValuePair<string, MapBubble> item in map.NewQuestBubbles)
						{
							_movedToNewQuest = true;
							Vector3 bubbleWorldPos = item.Value.transform.position;
							map.SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0f, string.Empty, bubbleWorldPos);
							break;
						}
					}
				}
				map.Invoke("OnQuestsStrategyUpdated", 0.01f);
			}
		}
		else if (type == MapValueType.MVT_UpdateQuestStates)
		{
			UpdateQuestStates(map);
		}
	}

	public void OnMouseDown(MapScript map, Vector2 pos)
	{
	}

	public void OnMouseMove(MapScript map, Vector2 pos)
	{
	}

	public void OnMouseUp(MapScript map, Vector2 pos)
	{
	}

	#endregion

	#endregion

	#region Privatemethods

	/// <summary>
	/// Returns true and adds a growing sunburst child named "particle" when the quest can be
	/// completed. UpdateQuestStates later finds that child by this name. With force set, the
	/// sunburst appears at full size; without it, it scales up from zero over one second.
	/// </summary>
	private bool TryParticleIfCanComplete(MapBubble bubble, string id, bool force, MapScript map)
	{
		var canComplete = Singleton<GameManager>.Instance.Settings.IsCanCompleteQuest(id);

		if (canComplete)
		{
			_canCompleteQuestsPoses.Add(bubble.transform.position);
			GameObject particle = UnityEngine.Object.Instantiate(map.SunburstQuestPrefab);
			particle.name = "particle";
			particle.transform.SetParent(bubble.transform);
			// The sunburst takes the icon's local height, so it centres on the icon rather than on
			// the bubble's origin.
			var iconPos = ((Vector2)bubble.CommonObj.transform.localPosition);
			particle.transform.localPosition = new Vector3(0f, iconPos.y, 0.01f);
			particle.transform.SetAsFirstSibling();

			if (!force)
			{
				particle.transform.localScale = new Vector3(0f, 0f, 1f);
				LeanTween.scale(particle.gameObject, new Vector3(1f, 1f, 1f), 1f);
			}

			// The first quest also gets a pointing arrow and a map pause. The player is offered
			// the bomb recipe's ingredients plus the quest's own requirements, summed per item;
			// for example, a bomb needing 2 of an item and a quest needing 3 of it gives 5.
			if (id == "ForgedInTheFire")
			{
				ShowArrowAtQuest(bubble.gameObject, map);
				map.SetPauseForFirstQuest();

				Dictionary<GameData.ItemType, int> bomb = new Dictionary<GameData.ItemType, int>(); //added for first quest
				CraftItemData bombIten = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[GameData.CraftItemType.Bomb];
				int cnt = bombIten.RequiredItems.Count;
				for (int i = 0; i < cnt; i++)
				{
					bomb.Add(bombIten.RequiredItems[i].Id, bombIten.RequiredItems[i].Count);
				}

				QuestData quest = Singleton<GameManager>.Instance.GameData.XMLquestsData["ForgedInTheFire"];
				for (int i = 0; i < quest.RequiredItems.Count; i++)
				{
					if (bomb.ContainsKey(quest.RequiredItems[i].Id))
					{
						bomb[quest.RequiredItems[i].Id] += quest.RequiredItems[i].Count;
					}
					else
					{
						bomb.Add(quest.RequiredItems[i].Id, quest.RequiredItems[i].Count);
					}
				}

				foreach (KeyValuePair<GameData.ItemType, int> pair in bomb)
				{
					Singleton<GameManager>.Instance.Player.TryAddItemsForBombAndFirstQuest(pair.Key, pair.Value);
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Creates the arrow lazily as a child of obj and reuses it on later calls until
	/// HideArrowAtQuest clears it.
	/// </summary>
	private void ShowArrowAtQuest(GameObject obj, MapScript map)
	{
		if (_arrowAtQuest == null)
		{
			_arrowAtQuest = Tutor.CreateArrow(false, obj.transform);
			_arrowAtQuest.gameObject.name = "arrow";
			_arrowAtQuest.SetFromRightToLeft();
			_arrowAtQuest.transform.localPosition = new Vector3(1.5f, 0, -0.1f);
		}

		_arrowAtQuest.ShowArrow();
	}

	private void HideArrowAtQuest()
	{
		if (_arrowAtQuest != null)
		{
			_arrowAtQuest.HideArrow();

			// The object is destroyed 0.6 seconds later, but the field is cleared at once, so the
			// next ShowArrowAtQuest builds a fresh arrow.
			UnityEngine.Object.Destroy(_arrowAtQuest.gameObject, 0.6f);
			_arrowAtQuest = null;
		}
	}

	/// <summary>
	/// Registers the bubble in map.QuestBubbles under its id, so a duplicate id makes
	/// Dictionary.Add throw. The bubble is shown instantly, with any sunburst added first.
	/// </summary>
	private void CreateQuestBubble(string id, bool force, MapScript map)
	{
		GameObject obj = UnityEngine.Object.Instantiate(map.QuestBubblePrefab, new Vector3(0f, 0f, -5.5f), Quaternion.identity) as GameObject;
		MapBubble bubble = obj.GetComponent<MapBubble>();
		map.QuestBubbles.Add(id, bubble);
		bubble.InitBubble(id, false, false);
		bubble.OnClickBubble += OnQuestBubbleClicked;

		TryParticleIfCanComplete(bubble, id, force, map);
		
		bubble.ShowBubbleForce();
	}

	/// <summary>
	/// Builds an offer bubble whose icon is set from the quest's giver and whose click opens the
	/// quest dialogue. It is keyed by id in map.NewQuestBubbles.
	/// </summary>
	private MapBubble CreateNewQuestBubble(string id, MapScript map)
	{
		GameObject obj = UnityEngine.Object.Instantiate(map.NewQuestBubblePrefab, new Vector3(0f, 0f, -5.5f), Quaternion.identity) as GameObject;
		MapBubble bubble = obj.GetComponent<MapBubble>();
		map.NewQuestBubbles.Add(id, bubble);
		bubble.InitBubble(id, true, true);
		bubble.SetIconByName(Singleton<GameManager>.Instance.GameData.XMLquestsData[id].Giver);
		bubble.OnClickBubble += OnNewQuestBubbleClicked;
		bubble.ShowBubbleForce();
		return bubble;
	}

	private void ShowQuestsPopups(MapScript map)
	{
		for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.CurrentQuests.Count; i++)
		{
			CreateQuestBubble(Singleton<GameManager>.Instance.Settings.User.CurrentQuests[i], true, map);
		}
	}

	private void ShowNewQuestsPopups(MapScript map)
	{
		for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.NewQuests.Count; i++)
		{
			CreateNewQuestBubble(Singleton<GameManager>.Instance.Settings.User.NewQuests[i], map);
		}
	}

	/// <summary>
	/// The map comes from the main camera because bubble callbacks carry only the bubble. The offer
	/// bubble is unregistered and destroyed after 1 second, and the quest bubbles stay disabled
	/// until MVT_DialogsEnded.
	/// </summary>
	private void OnNewQuestBubbleClicked(MapBubble bubble)
	{
		string id = bubble.GetId();

		Camera tempCamera = Camera.main;
		MapScript map = tempCamera.transform.GetComponent<MapScript>();


		if (map.NewQuestBubbles.ContainsKey(id))
		{
			MapBubble bbl = map.NewQuestBubbles[id];
			bbl.HideBubble();
			bbl.OnClickBubble -= OnNewQuestBubbleClicked;
			UnityEngine.Object.Destroy(bbl.gameObject, 1f);
			map.NewQuestBubbles.Remove(id);
		}

		DisableAllBubbles(map);
		Debug.Log("OnNewQuestBubbleClicked " + bubble.GetId());
		map.SetMapValue(MapValueType.MVT_NewQuestBubbleClicked, 0, 0, bubble.GetId(), new Vector2());
	}

	/// <summary>
	/// Remembers the bubble for MVT_QuestCompleted and asks for the quest window. Clicking the
	/// first quest removes its tutorial arrow.
	/// </summary>
	private void OnQuestBubbleClicked(MapBubble bubble)
	{
		Debug.Log("OnQuestBubbleClicked " + bubble.GetId());
		_clickedQuestBubble = bubble;
		EventData ed = new EventData("OnOpenFormNeededEvent");
		ed.Data["form"] = UIConsts.FORM_ID.QUEST_WINDOW;
		ed.Data["quest"] = bubble.GetId();
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(ed);

		if (bubble.GetId() == "ForgedInTheFire")
		{
			HideArrowAtQuest();
		}
	}

	public void DisableAllBubbles(MapScript map)
	{
		foreach (KeyValuePair<string, MapBubble> pair in map.QuestBubbles)
		{
			pair.Value.Disable();
		}
	}

	public void EnableAllBubbles(MapScript map)
	{
		foreach (KeyValuePair<string, MapBubble> pair in map.QuestBubbles)
		{
			pair.Value.Enable();
		}
	}

	/// <summary>
	/// Moves each queued quest from NewQuests to the current quests and gives it a bubble that
	/// appears after 1 second with a sound and a particle. For a promoted blocker quest (other than
	/// the one excluded by name) that needs items, the player gets those items only when all
	/// standard badges are collected; otherwise NeedTutor36 is set. The queue is cleared and the
	/// settings are saved afterwards.
	/// </summary>
	public void TryAddQuestsAfterDialogue(MapScript map)
	{
		for (int i = 0; i < _questsToAdd.Count; i++)
		{
			string nextQuestName = _questsToAdd[i];
			if (Singleton<GameManager>.Instance.GameData.XMLquestsData[nextQuestName].Promoted
			    && nextQuestName != "BridgeOverTroubledWaters")
			{
				var items = Singleton<GameManager>.Instance.Settings.GetItemsNeededForBlockerQuest(nextQuestName);
				if (items.Count > 0)
				{
					bool standart = Singleton<GameManager>.Instance.Player.IsAllStandartBadgesCollected();
					if (standart)
					{
						foreach (var item in items)
						{
							Singleton<GameManager>.Instance.Player.AddItem(item.Key, item.Value);
						}
					}
					else
					{
						Singleton<GameManager>.Instance.Player.NeedTutor36 = true;
					}
				}
			}

			Singleton<GameManager>.Instance.Settings.User.NewQuests.Remove(nextQuestName);
			Singleton<GameManager>.Instance.Settings.User.AddQuest(nextQuestName);
			CreateQuestBubble(nextQuestName, false, map);
			MapBubble bubble = map.QuestBubbles[nextQuestName];
			bubble.HideBubbleForce();
			LeanTween.delayedCall(bubble.gameObject, 1f, () =>
			{
				MusicManager.playSound("get_new_quest");
				bubble.ShowBubble();
				GameObject tmpObj = UnityEngine.Object.Instantiate(map.AddQuestPopupParticlePrefab, bubble.transform.position - new Vector3(0f, 0f, 1f), Quaternion.identity) as GameObject;
				tmpObj.name = "questparticle";
				// The particle lives for twice its system's duration before it is destroyed.
				UnityEngine.Object.Destroy(tmpObj, tmpObj.GetComponent<ParticleSystem>().duration * 2f);
			});
		}
		_questsToAdd.Clear();
		Singleton<GameManager>.Instance.Settings.Save(false);
	}

	/// <summary>
	/// Fires from the event that OnCreate subscribes to, passing an empty str so the normal reward
	/// path runs.
	/// </summary>
	private void OnQuestRewardNeeded(EventData e)
	{
		Camera map = Camera.main;
		TryAddRewardAfterDialogue(string.Empty, map.transform.GetComponent<MapScript>());
	}

	private void TryAddRewardAfterDialogue(string str, MapScript map)
	{
		if (_questIdForReward != string.Empty)
		{
			// Opens the after-quest window and returns early. The reward id stays set and quest
			// states are not refreshed, so a later call, such as OnQuestRewardNeeded, still grants
			// the reward.
			if (str == "no_after_quest_dialog")
			{
				EventData ed = new EventData("OnOpenFormNeededEvent");
				ed.Data["form"] = UIConsts.FORM_ID.AFTERQUEST_WINDOW;
				ed.Data["quest"] = _questIdForReward;
				Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
				return;
			}

			// The quest's items are removed before the reward is applied.
			Singleton<GameManager>.Instance.Settings.RemoveItemsForQuest(_questIdForReward);

			GameData.RewardType rewardType = Singleton<GameManager>.Instance.GameData.XMLquestsData[_questIdForReward].Reward;
			string rewardInfo = Singleton<GameManager>.Instance.GameData.XMLquestsData[_questIdForReward].RewardInfo;
			string mapUpgrade = Singleton<GameManager>.Instance.GameData.XMLquestsData[_questIdForReward].MapUpgrade;

			if (rewardType == GameData.RewardType.RT_Artifact)
			{
				// Once every artifact is owned, an artifact reward becomes gold, using
				// Consts.REWARD_FOR_ARTIFACT as its info.
				if (Singleton<GameManager>.Instance.Settings.IsAllArtifactsCollected())
				{
					rewardType = GameData.RewardType.RT_Gold;
					rewardInfo = Consts.REWARD_FOR_ARTIFACT;
				}
			}

			switch (rewardType)
			{
				case GameData.RewardType.RT_Gold:
					map.Invoke("UpdateGold", 1.5f);
					break;
				case GameData.RewardType.RT_Blacksmith:
					map.NeedUnlockBlacksmith = true;
					break;
				case GameData.RewardType.RT_PowerUp:
					{
						if (rewardInfo == "Boots")
						{
							Singleton<GameManager>.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Boots] = 0;
						}
						else if (rewardInfo == "Fire")
						{
							Singleton<GameManager>.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Fire] = 0;
						}
						else if (rewardInfo == "Lightning")
						{
							Singleton<GameManager>.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Lightning] = 0;
						}
						else if (rewardInfo == "Wind")
						{
							Singleton<GameManager>.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Tornado] = 0;
						}
					}
					break;
				case GameData.RewardType.RT_CraftItem:
					{
						// RewardInfo is a space-separated name and optional count; for example,
						// "PhoenixFeather 3" splits to ["PhoenixFeather","3"] and adds 3 feathers.
						// The PhoenixFeather and GoldKey branches parse rew[1], so they need that
						// count.
						var rew = rewardInfo.Split(' ');
						var firstPart = rew[0];
						if (firstPart == "OilCan")
						{
							Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.OilCan, 1);
						}
						else if (firstPart == "PhoenixFeather")
						{
							int feathers = int.Parse(rew[1]);
							Singleton<GameManager>.Instance.Settings.User.Feathers += feathers;
						}
						else if (firstPart == "Lantern")
						{
							Singleton<GameManager>.Instance.Settings.User.Lantern++;
						}
						else if (firstPart== "GoldKey")
						{
							var count = int.Parse(rew[1]);
							Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.gold_treasure_chest_key, count);
						}
					}
					break;
				case GameData.RewardType.RT_SlotTocken:
					// RewardInfo must be an integer string here, or int.Parse throws.
					Singleton<GameManager>.Instance.Settings.User.SlotTokens += int.Parse(rewardInfo);
					break;
				case GameData.RewardType.RT_Artifact:
					Singleton<GameManager>.Instance.Settings.User.AddArtefactItem(NextArtifact, 1);
					break;
				case GameData.RewardType.RT_Piece:
					{
						if (rewardInfo == "food")
						{
							// Piece names map to ChipUpgrades slots 0 to 4 in the order food,
							// wood, stone, powerup, shield. Any other name grants nothing.
							Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[0]++;
						}
						else if (rewardInfo == "wood")
						{
							Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[1]++;
						}
						else if (rewardInfo == "stone")
						{
							Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[2]++;
						}
						else if (rewardInfo == "powerup")
						{
							Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[3]++;
						}
						else if (rewardInfo == "shield")
						{
							Singleton<GameManager>.Instance.Settings.User.ChipUpgrades[4]++;
						}
					}
					break;
				case GameData.RewardType.RT_Map:
					break;
				case GameData.RewardType.RT_Upgrade:
					if (rewardInfo == "Morningstar")
					{
						Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar]++;
					}
					break;
				case GameData.RewardType.RT_Extractor:
					Singleton<GameManager>.Instance.Player.Extractor = true;
					break;
				case GameData.RewardType.RT_Casino:
					break;
				case GameData.RewardType.RT_DowsingRod:
					Singleton<GameManager>.Instance.Settings.User.DowsingRod = true;
					break;
			}

			if (mapUpgrade != string.Empty)
			{
				// Each space-separated name in MapUpgrade is sent to the map as its own
				// MVT_UnlockUpgrade.
				string[] needUpgrades = mapUpgrade.Split(' ');
				for (int i = 0; i < needUpgrades.Length; i++)
				{
					map.SetMapValue(MapValueType.MVT_UnlockUpgrade, 0, 0f, needUpgrades[i], new Vector2());
				}
				mapUpgrade = string.Empty;
			}

			// Clearing the id makes the reward one-shot even if this method runs again.
			_questIdForReward = string.Empty;
		}

		// Runs whether or not a reward was granted, so ending any dialogue refreshes the
		// sunbursts.
		UpdateQuestStates(map);
	}

	/// <summary>
	/// Brings each current quest's sunburst in line with IsCanCompleteQuest: it adds a growing
	/// "particle" child where one is missing and the quest can be completed, and shrinks and
	/// removes one where it no longer can.
	/// </summary>
	private void UpdateQuestStates(MapScript map)
	{
		foreach (KeyValuePair<string, MapBubble> pair in map.QuestBubbles)
		{
			MapBubble bubble = pair.Value;
			if (bubble != null && Singleton<GameManager>.Instance.Settings.User.CurrentQuests.Contains(bubble.GetId()))
			{
				Transform particle = bubble.transform.Find("particle");
				if (particle == null)
				{
					if (Singleton<GameManager>.Instance.Settings.IsCanCompleteQuest(bubble.GetId()))
					{
						GameObject part = UnityEngine.Object.Instantiate(map.SunburstQuestPrefab);
						part.name = "particle";
						part.transform.SetParent(bubble.transform);
						Vector2 iconPos = bubble.CommonObj.transform.localPosition;
						part.transform.localPosition = new Vector3(0f, iconPos.y, 0.01f);
						part.transform.SetAsFirstSibling();

						part.transform.localScale = new Vector3(0f, 0f, 1f);
						LeanTween.scale(part.gameObject, new Vector3(1f, 1f, 1f), 1f);
					}
				}
				else
				{
					if (!Singleton<GameManager>.Instance.Settings.IsCanCompleteQuest(bubble.GetId()))
					{
						GameObject obj = particle.gameObject;
						// Renaming the dying sunburst keeps Find("particle") from returning it
						// during its 0.8-second fade, so a quest that becomes completable again
						// gets a new one.
						obj.name = "-";
						LeanTween.scale(obj, new Vector3(0f, 0f, 0f), 0.5f);
						UnityEngine.Object.Destroy(obj, 0.8f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Walks backwards because RemoveAt shifts later entries. A locked quest whose After is
	/// positive and at most the current level moves to the promoted list if Promoted is set, and is
	/// otherwise unlocked in place.
	/// </summary>
	private void TryUnlockQuests()
	{
		int currLevel = Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber;
		for (int i = Singleton<GameManager>.Instance.Settings.User.AvailableQuests.Count - 1; i >= 0; i--)
		{
			if (Singleton<GameManager>.Instance.Settings.User.AvailableQuests[i].Locked)
			{
				string quest = Singleton<GameManager>.Instance.Settings.User.AvailableQuests[i].Id;
				QuestData data = Singleton<GameManager>.Instance.GameData.XMLquestsData[quest];
				if (data.After > 0 && currLevel >= data.After)
				{
					if (data.Promoted)
					{
						Singleton<GameManager>.Instance.Settings.User.AvailableQuests.RemoveAt(i);
						Singleton<GameManager>.Instance.Settings.User.AddPromotedQuest(quest);
					}
					else
					{
						Singleton<GameManager>.Instance.Settings.User.AvailableQuests[i].Locked = false;
					}
				}
			}
		}
	}

	private bool TryAddNewQuest(MapScript map)
	{
		// Only a freshly won level can add a quest. In the level-7 tutorial case, the method
		// returns without clearing the trigger, so a later call can still add the quest.
		if (Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger)
		{
			if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == int.Parse("7") 
				&& Singleton<GameManager>.Instance.Settings.User.Tutorials
				&& !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("19") )
			{
				return false;
			}

			Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger = false;
			
			// A positive counter advances once per win, and on reaching 5 the quest unlocks; for
			// example, 4 becomes 5 and unlocks it, while 2 is stored as 3. A counter at or below
			// zero, including the value stored after unlocking, is never advanced.
			int counter = Singleton<GameManager>.Instance.Settings.User.BringingHomeTheBeaconCounter;
			if (counter > 0)
			{
				counter += 1;
				if (counter == 5)
				{
					Singleton<GameManager>.Instance.Settings.User.UnlockQuest("BringingHomeTheBeacon");
					Singleton<GameManager>.Instance.Settings.User.BringingHomeTheBeaconCounter = -666;
				}
				else
				{
					Singleton<GameManager>.Instance.Settings.User.BringingHomeTheBeaconCounter = counter;
				}
			}

			TryUnlockQuests();

			string questChosed = string.Empty;

			// Promoted quests take priority over giver-based selection.
			if (GetAvailableQuestFromPromotedQuests(ref questChosed))
			{
				AddNewQuest(questChosed, map);
                return true;
			}

			// Counts the open and offered quests per character. Every quest's Giver must appear in
			// CharactersNames, because incrementing a missing key throws.
			Dictionary<string, int> availableCharacters = new Dictionary<string, int>();
			for (int i = 0; i < Singleton<GameManager>.Instance.GameData.CharactersNames.Count; i++)
			{
				availableCharacters[Singleton<GameManager>.Instance.GameData.CharactersNames[i]] = 0;
			}

			for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.CurrentQuests.Count; i++)
			{
				string questName = Singleton<GameManager>.Instance.Settings.User.CurrentQuests[i];
				string questGiver = Singleton<GameManager>.Instance.GameData.XMLquestsData[questName].Giver;
				availableCharacters[questGiver]++;
			}

			for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.NewQuests.Count; i++)
			{
				string questName = Singleton<GameManager>.Instance.Settings.User.NewQuests[i];
				string questGiver = Singleton<GameManager>.Instance.GameData.XMLquestsData[questName].Giver;
				availableCharacters[questGiver]++;
			}

			List<string> availableCharactersList = new List<string>();
			foreach (KeyValuePair<string, int> pair in availableCharacters)
			{
				if (pair.Value == 0)
				{
					availableCharactersList.Add(pair.Key);
				}
			}
			// No quest is offered when every character already has a quest open or on offer.
			if (availableCharactersList.Count == 0)
			{
				return false;
			}

			if (GetAvailableQuest(availableCharactersList, ref questChosed))
			{
				AddNewQuest(questChosed, map);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The bubble is hidden at once and then animated in. The camera pans to it unless the
	/// first-quest pause is active.
	/// </summary>
	private void AddNewQuest(string questChosed, MapScript map)
	{
		Singleton<GameManager>.Instance.Settings.User.AddNewQuest(questChosed);
		MapBubble newQuestBubble = CreateNewQuestBubble(questChosed, map);
		newQuestBubble.HideBubbleForce();
		newQuestBubble.ShowBubble();

		if (!map.FirstQuestPause)
		{
			Vector3 newBubblePos = newQuestBubble.transform.position;
			map.SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0, string.Empty, newBubblePos);
		}
	}

	/// <summary>
	/// Takes promoted quests in list order, removing the one it returns.
	/// </summary>
	private bool GetAvailableQuestFromPromotedQuests(ref string questChosed)
	{
		if (Singleton<GameManager>.Instance.Settings.User.PromotedQuests.Count > 0)
		{
			string futureQuestNameAvailable = Singleton<GameManager>.Instance.Settings.User.PromotedQuests[0];
			questChosed = futureQuestNameAvailable;
			Singleton<GameManager>.Instance.Settings.User.PromotedQuests.RemoveAt(0);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the first unlocked available quest, in list order, whose giver is in
	/// availableCharacters, and removes it from AvailableQuests.
	/// </summary>
	private bool GetAvailableQuest(List<string> availableCharacters, ref string questChosed)
	{
		for (int i = 0; i < Singleton<GameManager>.Instance.Settings.User.AvailableQuests.Count; i++)
		{
			if (!Singleton<GameManager>.Instance.Settings.User.AvailableQuests[i].Locked)
			{
				string testQuestName = Singleton<GameManager>.Instance.Settings.User.AvailableQuests[i].Id;
				string testQuestGiver = Singleton<GameManager>.Instance.GameData.XMLquestsData[testQuestName].Giver;
				for (int j = 0; j < availableCharacters.Count; j++)
				{
					if (availableCharacters[j] == testQuestGiver)
					{
						questChosed = testQuestName;
						Singleton<GameManager>.Instance.Settings.User.AvailableQuests.RemoveAt(i);
						return true;
					}
				}
			}
		}
		return false;
	}

	#endregion
}
