/*
 * Builds and runs the map's level points and gates from saved progress. OnCreate binds XML item
 * data to the point objects and creates gates from the user's gate progress. It then recomputes
 * every point's state and stars and hides newly reachable points, so OnInit can reveal them
 * through TryShowUnlockAnimation. After that, OnSetValue reacts to map values: save, upgrade
 * unlocked, dialog start and end, the first-quest pause and gate unlocked. _mapPointsData, taken
 * from the user settings, is the per-point state that every step reads and writes, and Save hands
 * it back to the settings together with the camera position.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MapPointsStrategy : IMapStrategy
{
	/// <summary>
	/// Used as the near-zero delay before OnPointsStrategyUpdated when no point was revealed.
	/// </summary>
	private const float POINTS_DZ = 0.01f;
    private Dictionary<string, MapPointData> _mapPointsData = new Dictionary<string, MapPointData>();
    private List<MapGate> _mapGates = new List<MapGate>();
    private GameObject _gatesObj;
	private ArrowScript _arrowAtPoint;
    /// <summary>
    /// Set by CreateGates when gate 0 is the first gate that can be unlocked now and tutorial '19'
    /// is still pending. Read by TryUnlockFirstGate.
    /// </summary>
    private bool _firstGateUnlocking;
    /// <summary>
    /// Levels whose gate can be unlocked now. RefreshPoints hides these points and then empties the
    /// list.
    /// </summary>
    private List<int> _pointsWithGates;

    public void OnCreate(MapScript map)
    {
        _firstGateUnlocking = false;
        _pointsWithGates = new List<int>();
        _mapPointsData = Singleton<GameManager>.Instance.Settings.User.MapPointsData;

        // The order matters. CreateGate reads point positions that CreateItems registers in
        // map.Points, and RefreshPoints uses the _pointsWithGates list that CreateGates fills.
        CreateItems(Singleton<GameManager>.Instance.GameData.XMLmapData, map);
        CreateGates(map);
        
        RefreshPoints(map);
        MarkLevelInProgress(map);

        foreach (KeyValuePair<string, MapPoint> kvp in map.Points)
        {
            string id = kvp.Key;
            MapPoint p = kvp.Value;

            //identify new point
            if (p.GetPointState() == (int)MapPointState.MPS_ACTIVE && 
						!p.IsBlocked())
            {
                // Every point still ACTIVE after RefreshPoints got that state from an entry in
                // _mapPointsData, because points without an entry are set BLOCKED.
                MapPointData pData = _mapPointsData[id];
                if (!pData.AnimationShowed)
                {
                    // Points that have not been announced yet start inactive, so
                    // TryShowUnlockAnimation can make them appear with a particle effect.
                    p.gameObject.SetActive(false);
                }
            }
        }


    }
    public void OnInit(MapScript map)
    {
        TryShowUnlockAnimation(map);
    }

    public void Update(MapScript map, float dt)
    {
    }

    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {
        if (type == MapValueType.MVT_Save)
        {
            Save(map);
        }
        else if (type == MapValueType.MVT_UpgradeUnlocked)
        {
            string upgrade = str;
            // Unblocks the point tied to the upgrade, recomputes all states, then reveals any
            // point that has just become active.
            PointAfterUpgradeUnlocked(upgrade, map);
            RefreshPoints(map);
            TryShowUnlockAnimation(map);
        }
        else if (type == MapValueType.MVT_DialogsStarted)
        {
            DisableAllPoints(map);
            DisableAllGates();
        }
        else if (type == MapValueType.MVT_DialogsEnded)
        {
            // After 'Intro_1', points and gates stay disabled. Any other tag, including
            // 'no_after_quest_dialog', re-enables them.
            if (str != "Intro_1")
            {
                EnableAllPoints(map);
                EnableAllGates();

                if (str == "before_ForgedInTheFire")
                {
                    ShowArrowAtPoint(map);
                }
            }
        }
        else if (type == MapValueType.MVT_PauseForFirstQuest)
        {
            if (str == "off")
            {
                DisableAllPoints(map);
            }
            else
            {
                EnableAllPoints(map);
            }
        }
        else if (type == MapValueType.MVT_GateUnlocked)
        {
            // An empty tag unblocks no point, but the delayed reveal is still scheduled.
            if (str != string.Empty)
            {
				map.Points[str].SetBlocked(false);
            }

            LeanTween.delayedCall(2.3f, delegate()
            {
                TryShowUnlockAnimation(map);
                return;
            }
            );
        }
    }

	private void ShowArrowAtPoint(MapScript map)
	{
            // The arrow is built once under point '1' and reused. It sits 1.5 above the point,
            // scaled to 10/7 (about 1.43) on x and y.
            if (_arrowAtPoint == null)
            {
                _arrowAtPoint = Tutor.CreateArrow(false, map.Points["1"].transform);
                _arrowAtPoint.gameObject.name = "arrow";
                _arrowAtPoint.transform.localPosition = new Vector3(0, 1.5f, -0.1f);
                _arrowAtPoint.transform.localScale = new Vector3(10f/7f, 10f/7f, 1);
            }

            _arrowAtPoint.ShowArrow();

	}

	private void HideArrowAtPoint()
	{
		if(_arrowAtPoint != null)
		{
			_arrowAtPoint.HideArrow();
		}
		// Destruction is delayed by 0.6 s. Clearing the field makes the next ShowArrowAtPoint
		// build a new arrow.
		UnityEngine.Object.Destroy(_arrowAtPoint.gameObject, 0.6f);
		_arrowAtPoint = null;
	}

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
        // The camera position is written to the user settings on every move, so the settings hold
        // the latest position without waiting for Save.
        Singleton<GameManager>.Instance.Settings.User.MapLastPosX = map.ACamera.transform.position.x;
        Singleton<GameManager>.Instance.Settings.User.MapLastPosY = map.ACamera.transform.position.y;
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
    }

    //*****************************************************************************
    //                  Create
    //*****************************************************************************
    protected void CreateGates(MapScript map)
    {
        _gatesObj = new GameObject();
        _gatesObj.name = "GATES";

        List<int> openedGates = new List<int>();
        // A gate is created only if it appears in MapGatesProgress. Its data is found by scanning
        // XMLmapGatesData for a matching GateId, and that entry's key is the level the gate stands
        // at.
        foreach (KeyValuePair<int, int> kvp in Singleton<GameManager>.Instance.Settings.User.MapGatesProgress)
        {
            MapGateData gateData = null;
            int levelId = 0;
            foreach (KeyValuePair<int, MapGateData> kvp2 in Singleton<GameManager>.Instance.GameData.XMLmapGatesData)
            {
                if (kvp2.Value.GateId == kvp.Key)
                {
                    gateData = kvp2.Value;
                    levelId = kvp2.Key;
                    break;
                }
            }

            CreateGate(gateData, map);
            // Progress 1 shows the gate, which can be unlocked only when the user has at least
            // BadgesNeeded badges and StarsNeeded stars. Progress 2 opens the gate at once. Any
            // other value leaves it hidden, as CreateGate left it.
            if (kvp.Value == 1)
            {
                if (Singleton<GameManager>.Instance.Settings.User.Badges >= gateData.BadgesNeeded &&
                    Singleton<GameManager>.Instance.Settings.User.Stars >= gateData.StarsNeeded)
                {
                    // _mapGates is indexed by gate id, so gates must have been added in id order
                    // from 0 for each list position to equal its id.
                    _mapGates[kvp.Key].ShowForce();
                    _mapGates[kvp.Key].SetCanBeUnlocked(true);

                    openedGates.Add(kvp.Key);
                    // The level behind an unlockable gate is queued so that RefreshPoints hides
                    // its point.
                    _pointsWithGates.Add(levelId);
                }
                else
                {
                    _mapGates[kvp.Key].ShowForce();
                    _mapGates[kvp.Key].SetCanBeUnlocked(false);
                }
            }
            else if (kvp.Value == 2)
            {
                _mapGates[kvp.Key].OpenGateForce();
            }
        }

        if (openedGates.Count > 0)
        {
            // Only the first unlockable gate, in the order MapGatesProgress enumerates, is
            // checked.
            if (openedGates[0] == 0 && 
				Singleton<GameManager>.Instance.Settings.User.Tutorials &&
				!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("19"))
            {
                _firstGateUnlocking = true;
            }
        }

    }

    protected void CreateGate(MapGateData gateData, MapScript map)
    {
        // The prefab is chosen by gate type from Resources; for a Type of 2 the path is
        // Prefabs/Map/MapGate_2.
        GameObject tempKey = Resources.Load("Prefabs/Map/MapGate_" + gateData.Type, typeof(GameObject)) as GameObject;
        GameObject gateObj = GameObject.Instantiate(tempKey, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        MapGate mapGate = gateObj.GetComponent<MapGate>();
        gateObj.transform.SetParent(_gatesObj.transform);
        gateObj.name = "gate_" + gateData.GateId.ToString();        
        _mapGates.Add(mapGate);
        mapGate.OnInit(gateData);

        // Gate 21 takes its own X and Y at z -5.1. Every other gate takes its level point's x and
        // y, with z halfway between that point and the previous level's point: z -1 and -2 give
        // -1.5. Both points must already exist in map.Points.
        if (gateData.GateId != 21)
        {                        			
            Vector3 pos = map.Points[gateData.LevelId.ToString()].transform.position;
			Vector3 pos1 = map.Points[(gateData.LevelId-1).ToString()].transform.position;
		
			Vector3 posGate = new Vector3(pos.x, pos.y, (pos.z+pos1.z)/2.0f);
			mapGate.transform.position = posGate;
        }
        else
        {
            mapGate.transform.position = new Vector3(gateData.X, gateData.Y, -5.1f);
        }

        // Every gate starts hidden; CreateGates then shows or opens it according to its progress.
        mapGate.HideForce();
    }

    //*****************************************************************************
    //                  POINTS
    //*****************************************************************************

    protected void CreateItems(MapData mapData, MapScript map)
    {
        int i = 0;
	
        List<GameObject> itemsToDestroy = new List<GameObject>();
        // The i-th child of PointsBaseTransform gets mapData.Items[i]. Children at index MaxPoint
        // or above are destroyed: with MaxPoint 40 and 45 children, the last 5 go.
        foreach (Transform pointBase in map.PointsBaseTransform)
        {            
            if (i < map.MaxPoint)
            {
                CreateItem(pointBase, mapData.Items[i], map);
            }
            else
            {
                itemsToDestroy.Add(pointBase.gameObject);
            }
            i++;          
        }

        for (int j = itemsToDestroy.Count - 1; j >= 0; j--)
        {
            UnityEngine.Object.Destroy(itemsToDestroy[j]);
            itemsToDestroy[j] = null;
        }
        itemsToDestroy.Clear();
    }

    protected MapPoint CreateItem(Transform transf, MapItemData itemData, MapScript map)
    {
        string id = itemData.Id;
        string prevId = itemData.PrevId;
        string type = itemData.Type;
        MapPoint item = transf.GetComponent<MapPoint>();
        // Dictionary.Add throws on a duplicate key, so item ids must be unique.
        map.Points.Add(id, item);
        item.InitPoint(id, prevId, type, map);
        // Every point starts ACTIVE; RefreshPoints overwrites this from saved data.
        item.SetState((int)MapPointState.MPS_ACTIVE, false);

        return item;
    }

    protected void RefreshPoints(MapScript map)
    {

        //create new points
        for (int i = 1; i <= map.MaxPoint; i++)
        {
            string id = i.ToString();
            if (_mapPointsData.ContainsKey(id))
            {
                MapPointData pData = _mapPointsData[id];
                if (pData.State == (int)MapPointState.MPS_COMPLETED)
                {                    
                    TryAddActivePoint(id);
                }
            }
        }

        bool isNextPointBlocked = false;

        foreach (KeyValuePair<string, MapPoint> kvp in map.Points)
        {
            string id = kvp.Key;
            MapPoint item = kvp.Value;

			// Point ids must be numeric strings, since int.Parse throws otherwise.
			int level = int.Parse(id);

			// The blocked flag is sticky: once one level is blocked, every point visited after it
			// is passed true. Visiting levels 1 to 5, with level 3 behind a gate at progress 1,
			// gives false, false, true, true, true.
			isNextPointBlocked = isNextPointBlocked || IsBlockedLevel(level);


            if (_mapPointsData.ContainsKey(id))
            {
                MapPointData pData = _mapPointsData[id];
                item.SetStarsCount(pData.Stars);
                item.UpdateBadge();
				item.SetState(pData.State, isNextPointBlocked);

                // Hides the points behind gates that CreateGates found unlockable. The list is
                // cleared below, so this happens only on the first refresh after CreateGates.
                if (_pointsWithGates.Contains(level))
                {
                    item.gameObject.SetActive(false);
                }
            }
            else
            {
                // Points with no saved entry are shown as BLOCKED.
                item.SetState((int)MapPointState.MPS_BLOCKED, false);
            }
        }

        _pointsWithGates.Clear();
        Save(map);

    }

    private void MarkLevelInProgress(MapScript map)
    {
        int currentLevel = Singleton<GameManager>.Instance.Settings.User.SavedLevel;
        if (currentLevel > 0 && map.Points.ContainsKey(currentLevel.ToString()))
        {
            GameObject particle = GameObject.Instantiate(map.SunburstPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
            particle.transform.SetParent(map.Points[currentLevel.ToString()].transform.parent);
            Vector3 pos = map.Points[currentLevel.ToString()].transform.position;
            pos.z += 1f;
            particle.transform.position = pos;
            particle.transform.localScale = new Vector3(0.8f,0.8f,1);
        }
    }

	protected bool IsBlockedLevel(int level)
	{
		// Returns true when the level's obstacle upgrade has negative progress. It also returns
		// true when the level has a gate that is missing from MapGatesProgress or has progress 1.
		// Gate progress 2 with no blocking obstacle gives false.
		bool isBlocked = false;

		if (Singleton<GameManager>.Instance.GameData.XMLmapObstaclesData.ContainsKey(level))
        {
			string upgradeId = Singleton<GameManager>.Instance.GameData.XMLmapObstaclesData[level].UpgradeId;
			isBlocked = Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(upgradeId) < 0;
        }

		if(Singleton<GameManager>.Instance.GameData.XMLmapGatesData.ContainsKey(level))
		{
			int gateId = Singleton<GameManager>.Instance.GameData.XMLmapGatesData[level].GateId;
			
			isBlocked = isBlocked || !Singleton<GameManager>.Instance.Settings.User.MapGatesProgress.ContainsKey(gateId);

			if(isBlocked)
			{
                return true;
			}
						
			// This is reached only when the gate is listed in progress and no obstacle blocks the
			// level, so the gate's progress alone decides.
			if (Singleton<GameManager>.Instance.Settings.User.MapGatesProgress[gateId] == 1)
			{
				isBlocked = true;
			}
			else
			{
				isBlocked = false;
			}
		}

		return isBlocked;
	}

    protected void PointAfterUpgradeUnlocked(string upgrade, MapScript map)
    {
        // Only the first obstacle whose UpgradeId matches is unblocked; its key is the level id.
        foreach (KeyValuePair<int, MapObstacleData> kvp in Singleton<GameManager>.Instance.GameData.XMLmapObstaclesData)
        {
            if (kvp.Value.UpgradeId == upgrade)
            {
                string level = kvp.Key.ToString();
                MapPoint point = map.Points[level];
                point.UnblockPoint();
                break;
            }
        }
    }
    /// <summary>
    /// Overload for callers without a map reference; it finds the MapScript on the main camera.
    /// </summary>
    protected void TryShowUnlockAnimation()
    {
		MapScript map = Camera.main.transform.GetComponent<MapScript>();
        TryShowUnlockAnimation(map);
    }

    protected void TryShowUnlockAnimation(MapScript map)
    {
        Vector3 pos = new Vector3(0, 0, 0);
        int count = 0;

        foreach (KeyValuePair<string, MapPoint> kvp in map.Points)
        {
            string id = kvp.Key;
            MapPoint p = kvp.Value;

            //identify new point
            if (p.GetPointState() == (int)MapPointState.MPS_ACTIVE && 
						!p.IsBlocked())
            {
                // Each active, unblocked point not yet animated appears, gets AnimationShowed set
                // and stored back into _mapPointsData, and spawns a particle 1 unit lower on z.
                // The particle is destroyed after twice its duration.
                MapPointData pData = _mapPointsData[id];
                if (!pData.AnimationShowed)
                {
                    count++;
                    pos += p.transform.position;
					p.AppearPoint();

                    pData.AnimationShowed = true;
                    _mapPointsData[pData.Id] = pData;

                    GameObject unlockParticlePrefab = GameObject.Instantiate(map.UnlockParticlePrefab, p.transform.position - new Vector3(0f, 0f, 1f), Quaternion.identity) as GameObject;
                    unlockParticlePrefab.name = "particle";
                    UnityEngine.Object.Destroy(unlockParticlePrefab, unlockParticlePrefab.GetComponent<ParticleSystem>().duration*2);
                }
            }
        }

        // MapScript's OnPointsStrategyUpdated is invoked by name: after 1 second when a point was
        // revealed, otherwise after POINTS_DZ.
        if (count > 0)
        {
            MusicManager.playSound(map.UnlockClip);
            Save(map);
            map.Invoke("OnPointsStrategyUpdated", 1f);
        }
        else
        {
            map.Invoke("OnPointsStrategyUpdated", POINTS_DZ);
        }
    }

    private void TryUnlockFirstGate(MapScript map)
    {
        if (_firstGateUnlocking)
        {
            // Moves the map to point '7' only when CreateGates set _firstGateUnlocking.
            map.SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0f, string.Empty, map.Points["7"].transform.position);
        }
    }

    protected void TryAddActivePoint(string previd)
    {
        // previd must be a key in Connections, or the lookup throws.
        List<string> conns = Singleton<GameManager>.Instance.GameData.XMLmapData.Connections[previd];
        for (int i = 0; i < conns.Count; i++)
        {
            // Existing entries are left untouched, so stored stars and states are not reset.
            if (!_mapPointsData.ContainsKey(conns[i]))
            {
                // A new entry is ACTIVE with zero stars, empty lists and AnimationShowed false, so
                // the point is revealed with animation later.
                MapPointData pData = new MapPointData();
                pData.Id = conns[i];
                pData.Stars = 0;
                pData.State = (int)MapPointState.MPS_ACTIVE;
                pData.MaxPoints = 0;
                pData.AnimationShowed = false;
                pData.DepletedResourceVeins = new List<int>();
                pData.OpenedTreasureChests = new List<int>();
                pData.DestroyedRocks = new List<int>();
                _mapPointsData[pData.Id] = pData;
            }
        }
    }

    //*****************************************************************************
    //                  ACCESORIES
    //*****************************************************************************   
    private void DisableAllPoints(MapScript map)
    {   
        // Used on MVT_DialogsStarted and on MVT_PauseForFirstQuest 'off'; EnableAllPoints undoes
        // it.
        foreach (KeyValuePair<string, MapPoint> kvp in map.Points)
        {
            kvp.Value.DisableTemporary();
        }
    }

    private void DisableAllGates()
    {
        for(int i = 0; i < _mapGates.Count; i++)
        {
            _mapGates[i].DisableTemporary();
        }
    }

    private void EnableAllPoints(MapScript map)
    {
        foreach (KeyValuePair<string, MapPoint> kvp in map.Points)
        {
            kvp.Value.EnableTemporary();
        }
    }

    private void EnableAllGates()
    {
        for(int i = 0; i < _mapGates.Count; i++)
        {
            _mapGates[i].EnableTemporary();
        }
    }

    public void Save(MapScript map)
    {
        Debug.Log("Save Map");
        Singleton<GameManager>.Instance.Settings.User.MapLastPosX = map.ACamera.transform.position.x;
        Singleton<GameManager>.Instance.Settings.User.MapLastPosY = map.ACamera.transform.position.y;
        // Hands the shared dictionary back to the user settings.
        Singleton<GameManager>.Instance.Settings.User.MapPointsData = _mapPointsData;
    }
       
}
