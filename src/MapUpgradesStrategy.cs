/*
 * Drives the unlocking of decorative map upgrades and the map caution marker. OnCreate binds each
 * child of the upgrades root to its data by name, sets up the boat for the highest reached level
 * and shows a caution at the first blocked obstacle. OnInit queues upgrades whose saved progress
 * is 0, and Update plays them one by one, because each unlock resets _upgradeTimer and its expiry
 * starts the next. When the queue is empty the map is unpaused, or the blacksmith window is opened
 * on early levels. An MVT_UnlockUpgrade value plays a single unlock by id through the same path.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UpgradeElementData
{
	public string Name;
	public string Atlas;
	public float X;
	public float Y;
	public float Layer;
}

/// <summary>
/// One entry of XMLupgradeItemsData, keyed by the upgrade object's name and passed to
/// MapUpgrade.InitUpgrade.
/// </summary>
[System.Serializable]
public class UpgradeItemData
{
	public bool IsUpgrade = true;
	public string Id = string.Empty;
	public List<UpgradeElementData> DSprites = new List<UpgradeElementData>();
	public List<UpgradeElementData> USprites = new List<UpgradeElementData>();
}

//******************************************************************************
//MapUpgradesStrategy
//******************************************************************************  
public class MapUpgradesStrategy : IMapStrategy
{
	/// <summary>
	/// Each list holds a single MapUpgrade keyed by its object name, yet unlocks loop over the
	/// whole list.
	/// </summary>
	private Dictionary<string, List<MapUpgrade>> _upgrades;
	private List<string> _upgradesToUnlock;
	/// <summary>
	/// Counts down only while positive; -1 means idle.
	/// </summary>
	private float _upgradeTimer;
	private bool _isNeedOpenBlacksmith;
	private string _cautionUpgrade = string.Empty;
	
	public MapUpgradesStrategy()
	{
	}

	public void OnCreate(MapScript map)
	{
		_upgradeTimer = -1;

		CreateUpgrades(Singleton<GameManager>.Instance.GameData.XMLupgradeItemsData, map);
		_upgradesToUnlock = new List<string>();
		_isNeedOpenBlacksmith = false;

		int maxLevelCompleted = Singleton<GameManager>.Instance.Settings.User.GetMaxLevel();
		MapBoatData boatNameParams = new MapBoatData();
		boatNameParams.BoatName = string.Empty;
		int viRealLevelNumber = 0;
		
		// Picks the boat entry with the largest level key not above the highest completed level:
		// with keys 5, 10 and 20 and level 12 it takes 10. With no such positive key the name
		// stays empty and nothing changes.
		foreach(KeyValuePair<int, MapBoatData> range in Singleton<GameManager>.Instance.GameData.XMLboatsData)
		{
			if (maxLevelCompleted >= range.Key && range.Key > viRealLevelNumber)
			{
				viRealLevelNumber = range.Key;
				boatNameParams = range.Value;
			}
		}

		GameObject boat = map.BoatUpgrade;
		boat.SetActive(false);
		if (boatNameParams.BoatName != string.Empty)
		{
			if (boatNameParams.BoatName != "BoatObstacle")
			{
				// Any boat other than BoatObstacle locks that obstacle; Boat is a placed object,
				// and any other name is an upgrade to unlock.
				_upgrades["BoatObstacle"][0].LockForce();
				if (boatNameParams.BoatName != "Boat")
				{
					_upgrades[boatNameParams.BoatName][0].UnlockForce();
				}
				else
				{
					boat.SetActive(true);
					int i = 0;
					Vector3 position = new Vector3();
					foreach (Transform _point in map.PointsBaseTransform)
					{
						// The boat sits at the map point of its level, index key - 1, shifted by
						// Dx and Dy; with fewer points the position stays at the origin plus the
						// shift.
						if (i == viRealLevelNumber - 1)
						{
							position = _point.position;
							break;
						}
						i++;
					}
					position.z = -6f;
					position.x += boatNameParams.Dx;
					position.y += boatNameParams.Dy;
					// Dir scales x, so a negative value mirrors the boat.
					boat.transform.localScale = new Vector3 (boatNameParams.Dir, 1f, 1f);
					boat.transform.position = position;
				}
			}	
		}

		bool obstacleAllShownup = false;
		foreach (KeyValuePair<int, MapObstacleData> mapObstacleData in Singleton<GameManager>.Instance.GameData.XMLmapObstaclesData)
		{
			string strupgradeId = mapObstacleData.Value.UpgradeId;
			int obstacleLevel = mapObstacleData.Key;
			// A caution marks an obstacle whose preceding level's map point is active while its
			// upgrade progress is still negative; only the first such entry found is shown, and
			// its id is kept so an unlock can close it.
			string sPreLevelNumberKey = (obstacleLevel - 1).ToString();
			MapPointData mapPoint = null;
			Singleton<GameManager>.Instance.Settings.User.MapPointsData.TryGetValue(sPreLevelNumberKey, out mapPoint);
			if (mapPoint != null && mapPoint.State == (int)MapPointState.MPS_ACTIVE &&
				Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(strupgradeId) < 0)
			{
				map.Caution.GetComponent<MapCaution>().Show(new Vector2(mapObstacleData.Value.X, mapObstacleData.Value.Y));
				obstacleAllShownup = true;
				_cautionUpgrade = strupgradeId;
				break;
			}
		}
		
		if (!obstacleAllShownup)
		{
			map.Caution.gameObject.SetActive(false);
		}
	}
	
	public void OnInit(MapScript map)
	{
		TryUnlockUpgrades(map);
	}
	
	public void Update(MapScript map, float dt)
	{
		if (_upgradeTimer > 0)
		{
			_upgradeTimer -= dt;
			// Only the step that crosses zero triggers the next unlock; each new unlock sets the
			// timer again, which continues the chain.
			if (_upgradeTimer <= 0)
			{
				TryPlayUpgradeUnlockAnimation(map);
			}
		}
	}
	
	public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
	{
		if (type == MapValueType.MVT_UnlockUpgrade)
		{
			PlayUpgradeUnlockAnimation(str, map);
		}
	}
	
	public void OnMouseDown(MapScript map, Vector2 pos){}

	public void OnMouseMove(MapScript map, Vector2 pos){}

	public void OnMouseUp(MapScript map, Vector2 pos){}
	
	private void CreateUpgrades(Dictionary<string, UpgradeItemData> upgradesData, MapScript map)
	{
		_upgrades = new Dictionary<string, List<MapUpgrade>>();
		
		Transform upgradesBaseTransform = map.UpgradesBaseTransform;
		foreach(Transform tr in upgradesBaseTransform)
		{
			MapUpgrade scgmUpgrade = tr.GetComponent<MapUpgrade>();
			
			string upgradeName = tr.name;
			// The child's name must be a key of XMLupgradeItemsData, and two children with the
			// same name make Add throw.
			scgmUpgrade.InitUpgrade(Singleton<GameManager>.Instance.GameData.XMLupgradeItemsData[upgradeName]);
			
			_upgrades.Add(upgradeName, new List<MapUpgrade>());
			_upgrades[upgradeName].Add(scgmUpgrade);
		}
	}
	
	private void TryUnlockUpgrades(MapScript map)
	{
		foreach (KeyValuePair<string, int> entry in Singleton<GameManager>.Instance.Settings.User.UpgradesProgress)
		{
			// Only upgrades with progress exactly 0 are queued.
			if (entry.Value == 0)
			{
				_upgradesToUnlock.Add(entry.Key);
			}
		}
		
		if (_upgradesToUnlock.Count > 0)
		{
			// The first unlock starts half a second after init.
			_upgradeTimer = 0.5f;
		}
	}
	
	private void TryPlayUpgradeUnlockAnimation(MapScript map)
	{
		if (_upgradesToUnlock.Count > 0)
		{
			string id = _upgradesToUnlock[0];
			PlayUpgradeUnlockAnimation(id, map);
			_upgradesToUnlock.RemoveAt(0);
			
			// Remembers whether the last played unlock was the blacksmith, for the empty-queue
			// branch below.
			if (id == "Blacksmith")
			{
				_isNeedOpenBlacksmith = true;
			}
			else
			{
				_isNeedOpenBlacksmith = false;
			}
		}
		else if (_isNeedOpenBlacksmith && Singleton<GameManager>.Instance.Settings.User.GetMaxLevel() < 5)
		{
		//The map should be paused to start the tutorial, but there can be no upgrades to open a blacksmith window
			map.Invoke("CallBlacksmithWindow", 1);
		}
		else
		{
			// With the queue empty and no blacksmith window due, the pause set during unlocks is
			// lifted.
			map.SetPause(MapPauseType.MPT_None);
		}
	}
	
	private void PlayUpgradeUnlockAnimation(string id, MapScript map)
	{
		if (id == "Blacksmith")
		{
			_isNeedOpenBlacksmith = true;
		}
		else
		{
			_isNeedOpenBlacksmith = false;
		}

		map.HideSpecificClouds(id);

		if (_cautionUpgrade == id)
		{
			map.Caution.GetComponent<MapCaution>().ClosePopup();
			map.Caution.gameObject.SetActive(false);		
		}
		
		// The map stays paused until TryPlayUpgradeUnlockAnimation lifts the pause or calls the
		// blacksmith window.
		map.SetPause(MapPauseType.MPT_Interface);
		map.WasMoveAfterUpgrade = true;
		// The next queue step waits for the map move plus the unlock.
		_upgradeTimer = MapConsts.MAP_MOVE_TIME + MapConsts.UNLOCK_UPGRADE_SPEED;
		Vector2 pos = _upgrades[id][0].transform.position;
		map.SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0, string.Empty, pos);
		
		for (int i = 0; i < _upgrades[id].Count; ++i)
		{
			// Unlocking waits MAP_MOVE_TIME so it starts once the map has moved to the upgrade.
			_upgrades[id][i].UnlockWithDelay(MapConsts.MAP_MOVE_TIME);
		}
	}
}
