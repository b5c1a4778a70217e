using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;

public sealed class PlayerSettings
{
	public static int SettingsVersion = 85;
	
	public UserData User = null;
    public Dictionary<string, UserData> Users = new Dictionary<string, UserData>();	
	public Dictionary<int, MatchLevelInfo> LevelsInfo = new Dictionary<int, MatchLevelInfo>();
	public Dictionary<string, CursorData> AvailableCursors;
	
	public Vector2 UserSelectionNorm { get; set; }
	
	public PlayerSettings()
	{
		UserSelectionNorm = new Vector2(0, 0);
		
		AvailableCursors = new Dictionary<string, CursorData>();
		
		AvailableCursors.Add("custom_cursor_0", new CursorData{
			Texture = Resources.Load("art/common/custom_cursor_0", typeof(Texture2D)) as Texture2D,
			CursorMode = CursorMode.ForceSoftware,
			HotSpot = new Vector2(0, 64)
		});
		
		AvailableCursors.Add("custom_cursor_1", new CursorData{
			Texture = Resources.Load("art/common/custom_cursor_1", typeof(Texture2D)) as Texture2D,
			CursorMode = CursorMode.ForceSoftware,
			HotSpot = new Vector2(0, 64)
		});
		
		AvailableCursors.Add("custom_cursor_2", new CursorData{
			Texture = Resources.Load("art/common/custom_cursor_2", typeof(Texture2D)) as Texture2D,
			CursorMode = CursorMode.ForceSoftware,
			HotSpot = new Vector2(0, 64)
		});
		
		AvailableCursors.Add("custom_cursor_zoom", new CursorData{
			Texture = Resources.Load("art/common/custom_cursor_zoom", typeof(Texture2D)) as Texture2D,
			CursorMode = CursorMode.ForceSoftware,
			HotSpot = new Vector2(32, 32)
		});
		
		AvailableCursors.Add("custom_cursor_move", new CursorData{
			Texture = Resources.Load("art/common/custom_cursor_move", typeof(Texture2D)) as Texture2D,
			CursorMode = CursorMode.ForceSoftware,
			HotSpot = new Vector2(64, 64)
		});
		
		AvailableCursors.Add("empty", new CursorData{
			Texture = null,
			CursorMode = CursorMode.ForceSoftware,
			HotSpot = new Vector2(0, 0)
		});
	}
	
	public static string ObjectToStr<T>(T _saveMe)
	{
		BinaryFormatter b = new BinaryFormatter();
		MemoryStream m = new MemoryStream();
		
		b.Serialize(m, _saveMe);
		
		return Convert.ToBase64String(m.GetBuffer());
	}
	
	public static T StrToObject<T>(string _data) where T : class
	{
		BinaryFormatter b = new BinaryFormatter();
		
		if(!String.IsNullOrEmpty(_data))
		{
			try
			{
				MemoryStream m = new MemoryStream(Convert.FromBase64String(_data));
				T ret = (b.Deserialize(m)) as T;
				
				return ret;
			}
			catch(Exception e)
			{
				throw new Exception(e.Message);
			}
		}
		
		throw new Exception("_data is null or empty");
	}
	
	public void Load()
	{	
		var settingsVersion = -1;
		if(PlayerPrefs.HasKey("SettingsVersion"))
		{
			settingsVersion = PlayerPrefs.GetInt("SettingsVersion");
		}
		else
		{
			ResetSettings();
			PlayerPrefs.SetInt("SettingsVersion", SettingsVersion);
			PlayerPrefs.Save();
			return;
		}
		
		if(settingsVersion != SettingsVersion)
		{
			ResetSettings();
			PlayerPrefs.SetInt("SettingsVersion", SettingsVersion);
			PlayerPrefs.Save();
			return;
		}
		
		StandaloneSavedData savedData = null;	
#if !UNITY_WEBPLAYER	
		string fileName = Environment.GetFolderPath(
				Environment.SpecialFolder.MyDocuments) + "/SilverTale/" + "save.die";
	
		savedData = (StandaloneSavedData)BinarySaver.Load(fileName);
#endif
		if(savedData == null)
		{
			ResetSettings();
		}
		else
		{
			Users = savedData.Users;
			LevelsInfo = savedData.LevelsInfo;
			ChangeUser(savedData.CurrentUser);
			
			UserSelectionNorm = new Vector2(savedData.UserSelectionNormX, savedData.UserSelectionNormY);
		}
	}
	
