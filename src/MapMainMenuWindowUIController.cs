/*
 * Drives the map scene's main-menu bar. On Start it records the bar's resting height and sets
 * which buttons are visible for the current scene. It then either shows the first-run intro, with
 * the bar pushed up out of view, or starts the map music. After that it schedules the final outro
 * or the badge window once those milestones are reached. Events subscribed in Awake slide the bar
 * back down, start the intro dialog and switch every child trigger on or off. The buttons raise
 * open-form events or change scene, and Update keeps the debug level-select button in step with
 * the cheat flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapMainMenuWindowUIController : BaseUIController 
{
	/// <summary>
	/// Intro prefab instance, created only when the user's horse type is -1.
	/// </summary>
	GameObject _intro;
	/// <summary>
	/// Resting local Y. SlideDown returns here, and SlideUp and SlideUpForce target 100 units above
	/// it.
	/// </summary>
	float _startPosY;
  /// <summary>
  /// Looked up in Awake, so OnActivate and OnDeactivate can use it before Start runs.
  /// </summary>
  GameObject _homeButton;
  /// <summary>
  /// Null from Awake until ReInit finds the button. Update skips it while it is null.
  /// </summary>
  GameObject _levelSelectButton;

	void Start()
  { 
		// Read before TryShowIntro can move the bar, so it holds the resting position.
		_startPosY = this.transform.localPosition.y;

    ReInit();

    gameObject.AddComponent<CanvasGroup>();
    TryShowIntro();
    TryShowOutro();
	}

  void TryShowIntro()
  {
    // A horse type of -1 brings up the intro. Any other value goes straight to map music, and only
    // if the music switch is set.
    if ( Singleton<GameManager>.Instance.Settings.User.HorseType == -1 )
    {
      _intro = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/UI/map_main_menu/intro" ) );
      _intro.transform.SetParent(this.transform.parent);
      _intro.transform.localPosition = new Vector3(0f, 0f, 0f);
      // As the last sibling under the same parent, the intro is drawn over this menu.
      _intro.transform.SetAsLastSibling();

      // The bar jumps up at once with no tween. A later OnShowUINeeded slides it back down.
      SlideUpForce();
    }
    else
    {
      if (Consts.SWITCH_MUSIC_IN_START)
      {
        MusicManager.PlayMapTrack();
      }
    }
  }

  void TryShowOutro()
  {
    // The outro is considered only until "final_king" is marked. The 200-badge window is
    // considered only after that, so one Start schedules at most one of them, half a second later.
    if (Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed( "final_king" ) == false)
    {
      if (Singleton<GameManager>.Instance.Settings.User.IsAllLevelsCompleted())
      {
        // Получаем корону, открывается окно с ней!
        Invoke("CallOutro", 0.5f);
      }
    }
    else if (Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed( "final_200" ) == false)
    {
      if (Singleton<GameManager>.Instance.Settings.User.IsAllBadgesCollected())
      {
        Invoke("CallFinal_200", 0.5f);
      }
    }
  }

  void CallOutro()
  {
    // Marked before the form opens, so later Starts no longer schedule the outro.
    Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("final_king");

    EventData eData = new EventData("OnOpenFormNeededEvent");
    eData.Data["form"] = UIConsts.FORM_ID.OUTRO;
    Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
  }

  void CallFinal_200() {
    EventData eData = new EventData("OnOpenFormNeededEvent");
    eData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
    eData.Data["type"] = "final_200";
    // The confirm window is told its type, "final_200", with an empty parameter.
    eData.Data["parameter"] = string.Empty;
    Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
  }


  /// <summary>
  /// A time of 0 means the default of 0.5 s, so SlideDown() takes 0.5 s and SlideDown(2) takes 2 s.
  /// Both use easeInOutQuad.
  /// </summary>
  public void SlideDown(float time = 0)
  {
    if ( time == 0 )
    {
      LeanTween.moveLocalY(this.gameObject, _startPosY, 0.5f).setEase(LeanTweenType.easeInOutQuad);
    }
    else
    {
      LeanTween.moveLocalY(this.gameObject, _startPosY, time).setEase(LeanTweenType.easeInOutQuad);
    }
    
  }

  /// <summary>
  /// A time of 0 means the default of 1.5 s, and the target is always _startPosY + 100.
  /// </summary>
  public void SlideUp(float time = 0f)
  {
    if ( time == 0f )
    {
      LeanTween.moveLocalY(this.gameObject, _startPosY + 100f, 1.5f).setEase(LeanTweenType.easeInOutQuad);
    }
    else
    {
      LeanTween.moveLocalY(this.gameObject, _startPosY + 100f, time).setEase(LeanTweenType.easeInOutQuad);
    }
    
  }

  /// <summary>
  /// Moves the bar instantly to 100 above the resting height, whatever its current position.
  /// </summary>
  public void SlideUpForce()
  {
    var vec = this.transform.localPosition;
    vec.y = _startPosY;
    vec.y += 100f;
    this.transform.localPosition = vec;
  }

  void OnIntroComplete(EventData e)
  {
    Camera.main.transform.GetComponent<MapScript>().DialogsViewer.ShowDialog("Intro_1");
  }

  void OnShowUINeeded(EventData e)
  {
    // Passes 0, so the slide takes the 0.5 s default.
    SlideDown(0f);
  }

  public void ButtonInventoryOnClick()
  {
    EventData eData = new EventData( "OnOpenFormNeededEvent" );
    eData.Data["form"] = UIConsts.FORM_ID.INVENTORY;
    Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);

    MapScript map = Camera.main.transform.GetComponent<MapScript>();
    // The map script on the main camera hides its pointer arrow at the inventory once the
    // inventory is opened.
    map.HideArrowAtInventory();
  }

  public void ButtonMenuOnClick()
  {
    EventData eData = new EventData( "OnOpenFormNeededEvent" );
    eData.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
    eData.Data["scene"] = "match3";
    Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
  }

  public void MapButtonHomeOnClick()
  {
    // Settings are saved before the scene change.
    Singleton<GameManager>.Instance.Settings.Save(true);
    Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
  }

  public override void Show()
  {
    this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
  }

  public override void Hide()
  {
    this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
  }

  protected override void OnDeactivate()
  {
    _homeButton.GetComponent<PopupTrigger>().SetActive(false);
  }

  protected override void OnActivate()
  {
    _homeButton.GetComponent<PopupTrigger>().SetActive(true);
  }

	/// <summary>
	/// Expects float "x" and "y" with a top-left origin and a string "itemName". The icon flies to
	/// the top-right corner of a centre-origin, y-up layout: for design size W×H, the point (W-50,
	/// 50) becomes (W/2-50, H/2-50).
	/// </summary>
	private void OnInvenoryItemCollectedEvent(EventData e)
  {
    // Переводим координаты предмета в локальные координаты данного лэйаута.
    Vector3 pos = localToFixed( new Vector3(
      (float)e.Data["x"],
      (float)e.Data["y"],
      0f ));

    Vector3 posNeeded = localToFixed( new Vector3(
      UIConsts.DESIGN_RESOLUTION.x - 50f,
      50f,
      0f ));

    GameObject treasureImage = this.addTreasureImage(pos, (string)e.Data["itemName"]);

    // After the delay, the icon's anchored position follows the tween. When the tween ends, the
    // icon is detached and destroyed.
    LeanTween.value(treasureImage, pos, posNeeded, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
    .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
    .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
    .setOnUpdate(delegate(Vector3 val) { 
      treasureImage.GetComponent<RectTransform>().anchoredPosition3D = val;
    }, null).setOnComplete(delegate() {
      treasureImage.transform.SetParent(null);
      GameObject.Destroy(treasureImage);
    });

    // Отправляем данные в инвентарь для добавления в слот.
    EventData evData = new EventData("OnNeedAddItemToBagEvent");
    // The bag gets delay plus flight time, the moment the icon arrives.
    evData.Data["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME;
    Singleton<GameManager>.Instance.EventManager.CallOnNeedAddItemToBagEvent(evData);
	}

	/// <summary>
	/// The sprite is itemName + ".png" from the items atlas. Centre anchors and pivot make
	/// anchoredPosition3D relative to the layout centre, the same space localToFixed produces.
	/// </summary>
	private GameObject addTreasureImage(Vector3 pos, string itemName)
  {
    // Добавляет иконку предмета в лэйаут в нужные координаты.

    GameObject iconTreasure = new GameObject();
    iconTreasure.name = "_iconTreasure";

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

  void RestartCLButtonOnClick()
  {
    EventData eData = new EventData( "OnQuickRestartLevelPressed" );
    Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(eData);
  }

  /// <summary>
  /// In the challenge scene, the menu button is shown and the home button hidden. In every other
  /// scene, the select and menu buttons are hidden and the home button is left as it is. In both
  /// cases the level-select button ends up hidden, and Update shows it again only while cheats are
  /// on.
  /// </summary>
  public override void ReInit()
  {
    base.ReInit();

    // Each name must be a direct child of this transform, otherwise .gameObject throws.
    GameObject selectButton = transform.Find("ButtonSelectLevel").gameObject;
    GameObject mapButtonHome = transform.Find("MapButtonHome").gameObject;
    GameObject buttonMenu = transform.Find("ButtonMenu").gameObject;

    if ( Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() != UIConsts.SCENE_ID.MATCH3_CHALLANGE )
    {
      selectButton.SetActive(false);
      buttonMenu.SetActive(false);
    }
    else
    {
      buttonMenu.SetActive(true);
      mapButtonHome.SetActive(false);
    }
    
    _levelSelectButton = selectButton;
    _levelSelectButton.SetActive(false);
  }

  public void ButtonSelectLevelOnClick()
  {
    Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
  }

  protected override void Awake()
  {
    base.Awake();

    _homeButton = transform.Find("MapButtonHome").gameObject;

    // These three handlers are removed in OnDestroy, so additions and removals must stay matched.
    EventManager.OnIntroCompleteEvent += OnIntroComplete;
    EventManager.OnShowUINeededEvent += OnShowUINeeded;
    EventManager.OnToggleMapUINeededEvent += OnToggleMapUINeeded;

    _levelSelectButton = null;
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    EventManager.OnIntroCompleteEvent -= OnIntroComplete;
    EventManager.OnShowUINeededEvent -= OnShowUINeeded;
    EventManager.OnToggleMapUINeededEvent -= OnToggleMapUINeeded;
  }

  private Vector3 localToFixed(Vector3 pos)
  {
    // Moves from a top-left, y-down origin to a centre, y-up one: x' = x - W/2 and y' = H/2 - y.
    // For example, (0, 0) becomes (-W/2, H/2).
    pos.x = ( UIConsts.DESIGN_RESOLUTION.x / 2f - pos.x) * -1;
    pos.y = UIConsts.DESIGN_RESOLUTION.y / 2f - pos.y;
    return pos;
  }

  /// <summary>
  /// Runs every frame, toggling the button only when its state differs from the cheat flag.
  /// </summary>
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

  private void OnToggleMapUINeeded(EventData e)
  {
    // "on" must be a boxed bool, or the unboxing throws.
    bool on = (bool)e.Data["on"];

    if ( on )
    {
      ActivateAll();
    }
    else
    {
      DeactivateAll();
    }
  }

  private void ActivateAll()
  {
    // Sets Active, sends "Enable" to this object and all its children, then re-enables the home
    // button's popup trigger. DeactivateAll mirrors this with "Disable".
    Active = true;

    BroadcastMessage("Enable");
    OnActivate();
  }

  private void DeactivateAll()
  {
    Active = false;

    BroadcastMessage("Disable");
    OnDeactivate();
  }
}
