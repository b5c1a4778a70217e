/*
 * Drives one shop slot. InitItemSlot binds the slot to a ShopItemType, reads that item's price and
 * amount from GameManager's shop data, fills the slot's icons and texts, and picks which reward a
 * purchase grants. UpdateAmounts checks whether the player can pay, colours short resource figures
 * red and enables or disables the buy button. On the map and main menu it reads the user's saved
 * resources; in any other scene it reads the match board's collected resources, the same split
 * ButtonBuyOnClick uses when it deducts. InitItemSlot must run before the other public methods,
 * because it caches the child transforms and the button they use.
 */
using System;
using System.Collections.Generic;
using static GameData;
using UnityEngine;
using UnityEngine.UI;

public class ItemSlotUIController : MonoBehaviour
{
    /// <summary>
    /// Set by InitItemSlot. Its enum name also forms the keys for the sprite lookups and the
    /// localization lookups.
    /// </summary>
    private ShopItemType _shopItemType;

    /// <summary>
    /// Stays at None when the item type falls in none of InitItemSlot's ranges. ButtonBuyOnClick
    /// then grants nothing but still raises the gold event.
    /// </summary>
    private ShopRewardType _rewardType;

    /// <summary>
    /// The amount and costs below are copied from shop data by InitItemSlot and spent or granted by
    /// ButtonBuyOnClick. UpdateAmounts rereads shop data instead of using these copies.
    /// </summary>
    private int _rewardAmount;

    private float _rewardCost;

    private int _woodCost;

    private int _stoneCost;

    /// <summary>
    /// Parallel lists: the item type's name is matched against IconsNames, and the sprite at the
    /// same index in AmountIcons or DescrIcons is used. Both sprite lists therefore need at least
    /// as many entries as IconsNames.
    /// </summary>
    public List<string> IconsNames;

    public List<Sprite> AmountIcons;

    public List<Sprite> DescrIcons;

    private UIButton _button;

    private GameObject _bestDeal;

    private Transform _amountImage;

    private Transform _amountText;

    private void Start()
    {
    }

    public ShopItemType GetItemType()
    {
        return _shopItemType;
    }

    /// <summary>
    /// Binds the slot to an item type and fills it from shop data. It ends with UpdateAmounts and
    /// ReInit, which rely on the fields cached here.
    /// </summary>
    public void InitItemSlot(ShopItemType shopItemType)
    {
        _amountImage = base.transform.Find("AmountImage");
        _amountText = _amountImage.Find("AmountText");
        GameObject childGameObject = HelperFunctions.GetChildGameObject(base.gameObject, "ButtonBuy");
        _button = childGameObject.GetComponent<UIButton>();
        _bestDeal = HelperFunctions.GetChildGameObject(base.gameObject, "BestDeal");
        _shopItemType = shopItemType;
        // The reward kind is chosen by ranges over the enum's declared order, so reordering
        // ShopItemType members changes what a type grants. For example, any type from SmallPack
        // through BigPack grants tokens.
        if (_shopItemType >= ShopItemType.CommonChestKey && _shopItemType <= ShopItemType.EpicChest)
        {
            _rewardType = ShopRewardType.Gold;
        }
        else if (_shopItemType >= ShopItemType.Two && _shopItemType <= ShopItemType.Five)
        {
            _rewardType = ShopRewardType.Pheather;
        }
        else if (_shopItemType == ShopItemType.GoldChestKey)
        {
            _rewardType = ShopRewardType.Key;
        }
        else if (_shopItemType >= ShopItemType.SmallPack && _shopItemType <= ShopItemType.BigPack)
        {
            _rewardType = ShopRewardType.Token;
        }
        else if (_shopItemType >= ShopItemType.Star && _shopItemType <= ShopItemType.StarPack)
        {
            _rewardType = ShopRewardType.Ticket;
        }
        ShopItemData shopItemData = Singleton<GameManager>.Instance.GameData.XMLshopItemsData[_shopItemType];
        _rewardAmount = shopItemData.Amount;
        _rewardCost = shopItemData.Cost;
        _stoneCost = shopItemData.Stone;
        _woodCost = shopItemData.Wood;
        // The badge stays visible only for items flagged BestDeal in shop data.
        if (!shopItemData.BestDeal)
        {
            _bestDeal.SetActive(false);
        }
        // Sprites are looked up by the enum name string. An unmatched name leaves the Image with a
        // null sprite.
        _amountImage.GetComponent<Image>().sprite = GetAmountSprite(_shopItemType.ToString());
        base.transform.Find("DescriptionImage").GetComponent<Image>().sprite = GetDescrSprite(_shopItemType.ToString());
        base.transform.Find("DescriptionImage").GetComponent<Image>().SetNativeSize();
        // Replaced with an "x"-prefixed label by UpdateAmounts at the end of this method.
        _amountText.GetComponent<Text>().text = shopItemData.Amount.ToString();
        // Items with CostType "$" are priced in stone and wood: the gold price and its text are
        // hidden and the resource figures are shown. Other items show the gold Cost and hide both
        // resource icons and texts.
        if (shopItemData.CostType == "$")
        {
            base.transform.Find("CostText").gameObject.SetActive(value: false);
            Text stoneText = base.transform.Find("StoneText").GetComponent<Text>();
            stoneText.text = shopItemData.Stone.ToString();
            Text woodText = base.transform.Find("WoodText").GetComponent<Text>();
            woodText.text = shopItemData.Wood.ToString();
            base.transform.Find("GoldBarPrice").gameObject.SetActive(value: false);
        }
        else
        {
            base.transform.Find("CostText").GetComponent<Text>().text = shopItemData.Cost.ToString();
            base.transform.Find("StoneIcon").gameObject.SetActive(value: false);
            base.transform.Find("WoodIcon").gameObject.SetActive(value: false);
            base.transform.Find("WoodText").gameObject.SetActive(value: false);
            base.transform.Find("StoneText").gameObject.SetActive(value: false);
            // A gold price below 10 moves GoldBarPrice 10 units right. For example, Cost 5 moves
            // it from its prefab x to x + 10.
            if (shopItemData.Cost < 10f)
            {
                Vector3 localPosition = base.transform.Find("GoldBarPrice").localPosition;
                localPosition.x += 10f;
                base.transform.Find("GoldBarPrice").localPosition = localPosition;
            }
        }
        UpdateAmounts();
        ReInit();
    }

