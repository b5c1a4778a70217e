/*
 * Builds and drives one artefact-collection row in the UI. InitSet creates one slot for each
 * required item plus a reward slot. Refill copies the user's item counts and completion flag onto
 * those slots. Show and Hide fade the row, and they also fade the name and slot text groups one by
 * one. When the set can be completed, CompleteAnimation plays staggered slot effects.
 * ShowCheckMark then marks the set done, grants the reward and flies a floating icon with a
 * caption toward a fixed point. InitSet must run before any other public method, and Start must
 * have loaded the caption prefab before a reward animation plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ArtefactSet : MonoBehaviour
{

	/// <summary>
	/// Layout in local units: a row of up to five required slots spans ALL_SLOTS_WIDTH, rows and
	/// stacked sets are SLOTS_DY apart, and the reward slot sits at REWARD_SLOT_X.
	/// </summary>
	private const float ALL_SLOTS_WIDTH = 620.0f;
	private const float SLOTS_DY = 150.0f;
	private const float REWARD_SLOT_X = 652f;

	private const int START_POS_X = -310;
	private const int START_POS_Y = 100;

	/// <summary>
	/// Seconds for a full 0-to-1 fade; Show and Hide scale it by the alpha distance still to cover.
	/// </summary>
	private const float SHOW_HIDE_SPEED = 0.2f;

	public GameObject ArtefactRequiredSlotPrefab;
	public GameObject ArtefactRewardSlotPrefab;

	public List<Image> SilhouetteImages;
	public List<Image> ItemImages;

	private ArtefactSetData _data;

	/// <summary>
	/// Read by position in Refill: 0 for gold, 1 for phoenix feather, 2 for gold key and 3 for slot
	/// token, so the list must keep that order and hold at least four sprites.
	/// </summary>
	public List<Sprite> RewardSprites;

	/// <summary>
	/// Index of the next slot that CreateEffect animates; CompleteAnimation resets it and each
	/// scheduled call advances it by one.
	/// </summary>
	private int _slotNumber;

	/// <summary>
	/// Caption prefab loaded in Start and instantiated by ShowCollectedAnimaion.
	/// </summary>
	private GameObject _itemNamePrefab;

	/// <summary>
	/// Icon sprites that addTreasureImage picks from the reward's icon name.
	/// </summary>
	public Sprite GoldBarReward;
	public Sprite OilCanReward;
	public Sprite PhoenifFeatherReward;
	public Sprite LanternReward;
	public Sprite GoldKeyReward;
	public Sprite SlotTokenReward;
	public Sprite TradeTicketReward;

	public CanvasGroup NameTextGroup;

	/// <summary>
	/// Slots and RequiredSlots get the same component for each required item, in the same order, so
	/// index i in either matches RequiredItems[i]. Refill and the effects use Slots; the visibility
	/// methods use RequiredSlots.
	/// </summary>
	public List<ArtifactsRequireddSlot> Slots { get; set; }

	private ArtifactsRewardSlot RewardSlot;

	private List<ArtifactsRequireddSlot> RequiredSlots;

	/// <summary>
	/// Call once before anything else. pageNumber 0 leaves the set visible and any other page
	/// deactivates it; onPageNumber picks its row on the page. Every required item type must be a
	/// key in both sprite dictionaries, or the lookup throws KeyNotFoundException.
	/// </summary>
	public void InitSet(int pageNumber, int onPageNumber, ArtefactSetData data, Dictionary<GameData.ItemType, Sprite> SilhouettesSprites, Dictionary<GameData.ItemType, Sprite> ItemsSprites)
	{
		RequiredSlots = new List<ArtifactsRequireddSlot>();

		_data = data;
		name = data.Id; 

		Slots = new List<ArtifactsRequireddSlot>();

		// Sets stack downward by SLOTS_DY: onPageNumber 0 sits at y 100, onPageNumber 2 at 100 -
		// 300 = -200.
		transform.localPosition = new Vector3(START_POS_X, START_POS_Y - onPageNumber * SLOTS_DY, -0.1f);

		// Cells share the row width. Ten items wrap into two rows of five, so the width is doubled
		// to keep each row full: 4 items give 155, 5 give 124, 10 give 62 * 2 = 124. An empty list
		// gives an infinite width but creates no slots.
		float cellWidth = ALL_SLOTS_WIDTH / _data.RequiredItems.Count;
		if (_data.RequiredItems.Count == 10)
			cellWidth *= 2;

		for (int i = 0; i < _data.RequiredItems.Count; i++)
		{
			Transform instance = (Instantiate(ArtefactRequiredSlotPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject).transform;
			instance.SetParent(transform, false);
			instance.SetAsLastSibling();

			// i % 5 picks the column and i / 5 the row, so item 7 lands in column 2 of row 1, at x
			// 2 * cellWidth and y -150.
			instance.localPosition = new Vector3( i % 5 * cellWidth, - (i / 5 ) * SLOTS_DY, -0.1f);

			ArtifactsRequireddSlot requiredItem = instance.GetComponent<ArtifactsRequireddSlot>();

			Slots.Add(requiredItem);

			Image SilhouetteImage = requiredItem.SilhouetteImage; 
			Image ItemImage = requiredItem.ItemImage;

			SilhouetteImage.sprite = SilhouettesSprites[_data.RequiredItems[i]];
			SilhouetteImage.SetNativeSize();

			ItemImage.sprite = ItemsSprites[_data.RequiredItems[i]];
			ItemImage.SetNativeSize();

			ArtifactsRequireddSlot ItemDecription = instance.GetComponent<ArtifactsRequireddSlot>();

			RequiredSlots.Add(ItemDecription);

			// The popup text id is the item type's enum name.
			ItemDecription.PopupTrigger.SetTextId(_data.RequiredItems[i].ToString());
		}

		Transform instance2 = (Instantiate(ArtefactRewardSlotPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject).transform;
		instance2.SetParent(transform, false);
		instance2.SetAsLastSibling();

		// Integer division places the reward slot: 10 items give (10 / 5) / 2 = 1 and y -75,
		// halfway between the two rows, while fewer than ten give 0 and y 0.
		instance2.localPosition = new Vector3(REWARD_SLOT_X,  - ((_data.RequiredItems.Count / 5) / 2)  * SLOTS_DY * 0.5f , -0.1f);
		RewardSlot = instance2.GetComponent<ArtifactsRewardSlot>();

		ReInit();

		// Sets off the first page are deactivated together with their name text and slots, which
		// Show or ShowForce later turn back on.
		if (pageNumber != 0)
		{
			gameObject.SetActive(false);;
			NameTextGroup.gameObject.SetActive(false);
			RewardSlot.gameObject.SetActive(false);

			for (int i = 0; i < RequiredSlots.Count; i++)
			{
				RequiredSlots[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Reparents the name text to the set's parent, keeping its world position and drawing it after
	/// its new siblings, then asks each slot to move its own text. Once moved, the name text no
	/// longer follows this object's active state or CanvasGroup alpha, which is why the show and
	/// hide methods set it separately.
	/// </summary>
	public void MoveTextName()
	{
		Transform movingTextTransform = NameTextGroup.transform;
		movingTextTransform.SetParent(transform.parent, true);
		movingTextTransform.SetAsLastSibling();

		RewardSlot.MoveText();

		for (int i = 0; i < RequiredSlots.Count; i++)
		{
			RequiredSlots[i].MoveText();
		}


	}

	/// <summary>
	/// Re-reads the user's item counts and this set's completion flag and updates every slot and
	/// the reward slot; it indexes Slots by RequiredItems position, so InitSet must have filled it.
	/// </summary>
	public void Refill()
	{
		for (int i = 0; i < _data.RequiredItems.Count; i++)
		{
			ArtifactsRequireddSlot itemDecription = Slots[i];

			Image ItemImage = itemDecription.ItemImage;
			Image CountBackImage = itemDecription.CountBackImage;
			Text CountText = itemDecription.CountText;

			int count = GameManager.Instance.Settings.User.GetArtefactItemsCount(_data.RequiredItems[i]);

			// The count badge appears only from two items up: a count of 1 shows the item with no
			// number, and a count of 3 shows "3".
			if (count < 2)
			{
				CountBackImage.color = new Color(1, 1, 1, 0);
				CountText.text = string.Empty;
			}
			else
			{
				CountBackImage.color = new Color(1, 1, 1, 1);
				CountText.text = count.ToString();
			}

			// With none owned, the item image turns transparent and the share button is hidden.
			if (count == 0)
			{
				ItemImage.color = new Color(1, 1, 1, 0);
				itemDecription.FBShareButton.gameObject.SetActive(false);
			}
			else
			{
				ItemImage.color = new Color(1, 1, 1, 1);
				itemDecription.FBShareButton.gameObject.SetActive(true);
			}
		}

		ArtifactsRewardSlot artifactsRewardSlot = RewardSlot.GetComponent<ArtifactsRewardSlot>();

		Text Text = artifactsRewardSlot.Text;
		Image RewardImage = artifactsRewardSlot.RewardImage;
		Image CheckmarkImage = artifactsRewardSlot.CheckmarkImage;

		// A completed set hides the reward image and text and shows the checkmark at full scale;
		// otherwise the checkmark is scaled to zero and the reward is described.
		if (GameManager.Instance.Settings.User.ArtefactSetsProgress[_data.Id])
		{
			RewardImage.color = new Color(1, 1, 1, 0);
			CheckmarkImage.transform.localScale = new Vector3(1, 1, 1);

			Text.text = string.Empty;
		}
		else
		{
			RewardImage.color = new Color(1f, 1f, 1f, 1f);
			CheckmarkImage.transform.localScale = new Vector3(0, 0, 0);

			string RewardInfo = _data.RewardInfo;
			Text.text = RewardInfo;

			GameData.RewardType RewardType = _data.Reward;
			Sprite sp = null;
			switch (RewardType)
			{
				case GameData.RewardType.RT_Gold:
					sp = RewardSprites[0];
					break;
				case GameData.RewardType.RT_CraftItem:
					// Craft-item RewardInfo is split on spaces into name and count. Only
					// PhoenixFeather and GoldKey get a sprite, and for them the text shows just
					// the count, which needs a second part or parts[1] throws. Any other name
					// leaves sp null and keeps the full RewardInfo as the text.
					string[] parts = RewardInfo.Split(' ');
					string itemName = parts[0];

					if (itemName == "PhoenixFeather")
					{
						Text.text = parts[1].ToString();
						sp = RewardSprites[1];
					}
					if (itemName == "GoldKey")
					{
						Text.text = parts[1].ToString();
						sp = RewardSprites[2];
					}
					break;
				case GameData.RewardType.RT_SlotTocken:
					sp = RewardSprites[3];
					break;
			}

			RewardImage.sprite = sp;
		}
	}

	/// <summary>
	/// Reactivates everything first so the fade can be seen. Cancelling earlier tweens stops a
	/// running Hide, whose completion would otherwise deactivate the set again.
	/// </summary>
	public void Show()
	{
		gameObject.SetActive(true);
		NameTextGroup.gameObject.SetActive(true);
		RewardSlot.gameObject.SetActive(true);
		for (int i = 0; i < RequiredSlots.Count; i++)
		{
			RequiredSlots[i].gameObject.SetActive(true);
		}

		gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
		LeanTween.cancel(gameObject);
		// The duration shrinks with the distance left: from alpha 0 the fade takes 0.2 s, and from
		// 0.75 it takes 0.2 * 0.25 = 0.05 s, so the fade speed stays the same.
		LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 1, SHOW_HIDE_SPEED * (1f - gameObject.GetComponent<CanvasGroup>().alpha)).setOnUpdate((float val) =>
			{
				gameObject.GetComponent<CanvasGroup>().alpha = val;
				NameTextGroup.alpha = val;

				RewardSlot.TextGroup.alpha = val;
				for (int i = 0; i < RequiredSlots.Count; i++)
				{
					RequiredSlots[i].TextGroup.alpha = val;
				}
			});
	}

	/// <summary>
	/// Makes the set invisible and unclickable at once but leaves every object active, unlike Hide.
	/// </summary>
	public void HideForce()
	{
		LeanTween.cancel(gameObject);
		gameObject.GetComponent<CanvasGroup>().alpha = 0;
		gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
		NameTextGroup.alpha = 0;

		RewardSlot.TextGroup.alpha = 0;
		for (int i = 0; i < RequiredSlots.Count; i++)
		{
			RequiredSlots[i].TextGroup.alpha = 0;
		}
	}

	/// <summary>
	/// Blocks input at once, fades over 0.2 * alpha seconds (0.1 s from alpha 0.5), and deactivates
	/// the set, its name text and its slots only when the fade completes.
	/// </summary>
	public void Hide()
	{
		gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 0, SHOW_HIDE_SPEED * (gameObject.GetComponent<CanvasGroup>().alpha)).setOnUpdate((float val) =>
			{
				gameObject.GetComponent<CanvasGroup>().alpha = val;
				NameTextGroup.alpha = val;

				RewardSlot.TextGroup.alpha = val;
				for (int i = 0; i < RequiredSlots.Count; i++)
				{
					RequiredSlots[i].TextGroup.alpha = val;
				}
			}).setOnComplete(()=>{
				gameObject.SetActive(false);
				NameTextGroup.gameObject.SetActive(false);
				RewardSlot.gameObject.SetActive(false);
				for (int i = 0; i < RequiredSlots.Count; i++)
				{
					RequiredSlots[i].gameObject.SetActive(false);
				}
			});
	}

	/// <summary>
	/// Instant counterpart of Show: it cancels any fade, activates everything and sets every alpha
	/// to 1.
	/// </summary>
	public void ShowForce()
	{
		LeanTween.cancel(gameObject);
		gameObject.SetActive(true);
		NameTextGroup.gameObject.SetActive(true);
		RewardSlot.gameObject.SetActive(true);

		gameObject.GetComponent<CanvasGroup>().alpha = 1;
		gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
		NameTextGroup.alpha = 1;
		RewardSlot.TextGroup.alpha = 1;
		for (int i = 0; i < RequiredSlots.Count; i++)
		{
			RequiredSlots[i].gameObject.SetActive(true);
		}
		for (int i = 0; i < RequiredSlots.Count; i++)
		{
			RequiredSlots[i].TextGroup.alpha = 1;
		}
	}


	/// <summary>
	/// Returns the raw set Id, not the localized title.
	/// </summary>
	public string GetArtifactSetName()
	{
		return _data.Id;
	}
		
	/// <summary>
	/// True only when the set is not yet marked complete and the user holds at least one of each
	/// required type. Counts are not consumed, so a type listed twice is satisfied by one owned
	/// item.
	/// </summary>
	public bool IsCanCompleteArtifactSet()
	{
		if (GameManager.Instance.Settings.User.ArtefactSetsProgress[_data.Id])
			return false;

		for (int i = 0; i < _data.RequiredItems.Count; i++)
		{
			int count = GameManager.Instance.Settings.User.GetArtefactItemsCount(_data.RequiredItems[i]);

			if (count <= 0)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Schedules one CreateEffect per slot at 0.25 s steps and ShowCheckMark 0.25 s after the last
	/// step. With 4 slots, the effects fire at 0, 0.25, 0.5 and 0.75 s and the checkmark at 1.25 s.
	/// </summary>
	public void CompleteAnimation()
	{
		float delay = Slots.Count * 0.25f + 0.25f;

		// Reset before scheduling, because each CreateEffect call works on Slots[_slotNumber] and
		// then advances it, so the calls visit the slots in order.
		_slotNumber = 0;
		for (int i = 0; i < Slots.Count; i++)
		{
			Invoke("CreateEffect", i * 0.25f);
		}

		Invoke("ShowCheckMark", delay);
	}

	private void CreateEffect()
	{
		// Loads the effect from Resources on every call and parents it to the current slot. It
		// becomes the first sibling, so it draws beneath the slot's other children, and it is
		// destroyed after 3.5 s.
		GameObject particle = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/artefacts_window/ArtefactCompleteEffect"));

		particle.transform.parent = Slots[_slotNumber].transform;
		particle.transform.localPosition = new Vector3(0,0, -0.1f);
		particle.transform.SetAsFirstSibling();

		UnityEngine.Object.Destroy(particle, 3.5f);

		Vector3 startScale = Slots[_slotNumber].transform.localScale;
		startScale.x *= 1.15f;
		startScale.y *= 1.15f;

		// Scales the slot to 115% and back in ping-pong, with a loop count of 2.
		LeanTween.scale(Slots[_slotNumber].gameObject, startScale,0.3f).setLoopPingPong().setLoopCount(2);

		_slotNumber++;
	}

	/// <summary>
	/// Fades the reward image and text out over 0.5 s, reveals the checkmark and grants the reward.
	/// It then replays the checkmark's MaskedParticles for 1 s without destroying them; the
	/// checkmark must carry that component.
	/// </summary>
	private void ShowCheckMark()
	{
		Text Text = RewardSlot.Text;
		Image RewardImage = RewardSlot.RewardImage;

		RewardImage.CrossFadeAlpha(0, 0.5f, false);
		Transform checkmark = RewardSlot.CheckmarkImage.transform;

		checkmark.localScale = new Vector3(1, 1, 1);

		Text.CrossFadeAlpha(0, 0.5f, false);

		AddRewardForSet();

		MaskedParticles mp = checkmark.GetComponent<MaskedParticles>();

		mp.DestroyOnComplete = false;
		mp.PlayTime = 1.0f;
		mp.Init();
		mp.Play();
	}

	/// <summary>
	/// Marks the set complete before granting, so from then on IsCanCompleteArtifactSet returns
	/// false and Refill shows the checkmark. itemsCount and iconName feed the floating caption; a
	/// reward type or item name that no branch matches grants nothing and leaves them at 1 and
	/// "---".
	/// </summary>
	private void AddRewardForSet()
	{
		GameManager.Instance.Settings.User.ArtefactSetsProgress[_data.Id] = true;

		int itemsCount = 1;
		string iconName = "---";

		switch (_data.Reward)
		{
			case GameData.RewardType.RT_Gold:
				{
					// RewardInfo must be a plain integer, or int.Parse throws FormatException.
					// Gold is credited only when the delayed call fires, while other rewards apply
					// at once.
					itemsCount = int.Parse(_data.RewardInfo);
					LeanTween.delayedCall(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + 2.5f,()=>
					{
						AddGoldBar(itemsCount);
					});

					iconName = "Gold";
				}
				break;
			case GameData.RewardType.RT_CraftItem:
				{
					// OilCan and Lantern always add one and ignore any count. PhoenixFeather and
					// GoldKey need a second integer part: "GoldKey 3" adds three keys.
					string[] parts = _data.RewardInfo.Split(' ');
					string itemName = parts[0];

					if (itemName == "OilCan")
					{
						GameManager.Instance.Settings.User.AddItem(GameData.ItemType.OilCan, 1);
						iconName = "OilCan";
					}
					else if (itemName == "PhoenixFeather")
					{
						itemsCount = int.Parse(parts[1]);
						GameManager.Instance.Settings.User.Feathers += itemsCount;
						iconName = "PhoenixFeather";
					}
					else if (itemName == "Lantern")
					{
						GameManager.Instance.Settings.User.Lantern++;
						iconName = "CI_Lantern";
					}
					else if (itemName == "GoldKey")
					{
						itemsCount = int.Parse(parts[1]);
						GameManager.Instance.Settings.User.AddItem(GameData.ItemType.gold_treasure_chest_key, itemsCount);
						iconName = "gold_treasure_chest_key";
					}
				}
				break;
			case GameData.RewardType.RT_SlotTocken:
				{
					itemsCount = int.Parse(_data.RewardInfo.ToString());
					GameManager.Instance.Settings.User.SlotTokens += itemsCount;
					iconName = "SlotToken";
				}
				break;
		}

		ShowCollectedAnimaion(itemsCount, iconName);
	}

	/// <summary>
	/// Credits the gold, then raises the gold-count-changed event through the event manager.
	/// </summary>
	private void AddGoldBar(int count)
	{
		GameManager.Instance.Settings.User.AddGold(count);
		EventData evt = new EventData("OnGoldCountChangedEvent");
		GameManager.Instance.EventManager.CallOnGoldCountChangedEvent(evt);
	}

	/// <summary>
	/// Builds a transparent FloatingIcon at the reward slot holding a localized caption and the
	/// reward sprite. It fades the icon in over 0.5 s and lifts it by MIN_ITEM_POSITION_TO_FLY
	/// before ContinueFly takes over.
	/// </summary>
	private void ShowCollectedAnimaion(int count, string iconName)
	{
		bool showName = true;
		GameObject item = new GameObject();
		item.name = "FloatingIcon";
		item.transform.parent = transform;
		RectTransform itemRect = item.AddComponent<RectTransform>();
		itemRect.pivot = new Vector2(0.5f, 0.5f);
		itemRect.anchorMin = new Vector2(0.5f, 0.5f);
		itemRect.anchorMax = new Vector2(0.5f, 0.5f);
		itemRect.sizeDelta = new Vector2(0, 0);
		Vector3 pos = RewardSlot.transform.localPosition;
		itemRect.anchoredPosition3D = pos;
		itemRect.transform.localScale = Vector3.one;

		CanvasGroup itemGroup = item.AddComponent<CanvasGroup>();
		itemGroup.alpha = 0;
		itemGroup.blocksRaycasts = false;

		GameObject itemName = Instantiate(_itemNamePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		itemName.transform.SetParent(item.transform, false);
		// Counts above one switch to the plural key: 5 gold shows "5 " followed by the
		// "Gold_plural" text, while a count of one shows the singular text with no number.
		string text = Localer.GetText(iconName);
		if (count > 1)
		{
			text = string.Format("{0} {1}", count, Localer.GetText(iconName + "_plural"));
		}
		itemName.transform.Find("Text").GetComponent<Text>().text = text;
		// The caption fades out after 2 s, which needs a CanvasGroup on the caption prefab's root.
		LeanTween.value(itemName, 1, 0, 0.5f).setDelay(2.0f).setOnUpdate((float val) =>
			{
				itemName.GetComponent<CanvasGroup>().alpha = val;;
			});
		GameObject iconTreasure = addTreasureImage(Vector3.zero, iconName);
		iconTreasure.transform.SetParent(item.transform, false);

		Vector3 destination = pos + new Vector3(0, Match3MainMenuWindowUIController.MIN_ITEM_POSITION_TO_FLY, 0);

		LeanTween.value(item, 0, 1, 0.5f).setOnUpdate((float val) =>
			{
				itemGroup.alpha = val;
			});

		if (showName == true)
		{
			// Passing iconName "Gold" makes ContinueFly use the gold target.
			LeanTween.moveLocalY(item, destination.y, Match3MainMenuWindowUIController.COLLECT_ANIMATION_TIME).setOnComplete(() =>
				{
					ContinueFly(item, iconName == "Gold");
				});
		}
		else
		{
			LeanTween.moveLocalY(item, item.transform.localPosition.y, Match3MainMenuWindowUIController.COLLECT_ANIMATION_TIME).setOnComplete(() =>
				{
					ContinueFly(item, iconName == "Gold");
				});
		}
	}

	/// <summary>
	/// Cancels the rise and fade-in tweens, then moves the icon in world space to a fixed target.
	/// Gold uses its own target x, and on the map scene both coordinates are multiplied by one
	/// constant. Fading and shrinking start after EFFECTS_FLY_OBSTACLE_TWEEN_TIME, and when the
	/// shrink ends the icon is detached and destroyed one second later.
	/// </summary>
	private void ContinueFly(GameObject item, bool isGold)
	{
		LeanTween.cancel(item);

		Vector3 targetPos = new Vector3(4.64f, 3.47f, 0);
		if (isGold == true)
		{
			targetPos = new Vector3(2.3f, 3.47f, 0);
		}
		if(GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP)
		{
			targetPos.x *= 1.62907f;
			targetPos.y *= 1.62907f;	
		}

		var cg = item.GetComponent<CanvasGroup>();
		LeanTween.value(item, item.transform.position, targetPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setEase(LeanTweenType.easeInOutCubic).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME).setOnUpdate((Vector3 val) =>
			{
				item.transform.position = val;
			});
		LeanTween.value(item, 1, 0, 0.5f).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnUpdate((float val) =>
			{
				cg.alpha = val;
			});
		LeanTween.scale(item, Vector3.zero, 0.55f).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnComplete(() =>
			{
				item.transform.SetParent(null);
				LeanTween.cancel(item);;
				Destroy(item, 1);
			});
	}
		
	/// <summary>
	/// Creates an unclickable Image child whose sprite follows iconName; an unmatched name such as
	/// "---" leaves the sprite empty. SetNativeSize runs after the sprite is chosen, so the icon
	/// takes the sprite's own size.
	/// </summary>
	private GameObject addTreasureImage(Vector3 pos, string iconName)
	{
		GameObject item = new GameObject();
		item.name = "_iconTreasure";
		CanvasGroup itemGroup = item.AddComponent<CanvasGroup>();
		itemGroup.blocksRaycasts = false;
		item.transform.parent = gameObject.transform;
		RectTransform itemRect = item.AddComponent<RectTransform>();
		Image itemImage = item.AddComponent<Image>();

		if (iconName == "Gold")
		{
			itemImage.sprite = GoldBarReward;
		}
		else if (iconName == "OilCan")
		{
			itemImage.sprite = OilCanReward;
		}
		else if (iconName == "PhoenixFeather")
		{
			itemImage.sprite = PhoenifFeatherReward;
		}
		else if (iconName == "CI_Lantern")
		{
			itemImage.sprite = LanternReward;
		}
		else if (iconName == "gold_treasure_chest_key")
		{
			itemImage.sprite = GoldKeyReward;
		}
		else if (iconName == "SlotToken")
		{
			itemImage.sprite = SlotTokenReward;
		}
		else if (iconName == "TradeTicket")
		{
			itemImage.sprite = TradeTicketReward;
		}
		itemRect.anchoredPosition3D = new Vector3(0, 0, 0);

		itemRect.pivot = new Vector2(0.5f, 0.5f);
		itemRect.anchorMin = new Vector2(0.5f, 0.5f);
		itemRect.anchorMax = new Vector2(0.5f, 0.5f);
		itemRect.sizeDelta = new Vector2(0, 0);
		itemRect.anchoredPosition3D = pos;
		itemImage.SetNativeSize();
		itemImage.transform.localScale = new Vector3(1, 1, 1);
		return item;
	}

	/// <summary>
	/// Loads the caption prefab that every reward animation instantiates.
	/// </summary>
	void Start()
	{
		_itemNamePrefab = Resources.Load("Prefabs/Match3/Board/Effects/CollectingItemCaption", typeof(GameObject)) as GameObject;

	}


	void Update()
	{
	}

	/// <summary>
	/// Uses the set Id as the localization key; the name group must carry a Text component.
	/// </summary>
	public void ReInit()
	{
		Text TitleText = NameTextGroup.gameObject.GetComponent<Text>();
		TitleText.text = Localer.GetText(_data.Id);
	}
}

/// <summary>
/// Serialized settings for one set. RewardInfo holds an integer for gold and slot-token rewards,
/// and "&lt;item&gt; [count]" for craft-item rewards, as ArtefactSet parses it.
/// </summary>
[Serializable] public class ArtefactSetData
{
	public int Priority;
	public string Id;

	public List<GameData.ItemType> RequiredItems = new List<GameData.ItemType>();

	public GameData.RewardType Reward;
	public string RewardInfo;
}

/// <summary>
/// Same fields as ArtefactSetData without Priority; ArtefactSet reads only ArtefactSetData.
/// </summary>
[Serializable] public class ArtifactSetData
{
	public string Id;

	public List<GameData.ItemType> RequiredItems = new List<GameData.ItemType>();

	public GameData.RewardType Reward;
	public string RewardInfo;
}
