/*
 * Scene component that owns the match board for one level. It loads the current level's map, sets
 * the board up with strategies for the level type, feeds it mouse input and per-frame updates, and
 * rebuilds it on quick restart. Awake creates the first board and subscribes to static
 * EventManager events, which OnDestroy removes again. Start requests the map with OnMapLoaded as
 * callback. OnMapLoaded sets the board up, and 0.1 s later SetMapInitialized lets Update start
 * driving it. A quick restart clears _mapInitialized, disposes the board and repeats the same load
 * path with _reloaded set.
 */
using UnityEngine;
using X_UniTMX;
using UnityEngine.EventSystems;

public class MatchManager : MonoBehaviour 
{
    public MapLoader  Map;	
	public GameObject BoardGameObject;
	public Camera	  Camera;

	/// <summary>
	/// The board is replaced whole on quick restart. Every handler here goes through this field, so
	/// each one reaches the current board.
	/// </summary>
	MatchBoard		  _gameBoard;
	/// <summary>
	/// Whether the pointer was over UI on the previous frame; Update compares it with the current
	/// state to send enter and leave values only when the state changes.
	/// </summary>
	bool  			  _prevOnUI;
	/// <summary>
	/// Seconds since the last accepted mouse-up, advanced only on frames when the pointer is off
	/// UI. A value of -1, set after a double click, stops the counting until the next release.
	/// </summary>
	float 			  _lastMouseUpEventTimer;
	Vector2			  _lastMouseUpPosition;
    /// <summary>
    /// Gates Update: false while a map is loading or the board is being rebuilt.
    /// </summary>
    bool   			  _mapInitialized;
	private GUIStyle  _debugStyle;

    /// <summary>
    /// Set by quick restart and passed to BackgroundStrategy and StartEndSequenceStrategy when the
    /// next map loads; it stays true for any later loads by this component.
    /// </summary>
    bool _reloaded;
    /// <summary>
    /// Holds a realtimeSinceStartup timestamp from Start, which OnMapLoaded turns into elapsed load
    /// seconds by subtraction.
    /// </summary>
    float  _loadTimer;
    
	void Awake() 
	{
        _loadTimer = 0.0f;
		_debugStyle = new GUIStyle();
	    _debugStyle.normal.textColor = Color.white;
		_mapInitialized=false;
		_gameBoard = new MatchBoard();
		
		_prevOnUI = false;
        _reloaded = false;

        // Static events keep a reference to this component until OnDestroy removes the same
        // handlers.
        EventManager.OnQuickRestartLevelPressed += OnQuickRestartLevelPressed;
        EventManager.OnFinishLevelButtonPressed += OnFinishLevelButtonPressed;
        EventManager.OnEventFromResurrectWindowEvent += OnEventFromResurrectWindowEvent;
        EventManager.OnNeedSaveLevelEvent += OnNeedSaveLevelEvent;

        EventManager.Tutor8HintEvent += ShowTutor8Hint;

        // Cheats are switched on automatically in the editor; in other builds the flag keeps its
        // existing value.
        MatchCheats.InputCheatcode = string.Empty;
        if (Application.isEditor)
            MatchCheats.IsCheatEnabled = true;

    }

    void OnDestroy()
    {
        EventManager.OnQuickRestartLevelPressed -= OnQuickRestartLevelPressed;
        EventManager.OnFinishLevelButtonPressed -= OnFinishLevelButtonPressed;
        EventManager.OnEventFromResurrectWindowEvent -= OnEventFromResurrectWindowEvent;
        EventManager.OnNeedSaveLevelEvent -= OnNeedSaveLevelEvent;

        EventManager.Tutor8HintEvent -= ShowTutor8Hint;

        _gameBoard.UnInit();
        _gameBoard = null;
    }

    private void OnEventFromResurrectWindowEvent(EventData e)
    {
        // The event must carry a string under "command"; command values other than the two below
        // are ignored.
        string commandString = (string)e.Data["command"];

        if (commandString == ("resurrect"))
        {
            // Resurrecting returns the board to normal play and clears any pause.
            _gameBoard.BoardState = GameBoardState.GBS_Normal;
            _gameBoard.PauseType = BoardPauseType.BPT_None;
        }
        else if (commandString == ("exitorretry_resurrect"))
        {
            // Leaving or retrying after the resurrect offer zeroes this run's badge counters and
            // star points.
            _gameBoard.MatchBoardData.BadgeStatistic.Badge = false;
            _gameBoard.MatchBoardData.BadgeStatistic.GroundTilesCollected = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.TrasureChestsOpened = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ResourceVeinsDepleted = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ItemsInStonesCollected = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ClearedCrates = 0;

            _gameBoard.MatchBoardData.Scores.StarPoints = 0;
        }
    }