	public void Save(bool isExitSave = false)
	{
		Debug.Log("TrySaveGameToDisk");
		if(!isExitSave)
		{
			return;
		}
		
		StandaloneSavedData savedData = new StandaloneSavedData();
		savedData.Users = Users;
		
		savedData.LevelsInfo = LevelsInfo;
		savedData.CurrentUser = User.Name;
		
		savedData.UserSelectionNormX = UserSelectionNorm.x;
		savedData.UserSelectionNormY = UserSelectionNorm.y;
		
		savedData.SettingsVersion = SettingsVersion;
		
		//save to My documents	
		#if !UNITY_WEBPLAYER
		string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + 
            "/SilverTale" ;
        if ( !System.IO.Directory.Exists ( path ) )
        {
            System.IO.Directory.CreateDirectory( path );
        }
Debug.Log("PRESAVE");
		BinarySaver.Save( savedData, path + "/save.die" );
		Debug.Log("AFTERSAVE");
		#endif
		PlayerPrefs.SetInt("SettingsVersion", SettingsVersion);
		PlayerPrefs.Save();
	}
	
	public void ResetSettings()
	{
		PlayerPrefs.DeleteAll();
		Users.Clear();
		
		LevelsInfo.Clear();

		PreloadLevel(1);
		
		AddUser("default");
		ChangeUser("default");
		
		Save();
	}
	
	public void PreloadLevel(int level)
	{
		if(level > Singleton<GameManager>.Instance.GameData.XMLmapData.Items.Count)
		{
			return;
		}

		MatchLevelInfo matchLevelInfo = null;

		LevelsInfo.TryGetValue(level, out matchLevelInfo);

		if(matchLevelInfo == null)
		{
			new MatchMapDataLoader(Singleton<GameManager>.Instance.GameData.XMLmapData.Items[level - 1].Level, OnMapLoadComplete, level);
		}
	}

	private void OnMapLoadComplete(MatchMapDataLoader mapData)
	{
		MatchLevelInfo matchLevelInfo = new MatchLevelInfo();
		
		matchLevelInfo.ResourseVeinsCount = mapData.ResourseVeinsCount;
		matchLevelInfo.RocksCount = mapData.RocksCount;
		matchLevelInfo.GroundTilesCount = mapData.GroundTilesCount;
		matchLevelInfo.TreasureChestsCount = mapData.TreasureChestsCount;
		matchLevelInfo.CratesAndDirts = mapData.CratesAndDirts;
		matchLevelInfo.LevelType = mapData.LevelType;
		matchLevelInfo.Scores = mapData.Scores;
		
		matchLevelInfo.LevelNumber = mapData.LevelNumber;
		
		matchLevelInfo.FewestMoves = mapData.FewestMoves;
		
		matchLevelInfo.IsGoldChest = mapData.IsGoldChest;
		
		LevelsInfo[mapData.LevelNumber] = matchLevelInfo;
	}

	public void AddUser(string name)
	{
		foreach(KeyValuePair<string, UserData> pair in Users)
		{
			if(pair.Value.Name == name)
			{
				Debug.Log("User " + name + "Exists!");
				return;
			}
		}
		
		UserData userData = new UserData();
		userData.Name = name;
		userData.SetDefaults();
		
		Users[name] = userData;
	}
	
	public void RemoveUser(string name)
	{
		Users.Remove(name);
	}
	
	public void ChangeUser(string name)
	{
		User = Users[name];
		
		SetMusicVolume(User.MusicVolume);
		SetSoundVolume(User.SoundVolume);
		SetVoiceVolume(User.VoiceVolume);
		
		SetFullScreen(User.Fullscreen);
		SetAspectRatio(User.AspectRatio);
		
		SetCustomCursor(User.CustomCursor);
		SetCustomCursorName(User.CustomCursorName);
		
		Singleton<GameManager>.Instance.Settings.Save();
	}
	
