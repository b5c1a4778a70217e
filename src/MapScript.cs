/*
 * Drives a scrollable world map: it picks the player's current zone, places the camera and its
 * clickable bubbles, and passes mouse input and frame updates to a list of IMapStrategy objects.
 * Awake subscribes to game events, consumes a pending level restore and destroys every zone
 * overlay up to the reached zone. Start calls CreateMap and then disables the component; each
 * transition-complete event re-enables it and runs InitMap, so Update only runs after that.
 * SetMapValue is the channel that sends typed messages to every strategy, and _pauseType controls
 * which input and updates get through.
 */
using System.Collections.Generic;
using Prime31.TransitionKit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MapScript : MonoBehaviour
{
    public DialogsViewer DialogsViewer { get; set; }

    public Dictionary<string, MapBubble> QuestBubbles { get; set; }

    public Dictionary<string, MapBubble> NewQuestBubbles { get; set; }

    public bool IsEditor { get; set; }

    public Dictionary<string, MapPoint> Points { get; set; }

    public int Zone { get; set; }

    public int MaxPoint { get; set; }

    public bool NeedUnlockBlacksmith { get; set; }

    public bool FirstQuestPause { get; set; }

    public bool WasMoveAfterUpgrade { get; set; }

    public bool Tutor30CheckForPos { get; set; }

    public bool Tutor30CheckStartScroll { get; set; }

    private void Awake()
    {
        // These three handlers are removed again in OnDestroy, so the event sources stop calling
        // into this map once it is destroyed.
        EventManager.OnUpgradeUnlockedEvent += OnUpgradeUnlocked;
        EventManager.OnQuestCompletedEvent += OnQuestCompleted;
        TransitionKit.onTransitionComplete += OnTransitionComplete;        
        Zone = 0;
        WasMoveAfterUpgrade = false;
        FirstQuestPause = false;
        // Stays at the full level count unless a zone is matched in the loop below.
        MaxPoint = Consts.LEVELS_COUNT;
        NeedUnlockBlacksmith = false;

        if (Singleton<GameManager>.Instance) {
            // A nonzero restore number is used only once: the current level is set back to it and
            // the field is reset to 0. Before that, if the current level equals the max level, its
            // MapPointsData entry is removed by its string key (level 12 of max 12 removes "12").
            if (Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList != 0) {
                if (Singleton<GameManager>.Instance.Player.GetMaxLevel() == Singleton<GameManager>.Instance.Player.CurrentLevelNumber) {
                    var key = Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString();
                    Singleton<GameManager>.Instance.Player.MapPointsData.Remove(key);
                }
                Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = false;
                Singleton<GameManager>.Instance.Player.CurrentLevelNumber = Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList;
                Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList = 0;
            }

            // Zones are walked from last to first, and the first one with PointA <= maxLevel + 2
            // becomes Zone. Example: PointA values 1, 10, 20 with maxLevel 8 give 20 > 10 at i=2,
            // then 10 <= 10 at i=1, so Zone = 1 and MaxPoint is that zone's PointB. This assumes
            // Zones and XMLmapData.Zones line up by index.
            if (Zones.Count > 0) {
                List<MapZoneData> mapZones = Singleton<GameManager>.Instance.GameData.XMLmapData.Zones;
                int maxLevel = Singleton<GameManager>.Instance.Settings.User.GetMaxLevel();
                int add = 2;
                for (int i = mapZones.Count - 1; i >= 0; i--) {
                    int pointA = mapZones[i].PointA;
                    if (pointA <= maxLevel + add) {
                        Zone = i;
                        MaxPoint = mapZones[i].PointB;
                        break;
                    }
                    // Only zones passed over before the match get this depth pass, so children
                    // lower on screen sit in front: a child at y=250 gets z=2.5.
                    foreach (Transform child in Zones[i].transform) {
                        Vector3 localPosition = child.localPosition;
                        localPosition.z = localPosition.y / 100f;
                        child.localPosition = localPosition;
                    }
                }
                // Zones 0 through Zone are destroyed, including zone 0 when nothing matched. Each
                // slot is set to null straight away because Destroy is deferred, and the cloud
                // helpers check for null.
                for (int i = 0; i <= Zone; i++) {
                    Destroy(Zones[i]);
                    Zones[i] = null;
                }
                Tutor30CheckForPos = false;
                Tutor30CheckStartScroll = false;
            }
        }
    }

    private void OnDestroy()
    {
        // The list is built in CreateMap, which runs from Start, so it can still be null if the
        // object is destroyed before Start.
        if (_strategys != null) {
            _strategys.Clear();
        }
        TransitionKit.onTransitionComplete -= OnTransitionComplete;
        EventManager.OnUpgradeUnlockedEvent -= OnUpgradeUnlocked;
        EventManager.OnQuestCompletedEvent -= OnQuestCompleted;
    }

    public void OnQuestCompleted(EventData e)
    {
        string questId = (string)e.Data["quest"];
        Debug.Log("OnCompleteQuest");
        // The quest id travels in the str argument; every strategy receives the message and checks
        // its type.
        SetMapValue(MapValueType.MVT_QuestCompleted, 0, 0f, questId, default(Vector2));
    }

    public void OnUpgradeUnlocked(EventData e)
    {
        string upgradeId = (string)e.Data["upgrade"];
        SetMapValue(MapValueType.MVT_UpgradeUnlocked, 0, 0f, upgradeId, default(Vector2));
        
        // Only unlocking "Casino" schedules tutorial "23", 3 seconds later.
        if (upgradeId == "Casino") {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("23", 3f, false);            
        }
    }

    public virtual void CreateMap()
    {
        // Resets all per-map state, then sets up the camera, popups and strategies; it is called
        // once, from Start.
        DialogsViewer = null;
        QuestBubbles = new Dictionary<string, MapBubble>();
        NewQuestBubbles = new Dictionary<string, MapBubble>();
        IsEditor = false;
        Points = new Dictionary<string, MapPoint>();

        _downScreenPos = new Vector2(0f, 0f);
        _downGamePos = new Vector2(0f, 0f);
        _strategys = new List<IMapStrategy>();//create strategy for scroll and points controling
        _pauseType = MapPauseType.MPT_Interface;
        // Dividing by SCALE_COEF 0.63 enlarges the view, so a size of 5 becomes about 7.94; the UI
        // camera is given the same size.
        ACamera.orthographicSize = ACamera.orthographicSize / SCALE_COEF;
        UICamera.orthographicSize = ACamera.orthographicSize;
        _width = Singleton<GameManager>.Instance.GameData.XMLmapData.Width;
        _height = Singleton<GameManager>.Instance.GameData.XMLmapData.Height;
        // Scroll bounds use a fixed 4:3 aspect for the half-width. With size 6, width 40 and
        // height 30 they are x 8..32 and y 6..24, and the saved camera position is clamped into
        // that range.
        float aspect = 4f / 3f;
        _minX = aspect * ACamera.orthographicSize;
        _maxX = _width - aspect * ACamera.orthographicSize;
        _minY = ACamera.orthographicSize;
        _maxY = _height - ACamera.orthographicSize;
        Vector2 cameraPos = ValidatePoint(new Vector2(Singleton<GameManager>.Instance.Settings.User.MapLastPosX, 
                                                      Singleton<GameManager>.Instance.Settings.User.MapLastPosY));
        ACamera.transform.position = new Vector3(cameraPos.x, cameraPos.y, ACamera.transform.position.z);
        
        // CreateStrategys needs the list allocated above. Each strategy's OnCreate receives this
        // map after Points and both bubble dictionaries already exist.
        CreateBlacksmithPopup();
        CreateArtifactsPopup();
        CreateSlotMachinePopup();
        CreateStrategys();

        // Once the "Mine" upgrade has progress of 0 or more, these two clouds are removed at once
        // with no fade; RemoveCloudForce does nothing if Awake already destroyed that zone.
        if (Singleton<GameManager>.Instance.Player.UpgradesProgress.ContainsKey("Mine") &&
            Singleton<GameManager>.Instance.Player.UpgradesProgress["Mine"] >= 0) {
            RemoveCloudForce(9, "WMIM_0");
            RemoveCloudForce(9, "WMIM_1");
        }
    }

    public virtual void InitMap()
    {
        // Runs on each transition completion, after CreateMap. Tutorial "19" is scheduled if it
        // has not been shown yet and map point "7" has data.
        InitStrategys();

        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("19")) {
            if (Singleton<GameManager>.Instance.Settings.User.MapPointsData.ContainsKey("7")) {
                Singleton<GameManager>.Instance.ShowTutorialDelayed("19", 0.1f);
            }
        }
    }

    protected virtual void UpdateInput()
    {
        // The world position is recomputed every frame, and OnMouseMove fires only when it differs
        // from the last stored one.
        _downScreenPos = Input.mousePosition;
        Vector2 worldPos = ACamera.ScreenToWorldPoint(_downScreenPos);
        if (worldPos != _downGamePos) {
            OnMouseMove(worldPos);
        }
        // Only one button event is handled per frame because of the else-if chain. Presses are
        // ignored while any window is open or the pointer is over UI, but releases always reach
        // the strategies, even when the pointer is over UI.
        if (Input.GetMouseButtonDown(0)) {
            if (!Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
                LeftMouseDown();
            }
        } else if (Input.GetMouseButtonDown(1)) {
            if (!Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
                RightMouseDown();
            }
        } else if (Input.GetMouseButtonUp(0)) {
            LeftMouseUp();
        } else if (Input.GetMouseButtonUp(1)) {
            RightMouseUp();
        }
    }

    void Update()
    {
        Singleton<GameManager>.Instance.Settings.UpdateHorseMeters(1f);

        UpdateInput();
        // Strategy updates stop only when the MPT_Strategys bit is set, while mouse move and left
        // press need _pauseType to equal MPT_None exactly. So a pause without that bit blocks
        // input but still lets strategies update.
        if ((_pauseType & MapPauseType.MPT_Strategys) == 0) {
            for (int i = 0; i < _strategys.Count; i++) {
                _strategys[i].Update(this, Time.deltaTime);
            }
        }
    }

    protected virtual void OnMouseMove(Vector3 pos)
    {
        // The position is stored even while paused, so a later press or release uses the current
        // point.
        _downGamePos = pos;
        if (_pauseType == MapPauseType.MPT_None) {
            for (int i = 0; i < _strategys.Count; i++) {
                _strategys[i].OnMouseMove(this, _downGamePos);
            }
        }
    }

    protected virtual void LeftMouseDown()
    {
        // A left press is dropped on any pause, on an open dialog, or when the cursor is over any
        // quest or new-quest bubble; only then does every strategy get OnMouseDown. DialogsViewer
        // must have been assigned after CreateMap set it to null.
        if (_pauseType != MapPauseType.MPT_None) {
            return;
        }
        if (DialogsViewer.IsShowing()) {
            return;
        }
        foreach (KeyValuePair<string, MapBubble> keyValuePair in QuestBubbles) {
            if (keyValuePair.Value.IsMouseOver()) {
                return;
            }
        }

        Dictionary<string, MapBubble>.Enumerator enumerator = NewQuestBubbles.GetEnumerator();
        while (enumerator.MoveNext()) {
            KeyValuePair<string, MapBubble> newQuestBubble = enumerator.Current;
            if (newQuestBubble.Value.IsMouseOver()) {
                return;
            }
        }
        for (int i = 0; i < _strategys.Count; i++) {
            _strategys[i].OnMouseDown(this, _downGamePos);
        }
    }

    protected virtual void LeftMouseUp()
    {
        // Releases are not checked against the pause, so a press a strategy has already handled
        // always gets its matching release.
        for (int i = 0; i < _strategys.Count; i++) {
            _strategys[i].OnMouseUp(this, _downGamePos);
        }
    }

    /// <summary>
    /// Both right-button hooks are empty and virtual.
    /// </summary>
    protected virtual void RightMouseDown()
    {
    }

    protected virtual void RightMouseUp()
    {
    }

    public Vector2 ValidatePoint(Vector2 point)
    {
        // Max is applied before min, so when the view is wider than the map the upper bound wins:
        // with minX 8 and maxX 6, x becomes 6.
        point.x = Mathf.Max(point.x, _minX);
        point.y = Mathf.Max(point.y, _minY);
        point.x = Mathf.Min(point.x, _maxX);
        point.y = Mathf.Min(point.y, _maxY);
        return point;
    }

    protected virtual void Close()
    {
        // Saving is left to the strategies that handle MVT_Save.
        SetMapValue(MapValueType.MVT_Save, 0, 0f, string.Empty, default(Vector2));
    }

    protected void DisableButtons()
    {
    }

    protected void EnableButtons()
    {
    }

    protected virtual void CreateStrategys()
    {
        // List order is the order in which every strategy receives Update, input and SetMapValue.
        // OnCreate runs only after all five are in the list.
        _strategys.Add(new MapScrollStrategy());
        _strategys.Add(new MapUpgradesStrategy());
        _strategys.Add(new MapPointsStrategy());
        _strategys.Add(new MapQuestsStrategy());
        _strategys.Add(new MapDialogsStrategy());
        for (int i = 0; i < _strategys.Count; i++) {
            _strategys[i].OnCreate(this);
        }
    }

    protected virtual void InitStrategys()
    {
        for (int i = 0; i < _strategys.Count; i++) {
            _strategys[i].OnInit(this);
        }
    }

    protected void ClearMapStrategy()
    {
    }

    private void CreateBlacksmithPopup()
    {
        // The bubble is created, then moved to its fixed map position. It is shown only while the
        // "Blacksmith" upgrade progress is 0 or more, and hidden otherwise.
        GameObject bubbleObject = Instantiate(BlacksmithBubblePrefab, new Vector3(0f, 0f, -4f), Quaternion.identity) as GameObject;
        _blacksmithPopup = bubbleObject.GetComponent<MapBubble>();
        _blacksmithPopup.InitBubble("blacksmith", true, true);
        bubbleObject.transform.position = MapConsts.BLACKSMITH_POSITION;
        _blacksmithPopup.OnClickBubble += OnBlacksmithClicked;
        if (Singleton<GameManager>.Instance.Settings.GetUpgradeProgress("Blacksmith") >= 0) {
            _blacksmithPopup.ShowBubbleForce();
        } else {
            _blacksmithPopup.HideBubbleForce();
        }
    }

    private void CreateArtifactsPopup()
    {
        // At max level 1 or below no artifacts bubble is created and _artifactsPopup stays null,
        // while both first-quest pause methods use it directly.
        if (Singleton<GameManager>.Instance.Settings.User.GetMaxLevel() <= 1) {
            return;
        }
        GameObject bubbleObject = Instantiate(ArtifactsBubblePrefab, new Vector3(0f, 0f, -4f), Quaternion.identity) as GameObject;        
        _artifactsPopup = bubbleObject.GetComponent<MapBubble>();
        _artifactsPopup.InitBubble("artifacts", true, true);
        bubbleObject.transform.position = MapConsts.ARTIFACTS_POSITION;
        _artifactsPopup.OnClickBubble += OnArtifactsClicked;
        _artifactsPopup.ShowBubbleForce();
    }

    private void CreateSlotMachinePopup()
    {
        GameObject bubbleObject = Instantiate(SlotMachineBubblePrefab, new Vector3(0f, 0f, -4f), Quaternion.identity) as GameObject;
        _smachinePopup = bubbleObject.GetComponent<MapBubble>();
        _smachinePopup.InitBubble("slot_machine", true, true);
        bubbleObject.transform.position = MapConsts.SLOT_MACHINE_POSITION;
        _smachinePopup.OnClickBubble += OnSlotMachineClicked;
        _smachinePopup.ShowBubbleForce();
        // The final visibility depends on "Casino" progress being 0 or more, or on tutorial "23"
        // having been shown; otherwise the bubble is hidden.
        if (Singleton<GameManager>.Instance.Settings.GetUpgradeProgress("Casino") >= 0  || 
            Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("23")) {
            _smachinePopup.ShowBubbleForce();
        } else {
            _smachinePopup.HideBubbleForce();
        }
    }

    private void OnBlacksmithClicked(MapBubble bubble)
    {
        // Clicks do not open windows directly; they raise OnOpenFormNeededEvent with the form id
        // and let the form system respond.
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.BLACKSMITH;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    private void OnArtifactsClicked(MapBubble bubble)
    {
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.ARTEFACTS_WINDOW;
        eventData.Data["ischeck"] = false;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    private void OnSlotMachineClicked(MapBubble bubble)
    {
        // Any tutorial arrow on the bubble is removed before the form request is raised.
        HideArrowAtSlotMachineBubble();
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.SLOT_MACHINE;
        eventData.Data["arrow"] = false;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    public void EnableBlacksmith()
    {
        // Runs only once per NeedUnlockBlacksmith flag. It shows the bubble with ShowBubble rather
        // than the Force variant, lifts the first-quest pause and schedules tutorial "16" after 1
        // second.
        if (NeedUnlockBlacksmith) {
            NeedUnlockBlacksmith = false;
            _blacksmithPopup.ShowBubble();
            UnsetPauseForFirstQuest();
            Singleton<GameManager>.Instance.ShowTutorialDelayed("16", 1f);
        }
    }

    public void EnableSlotMachine()
    {
        // There is no guard, so each call adds UNLOCK_TOKENS_COUNT tokens again.
        Singleton<GameManager>.Instance.Settings.User.SlotTokens += Consts.UNLOCK_TOKENS_COUNT;
        _smachinePopup.ShowBubble();
    }

    public void OnPointsStrategyUpdated()
    {
        // A points-strategy update leads to an MVT_TryAddNewQuest message to all strategies.
        SetMapValue(MapValueType.MVT_TryAddNewQuest, 0, 0f, string.Empty, default(Vector2));
    }

    public void OnQuestsStrategyUpdated()
    {
        // Under the first-quest pause the map stays paused and scrolls to the blacksmith bubble;
        // otherwise the pause is lifted.
        TryGetRewardsForArtifactSets();
        if (!FirstQuestPause) {
            UnsetPause();
            return;
        }
        Vector3 position = _blacksmithPopup.transform.position;
        SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0f, string.Empty, position);
    }

    public void TryGetRewardsForArtifactSets()
    {
        // This is the same form request as an artifacts click, but with ischeck set to true; the
        // map tutorials are checked afterwards.
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.ARTEFACTS_WINDOW;
        eventData.Data["ischeck"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
        TryShowMapTutorials();
    }

    private void TryShowMapTutorials()
    {
        // Each tutorial id is scheduled only if it has not been shown and its map point key has
        // data. Several can be queued in one call, each 0.1 seconds out.
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("17")) {
            if (Singleton<GameManager>.Instance.Settings.User.MapPointsData.ContainsKey("5")) {
                Singleton<GameManager>.Instance.ShowTutorialDelayed("17", 0.1f);
            }
        }
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("18")) {
            if (Singleton<GameManager>.Instance.Settings.User.MapPointsData.ContainsKey("7")) {
                Singleton<GameManager>.Instance.ShowTutorialDelayed("18", 0.1f);
            }
        }
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("20")) {
            if (Singleton<GameManager>.Instance.Settings.User.MapPointsData.ContainsKey("14")) {
                Singleton<GameManager>.Instance.ShowTutorialDelayed("20", 0.1f);
            }
        }
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("29")) {
            if (Singleton<GameManager>.Instance.Settings.User.MapPointsData.ContainsKey("9")) {
                Singleton<GameManager>.Instance.ShowTutorialDelayed("29", 0.1f);
            }
        }
        // Tutorial "31" needs "Casino" progress of 0 or more, more than 10 map point entries and a
        // counter of at least 3. Resetting the counter to 0 means it must reach 3 again before the
        // next showing.
        if (Singleton<GameManager>.Instance.Settings.GetUpgradeProgress("Casino") >= 0 &&
            Singleton<GameManager>.Instance.Player.MapPointsData.Count > 10 && 
            Singleton<GameManager>.Instance.Player.DR_ReminderCounter >= 3) {
            Singleton<GameManager>.Instance.Player.DR_ReminderCounter = 0;
            Singleton<GameManager>.Instance.ShowTutorialDelayed("31", 0.5f, true);
        }
    }

    public void SetMapValue(MapValueType type, int id, float value, string str, Vector2 pos)
    {
        // Every strategy gets every message and filters by type; arguments a type does not use are
        // passed as 0, empty or default.
        for (int i = 0; i < _strategys.Count; i++) {
            _strategys[i].OnSetValue(this, type, id, value, str, pos);
        }
    }

    public void SetPause(MapPauseType ptype)
    {
        // The new value replaces the old one; flags are not combined.
        _pauseType = ptype;
    }

    public float GetWidth()
    {
        return _width;
    }

    public float GetHeight()
    {
        return _height;
    }

    private void Start()
    {
        // Disabling the component stops Update until OnTransitionComplete re-enables it, so no
        // input or strategy updates run before InitMap.
        CreateMap();
        enabled = false;
    }

    private void OnTransitionComplete()
    {
        enabled = true;
        InitMap();
    }

    public virtual void CreateConnection(MapPoint mapPoint)
    {
    }

    public void UnsetPause()
    {
        SetPause(MapPauseType.MPT_None);
    }

    public void TryRemoveArrowFromPoint()
    {
        // Requires an entry "1" in Points. The child named "arrow" starts its hide animation and
        // is destroyed 0.6 seconds later.
        Transform arrow = Points["1"].transform.Find("arrow");
        if (arrow == null) {
            return;
        }
        ArrowScript arrowScript = arrow.transform.GetComponent<ArrowScript>();
        arrowScript.HideArrow();
        Destroy(arrow.gameObject, 0.6f);
    }

    public void CallBlacksmithWindow()
    {
        SetPause(MapPauseType.MPT_None);
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.BLACKSMITH;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    public void ShowArrowAtSlotMachineBubble()
    {
        // The arrow is created once, parented to the bubble and named "arrow", then reused by
        // later calls; each call also scrolls the map to the bubble.
        if (_arrowAtSlotMachine == null) {
            _arrowAtSlotMachine = Tutor.CreateArrow(false, _smachinePopup.transform);
            _arrowAtSlotMachine.gameObject.name = "arrow";
            _arrowAtSlotMachine.SetFromRightToLeft();
            _arrowAtSlotMachine.transform.localPosition = new Vector3(2f, 1.61f, -0.1f);
        }
        _arrowAtSlotMachine.ShowArrow();
        SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0f, string.Empty, _smachinePopup.transform.position);
    }

    private void HideArrowAtSlotMachineBubble()
    {
        // HideArrow starts first and the object is destroyed 0.6 seconds later. The field is
        // cleared at once, so the next show creates a new arrow.
        if (_arrowAtSlotMachine != null) {
            _arrowAtSlotMachine.HideArrow();
            Destroy(_arrowAtSlotMachine.gameObject, 0.6f);
            _arrowAtSlotMachine = null;
        }
    }

    public void ShowArrowAtInventory()
    {
        // This arrow is parented to the map main menu form, so its position is in that form's
        // local units.
        if (_arrowAtInventory == null) {
            GameObject formFromID = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
            _arrowAtInventory = Tutor.CreateArrow(true, formFromID.transform);
            _arrowAtInventory.gameObject.name = "arrow";
            _arrowAtInventory.SetFromBottomToTop();
            _arrowAtInventory.transform.localPosition = new Vector3(470f, 320f, -0.1f);
        }
        _arrowAtInventory.ShowArrow();
    }

    public void HideArrowAtInventory()
    {
        if (_arrowAtInventory != null) {
            _arrowAtInventory.HideArrow();
            Destroy(_arrowAtInventory.gameObject, 0.6f);
            _arrowAtInventory = null;
        }
    }

    public void ShowArrowAtRight()
    {
        if (_arrowAtRight == null) {
            GameObject formFromID = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
            _arrowAtRight = Tutor.CreateArrow(true, formFromID.transform);
            _arrowAtRight.gameObject.name = "arrow";
            _arrowAtRight.SetFromLeftToRight();
            _arrowAtRight.transform.localPosition = new Vector3(470f, 0f, -0.1f);
        }
        // Both tutorial-30 flags are raised, and TryShowTutorial_30 is scheduled by name after 10
        // seconds; the string must match the method name.
        Tutor30CheckForPos = true;
        Tutor30CheckStartScroll = true;
        _arrowAtRight.ShowArrow();
        Invoke("TryShowTutorial_30", 10f);
    }

    public void HideArrowAtRight()
    {
        Debug.Log("HideArrowAtRight");
        Tutor30CheckForPos = false;
        Tutor30CheckStartScroll = false;
        // Marking "30" as shown makes any pending TryShowTutorial_30 call do nothing.
        Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("30");
        if (_arrowAtRight != null) {
            _arrowAtRight.HideArrow();
            Destroy(_arrowAtRight.gameObject, 0.6f);
            _arrowAtRight = null;
        }
    }

    private void TryShowTutorial_30()
    {
        // While "30" is unshown and some window is open, this retries every second; otherwise it
        // shows the tutorial right away.
        Tutor30CheckStartScroll = false;
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("30")) {
            if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow()) {
                Invoke("TryShowTutorial_30", 1f);
            } else {
                Singleton<GameManager>.Instance.ShowTutorial("30");
            }
        }
    }

    public void SetPauseForFirstQuest()
    {
        // Strategies receive "off" here and "on" in UnsetPauseForFirstQuest. This one also blocks
        // the interface, disables the artifacts collider and saves settings, while the unset
        // version does not save.
        SetMapValue(MapValueType.MVT_PauseForFirstQuest, 0, 0f, "off", new Vector3(0f, 0f, 0f));
        _artifactsPopup.DisableCollider();
        SetPause(MapPauseType.MPT_Interface);
        FirstQuestPause = true;

        Singleton<GameManager>.Instance.Settings.Save(false);
    }

    public void UnsetPauseForFirstQuest()
    {
        SetMapValue(MapValueType.MVT_PauseForFirstQuest, 0, 0f, "on", new Vector3(0f, 0f, 0f));
        _artifactsPopup.EnableCollider();
        UnsetPause();
        FirstQuestPause = false;
    }

    public void HideSpecificClouds(string id)
    {
        // Only "Mine" has clouds to hide; any other id does nothing.
        if (id == "Mine") {
            HideCloud(9, "WMIM_0");
            HideCloud(9, "WMIM_1");
        }
    }

    private void HideCloud(int zone, string aname)
    {
        if (Zones[zone] == null) {
            return;
        }
        // The named child must exist under the zone. The fade only changes alpha over 0.5 seconds
        // and keeps the object.
        GameObject cloud = Zones[zone].transform.Find(aname).gameObject;
        LeanTween.alpha(cloud, 0f, 0.5f);
    }

    private void RemoveCloudForce(int zone, string aname)
    {
        if (Zones[zone] == null) {
            return;
        }
        GameObject cloud = Zones[zone].transform.Find(aname).gameObject;
        // Detaching first takes the cloud out of the hierarchy at once, because Destroy finishes
        // only at the end of the frame.
        cloud.transform.SetParent(null);
        Destroy(cloud);
    }

    public void UpdateGold()
    {
        // The event carries no data; listeners read the gold count themselves.
        EventData eventData = new EventData("OnGoldCountChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnGoldCountChangedEvent(eventData);
    }

    /// <summary>
    /// The divisor applied to the main camera size in CreateMap.
    /// </summary>
    protected const float SCALE_COEF = 0.63f;

    public List<GameObject> AvailablePoints;

    public GameObject UnlockParticlePrefab;

    public GameObject AddQuestPopupParticlePrefab;

    public Camera ACamera;

    public Camera UICamera;

    public AudioClip UnlockClip;

    public GameObject DialogsViewerPrefab;

    public GameObject QuestPopupPrefab;

    public GameObject BlacksmithBubblePrefab;

    public GameObject ArtifactsBubblePrefab;

    public GameObject SlotMachineBubblePrefab;

    public GameObject NewQuestBubblePrefab;

    public GameObject QuestBubblePrefab;

    public GameObject SunburstPrefab;

    public GameObject SunburstQuestPrefab;

    public Sprite RelaxedPointChallenge;

    public Sprite RelaxedPointCave;

    public Sprite RelaxedPointNormal;

    protected Vector2 _downScreenPos;

    protected Vector2 _downGamePos;

    /// <summary>
    /// Built in CreateMap; their order sets the dispatch order for all calls.
    /// </summary>
    protected List<IMapStrategy> _strategys;

    /// <summary>
    /// Starts as MPT_Interface in CreateMap, so input is blocked until something sets MPT_None.
    /// </summary>
    protected MapPauseType _pauseType;

    protected float _width;

    protected float _height;

    /// <summary>
    /// The four bounds are computed in CreateMap from the map size and camera size, and used by
    /// ValidatePoint.
    /// </summary>
    protected float _minX;

    protected float _maxX;

    protected float _minY;

    protected float _maxY;

    protected MapBubble _blacksmithPopup;

    protected MapBubble _artifactsPopup;

    protected MapBubble _smachinePopup;

    private ArrowScript _arrowAtSlotMachine;

    private ArrowScript _arrowAtInventory;

    private ArrowScript _arrowAtRight;

    /// <summary>
    /// Indexed in step with XMLmapData.Zones; Awake sets the slots of destroyed zones to null.
    /// </summary>
    public List<GameObject> Zones;

    public Transform UpgradesBaseTransform;

    public Transform PointsBaseTransform;

    public GameObject BoatUpgrade;

    public GameObject Caution;
}
