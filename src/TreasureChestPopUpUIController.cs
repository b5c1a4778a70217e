/*
 * Shows a pop-up for a treasure chest on the match board and lets the player spend a matching key
 * on it. Awake subscribes to static show and hide events. The show handler reads the chest id and
 * coordinates from the event data, picks the gold key for a SMALL chest and the silver key
 * otherwise, and calls Show. Show reads the key count from the inventory, sets up the button, and
 * builds the icon and count label. A click hides the pop-up, then either reports the key as used
 * and flies a key sprite to the chest, or opens the shop's misc tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class TreasureChestPopUpUIController : BasePopUpController
{
    /// <summary>
    /// Index into the player's TreasureChestsData; ReInit sets it to -1 until a show event supplies
    /// one.
    /// </summary>
    private int _chestId;
    /// <summary>
    /// Read from the inventory in Show; TCButtonOkOnClick branches on it, so Show must have run
    /// before the button is clicked.
    /// </summary>
    private int _keysCount;
    private string _itemName;
    /// <summary>
    /// Either gold_treasure_chest_key or silver_treasure_chest_key, chosen from the chest type; it
    /// also selects the icon, the button behavior and the flight offsets.
    /// </summary>
    private GameData.ItemType _itemType;

    /// <summary>
    /// Offsets from the pop-up's center, since addIconImage and addIconLabel center the anchors:
    /// the icon sits 100 units left, the label 50 right and 28 up.
    /// </summary>
    private readonly Vector3 _iconItemPos = new Vector3(-100.0f, 0.0f, 0.0f);
    private readonly Vector3 _iconLabelPos = new Vector3(50.0f, 28.0f, 0.0f);    

    /// <summary>
    /// Created on the first Show and reused after that, so each pop-up holds one icon and one
    /// label.
    /// </summary>
    private GameObject _iconItem;
    private GameObject _labelItem;
    private GameObject _buttonOk;

    /// <summary>
    /// Chest position in top-left-origin coordinates from the show event; flayTreasure converts it
    /// with LocalToFixed when the key flies.
    /// </summary>
    private Vector3 _finalPos;
    /// <summary>
    /// When true, the flying key is turned 180 degrees about Y and its horizontal offset from the
    /// chest is negated.
    /// </summary>
    private bool _flipped;

	#region UNITY_FUNCTIONS
    private void Start()
    {        
        MouseOutside = true;
        ReInit();
    }

    private void Update()
    {
        // Delegates per-frame input handling to the inherited UpdateInput.
        UpdateInput();

    }

    public void TCButtonOkOnClick()
    {
        // Hide only repositions the pop-up, so _keysCount, _itemType and _chestId still hold the
        // values from the last show for the steps below.
        Hide();
        // With zero keys the click opens the shop instead; for a silver key Show disables the
        // button at zero keys, so only the gold case reaches the else branch by clicking.
        if(_keysCount > 0)
        {
            // Key use is reported before the flight animation starts, with the chest id and key
            // type stored as ints in the event data.
            EventData uEvent = new EventData("OnChestKeyUsedEvent");
            uEvent.Data["chestId"] = _chestId;
            uEvent.Data["itemType"] = (int)_itemType;           
            GameManager.Instance.EventManager.CallOnChestKeyUsedEvent(uEvent);
            flayTreasure();
        }
        else
        {
            EventData uEvent = new EventData("OnOpenFormNeededEvent");
            uEvent.Data["tab"] = "misc";
            uEvent.Data["form"] = UIConsts.FORM_ID.SHOP;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(uEvent);
        }
    }
    /// <summary>
    /// pos is already in centered coordinates (see OnShowTreasureChestPopupEvent). For gold the
    /// button stays enabled even at zero keys but shows the key image and another label, so a click
    /// leads to the shop. For silver the button is disabled and its label drawn at half alpha
    /// instead.
    /// </summary>
    public override void Show(Vector3 pos)
    {        
        Text tButtonLabel = HelperFunctions.GetChildGameObject(_buttonOk, "Label").GetComponent<Text>();
        // Color is a struct, so the alpha is changed on this copy and then written back to
        // tButtonLabel.color.
        Color tButtonlabelColor = tButtonLabel.color;
        if (_itemType == GameData.ItemType.gold_treasure_chest_key)
        {
            _buttonOk.GetComponent<Button>().interactable = true;
            tButtonlabelColor.a = 1f;
            tButtonLabel.color = tButtonlabelColor;
            // A missing inventory entry and a stored count of 0 are handled the same way: both
            // take the no-key branch.
            if (GameManager.Instance.Player.InventoryItems.ContainsKey(_itemType) && GameManager.Instance.Player.InventoryItems[_itemType] > 0)
            {                
                _keysCount = GameManager.Instance.Player.InventoryItems[_itemType];
                _buttonOk.transform.Find("KeyImage").GetComponent<CanvasGroup>().alpha = 0;
                _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupUseButton");                
            }
            else
            {
                _keysCount = 0;                
                _buttonOk.transform.Find("KeyImage").GetComponent<CanvasGroup>().alpha = 1;
                _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupKeyButton");                
            }
        }
        else
        {
            _buttonOk.transform.Find("KeyImage").GetComponent<CanvasGroup>().alpha = 0;
            _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupUseButton");
            if (GameManager.Instance.Player.InventoryItems.ContainsKey(_itemType) && GameManager.Instance.Player.InventoryItems[_itemType] > 0)
            {
                _keysCount = GameManager.Instance.Player.InventoryItems[_itemType];
                _buttonOk.GetComponent<Button>().interactable = true;
                tButtonlabelColor.a = 1f;
            }
            else
            {
                _keysCount = 0;
                _buttonOk.GetComponent<Button>().interactable = false;
                tButtonlabelColor.a = 0.5f;
            }
            tButtonLabel.color = tButtonlabelColor;
        }

        // Icon and label are refreshed from the current _itemName and _keysCount before the pop-up
        // is moved onto the screen.
        addIconImage(_iconItemPos);
        addIconLabel(_iconLabelPos);
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
    }

    /// <summary>
    /// The label is created once with its font, size, alignment and color; later calls only
    /// reposition it and replace its text.
    /// </summary>
    private void addIconLabel(Vector3 pos)
    {
        RectTransform tRectTransform;
        Text tLabel;
        if (_labelItem == null)
        {
            _labelItem = new GameObject();
            _labelItem.name = "labrlItem";
            _labelItem.transform.parent = gameObject.transform;
            tRectTransform = _labelItem.AddComponent<RectTransform>();
            tLabel = _labelItem.AddComponent<Text>();
            tLabel.font = (Font)Resources.Load("Fonts/MinionPro-Bold");
            tLabel.fontSize = 26;
            tLabel.alignment = TextAnchor.MiddleCenter;
            tLabel.color = UIConsts.MATCH_POPUP_TEXT_COLOR;
        }
        else
        {
            tRectTransform = _labelItem.GetComponent<RectTransform>();
            tLabel = _labelItem.GetComponent<Text>();
        }

        // Center anchors and pivot make pos an offset from the pop-up's center; the 200 by 50 box
        // holds the centered text.
        tRectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        tRectTransform.pivot = new Vector2(0.5f, 0.5f);
        tRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        tRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        tRectTransform.sizeDelta = new Vector2(200.0f, 50.0f);
        tRectTransform.anchoredPosition3D = pos;

        // Localized text for the key "popup_" + _itemName, a space, then the count; with 3 keys
        // the text ends in " 3".
        tLabel.text = Localer.GetText("popup_" + _itemName) + " " + _keysCount.ToString();
        tLabel.transform.localScale = new Vector3(1f, 1f, 1f);
        
    }

    private void addIconImage(Vector3 pos)
    {
        RectTransform tRectTransform;
        Image tImage;
        if (_iconItem == null)
        {
            _iconItem = new GameObject();
            _iconItem.name = "iconItem";
            _iconItem.transform.parent = gameObject.transform;
            tRectTransform = _iconItem.AddComponent<RectTransform>();
            tImage = _iconItem.AddComponent<Image>();
        }
        else
        {
            tRectTransform = _iconItem.GetComponent<RectTransform>();
            tImage = _iconItem.GetComponent<Image>();
        }
        // make at image icon
        Sprite tItemIcon = GameManager.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, _itemName + ".png");
        tImage.sprite = tItemIcon;

        // move  it  to  designed position 
        tRectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        tRectTransform.pivot = new Vector2(0.5f, 0.5f);
        tRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        tRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        // Size starts at zero, and SetNativeSize then sets the image to its sprite's own pixel
        // size.
        tRectTransform.sizeDelta = new Vector2(0.0f, 0.0f);
        tRectTransform.anchoredPosition3D = pos;
        tImage.SetNativeSize();
        tImage.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    public override void Hide()
    {
        // Moves the pop-up to START_POSITION, (0, 768, 0), one design height above center; nothing
        // is deactivated or reset.
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
    }

    private void OnShowTreasureChestPopupEvent(EventData e)
    {
        // Expects chestId as int, x, y, finalX and finalY as float, and flipped as bool in e.Data;
        // the casts unbox, so a value stored as another type throws.
        _chestId = (int)e.Data["chestId"];
        TreasureChestType tChestType = GameManager.Instance.Player.MatchBoardData.TreasureChestsData[_chestId].Type;
        _itemType = (tChestType == TreasureChestType.SMALL) ? GameData.ItemType.gold_treasure_chest_key : GameData.ItemType.silver_treasure_chest_key;
        _itemName = GameData.GetStringFromInventoryItem(_itemType);
        _finalPos = new Vector3((float)e.Data["finalX"], (float)e.Data["finalY"], 0.0f);
        _flipped = (bool)e.Data["flipped"];
        Vector3 tPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0.0f);

        // The coordinates go through the inherited UiCorrect, then LocalToFixed turns them from a
        // top-left, y-down origin into the center-origin, y-up space that Show uses.
        tPos = UiCorrect(tPos);
        tPos = LocalToFixed(tPos);
        Show(tPos);
    }

    private void OnHideTreasureChestPopupEvent(EventData e)
    {
        Hide();
    }

    public override void ReInit()
    {
        // The background child is looked up before base.ReInit runs; Show also needs a child named
        // TCButtonOk.
        FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "TreasureChestPopUpFon");
        base.ReInit();
        _chestId = -1;
        _buttonOk = HelperFunctions.GetChildGameObject(gameObject, "TCButtonOk");
    }

    /// <summary>
    /// Flies a key from near the top-right corner to the chest: design point (974, 50) becomes
    /// (462, 334) through LocalToFixed. The end point is offset from the chest by (49, -21) for
    /// gold or (44, -26) for silver, with x negated when _flipped.
    /// </summary>
    private void flayTreasure()
    {
        Vector3 iFrom = LocalToFixed(new Vector3(UIConsts.DESIGN_RESOLUTION.x - 50.0f, 50.0f, 0.0f));
        Vector3 iTo = LocalToFixed(_finalPos);

        GameObject tCurrentTreasureImage = addTreasureImage(iFrom);
        float x = (_itemType == GameData.ItemType.silver_treasure_chest_key) ? 44.0f : 49.0f;
        float y = (_itemType == GameData.ItemType.silver_treasure_chest_key) ? -26.0f : -21.0f;
        if (_flipped)
        {
            iTo += new Vector3(-x, y, 0.0f);
            tCurrentTreasureImage.transform.Rotate(new Vector3(0.0f, 1.0f, 0.0f), 180.0f);
        }
        else
        {
            iTo += new Vector3(x, y, 0.0f);
        }

        // Tween runs for EFFECTS_FLY_OBSTACLE_TWEEN_TIME (0.9 s) after a delay of 0, writing each
        // value to the image's anchored position. On completion the Animator is rebound so the
        // rotation state plays from its start, and the image is destroyed 3 seconds later.
        LeanTween.value(tCurrentTreasureImage, iFrom, iTo, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                    .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
                    .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                    .setOnUpdate((Vector3 val) =>
                 {
                     tCurrentTreasureImage.GetComponent<RectTransform>().anchoredPosition3D = val;
                 })
                    .setOnComplete(() =>
                 {
                     tCurrentTreasureImage.GetComponent<Animator>().Rebind();
                     if (_itemType == GameData.ItemType.gold_treasure_chest_key)
                     {
                         tCurrentTreasureImage.GetComponent<Animator>().Play("GoldKeyRotation");
                     }
                     else
                     {
                         tCurrentTreasureImage.GetComponent<Animator>().Play("SilverKeyRotation");
                     }
                     Destroy(tCurrentTreasureImage, 3.0f);
                 });


        // Sent at once rather than on completion, carrying the flight's total time, 0 + 0.9 = 0.9
        // s.
        EventData addItemToBagEventData = new EventData("OnNeedAddItemToBagEvent");
        addItemToBagEventData.Data["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME + UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME;
        GameManager.Instance.EventManager.CallOnNeedAddItemToBagEvent(addItemToBagEventData);
    }

    private GameObject addTreasureImage(Vector3 pos)
    {
        // Parented to the pop-up's parent rather than the pop-up, so the key does not move when
        // Hide shifts the pop-up off screen.
        GameObject tCurrentTreasureImage = (GameObject)Instantiate(Resources.Load("Prefabs/Match3/ObstaclesAnims/keyRotation"));
        tCurrentTreasureImage.name = "_iconTreasure";
        tCurrentTreasureImage.transform.parent = gameObject.transform.parent.transform;
        RectTransform tRectTransform = tCurrentTreasureImage.AddComponent<RectTransform>();
        Image tImage = tCurrentTreasureImage.AddComponent<Image>();

        Sprite tItemIcon;
        if (_itemType == GameData.ItemType.gold_treasure_chest_key)
        {
            tItemIcon = Resources.Load<Sprite>("art/match3/obstacles_animations/TC_Gold_Key");
        }
        else
        {
            tItemIcon = Resources.Load<Sprite>("art/match3/obstacles_animations/TC_Silver_Key");
        }
        tImage.sprite = tItemIcon;

        tRectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        tRectTransform.pivot = new Vector2(0.5f, 0.5f);
        tRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        tRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        tRectTransform.sizeDelta = new Vector2(0.0f, 0.0f);
        tRectTransform.anchoredPosition3D = pos;
        tImage.SetNativeSize();
        tImage.transform.localScale = new Vector3(1f, 1f, 1f);
        return tCurrentTreasureImage;
    }    
	#endregion

	#region EVENT_MANAGER_FUNCTIONS
    private void Awake()
    {
        // The events are static, so OnDestroy removes the same handlers to stop them being called
        // on a destroyed pop-up.
        EventManager.OnShowTreasureChestPopupEvent += OnShowTreasureChestPopupEvent;
        EventManager.OnHideTreasureChestPopupEvent += OnHideTreasureChestPopupEvent;
    }
    
    void OnDestroy()
    {
        EventManager.OnShowTreasureChestPopupEvent -= OnShowTreasureChestPopupEvent;
        EventManager.OnHideTreasureChestPopupEvent -= OnHideTreasureChestPopupEvent;       
    }

    /// <summary>
    /// For the 1024 by 768 design resolution, x becomes x - 512 and y becomes 384 - y; for example
    /// (974, 50) maps to (462, 334).
    /// </summary>
    private Vector3 LocalToFixed(Vector3 pos)
    {
        pos.x = (UIConsts.DESIGN_RESOLUTION.x / 2.0f - pos.x) * -1.0f;
        pos.y = (UIConsts.DESIGN_RESOLUTION.y / 2.0f - pos.y);
        return pos;
    }

	#endregion
}