	public void EnableCraftItemSlot(GameData.CraftItemType atype)
	{
		if(User.CraftItemsProgress.ContainsKey(atype))
		{
			return;
		}
		
		User.CraftItemsProgress[atype] = new SerVect2i(Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[atype].Count, 1);
	}
	
	public int GetUpgradeProgress(string id)
	{
		if(User.UpgradesProgress.ContainsKey(id))
		{
			return User.UpgradesProgress[id];
		}
		
		return -1;
	}
	
	public void SetUpgradeProgress(string id, int state)
	{
		User.UpgradesProgress[id] = state;
		if(id == "Casino" && state >= 0)
		{
			Singleton<GameManager>.Instance.isNeedReminder = true;
			User.ShowReminderOnExit = true;
		}
	}
	
	public void UpdateHorse()
	{
		if(User.HorseType < 0)
		{
			return;
		}
		
		float time = (float)(DateTime.UtcNow - User.HorseLastTime).TotalSeconds;
		
		if(time < 0)
		{
			User.HorseFoodTimer = 0;
			User.HorseStaminaTimer = 0;
		}
		else
		{
			User.HorseFoodTimer -= time;
			User.HorseStaminaTimer -= time;
		}
		UpdateHorseMeters();
	}
	
	public void UpdateHorseBeforeLevel()
	{
		if(User.HorseType < 0)
		{
			return;
		}
		
		float time = MapConsts.HORSE_DEPLETE_PER_LEVEL;
		
		if(time < 0)
		{
			User.HorseFoodTimer = 0;
			User.HorseStaminaTimer = 0;
		}
		else
		{
			User.HorseFoodTimer -= time;
			User.HorseStaminaTimer -= time;
		}
		UpdateHorseMeters();
	}
	
	public void AddHorse(int atype)
	{
		User.HorseType = atype;
		User.HorseLastTime = DateTime.UtcNow;
		User.HorseCurrentState = GameData.HorseState.Dying;
		User.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME;
		User.HorseStaminaTimer = MapConsts.HORSE_STAMINA_MAX_TIME;
		UpdateHorseMeters();
	}
	
	public void UpdateHorseMeters(float coef = 1)
	{
		if(User == null)
		{
			Debug.Log("ERROR_B User = null -------------------------------------------");
			return;
		}
		
		if(User.HorseType < 0)
		{
			return;
		}
		User.HorseLastTime = DateTime.UtcNow;
		
		float fTime = Time.deltaTime / MapConsts.HORSE_FOOD_MAX_TIME * coef;
		if(User.HorseFoodTimer > 0)
		{
			User.HorseFoodTimer -= fTime;
			if(User.HorseFoodTimer < 0)
			{
				User.HorseFoodTimer = 0;
			}
			EventData eventData = new EventData("OnHorseFoodMeterChangedEvent");
			eventData.Data["norm"] = User.HorseFoodTimer / MapConsts.HORSE_FOOD_MAX_TIME;
			Singleton<GameManager>.Instance.EventManager.CallOnHorseFoodMeterChangedEvent(eventData);
		}
		if(User.HorseStaminaTimer > 0)
		{
			User.HorseStaminaTimer -= fTime;
			if(User.HorseStaminaTimer < 0)
			{
				User.HorseStaminaTimer = 0;
			}
			EventData eventData = new EventData("OnHorseStaminaMeterChangedEvent");
			eventData.Data["norm"] = User.HorseStaminaTimer / MapConsts.HORSE_STAMINA_MAX_TIME;
			Singleton<GameManager>.Instance.EventManager.CallOnHorseStaminaMeterChangedEvent(eventData);
		}
		UpdateHorseState();
	}