    public void OnFinishLevelButtonPressed(EventData data)
    {
        _gameBoard.FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
    }

    public void OnNeedSaveLevelEvent(EventData data)
    {
        Debug.Log("LEVEL SAVING....");
        _gameBoard.SaveCurrentLevel();
    }

    public void OnQuickRestartLevelPressed(EventData data)
    {
        Debug.Log("RESTARTING....");
        // Must be set before the reload so that the rebuilt strategies receive it.
        _reloaded = true;
        _gameBoard.SetBoardValue(BoardValueType.BVT_QuickReloadLevel);
        // Invoke finds the method by its name string, so renaming ReloadLevelAfterAnimation breaks
        // the restart. The board is torn down 0.3 s after BVT_QuickReloadLevel is sent.
        Invoke("ReloadLevelAfterAnimation", 0.3f);
    }

    private void ReloadLevelAfterAnimation()
    {
        // The flag is cleared first so that Update stops touching the board while it is disposed
        // and reloaded.
        _mapInitialized = false;
        _gameBoard.UnInit();

        _gameBoard = new MatchBoard();

        // Reloads whichever level the user settings report as current, through the same
        // OnMapLoaded path that Start uses.
        Map.LoadMap(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName(), OnMapLoaded);
    }

    void Start()
    {
        Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(MatchConsts.ITEMS_ATLAS);
        Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(MatchConsts.CELLS_ATLAS);
        Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(MatchConsts.CHIPS_ATLAS);

        Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger = false;

        _loadTimer = Time.realtimeSinceStartup; 
        
        // If no MapLoader is assigned, only an error is logged, and the board never becomes
        // initialized.
        if (Map)
        {
            Map.LoadMap(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName(), OnMapLoaded); 
        }else
            Debug.LogError("Map is not set to MatchManager component!");
	}
	