    /// <summary>
    /// Re-evaluates affordability against current balances and repositions the amount badge. It can
    /// be called again whenever balances change, but only after InitItemSlot.
    /// </summary>
    public void UpdateAmounts()
    {
        ShopItemData shopItemData = Singleton<GameManager>.Instance.GameData.XMLshopItemsData[_shopItemType];
        Text amountLabel = _amountText.GetComponent<Text>();
        amountLabel.text = "x" + shopItemData.Amount;
        if (shopItemData.CostType == "$")
        {
            bool canAfford = true;
            // This scene check must stay in step with ButtonBuyOnClick, which deducts from the
            // same source.
            if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP || Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAINMENU)
            {
                if (shopItemData.Stone > Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone])
                {
                    canAfford = false;
                    base.transform.Find("StoneText").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    // Dark grey restores the normal text colour after an earlier red warning.
                    base.transform.Find("StoneText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f, 1f);
                }
                if (shopItemData.Wood > Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood])
                {
                    canAfford = false;
                    base.transform.Find("WoodText").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    base.transform.Find("WoodText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f, 1f);
                }
            }
            else
            {
                if (shopItemData.Stone > Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Stone])
                {
                    canAfford = false;
                    base.transform.Find("StoneText").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    base.transform.Find("StoneText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f, 1f);
                }
                if (shopItemData.Wood > Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Wood])
                {
                    canAfford = false;
                    base.transform.Find("WoodText").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    base.transform.Find("WoodText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f, 1f);
                }
            }
            // If either resource falls short, the button is disabled. Each resource text is still
            // coloured on its own.
            if (!canAfford)
            {
                DisableButton();
            }
            else
            {
                EnableButton();
            }
        }
        else if (shopItemData.Cost > Singleton<GameManager>.Instance.Settings.User.GetGoldCount())
        {
            DisableButton();
        }
        else
        {
            EnableButton();
        }
        // The badge moves further left as the label grows. The label is "x" plus the amount, so
        // Amount 50 gives "x50", length 3, x = -35; five or more characters give -50.
        Vector3 localPosition = _amountImage.localPosition;
        if (amountLabel.text.Length == 1)
        {
            localPosition.x = -20f;
        }
        else if (amountLabel.text.Length == 2)
        {
            localPosition.x = -25f;
        }
        else if (amountLabel.text.Length == 3)
        {
            localPosition.x = -35f;
        }
        else if (amountLabel.text.Length == 4)
        {
            localPosition.x = -40f;
        }
        else
        {
            localPosition.x = -50f;
        }
        _amountImage.localPosition = localPosition;
    }

    /// <summary>
    /// Greys out and blocks the buy button and turns CostText red. EnableButton reverses all three.
    /// </summary>
    private void DisableButton()
    {
        _button.Disable();
        CanvasGroup canvasGroup = _button.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0.5f;
        canvasGroup.interactable = false;
        base.transform.Find("CostText").GetComponent<Text>().color = Color.red;
    }

    private void EnableButton()
    {
        _button.Enable();
        CanvasGroup canvasGroup = _button.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        base.transform.Find("CostText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f, 1f);
    }

    /// <summary>
    /// Linear search that returns the first matching index's sprite, or null when no name matches.
    /// </summary>
    private Sprite GetAmountSprite(string str)
    {
        for (int i = 0; i < IconsNames.Count; i++)
        {
            if (IconsNames[i] == str)
            {
                return AmountIcons[i];
            }
        }
        return null;
    }

    private Sprite GetDescrSprite(string str)
    {
        for (int i = 0; i < IconsNames.Count; i++)
        {
            if (IconsNames[i] == str)
            {
                return DescrIcons[i];
            }
        }
        return null;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Applies the purchase for the cached reward type: Gold rewards are paid in stone and wood,
    /// and every other reward is paid in gold.
    /// </summary>
    public void ButtonBuyOnClick()
    {
        MusicManager.playSound("buy_item_from_shop");
        Debug.Log("Buy_Item " + _rewardType.ToString() + "    " + _rewardAmount + "    " + _rewardCost);
        if (_rewardType == ShopRewardType.Gold)
        {
            // On the map and main menu, the user's saved resources are spent.
            if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP || Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAINMENU)
            {
                Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone] -= _stoneCost;
                Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood] -= _woodCost;
                // The events carry the new totals, not the amounts spent. Type 2 goes with stone
                // and type 1 with wood.
                EventData stoneEvent = new EventData("OnResourceCollectedEvent");
                stoneEvent.Data["type"] = 2;
                stoneEvent.Data["amount"] = (int)Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone];
                Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(stoneEvent);
                EventData woodEvent = new EventData("OnResourceCollectedEvent");
                woodEvent.Data["type"] = 1;
                woodEvent.Data["amount"] = (int)Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood];
                Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(woodEvent);
                // Quest states are refreshed after the resource change only on the map.
                if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP)
                {
                    Camera.main.transform.GetComponent<MapScript>().SetMapValue(MapValueType.MVT_UpdateQuestStates, 0, 0f, string.Empty, default(Vector2));
                }
            }
            else
            {
                // In a match, both the collected and the start resources drop by the same cost.
                Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Stone] -= _stoneCost;
                Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Wood] -= _woodCost;
                Singleton<GameManager>.Instance.Player.MatchBoardData.StartResources[ResourceType.Stone] -= _stoneCost;
                Singleton<GameManager>.Instance.Player.MatchBoardData.StartResources[ResourceType.Wood] -= _woodCost;
                EventData stoneEvent = new EventData("OnResourceCollectedEvent");
                stoneEvent.Data["type"] = 2;
                stoneEvent.Data["amount"] = (int)Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Stone];
                Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(stoneEvent);
                EventData woodEvent = new EventData("OnResourceCollectedEvent");
                woodEvent.Data["type"] = 1;
                woodEvent.Data["amount"] = (int)Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Wood];
                Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(woodEvent);
            }
            CollectRewardAnim(ShopRewardType.Gold);
            // Gold is credited after the fly animation starts. No gold-changed event is raised on
            // this path.
            Singleton<GameManager>.Instance.Settings.User.AddGold(_rewardAmount);
        }
        else
        {
            if (_rewardType == ShopRewardType.Pheather)
            {
                CollectRewardAnim(ShopRewardType.Pheather);
                // The int cast truncates a fractional cost toward zero, e.g. 4.9 removes 4 gold.
                Singleton<GameManager>.Instance.Settings.User.RemoveGold((int)_rewardCost);
                Singleton<GameManager>.Instance.Settings.User.Feathers += _rewardAmount;
            }
            else if (_rewardType == ShopRewardType.Key)
            {
                CollectRewardAnim(ShopRewardType.Key);
                Singleton<GameManager>.Instance.Settings.User.RemoveGold((int)_rewardCost);
                Singleton<GameManager>.Instance.Settings.User.AddItem(ItemType.gold_treasure_chest_key, _rewardAmount);
            }
            else if (_rewardType == ShopRewardType.Token)
            {
                CollectRewardAnim(ShopRewardType.Token);
                Singleton<GameManager>.Instance.Settings.User.RemoveGold((int)_rewardCost);
                Singleton<GameManager>.Instance.Settings.User.SlotTokens += _rewardAmount;
            }
            else if (_rewardType == ShopRewardType.Ticket)
            {
                CollectRewardAnim(ShopRewardType.Ticket);
                Singleton<GameManager>.Instance.Settings.User.RemoveGold((int)_rewardCost);
                Singleton<GameManager>.Instance.Settings.User.TradeTickets += _rewardAmount;
            }
            // Raised once for any non-Gold reward after the balance has changed.
            EventData goldEvent = new EventData("OnGoldCountChangedEvent");
            Singleton<GameManager>.Instance.EventManager.CallOnGoldCountChangedEvent(goldEvent);
        }
    }

    /// <summary>
    /// Flies a copy of the description icon from the slot to a fixed point and tells listeners how
    /// long the flight takes.
    /// </summary>
    private void CollectRewardAnim(ShopRewardType atype)
    {
        Vector3 position = base.transform.position;
        Vector3 stopPosition = new Vector3(1024f, 768f, 0f);
        GameObject currentTreasureImage = addRewardImage(position, atype.ToString());
        // The tween starts after the delay. On completion, the copy is unparented and destroyed.
        LeanTween.value(currentTreasureImage, position, stopPosition, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate(delegate(Vector3 val)
            {
                currentTreasureImage.transform.localPosition = val;
            })
            .setOnComplete((Action)delegate
            {
                currentTreasureImage.transform.SetParent(null);
                UnityEngine.Object.Destroy(currentTreasureImage);
            });
        EventData data = new EventData("OnNeedAddItemToBagEvent");
        // The sum of delay and tween time is the moment the icon reaches the stop point.
        data.Data["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME;
        Singleton<GameManager>.Instance.EventManager.CallOnNeedAddItemToBagEvent(data);
    }

    /// <summary>
    /// Creates a new UI image from the slot's description sprite. It is parented four levels above
    /// the slot and set as last sibling, so it draws above the other children there.
    /// </summary>
    private GameObject addRewardImage(Vector3 pos, string itemName)
    {
        GameObject iconObject = new GameObject();
        iconObject.name = "_iconTreasure";
        iconObject.transform.parent = base.gameObject.transform.parent.parent.parent.parent;
        Image image = iconObject.AddComponent<Image>();
        image.sprite = base.transform.Find("DescriptionImage").GetComponent<Image>().sprite;
        image.SetNativeSize();
        image.transform.localScale = new Vector3(1f, 1f, 1f);
        iconObject.transform.SetAsLastSibling();
        return iconObject;
    }

    public void Show()
    {
        base.gameObject.SetActive(value: true);
    }

    public void Hide()
    {
        base.gameObject.SetActive(value: false);
    }

    /// <summary>
    /// Localization keys are built from the enum name. For example, SmallPack reads
    /// "ShopItemNameSmallPack" and "ShopItemDescrSmallPack".
    /// </summary>
    public void ReInit()
    {
        _button.Label = Localer.GetText("buy");
        base.transform.Find("NameText").GetComponent<Text>().text = Localer.GetText("ShopItemName" + _shopItemType);
        base.transform.Find("DescriptionText").GetComponent<Text>().text = Localer.GetText("ShopItemDescr" + _shopItemType);
        _bestDeal.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("BestDeal");
    }

    /// <summary>
    /// None is the default value, which _rewardType keeps when no range in InitItemSlot matches.
    /// </summary>
    private enum ShopRewardType
    {
        None,
        Gold,
        Pheather,
        Key,
        Token,
        Ticket
    }
}