	public void UpdateHorseState()
	{
		float food = User.HorseFoodTimer / MapConsts.HORSE_FOOD_MAX_TIME;
		float stamina = User.HorseStaminaTimer / MapConsts.HORSE_STAMINA_MAX_TIME;
		GameData.HorseState newState = GameData.HorseState.Healthy;
		if(food <= MapConsts.HORSE_MALNOURISHED_STATE_LIMIT || stamina <= MapConsts.HORSE_MALNOURISHED_STATE_LIMIT)
		{
			newState = GameData.HorseState.Dying;
		}
		else if(food <= MapConsts.HORSE_NORMAL_STATE_LIMIT || stamina <= MapConsts.HORSE_NORMAL_STATE_LIMIT)
		{
			newState = GameData.HorseState.Malnourished;
		}
		else if(food <= MapConsts.HORSE_HEALTHY_STATE_LIMIT || stamina <= MapConsts.HORSE_HEALTHY_STATE_LIMIT)
		{
			newState = GameData.HorseState.Normal;
		}
		if(newState != User.HorseCurrentState)
		{
			User.HorseCurrentState = newState;
			EventData eventData = new EventData("OnHorseStateChangedEvent");
			Singleton<GameManager>.Instance.EventManager.CallOnHorseStateChangedEvent(eventData);
		}
	}
	
