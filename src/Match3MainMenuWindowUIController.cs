/*
 * Runs the match-3 scene's header menu and the pickup effects drawn over it. ReInit, called from
 * Start, finds the gold dock, writes the localized level number and adds a cursor controller child
 * and the level start animation. It also hides the debug level-select button, which Update shows
 * only while cheats are on. Events subscribed in Awake drive the effects: a fading caption with a
 * sunburst for a collected item, and icons that fly to the gold dock or to the top-right corner,
 * then shrink, fade and are destroyed. When the first copy of an artifact lands, its type is
 * queued and TryCallArtifactCollectedWindow polls every 0.1 s until it can open one artifact
 * window per queued type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Match3MainMenuWindowUIController : BaseUIController 
{
  /// <summary>
  /// Length of the floating-caption move, and the point at which its group is destroyed. It is
  /// public static and can be changed at runtime.
  /// </summary>
  public static float COLLECT_ANIMATION_TIME = 2f;
  /// <summary>
  /// Local units the floating group rises when the event asks it to move up.
  /// </summary>
  public static float MIN_ITEM_POSITION_TO_FLY = 70f;
  
  GameObject _sunburstPrefab;
  GameObject _itemNamePrefab;
  GameObject _levelSelectButton;
  /// <summary>
  /// Destination for flying gold bars, found in ReInit.
  /// </summary>
  GameObject _goldDock;
  /// <summary>
  /// Artifact types waiting for their window. Filled in CollectItem's completion callback and
  /// cleared once the windows are opened.
  /// </summary>
  List<GameData.ItemType> _artifactsCollected;

  void Start()
	{ 
	  // ReInit runs before the list and prefabs exist. The collect handlers need the list and both
	  // prefabs, which are ready only after Start.
	  ReInit();
	  _artifactsCollected = new List<GameData.ItemType>();
    // Both prefabs are loaded once here and instantiated again for each event.
    _sunburstPrefab = Resources.Load("Prefabs/Effects/Sunburst/SunburstMatch3", typeof(GameObject)) as GameObject;
    _itemNamePrefab = Resources.Load("Prefabs/Match3/Board/Effects/CollectingItemCaption", typeof(GameObject)) as GameObject;

    if (Consts.SWITCH_MUSIC_IN_START)
    {
      MusicManager.PlayMatch3Tracks();
    }
  }

  void Update()
  {
    if (MatchCheats.IsCheatEnabled)
    {
      if (_levelSelectButton != null && !_levelSelectButton.activeSelf)
      {
        _levelSelectButton.SetActive(true);
      }
    }
    if (!MatchCheats.IsCheatEnabled)
    {
      if (_levelSelectButton != null && _levelSelectButton.activeSelf)
      {
        _levelSelectButton.SetActive(false);
      }
    }
  }
  
  public void ButtonInventoryOnClick()
  {      
    // Opens the inventory through GameFlow directly rather than through an open-form event.
    Singleton<GameManager>.Instance.GameFlow.ShowFormFromID(UIConsts.FORM_ID.INVENTORY);
  }

	public void ButtonMenuOnClick()
	{
    EventData eData = new EventData( "OnOpenFormNeededEvent" );
    eData.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
    eData.Data["scene"] = "match3";
    Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
  }
  
  public void ButtonSelectLevelOnClick()
  {
    Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
  }

  public override void Show()
  {
    this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
  }

  public override void Hide()
  {    
    this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
  }
	
  /// <summary>
  /// Expects float "x" and "y", bool "moveup", int "count" and an ItemType "item". The group fades
  /// in over 0.5 s and lives 2 s. Its sunburst grows over 1 s, and at 1.5 s the sunburst and
  /// caption fade out over 0.5 s, ending as the group is destroyed.
  /// </summary>
  private void OnItemCollectedShowAnimaion(EventData e)
	{
    // В каждом событии пересоздаем объект. Потому что формат события, текущей позиции и цвета не совпадает.

    // Координаты предмета.
    Vector3 startPos = new Vector3(
      (float)e.Data["x"],
      (float)e.Data["y"],
      0f);
      
    // Поднимать ли игрушку вверх?
    bool moveup = (bool)e.Data["moveup"];
      
    // Количество предметов на заселени
    int count = (int)e.Data["count"];

    // Переводим координаты объекта в локальные координаты лэйаута.
    startPos = TransformPositionFromScreenToLocalUI(startPos);
      
    // Перевод тайпа предмета в строку.
    GameData.ItemType itemType = (GameData.ItemType)e.Data["item"];
    // The item's string name serves as both the localization key and the atlas sprite name.
    string itemName = GameData.GetStringFromInventoryItem(itemType);
    
    // Создаем новый объект, содержащий в себе иконку, надпись и звездную вспышку.
    // Устанавливаем уникальное имя.
    GameObject itemGroup = new GameObject();
    itemGroup.name = "FloatingIcon_" + itemName;
   
    // Вставляем этот объект в данный лэйаут.
    itemGroup.transform.parent = this.gameObject.transform;

    // Добавляем RectTransform к новому объекту.
    RectTransform rectT = itemGroup.AddComponent<RectTransform>();

    // Centre anchors and pivot make anchoredPosition3D relative to the layout centre, matching the
    // converted startPos.
    rectT.pivot = new Vector2(0.5f, 0.5f);
    rectT.anchorMin = new Vector2(0.5f, 0.5f);
    rectT.anchorMax = new Vector2(0.5f, 0.5f);
    rectT.sizeDelta = new Vector2(0f, 0f);
    rectT.anchoredPosition3D = startPos;

    itemGroup.transform.localScale = Vector3.one;

    // Прячем этот объект до полного формирования.
    CanvasGroup itemGroupShowHider = itemGroup.AddComponent<CanvasGroup>();
    // Invisible and not receiving raycasts until the fade-in tween raises alpha.
    itemGroupShowHider.alpha = 0f;
    itemGroupShowHider.blocksRaycasts = false;

    // Добавляем к ним объект звездной вспышки.
    GameObject sunburst = UnityEngine.Object.Instantiate(_sunburstPrefab, Vector3.zero, Quaternion.identity) as GameObject;
    // Parented without keeping world position, so the prefab's local values apply inside the
    // group.
    sunburst.transform.SetParent(itemGroup.transform, false);
    // Starts at zero scale so the following tween grows it to full size.
    sunburst.transform.localScale = Vector3.zero;
    
    LeanTween.scale(sunburst, Vector3.one, 1f);
    LeanTween.value(sunburst, 1f, 0f, 0.5f).setDelay(1.5f)
      .setOnUpdate(delegate(float val){
        // The sunburst prefab must carry a CanvasGroup for this fade to work.
        sunburst.GetComponent<CanvasGroup>().alpha = val;
      });
    LeanTween.scale(sunburst, Vector3.zero, 0.5f).setDelay(1.5f);

    // И надпись.
    GameObject itemName_Caption = UnityEngine.Object.Instantiate(_itemNamePrefab, Vector3.zero, Quaternion.identity) as GameObject;
    itemName_Caption.transform.SetParent(itemGroup.transform, false);
    string text = Localer.GetText(itemName);
    // A count above 1 switches to the "_plural" key prefixed with the number: a count of 3 gives
    // "3 " plus the plural text.
    if (count > 1)
    {
      text = Localer.GetText( itemName + "_plural" );
      text = string.Format("{0} {1}", count, text);
    }
    // The caption prefab needs a child named "Text" with a Text component.
    itemName_Caption.transform.Find("Text").GetComponent<Text>().text = text;
    LeanTween.value(itemName_Caption, 1f, 0f, 0.5f).setDelay(1.5f)
      .setOnUpdate(delegate(float val){
        itemName_Caption.GetComponent<CanvasGroup>().alpha = val;
      });

    // И непосредственно иконка.
    GameObject icon = AddTreasureImage(Vector3.zero, itemName);
    // Created at zero, then parented without keeping world position, so it sits at the group's
    // centre.
    icon.transform.SetParent(itemGroup.transform, false);

    if ( GameData.IsItemArtefact(itemType) )
    {
      // Artifacts are drawn at 70% size.
      icon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
    }
    
    Vector3 stopPos = startPos;
    // For example, a startPos Y of 100 gives a stopPos Y of 170.
    stopPos += new Vector3(0.0f, MIN_ITEM_POSITION_TO_FLY, 0.0f);     
    
    LeanTween.value(itemGroup, 0f, 1f, 0.5f)
      .setOnUpdate(delegate(float val)
      {
        itemGroupShowHider.alpha = val;
      });
    if (moveup)
    {
      LeanTween.moveLocalY(itemGroup, stopPos.y, Match3MainMenuWindowUIController.COLLECT_ANIMATION_TIME)
      .setDestroyOnComplete(true);
    }
    else
    {
      // The tween targets its own current Y, so nothing moves. It still runs for 2 s and destroys
      // the group at the end.
      LeanTween.moveLocalY(itemGroup, itemGroup.transform.localPosition.y, Match3MainMenuWindowUIController.COLLECT_ANIMATION_TIME)
      .setDestroyOnComplete(true);
    }
	}

  /// <summary>
  /// Flips Y, subtracts this layout's local position, then shifts by half the design size. With the
  /// layout at the origin, screen (0, 0) becomes (-W/2, H/2). Unlike localToFixed, this takes the
  /// layout's own offset into account.
  /// </summary>
  private Vector3 TransformPositionFromScreenToLocalUI(Vector3 startPos)
  {
    // Или же положение нулевой точки в верхнем левом углу.
    startPos.y *= -1f;

    // Нужно перевести координаты в следующий формат: фиксированное по высоте разрешение с положительной на вверх Y осью.
    // Для этого, нужно вычесть положение данного контейнера.
    startPos -= this.transform.localPosition;
    // Сдвигаем положение центра монитора вправо.
    startPos.x -= UIConsts.DESIGN_RESOLUTION.x / 2;
    // Сдвигаем положение центра монитора вверх.
    startPos.y += UIConsts.DESIGN_RESOLUTION.y / 2;
    return startPos;
  }

  void OnGoldBarCollectedEvent(EventData e)
  {
    // The icon flies to the gold dock's local position in this layout.
    Vector3 pos = _goldDock.transform.localPosition;

    CollectItem(e, pos);
  }

  void OnInvenoryItemCollectedEvent(EventData e)
  {
    // For design size W×H, this gives (W/2-50, H/2-50), the top-right corner.
    Vector3 pos = localToFixed( new Vector3(
      UIConsts.DESIGN_RESOLUTION.x - 50,
      50f,
      0f ));

    CollectItem(e, pos);
  }

  /// <summary>
  /// Expects float "x" and "y" with a top-left origin and a string "itemName". After the delay, the
  /// icon flies to stopPos over the tween time. The fade and shrink start the tween time after this
  /// call and last 0.5 s, then the icon is destroyed.
  /// </summary>
  void CollectItem(EventData e, Vector3 stopPos)
  {
    // Переводим координаты объекта в локальные координаты данного лэйаута.
    Vector3 pos = localToFixed( new Vector3(
      (float)e.Data["x"],
      (float)e.Data["y"],
      0f ));

    string itemName = (string)e.Data["itemName"];

    GameObject currentTreasureImage = AddTreasureImage(pos, itemName);
    Image iconImage = currentTreasureImage.GetComponent<Image>();
    // Computed once and captured by the completion callback.
    bool isArtifact = GameData.IsItemArtefact(itemName);
    if ( isArtifact )
    {
      iconImage.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
    }

    LeanTween.value(currentTreasureImage, pos, stopPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
    .setEase(LeanTweenType.easeInOutCubic)
    .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
    .setOnUpdate(delegate(Vector3 val) {
      currentTreasureImage.GetComponent<RectTransform>().anchoredPosition3D = val;
    }, null);

    LeanTween.value(currentTreasureImage, 1f, 0f, 0.5f)
    .setDelay( UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME )
    .setOnUpdate(delegate(float val) {
      Color imageColor = iconImage.color;
      imageColor.a = val;
      iconImage.color = imageColor;
    });

    LeanTween.scale( currentTreasureImage, Vector3.zero, 0.5f)
    .setDelay( UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME )
    .setOnComplete(delegate() {
      currentTreasureImage.transform.SetParent(null);
      GameObject.Destroy(currentTreasureImage);

      if (isArtifact)
      {
        // itemName must exactly match an ItemType member name, or Enum.Parse throws.
        GameData.ItemType type = (GameData.ItemType)System.Enum.Parse(typeof(GameData.ItemType), itemName);
        // Only the first copy gets a window: the type is not already queued and the saved count is
        // 1. A second copy, with a count of 2, just clears the flying flag.
        if (!_artifactsCollected.Contains(type) && Singleton<GameManager>.Instance.Settings.User.GetArtifactsCount(type) == 1)
        {
          _artifactsCollected.Add(type);
          TryCallArtifactCollectedWindow();
        }
        else
        {
          Singleton<GameManager>.Instance.Player.MatchBoardData.FlyingItemToInventory = false;
        }
      }
    });

    // Отправляем данные в инвентарь для добавления в слот.
    EventData evData = new EventData("OnNeedAddItemToBagEvent");
    // Matches the end of the shrink: the tween time plus 0.5 s.
    evData.Data["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + 0.5f;
    Singleton<GameManager>.Instance.EventManager.CallOnNeedAddItemToBagEvent(evData);
  }

  /// <summary>
  /// An empty queue just clears the flying flag. If no window is open, or the open one is an
  /// artifact window, one open-form event per queued type is raised, then the queue and flag are
  /// cleared. Otherwise it retries in 0.1 s via Invoke by method name, which must keep matching
  /// this method.
  /// </summary>
  void TryCallArtifactCollectedWindow()
  {
    if ( _artifactsCollected.Count == 0 ) 
    {
      Singleton<GameManager>.Instance.Player.MatchBoardData.FlyingItemToInventory = false;
      return;
    }

    if ( Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() == false || 
         GameFlow.CurrentActiveWindowId == UIConsts.FORM_ID.ARTIFACT_COLLECTED )
    {
      for (int i = 0; i < _artifactsCollected.Count; i++)
      {
        EventData eData = new EventData("OnOpenFormNeededEvent");
        eData.Data["form"] = UIConsts.FORM_ID.ARTIFACT_COLLECTED;
        eData.Data["artifact"] = _artifactsCollected[i];
        
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
      }
      _artifactsCollected.Clear();

      Singleton<GameManager>.Instance.Player.MatchBoardData.FlyingItemToInventory = false;
    }
    else
    {
      Invoke("TryCallArtifactCollectedWindow", 0.1f);
    }
  }
  
  

  private GameObject AddTreasureImage(Vector3 pos, string itemName)
  {
    // Добавляет иконку предмета в лэйаут в нужные координаты.

    GameObject iconTreasure = new GameObject();
    iconTreasure.name = "_iconTreasure";

    CanvasGroup canvasGroup = iconTreasure.AddComponent<CanvasGroup>();
    // With raycasts off, the flying icon does not catch clicks meant for the board or menu.
    canvasGroup.blocksRaycasts = false;
    
    iconTreasure.transform.parent = this.gameObject.transform;

    RectTransform rectT = iconTreasure.AddComponent<RectTransform>();
    Image image = iconTreasure.AddComponent<Image>();

    Sprite sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, itemName + ".png");
    image.sprite = sprite;
    rectT.anchoredPosition3D = new Vector3(0f, 0f, 0f);
    rectT.pivot = new Vector2(0.5f, 0.5f);
    rectT.anchorMin = new Vector2(0.5f, 0.5f);
    rectT.anchorMax = new Vector2(0.5f, 0.5f);
    rectT.sizeDelta = new Vector2(0f, 0f);
    rectT.anchoredPosition3D = pos;
    // Sized to the sprite's own pixel size after sizeDelta was zeroed.
    image.SetNativeSize();
    image.transform.localScale = new Vector3(1f, 1f, 1f);

    return iconTreasure;
  }

  public override void ReInit()
  {
    base.ReInit();

    // GoldDock must be a direct child, because Find with a plain name looks only one level down.
    _goldDock = transform.Find("GoldDock").gameObject;

    // Ищем объект хедера, содержащий информацию о номере текущего уровня.
    GameObject levelNumberFlag = HelperFunctions.GetChildGameObject(this.gameObject, "LevelNameFlag");
    GameObject flagText = HelperFunctions.GetChildGameObject(levelNumberFlag, "Text");
    UnityEngine.UI.Text levelNameFlagText = flagText.GetComponent<UnityEngine.UI.Text>();
    // Shows the localized "level" text followed by the current number, for example "{level text}
    // 12".
    levelNameFlagText.text = string.Format("{0} {1}", Localer.GetText("level"), Singleton<GameManager>.Instance.Player.CurrentLevelNumber);

    GameObject stubWindow = new GameObject();
    stubWindow.name = typeof(CursorController).Name;
    // Each ReInit call adds another child carrying a CursorController.
    stubWindow.AddComponent<CursorController>();

    stubWindow.transform.SetParent(this.gameObject.transform, false);

    GameObject startLevelAnim = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/UI/match_3_main_menu/StartLevelAnim", 
        this.gameObject, true);
    // As the last sibling, the start animation draws over the other menu children.
    startLevelAnim.transform.SetAsLastSibling();
    startLevelAnim.transform.localScale = Vector3.one;
    _levelSelectButton = HelperFunctions.GetChildGameObject(this.gameObject, "ButtonSelectLevel");
    _levelSelectButton.SetActive(false);
  }

  protected override void Awake()
  {
    base.Awake();

    // Для перемещения разнообразных иконок по экрану. В том числе и "золотых".
    EventManager.OnGoldBarCollectedEvent += OnGoldBarCollectedEvent;
    EventManager.OnInvenoryItemCollectedEvent += OnInvenoryItemCollectedEvent;
    EventManager.OnItemCollectedShowAnimaion += OnItemCollectedShowAnimaion;

    // Null until ReInit looks the button up, so Update leaves it alone before then.
    _levelSelectButton = null;
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    EventManager.OnGoldBarCollectedEvent -= OnGoldBarCollectedEvent;
    EventManager.OnInvenoryItemCollectedEvent -= OnInvenoryItemCollectedEvent;
    EventManager.OnItemCollectedShowAnimaion -= OnItemCollectedShowAnimaion;
  }

  protected override void OnDeactivate()
  {
    // PowerUpsDock and ScoreDock must be direct children carrying those components.
    transform.Find("PowerUpsDock").GetComponent<PowerUpsDock>().DeactivateTriggers();
    transform.Find("ScoreDock").GetComponent<ScoreDock>().DeactivateTriggers();
  }

  protected override void OnActivate()
  {
    transform.Find("PowerUpsDock").GetComponent<PowerUpsDock>().ActivateTriggers();
    transform.Find("ScoreDock").GetComponent<ScoreDock>().ActivateTriggers();
  }

  private Vector3 localToFixed(Vector3 pos)
  {
    pos.x = ( UIConsts.DESIGN_RESOLUTION.x / 2f - pos.x) * -1;
    pos.y = UIConsts.DESIGN_RESOLUTION.y / 2f - pos.y;
    return pos;
  }

  public void DisableMenu()
  {
    // Sends "Disable" to this object and all its children, and leaves Active unchanged. EnableMenu
    // mirrors this with "Enable".
    BroadcastMessage("Disable");
    OnDeactivate();
  }

  public void EnableMenu()
  {
    BroadcastMessage("Enable");
    OnActivate();
  }
}
