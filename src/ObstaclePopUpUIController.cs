/*
 * Shows a popup next to a board obstacle that names the item needed to clear it and offers a use
 * button. Awake subscribes to the static show and hide events. A show event stores the obstacle id
 * and converts the event's x and y through UiCorrect and LocalToFixed. Show then looks up the
 * obstacle's item, builds or reuses an icon and a label for it, and dims both and disables the
 * button when the player does not own the item. Pressing OK hides the popup and raises
 * OnObstacleItemUsedEvent with the item name and the obstacle id. Hiding only moves the popup to
 * UIConsts.START_POSITION. Show events and OK are both ignored while PowerUpsDock._tutor_8_state
 * is not zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;


public class ObstaclePopUpUIController : BasePopUpController
{
    /// <summary>
    /// Index into ObstaclesData; it is -1 after ReInit until a show event sets it.
    /// </summary>
    private int _obstacleId;
    private string _itemName;
    GameData.ItemType _itemType;
    private GameObject _iconItem;
    private GameObject _labelItem;
    private GameObject _buttonOk;

    /// <summary>
    /// The icon sits left of the popup centre, and the label sits right of and above it.
    /// </summary>
    private Vector3 _iconItemPos = new Vector3(-100, 0, 0);
    private Vector3 _iconLabelPos = new Vector3( 50, 30, 0);

    // Use this for initialization
    void Start()
    {
        ClickOutside = false;

        ReInit();
    }
    
    // Update is called once per frame
    void Update()
    {
        UpdateInput();
    }


    public void ButtonOkOnClick()
    {
        // The same tutorial check guards the show event, so the popup cannot open or act while
        // that state is set.
        if (PowerUpsDock._tutor_8_state != 0)
        {
            return;
        }

        Hide();
        EventData eventData = new EventData("OnObstacleItemUsedEvent");
        eventData.Data["itemName"] = _itemName;
        eventData.Data["obstacleId"] = _obstacleId;
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemUsedEvent(eventData);
    }

    // Public methods
    public override void Show(Vector3 pos)
    {

        // The item name drives three things: the inventory type, the atlas sprite name (name plus
        // ".png") and the localization key.
        _itemName = Singleton<GameManager>.Instance.Player.MatchBoardData.ObstaclesData[_obstacleId].Item;
        _itemType = GameData.GetInventoryItemFromString(_itemName);
        //iconItem
        addIconImage(_iconItemPos);
        //labelItem
        addIconLabel(_iconLabelPos);


        Image currentImg = _iconItem.GetComponent<Image>();
        Color currentColorImage = currentImg.color;

        Text currentText = HelperFunctions.GetChildGameObject(_buttonOk, "Label").GetComponent<Text>();
        Color currentColorText = currentText.color;

        // Color is a struct, so the copies are edited here and written back after the branch.
        // Owned items get full alpha and a clickable button; otherwise both are at half alpha and
        // the button is disabled.
        if (Singleton<GameManager>.Instance.Player.ObstacleItems.Contains(_itemType))
        {
            currentColorImage.a = 1.0f;
            currentColorText.a = 1.0f;
            _buttonOk.GetComponent<Button>().interactable = true;
        }
        else
        {
            currentColorImage.a = 0.5f;
            currentColorText.a = 0.5f;
            _buttonOk.GetComponent<Button>().interactable = false;
        }
        
        currentImg.color = currentColorImage;
        currentText.color = currentColorText;

        gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
    }

    /// <summary>
    /// Add icons label
    /// </summary>
    /// <param name="pos">Position</param>
    private void addIconLabel(Vector3 pos)
    {
        RectTransform rectTransform;
        Text label;
        // Created on the first Show and reused afterwards; later calls only reapply layout and
        // text.
        if (_labelItem == null)
        {
            _labelItem = new GameObject();
            _labelItem.name = "labrlItem";
            _labelItem.transform.parent = gameObject.transform;
            rectTransform = _labelItem.AddComponent<RectTransform>();
            label = _labelItem.AddComponent<Text>();
            label.font = (Font)Resources.Load("Fonts/MinionPro-Bold");
            label.fontSize = 26;
            label.alignment = TextAnchor.MiddleCenter;
            label.color = UIConsts.MATCH_POPUP_TEXT_COLOR;
        }
        else
        {
            rectTransform = _labelItem.GetComponent<RectTransform>();
            label = _labelItem.GetComponent<Text>();
        }
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		rectTransform.sizeDelta = new Vector2(200,70);
        rectTransform.anchoredPosition3D = pos;
        // The prefix and the localized item name are joined with no separator.
        label.text = Localer.GetText("ObstaclePopupRequiresText") + Localer.GetText(_itemName);
        label.transform.localScale = new Vector3(1, 1, 1);
        
    }

    /// <summary>
    /// Add icons image 
    /// </summary>
    /// <param name="pos">Position</param>
    private void addIconImage(Vector3 pos)
    {
        RectTransform rectTransform;
        Image img;
        if (_iconItem == null)
        {
            _iconItem = new GameObject();
            _iconItem.name = "iconItem";
            _iconItem.transform.parent = gameObject.transform;
            rectTransform = _iconItem.AddComponent<RectTransform>();
            img = _iconItem.AddComponent<Image>();
        }
        else
        {
            rectTransform = _iconItem.GetComponent<RectTransform>();
            img = _iconItem.GetComponent<Image>();
        }
        Sprite spriteForUse = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, _itemName + ".png");
        img.sprite = spriteForUse;

        rectTransform.anchoredPosition3D = new Vector3(0, 0, 0) ;
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        rectTransform.anchoredPosition3D = pos;
        img.SetNativeSize();
        // Setting transform.parent keeps the world transform and so alters the local scale; this
        // resets it to 1.
        img.transform.localScale = new Vector3(1, 1, 1);
    }
    public override void Hide()
    {
        // The popup is only moved away, so it stays active and Update keeps polling input.
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
    }

    // Callback handling
    private void OnShowObstaclePopupEvent(EventData e)
    {
        if (PowerUpsDock._tutor_8_state != 0)
        {
            return;
        }

        // The event must carry an int "obstacleId" and float "x" and "y"; the unboxing casts fail
        // for other types.
        _obstacleId = (int)e.Data["obstacleId"];
        Vector3 localPoint = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);

        localPoint = UiCorrect(localPoint);


        localPoint = LocalToFixed(localPoint);

        Show(localPoint);
    }

    private void OnHideObstaclePopupEvent(EventData e)
    {
        Hide();
    }

    #region implemented abstract members of BaseUIController
    public override void ReInit()
	{
        FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "ObstaclePopUpFon");

        base.ReInit();

        // The button starts disabled; Show enables it only when the player owns the item.
        _obstacleId = -1;
        _buttonOk = HelperFunctions.GetChildGameObject(gameObject, "ButtonOk");
        _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupUseButton");
        _buttonOk.GetComponent<Button>().interactable = false;
    }
    #endregion 

    // Callback subscription and cleanup
    void Awake()
    {
        // Handlers attached here are removed in OnDestroy, so the static events do not keep a
        // destroyed popup's handlers.
        EventManager.OnShowObstaclePopupEvent += OnShowObstaclePopupEvent;
        EventManager.OnHideObstaclePopupEvent += OnHideObstaclePopupEvent;
    }
    void OnDestroy()
    {
        EventManager.OnShowObstaclePopupEvent -= OnShowObstaclePopupEvent;
        EventManager.OnHideObstaclePopupEvent -= OnHideObstaclePopupEvent;
    }

    Vector3 LocalToFixed(Vector3 pos)
    {
        // Gives x - W/2 and H/2 - y for design size W by H, moving the origin to the centre and
        // flipping y; for example, with W = 1000 and H = 600, the point (700, 100) becomes (200,
        // 200).
        pos.x = (UIConsts.DESIGN_RESOLUTION.x / 2 - pos.x) * -1;
        pos.y = UIConsts.DESIGN_RESOLUTION.y / 2 - pos.y;
        return pos;
    }

}