	public bool FeedHorse()
	{
		if(User.HorseCurrentState == GameData.HorseState.Dying)
		{
			return false;
		}
		if(User.Resources[ResourceType.Food] == 0)
		{
			return false;
		}
		float foodToFeed = MapConsts.MAX_FOOD_TO_FEED_HORSE;
		if(User.Resources[ResourceType.Food] < foodToFeed)
		{
			foodToFeed = User.Resources[ResourceType.Food];
		}
		float enerconq = MapConsts.HORSE_FOOD_MAX_TIME - User.HorseFoodTimer;
		int inter = (int)(enerconq/(MapConsts.HORSE_FOOD_MAX_TIME * MapConsts.HORSE_FEED_SPEED/MapConsts.MAX_FOOD_TO_FEED_HORSE));
		if(foodToFeed > inter)
		{
			foodToFeed = inter;
		}
		if(foodToFeed <= 0)
		{
			return false;
		}
		
		MusicManager.playSound("horse");
		User.Resources[ResourceType.Food] -= (int)foodToFeed;
		User.HorseFoodTimer += MapConsts.HORSE_FEED_SPEED * MapConsts.HORSE_FOOD_MAX_TIME * (foodToFeed/MapConsts.MAX_FOOD_TO_FEED_HORSE);
		if(User.HorseFoodTimer > MapConsts.HORSE_FOOD_MAX_TIME)
		{
			User.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME;
		}
		
		EventData eventData = new EventData("OnHorseFoodMeterChangedEvent");
		eventData.Data["norm"] = User.HorseFoodTimer / MapConsts.HORSE_FOOD_MAX_TIME;
		Singleton<GameManager>.Instance.EventManager.CallOnHorseFoodMeterChangedEvent(eventData);
		
		EventData resEvenData = new EventData("OnResourceCollectedEvent");
		resEvenData.Data["update_food_force"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(resEvenData);
		
		UpdateHorseState();
		
		return true;
	}
	
	public void UseHorseItem(GameData.CraftItemType atype)
	{
		if(User.HorseCurrentState == GameData.HorseState.Dying)
		{
			return;
		}
		if(User.HorseItems[atype] < 1)
		{
			return;
		}
		float sttimer = User.HorseStaminaTimer/MapConsts.HORSE_STAMINA_MAX_TIME;
		int inter = (int)(15 * sttimer + 0.5f);
		if(inter >= 15)
		{
			return;
		}
		User.HorseItems[atype] -= 1;
		MusicManager.playSound("horse");
		if(atype == GameData.CraftItemType.Horseshoe)
		{
			User.HorseStaminaTimer += MapConsts.HORSE_STAMINA_SPEED_HORSESHOE * MapConsts.HORSE_STAMINA_MAX_TIME;
		}
		else if(atype == GameData.CraftItemType.Saddle)
		{
			User.HorseStaminaTimer += MapConsts.HORSE_STAMINA_SPEED_SADDLE * MapConsts.HORSE_STAMINA_MAX_TIME;
		}
		else if(atype == GameData.CraftItemType.Reins)
		{
			User.HorseStaminaTimer += MapConsts.HORSE_STAMINA_SPEED_REINS * MapConsts.HORSE_STAMINA_MAX_TIME;
		}
		else if(atype == GameData.CraftItemType.Brush)
		{
			User.HorseStaminaTimer += MapConsts.HORSE_STAMINA_SPEED_BRUSH * MapConsts.HORSE_STAMINA_MAX_TIME;
		}
		
		User.HorseStaminaTimer = Mathf.Min(User.HorseStaminaTimer, MapConsts.HORSE_STAMINA_MAX_TIME);
		if(User.HorseStaminaTimer > MapConsts.HORSE_STAMINA_MAX_TIME)
		{
			User.HorseFoodTimer = MapConsts.HORSE_STAMINA_MAX_TIME;
		}
		
		EventData eventData = new EventData("OnHorseStaminaMeterChangedEvent");
		eventData.Data["norm"] = User.HorseStaminaTimer / MapConsts.HORSE_STAMINA_MAX_TIME;
		Singleton<GameManager>.Instance.EventManager.CallOnHorseStaminaMeterChangedEvent(eventData);
		
		UpdateHorseState();
	}
	
	public void ReviveHorse()
	{
		User.HorseCurrentState = GameData.HorseState.Healthy;
		User.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME;
		User.HorseStaminaTimer = MapConsts.HORSE_STAMINA_MAX_TIME;
		EventData eventData = new EventData("OnHorseStateChangedEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnHorseStateChangedEvent(eventData);
		UpdateHorseMeters();
	}
	
	public void SetCustomCursor(bool custom)
	{	
		User.CustomCursor = custom;
		
		if(custom)
		{
			CursorData cursor = AvailableCursors[User.CustomCursorName];
			Cursor.SetCursor(cursor.Texture, new Vector2(0,0), cursor.CursorMode);
		}
		else
		{
			Cursor.SetCursor(null, new Vector2(0,0), CursorMode.Auto);
		}
	}
	
	public void SetCustomCursorForce(string cursorName)
	{
		CursorData cursor = AvailableCursors[cursorName];
		Cursor.SetCursor(cursor.Texture, cursor.HotSpot, cursor.CursorMode);
	}
	
	public void SetCustomCursorName(string cursorName)
	{
		User.CustomCursorName = cursorName;
	}
	
	public void RefreshCursor()
	{
		SetCustomCursor(User.CustomCursor);
	}
	
	public void SetMusicVolume(float fVolume)
	{
		User.MusicVolume = fVolume;
		MusicManager.setMusicVolume(fVolume);
	}
	
	public void SetSoundVolume(float fVolume)
	{
		User.SoundVolume = fVolume;
		MusicManager.setSoundVolume(fVolume);
	}
	
	public void SetVoiceVolume(float fVolume)
	{
		User.VoiceVolume = fVolume;
	}
	
	public void SetFullScreen(bool isFullscreen)
	{
		User.Fullscreen = isFullscreen;
		Screen.fullScreen = isFullscreen;
	}
	
	public void SetAspectRatio(bool isAspectRatio)
	{
		User.AspectRatio = isAspectRatio;
		
		var eventData = new EventData("OnScreenResolutionChanged");
		eventData.Data["fromuser"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnScreenResolutionChangedEvent(eventData);
	}
	
	public void SetAutoDialogs(bool isAutoDialogs)
	{
		User.AutoDialogs = isAutoDialogs;
	
	}
	public void SetTutorials(bool isTutorials)
	{
		User.Tutorials = isTutorials;
	
	}
	
	
	public bool IsCanCompleteQuest(string id)
	{
		QuestData quest = Singleton<GameManager>.Instance.GameData.XMLquestsData[id];	
		for(int i = 0; i < quest.RequiredItems.Count; i++)
		{
			GameData.ItemType itemId = quest.RequiredItems[i].Id;
			int itemCount = quest.RequiredItems[i].Count;
			if(itemId == GameData.ItemType.Wood)
			{
				if(User.Resources[ResourceType.Wood] < itemCount)
					return false;
			}
			else if(itemId == GameData.ItemType.Stone)
			{
				if(User.Resources[ResourceType.Stone] < itemCount)
					return false;
			}
			else if(itemId == GameData.ItemType.Food)
			{
				if(User.Resources[ResourceType.Food] < itemCount)
					return false;
			}
			else if(User.GetItemsCount(itemId) < itemCount)
			{
				return false;
			}
		}
		return true;
	}
	
	public void RemoveItemsForQuest(string id)
	{
		QuestData quest = Singleton<GameManager>.Instance.GameData.XMLquestsData[id];	
		for(int i = 0; i < quest.RequiredItems.Count; i++)
		{
			GameData.ItemType itemId = quest.RequiredItems[i].Id;
			int itemCount = quest.RequiredItems[i].Count;
			if(itemId == GameData.ItemType.Wood)
			{
				User.Resources[ResourceType.Wood] -= itemCount;
				EventData eventData = new EventData("OnResourceCollectedEvent");
				eventData.Data["type"] = (int)GameData.ItemType.Wood;
				eventData.Data["amount"] = (int)User.Resources[ResourceType.Wood];
				Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
			}
			else if(itemId == GameData.ItemType.Stone)
			{
				User.Resources[ResourceType.Stone] -= itemCount;
				EventData eventData = new EventData("OnResourceCollectedEvent");
				eventData.Data["type"] = (int)GameData.ItemType.Stone;
				eventData.Data["amount"] = (int)User.Resources[ResourceType.Stone];
				Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
			}
			else if(itemId == GameData.ItemType.Food)
			{
				User.Resources[ResourceType.Food] -= itemCount;
				EventData eventData = new EventData("OnResourceCollectedEvent");
				eventData.Data["type"] = (int)GameData.ItemType.Food;
				eventData.Data["amount"] = (int)User.Resources[ResourceType.Food];
				Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
			}
			else
			{
				User.RemoveItem(itemId, itemCount);
			}
		}
	}
	
	public Dictionary<GameData.ItemType, int> GetItemsNeeded()
	{
		Dictionary<GameData.ItemType, int> itemsNeeded = new Dictionary<GameData.ItemType, int>();
		
		if(!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("killian"))
		{
			CraftItemData craftItem = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[GameData.CraftItemType.Bomb];
			for(int i = 0, size = craftItem.RequiredItems.Count; i < size; i++)
			{
				int needed = IsEnoughItems(craftItem.RequiredItems[i].Id, craftItem.RequiredItems[i].Count);
				if(needed > 0)
				{
					itemsNeeded[craftItem.RequiredItems[i].Id] = craftItem.RequiredItems[i].Count;
				}
			}
		}
		for(int j = 0; j < User.CurrentQuests.Count; j++)
		{
			string questId = User.CurrentQuests[j];
			QuestData quest = Singleton<GameManager>.Instance.GameData.XMLquestsData[questId];
			
			for(int k = 0; k < quest.RequiredItems.Count; k++)
			{
				GameData.ItemType itemType = quest.RequiredItems[k].Id;
				if(itemType == GameData.ItemType.Dynamite)
				{
					CraftItemData dynamite = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[GameData.CraftItemType.Dynamite];
					for(int i = 0, size = dynamite.RequiredItems.Count; i < size; i++)
					{
						int needed = IsEnoughItems(dynamite.RequiredItems[i].Id, dynamite.RequiredItems[i].Count);
						if(needed > 0)
						{
							if(!itemsNeeded.ContainsKey(dynamite.RequiredItems[i].Id))
							{
								itemsNeeded[dynamite.RequiredItems[i].Id] = dynamite.RequiredItems[i].Count;
							}
							else
							{
								itemsNeeded[dynamite.RequiredItems[i].Id] += dynamite.RequiredItems[i].Count;
							}
						}
					}
				}
				else if((int)itemType >= (int)GameData.ItemType.Phoenix)
				{
					int itemCount = quest.RequiredItems[k].Count;
					
					if(!itemsNeeded.ContainsKey(itemType))
					{
						itemsNeeded[itemType] = itemCount;
					}
					else
					{
						itemsNeeded[itemType] += itemCount;
					}
				}
			}
		}
		
		List<GameData.ItemType> wayToRemove = new List<GameData.ItemType>();
		foreach(KeyValuePair<GameData.ItemType, int> pair in itemsNeeded)
		{
			wayToRemove.Add(pair.Key);
		}
		foreach(GameData.ItemType type in wayToRemove)
		{
			itemsNeeded[type] -= User.GetItemsCount(type);
		}
		
		for(int i = 0; i < wayToRemove.Count; i++)
		{
			if(itemsNeeded[wayToRemove[i]] <= 0)
			{
				itemsNeeded.Remove(wayToRemove[i]);
			}
		}
		
		return itemsNeeded;
	}
	
	public Dictionary<GameData.ItemType, int> GetItemsNeededForBlockerQuest(string questId)
	{
		Dictionary<GameData.ItemType, int> itemsNeeded = new Dictionary<GameData.ItemType, int>();
		QuestData quest = Singleton<GameManager>.Instance.GameData.XMLquestsData[questId];
		
		for(int k = 0; k < quest.RequiredItems.Count; k++)
		{
			GameData.ItemType itemType = quest.RequiredItems[k].Id;
			if(itemType == GameData.ItemType.Dynamite)
			{
				CraftItemData dynamite = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[GameData.CraftItemType.Dynamite];
				for(int i = 0, size = dynamite.RequiredItems.Count; i < size; i++)
				{
					int needed = IsEnoughItems(dynamite.RequiredItems[i].Id, dynamite.RequiredItems[i].Count);
					if(needed > 0)
					{
						if(!itemsNeeded.ContainsKey(dynamite.RequiredItems[i].Id))
						{
							itemsNeeded[dynamite.RequiredItems[i].Id] = dynamite.RequiredItems[i].Count;
						}
						else
						{
							itemsNeeded[dynamite.RequiredItems[i].Id] += dynamite.RequiredItems[i].Count;
						}
					}
				}
			}
			else if((int)itemType >= (int)GameData.ItemType.Phoenix)
			{
				int itemCount = quest.RequiredItems[k].Count;
				
				if(!itemsNeeded.ContainsKey(itemType))
				{
					itemsNeeded[itemType] = itemCount;
				}
				else
				{
					itemsNeeded[itemType] += itemCount;
				}
			}
		}
		
		List<GameData.ItemType> wayToRemove = new List<GameData.ItemType>();
		foreach(KeyValuePair<GameData.ItemType, int> pair in itemsNeeded)
		{
			wayToRemove.Add(pair.Key);
		}
		foreach(GameData.ItemType type in wayToRemove)
		{
			itemsNeeded[type] -= User.GetItemsCount(type);
		}
		
		for(int i = 0; i < wayToRemove.Count; i++)
		{
			if(itemsNeeded[wayToRemove[i]] <= 0)
			{
				itemsNeeded.Remove(wayToRemove[i]);
			}
		}
		
		return itemsNeeded;
	}
	
	public int IsEnoughItems(GameData.ItemType itemType, int itemsNeeded)
	{
		if(itemType == GameData.ItemType.Wood)
		{
			return 0;
		}
		if(itemType == GameData.ItemType.Stone)
		{
			return 0;
		}
		if(itemType == GameData.ItemType.Food)
		{
			return 0;
		}
	
		return itemsNeeded - Singleton<GameManager>.Instance.Settings.User.GetItemsCount(itemType);
			
	}
	
	public bool IsAllArtifactsCollected()
	{
		for(GameData.ItemType i = GameData.ItemType.HouseWinderfall; i <= GameData.ItemType.QuestSwampKetchup7; ++i)
		{
			int count = -1;
			User.ArtefactItems.TryGetValue(i, out count);
			if(count <= 0)
			{
				return false;
			}
		}
		return true;
	}
}