    public void OnMouseUp()
    {
    }
    void OnGUI()
	{
		// Debug overlay drawn only while cheats are on. It is a strip near the bottom of the
		// screen (12% of width, 97% of height) that shows action counts, falling cells, power-up
		// actions, tile progress, shields and crates, laid out in steps of offsetX.
		if (MatchCheats.IsCheatEnabled)
		{
		    var offsetX = 80.0f;
		    var bounds = new Vector2(Screen.width * 0.12f, Screen.height * 0.97f);
		    GUI.Box(new Rect(bounds.x - 10, bounds.y - 2, 800, 20), string.Empty);
			GUI.Label(new Rect(bounds.x , bounds.y, 100, 20), "Actions:", _debugStyle);
			GUI.Label(new Rect(bounds.x + 50, bounds.y, 100, 20), _gameBoard.GetAAction().Count.ToString(), _debugStyle);
			GUI.Label(new Rect(bounds.x + offsetX, bounds.y, 100, 20), "Falling:", _debugStyle);
			GUI.Label(new Rect(bounds.x + offsetX + 50, bounds.y, 100, 20), FallCellAction.FallCount.ToString(), _debugStyle);
			GUI.Label(new Rect(bounds.x + offsetX *2.0f, bounds.y, 100, 20), "PwrUps:", _debugStyle);
			GUI.Label(new Rect(bounds.x + offsetX *2.0f + 55, bounds.y, 100, 20), _gameBoard.PowerUpWorker.GetAAction().Count.ToString(), _debugStyle);

            GUI.Label(new Rect(bounds.x + offsetX * 3.0f, bounds.y, 100, 20), "Level tiles:", _debugStyle);
            var s = string.Format("{0}/{1}", Singleton<GameManager>.Instance.Player.MatchBoardData.BadgeStatistic.ClearedLevelTiles, Singleton<GameManager>.Instance.Player.MatchBoardData.BadgeStatistic.TotalLevelTiles);
            GUI.Label(new Rect(bounds.x + offsetX * 3.0f + 70, bounds.y, 100, 20), s, _debugStyle);

            s = string.Format("{0}/{1}", Singleton<GameManager>.Instance.Player.MatchBoardData.BadgeStatistic.GroundTilesCollected, Singleton<GameManager>.Instance.Player.MatchBoardData.BadgeStatistic.GroundTilesTotal);
            GUI.Label(new Rect(bounds.x + offsetX * 4.5f, bounds.y, 100, 20), "Ground tiles:", _debugStyle);
            GUI.Label(new Rect(bounds.x + offsetX * 4.5f + 100, bounds.y, 100, 20), s, _debugStyle);

            GUI.Label(new Rect(bounds.x + offsetX * 4.5f + 150, bounds.y, 100, 20), "SHIELDS : " + Singleton<GameManager>.Instance.Settings.User.Shields.ToString() + " / " + Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Shield].ToString(), _debugStyle);
            
            GUI.Label(new Rect(bounds.x + offsetX * 8.0f, bounds.y, 100, 20), "Crate : " + _gameBoard.MatchBoardData.ActiveAreaData.BadgeStatistic.ClearedCrates + "/" + _gameBoard.MatchBoardData.ActiveAreaData.BadgeStatistic.TotalCrates);
		}
	}
  

	void Update()
	{
        // Nothing runs here, not even the cheat checks, until SetMapInitialized has been called.
        if (_mapInitialized)
        {
            float dt=Time.deltaTime;
            MatchCheats.CheckMatchCheats(_gameBoard);
            
            if(_gameBoard!= null)
            {
                if(_gameBoard.MouseState!= null)
                {
                    // The pointer counts as over UI when it is over an EventSystem object or while
                    // any game window is open.
                    bool onUI= (EventSystem.current.IsPointerOverGameObject()) || Singleton<GameManager>.Instance.GameFlow.IsSomeWindow();

                    if(!onUI)
                    {
                        // Transition values are sent once per change: BVT_MouseLeaveFromUI on the
                        // first frame off UI and BVT_MouseLeaveOnUI on the first frame over UI.
                        if(_prevOnUI)
                            _gameBoard.SetBoardValue(BoardValueType.BVT_MouseLeaveFromUI);
                        if (_lastMouseUpEventTimer>=0.0f)
                            _lastMouseUpEventTimer += dt;

                        // For the left button, at most one of down, up or move is forwarded per
                        // frame, in that order of priority; all three are suppressed while the
                        // pointer is over UI.
                        if(Input.GetMouseButtonDown(0))
                            MouseDown(Input.mousePosition, 0);
                        else
                        if(Input.GetMouseButtonUp(0))
                            MouseUp(Input.mousePosition, 0);
                        else
                            MouseMove(Input.mousePosition);
                    }else
                    if(onUI)
                    {
                        if(_prevOnUI==false)
                            _gameBoard.SetBoardValue(BoardValueType.BVT_MouseLeaveOnUI);

                        // A left click over UI reaches the board only as BVT_OnUIClicked.
                        if(Input.GetMouseButtonDown(0))
                            _gameBoard.SetBoardValue(BoardValueType.BVT_OnUIClicked);
                    }

                    // The right button is forwarded whether or not the pointer is over UI. Its
                    // release also passes through MouseUp and the double-click timer.
                    if(Input.GetMouseButtonDown(1))
                        MouseDown(Input.mousePosition, 1);
                    else
                    if(Input.GetMouseButtonUp(1))
                        MouseUp(Input.mousePosition, 1);

                    _prevOnUI = onUI; 
                }
                // Once initialized, the board updates every frame, even while its mouse state is
                // null.
                _gameBoard.Update(dt);
            }
        }         		
	}

    private void OnMapLoaded(Map map)
    {
        LevelType levelType = LevelType.Normal;
        // Reuses a MatchBoardShaker already on the board object, or adds one if none is there.
        _gameBoard.BoardShaker = BoardGameObject.GetComponent<MatchBoardShaker>();
        if (_gameBoard.BoardShaker == null)
            _gameBoard.BoardShaker = BoardGameObject.AddComponent<MatchBoardShaker>();

        _gameBoard.EffectsContainer.transform.parent = gameObject.transform;

        // The level type comes from the map's "leveltype" property: "cave" and "challenge" map to
        // their own types, and any other value, or no property at all, means Normal.
        if (map.HasProperty("leveltype"))
        {
            string ltype = map.GetPropertyAsString("leveltype");

            if (ltype == "cave")
                levelType = LevelType.Cave;
            else if (ltype == "challenge")
                levelType = LevelType.Challenge;
        }

        // The common strategies are registered in this fixed order before Init; type-specific
        // strategies are appended after them.
        _gameBoard.AddBoardStrategy(new SaveLoadStrategy());
        _gameBoard.AddBoardStrategy(new CrateStrategy());
        _gameBoard.AddBoardStrategy(new StatisticStrategy());
        _gameBoard.AddBoardStrategy(new BackgroundStrategy(BoardGameObject, _reloaded));
        _gameBoard.AddBoardStrategy(new ObstaclesStrategy(BoardGameObject));
        _gameBoard.AddBoardStrategy(new PortalStrategy());
        _gameBoard.AddBoardStrategy(new SignalsStrategy());
        _gameBoard.AddBoardStrategy(new TreasureChestStrategy());
        _gameBoard.AddBoardStrategy(new ResourcesStrategy());
        _gameBoard.AddBoardStrategy(new ResourceVeinStrategy());
        _gameBoard.AddBoardStrategy(new PowerUpStrategy());
        _gameBoard.AddBoardStrategy(new StartEndSequenceStrategy(_reloaded));
        _gameBoard.AddBoardStrategy(new EffectsStrategy());
        

        // Board items appear in Normal and Cave levels and items in rock only in Normal levels.
        // The glow cursor appears only in Normal levels, and only when the player owns the dowsing
        // rod.
        if (levelType == LevelType.Normal || levelType == LevelType.Cave)
        {
            _gameBoard.AddBoardStrategy(new BoardItemsStrategy());
        }

        if (levelType == LevelType.Normal)
        {
            _gameBoard.AddBoardStrategy(new ItemInRockStrategy());
            if(Singleton<GameManager>.Instance.Player.DowsingRod == true)
            {
                _gameBoard.AddBoardStrategy(new GlowCursorStrategy());
            }
        }
        
        if (levelType == LevelType.Cave)
        {
            _gameBoard.AddBoardStrategy(new CaveLevelStrategy());
            // Cave levels also switch the score and avatar docks of the main match form, found by
            // child name, into cave mode.
            Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU).transform.Find("ScoreDock").
                GetComponent<ScoreDock>().OnCaveLevel();
            Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU).transform.Find("AvatarDock").
                GetComponent<AvatarDock>().OnCaveLevel();
        }
        
        if (levelType == LevelType.Challenge)
        {
            _gameBoard.AddBoardStrategy(new ChallengeLevelStrategy());
            _gameBoard.AddBoardStrategy(new ChallengeDialogsStrategy());
        }

        _gameBoard.Init(map, Camera, levelType);

        _loadTimer = Time.realtimeSinceStartup - _loadTimer;

        // A saved state for the current level is restored through a board value, after Init.
        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            _gameBoard.SetBoardValue(BoardValueType.BVT_RestoreLevel);
        }

        // Input and updates start 0.1 s after setup; like the restart, this Invoke depends on the
        // method name string.
        Invoke("SetMapInitialized", 0.1f);
    }

    void SetMapInitialized()
    {
        _mapInitialized = true;
    }
   
	void MouseDown(Vector3 pos, int button)
	{
        _gameBoard.SetBoardValue(BoardValueType.BVT_OnMouseDown);
		// BVT_OnMouseDown is sent even while input is paused; only the forwarding to MouseState is
		// gated.
		if (_gameBoard.PauseType!=BoardPauseType.BPT_Input)
            _gameBoard.MouseState.MouseDown(pos, button);
	}
	void MouseUp(Vector3 pos, int button)
	{
		// A release counts as a double click when it comes within 0.5 s and 10 pixels of the
		// previous release, for example two releases 0.3 s and 6 px apart. The timer then goes to
		// -1, so a third quick release starts a new pair rather than another double click.
		if(_lastMouseUpEventTimer>=0.0f && _lastMouseUpEventTimer <= 0.5f && (Vector3.Distance(pos, _lastMouseUpPosition)<=10f))
		{
			_gameBoard.MouseState.MouseDoubleClick(pos);
			_lastMouseUpEventTimer=-1.0f;
		}else
		{
			_lastMouseUpEventTimer = 0.0f;
			_lastMouseUpPosition    = pos;
		}
		
		if (_gameBoard.PauseType!=BoardPauseType.BPT_Input)
        	_gameBoard.MouseState.MouseUp(pos, button);
		
	}	
	void MouseMove(Vector3 pos)
	{
		if (_gameBoard.PauseType!=BoardPauseType.BPT_Input)
        {
			// During an input pause MousePos is not updated either.
			_gameBoard.MousePos = pos;
			_gameBoard.MouseState.MouseMove(pos);
		}
	}

    private void ShowTutor8Hint(EventData e = null)
    {
        // A value of 1 shows the hint; an event carrying a "hide" key sends -1 instead.
        int type = 1;
        if (e.Data.ContainsKey("hide"))
            type = -1;
        _gameBoard.ShowHintForTutor8(type);
    }
}
