/*
 * Holds one player's saved profile: level and map progress, currencies, inventory and artefact
 * counts, quests, horse state, daily-reward bookkeeping and game options. SetDefaults fills a
 * fresh profile from constants and from the quest, craft-item and artefact-set tables on the
 * GameManager singleton, so that game data must be loaded before it runs. During play, OnWinLevel
 * updates the finished level's map point, recomputes the star and badge totals, opens neighbouring
 * points and gates, and may top up items for the bomb recipe and the first quest. The item,
 * resource, gold and artefact helpers all read and write the same dictionaries that SetDefaults
 * creates.
 */
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

[System.Serializable]
public class UserData
{
    /// <summary>
    /// Marked [NonSerialized], so runtime serialization skips the board data and it comes back null
    /// after such a load; only the property exposes it.
    /// </summary>
    [NonSerialized]
    private MatchBoardData _matchBoardData = null;

    public MatchBoardData MatchBoardData
    {
        get { return _matchBoardData; }
        set { _matchBoardData = value; }
    }

    /// <summary>
    /// Public field rather than a property; SetDefaults resets it to 0 and nothing else in this
    /// class reads it.
    /// </summary>
    public int BadgesStage;
    
    public string Name { get; set; }

    public int AvatarId { get; set; }

    public int RockArtefactsCounter { get; set; }

    public int RestoreLevelNumberAfterLevelList { get; set; }

    /// <summary>
    /// One-based level number: GetCurrentLevelName reads map item CurrentLevelNumber - 1, and
    /// IsCurrentLevelSaved compares it with SavedLevel.
    /// </summary>
    public int CurrentLevelNumber { get; set; }

    public int LevelsCompleted { get; set; }

    /// <summary>
    /// Keyed by the level id as a decimal string; GetMaxLevel, IsAllBadgesCollected and OnWinLevel
    /// parse or build these keys as integers, so every key must be numeric.
    /// </summary>
    public Dictionary<string, MapPointData> MapPointsData { get; set; }

    /// <summary>
    /// SetDefaults puts an entry into this and the next two dictionaries for every PowerUpType
    /// value, so lookups by any enum value succeed on a fresh profile.
    /// </summary>
    public Dictionary<GameData.PowerUpType, int> PowerUpCounter { get; set; }

    public Dictionary<GameData.PowerUpType, int> PowerUpsState { get; set; }

    public Dictionary<GameData.PowerUpType, int> PowerUpsUpgradeLevel { get; set; }

    public float MapLastPosX { get; set; }

    public float MapLastPosY { get; set; }

    public float RoyalCommendation { get; set; }

    public List<string> CurrentQuests { get; set; }

    public List<string> NewQuests { get; set; }

    public Dictionary<GameData.ItemType, int> InventoryItems { get; set; }

    /// <summary>
    /// Initialised here as well as in SetDefaults, so the list is non-null even on a profile where
    /// SetDefaults never ran.
    /// </summary>
    public List<GameData.ItemType> ObstacleItems { get; set; } = new List<GameData.ItemType>();
    
    public Dictionary<GameData.CraftItemType, SerVect2i> CraftItemsProgress { get; set; }

    public int ShieldGamePieceTrigger { get; set; }

    /// <summary>
    /// Not public, so other code reaches the balance only through GetGoldCount, AddGold,
    /// AddGoldWithoutMessage, RemoveGold and GetItemsCount(no_item).
    /// </summary>
    int Gold { get; set; }

    public int Stars { get; set; }

    public int Badges { get; set; }

    public int Lives { get; set; }

    /// <summary>
    /// SetDefaults never sets this, so a new profile starts with 0.
    /// </summary>
    public long LivesStartCounterTime { get; set; }

    public int Feathers { get; set; }

    public int SlotTokens { get; set; }

    public int TradeTickets { get; set; }

    public float Shields { get; set; }

    public int BluePotionsMeter { get; set; }

    public Dictionary<string, int> UpgradesProgress { get; set; }

    public Dictionary<ResourceType, float> Resources { get; set; }

    public Dictionary< int , int > ChipUpgrades { get; set; }

    public Dictionary<int, int> MapGatesProgress { get; set; }

    /// <summary>
    /// SetDefaults starts both day counters at 1; IsAllDailyRewardsCollected compares each reward's
    /// DayNum against gameDayCount.
    /// </summary>
    public int gameDayCount;
    public int realDayCount;
    public DateTime lastLoginDate;
    public List<DailyReward> DailyRewardsTable;
    public int availableDRSlotToken;
    /// <summary>
    /// Incremented by OnWinLevel while daily rewards are still uncollected; SetDefaults starts it
    /// at 0.
    /// </summary>
    public int DR_ReminderCounter;

    /// <summary>
    /// SetDefaults seeds these from the design resolution, truncating its x and y to int.
    /// </summary>
    public int screenWidth;
    public int screenHeight;

    public bool Extractor;
    public bool DowsingRod;
    public int Lantern;

    public float HorseFoodTimer { get; set; }

    public float HorseStaminaTimer { get; set; }

    public Dictionary<GameData.CraftItemType, int> HorseItems { get; set; }

    public GameData.HorseState HorseCurrentState { get; set; }

    /// <summary>
    /// Set to UTC time in SetDefaults, while lastLoginDate is set to local time.
    /// </summary>
    public DateTime HorseLastTime { get; set; }

    public string HorseName { get; set; }

    public int HorseType { get; set; }

    public bool LastLevelWinTrigger { get; set; }

    /// <summary>
    /// SetDefaults adds one locked entry per quest in the quest table, except "ForgedInTheFire";
    /// UnlockQuest clears Locked by id.
    /// </summary>
    public List<AvailableQuestData> AvailableQuests { get; set; }

    public List<string> PromotedQuests { get; set; }

    /// <summary>
    /// Entries here are never removed by this class, so AddPromotedQuest refuses a name once it has
    /// been promoted.
    /// </summary>
    public List<string> PromotedQuestsShowed { get; set; }

    public int BringingHomeTheBeaconCounter { get; set; }

    public Dictionary<string, bool> ArtefactSetsProgress { get; set; }

    public Dictionary<GameData.ItemType, int> ArtefactItems { get; set; }

    public string CustomCursorName { get; set; }

    public bool CustomCursor { get; set; }

    public bool Fullscreen { get; set; }

    public bool AspectRatio { get; set; }

    public bool AutoDialogs { get; set; }

    public bool Tutorials { get; set; }

    public float MusicVolume { get; set; }

    public float SoundVolume { get; set; }

    public float VoiceVolume { get; set; }

    public string LastMatch3Track { get; set; }

    public bool DontShowExitGameWindow { get; set; }

    public bool ShowReminderOnExit { get; set; }
    
    public List<string> TutorialsShowed { get; set; }

    /// <summary>
    /// -1 means no saved level; IsCurrentLevelSaved treats any value of 0 or less as none.
    /// </summary>
    public int SavedLevel { get; set; }

    public SavedLevelData SavedLevelData { get; set; }

    public bool RelaxedMode { get; set; }
    public bool NeedTutor36 { get; set; }

    /// <summary>
    /// true if a level is saved and it is the current play level
    /// </summary>
    public bool IsCurrentLevelSaved()
    {
        // For example, SavedLevel 3 with CurrentLevelNumber 3 gives true, while the -1 that
        // ClearSavedLevel writes always gives false.
        return SavedLevel > 0 && SavedLevel == CurrentLevelNumber;
    }

    public string GetCurrentLevelName()
    {
        // Level numbers are one-based and the map item list is zero-based, so level 1 reads
        // Items[0]; a number outside the list throws.
        return Singleton<GameManager>.Instance.GameData.XMLmapData.Items[CurrentLevelNumber - 1].Level;
    }


    /// <summary>
    /// Resets every part of the profile to a new-game state, replacing collections instead of
    /// clearing them, and reads the craft-item, quest and artefact-set tables from the singleton's
    /// GameData.
    /// </summary>
    public void SetDefaults()
    {
        this.RockArtefactsCounter = 0;
        SavedLevel = -1;

        this.RestoreLevelNumberAfterLevelList = 0;
        this.CurrentLevelNumber = 1;
        this.LevelsCompleted = 0;

        this.SetDefMapData();
        // Only Food, Wood and Stone are added. GetItemsCount and TryAddItemsForBombAndFirstQuest
        // index these three keys directly, so they must stay present.
        Resources = new Dictionary<ResourceType, float>();
        Resources.Add(ResourceType.Food, 0f);
        Resources.Add(ResourceType.Wood, 0f);
        Resources.Add(ResourceType.Stone, 0f);
        ChipUpgrades = new Dictionary<int,int>();
        MapGatesProgress = new Dictionary<int, int>();
        AvatarId = 1;

        this.DowsingRod = false;
        this.Extractor = false;
        this.Lantern = 0;
        
        RelaxedMode = false;
        NeedTutor36 = false;

        // Fills keys 0 through MaxChipsCount - 1 with upgrade level 0.
        for (int i = 0; i < MatchConsts.MaxChipsCount; i++)
        {
            ChipUpgrades.Add(i, 0);
        }

        this.CurrentQuests = new List<string>();
        this.NewQuests = new List<string>();
        this.ObstacleItems = new List<GameData.ItemType>();
        this.InventoryItems = new Dictionary<GameData.ItemType, int>();
        this.PowerUpCounter = new Dictionary<GameData.PowerUpType, int>();
        this.PowerUpsState = new Dictionary<GameData.PowerUpType, int>();
        this.PowerUpsUpgradeLevel = new Dictionary<GameData.PowerUpType, int>();

        // Walks the enum by integer increment, so every ItemType value numerically between bandage
        // and necklace, inclusive, gets a zero count.
        for (GameData.ItemType i = GameData.ItemType.bandage; i <= GameData.ItemType.necklace; i++)
        {
            this.InventoryItems[i] = 0;
        }        

        this.RoyalCommendation = 5;

        this.Stars = 0;

        this.Badges = 0;

        this.Lives = Consts.MAX_LIVES_COUNT;

        this.Feathers = Consts.START_FEATHERS_COUNT;

        this.SlotTokens = Consts.START_TOKENS_COUNT;
        this.TradeTickets = Consts.START_TICKETS_COUNT;

        this.Shields = 0;

        this.BluePotionsMeter = 0;

        this.HorseCurrentState = GameData.HorseState.Healthy;
        this.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME;
        this.HorseStaminaTimer = MapConsts.HORSE_STAMINA_MAX_TIME;
        this.HorseName = "Zagrava";
        this.HorseType = -1;

        this.HorseLastTime = DateTime.UtcNow;


        gameDayCount = 1;
        realDayCount = 1;
        lastLoginDate = DateTime.Now; //date, when to count times
        DailyRewardsTable = new List<DailyReward>();

        DR_ReminderCounter = 0;

        screenWidth = (int)UIConsts.DESIGN_RESOLUTION.x;
        screenHeight = (int)UIConsts.DESIGN_RESOLUTION.y;

        Fullscreen = true;
        AspectRatio = true;

        CraftItemsProgress = new Dictionary<GameData.CraftItemType, SerVect2i>();
        // Only craft items flagged AtStart get a progress entry, built from the item's Count and
        // 1.
        foreach (var item in Singleton<GameManager>.Instance.GameData.XMLcraftItemsData)
        {
            if (item.Value.AtStart == true)
            {
                CraftItemsProgress[item.Key] = new SerVect2i(item.Value.Count, 1);
            }
        }

        this.ShieldGamePieceTrigger = -1;

        HorseItems = new Dictionary<GameData.CraftItemType, int>();
        HorseItems[GameData.CraftItemType.Saddle] = 0;
        HorseItems[GameData.CraftItemType.Horseshoe] = 0;
        HorseItems[GameData.CraftItemType.Reins] = 0;
        HorseItems[GameData.CraftItemType.Brush] = 0;

        UpgradesProgress = new Dictionary<string, int>();

        Gold = Consts.START_GOLD_COUNT;

        AvailableQuests = new List<AvailableQuestData>();
        // Adds a locked entry for every quest in the table; the loop below then drops the
        // "ForgedInTheFire" entry.
        foreach (var item in Singleton<GameManager>.Instance.GameData.XMLquestsData)
        {
            AvailableQuestData newData = new AvailableQuestData();
            newData.Id = item.Key;
            newData.Locked = true;
            AvailableQuests.Add(newData);
        }

        // Stops at the first match, so removing by index cannot skip an element, and at most one
        // entry is dropped.
        for (int i = 0; i < AvailableQuests.Count; i++)
        {
            if (AvailableQuests[i].Id == "ForgedInTheFire")
            {
                AvailableQuests.RemoveAt(i);
                break;
            }
        }

        PromotedQuestsShowed = new List<string>();
        PromotedQuests = new List<string>();

        BringingHomeTheBeaconCounter = -1;

        ArtefactSetsProgress = new Dictionary<string, bool>();
        foreach (var item in Singleton<GameManager>.Instance.GameData.XMLartifactSetsData)
        {
            ArtefactSetsProgress.Add(item.Key, false);
        }

        ArtefactItems = new Dictionary<GameData.ItemType, int>();

        CustomCursorName = "custom_cursor_0";
        CustomCursor = false;

        AutoDialogs = true;

        Tutorials = true;
        
        MusicVolume = 0.275f;
        SoundVolume = 0.65f;
        VoiceVolume = 0.78f;

        LastMatch3Track = string.Empty;

        DontShowExitGameWindow = false;

        // Every PowerUpType gets the starting count, state -1 and upgrade level 0.
        foreach (var loopPowerupType in System.Enum.GetValues(typeof(GameData.PowerUpType)))
        {
            this.PowerUpCounter[(GameData.PowerUpType)loopPowerupType] = Consts.START_POWERUP_COUNT;
            this.PowerUpsState[((GameData.PowerUpType)loopPowerupType)] = -1;
            this.PowerUpsUpgradeLevel[((GameData.PowerUpType)loopPowerupType)] = 0;
        }

        this.TutorialsShowed = new List<string>();
        BadgesStage = 0;
    }

    /// <summary>
    /// Sets the starting map position and replaces MapPointsData with a single point "1" in state
    /// 1, with empty lists and its animation marked as shown.
    /// </summary>
    void SetDefMapData()
    {
        MapLastPosX = 18.64681f;
        MapLastPosY = 23.70441f;

        MapPointsData = new Dictionary<string, MapPointData>();
        MapPointData startPoint = new MapPointData();
        startPoint.Id = "1";
        startPoint.Stars = 0;
        // State 1 marks a reachable point; OnWinLevel sets 2 on a win, and IsAllLevelsCompleted
        // treats any state above 1 as finished.
        startPoint.State = 1;
        startPoint.Badge = false;
        startPoint.AnimationShowed = true;
        startPoint.MaxPoints = 0;
        startPoint.DepletedResourceVeins = new List<int>();
        startPoint.OpenedTreasureChests = new List<int>();
        startPoint.DestroyedRocks = new List<int>();

        //Add + rewrite
        MapPointsData[startPoint.Id] = startPoint;
    }

    public bool IsTutorialShowed(string id)
    {
        return this.TutorialsShowed.Contains(id);
    }

    /// <summary>
    /// Records a tutorial id once; duplicates are ignored by the IsTutorialShowed check.
    /// </summary>
    public void SetTutorialShowed(string id)
    {
        // Ids "31" and "36" are never recorded, so IsTutorialShowed stays false for them.
        if (id == "31" || id == "36")
        {
            return;
        }
        if (!this.IsTutorialShowed(id))
        {
            this.TutorialsShowed.Add(id);
        }
    }

    /// <summary>
    /// Applies a won level. The id must be a numeric level id, because int.Parse runs on it here
    /// and in the steps below. The saved level is cleared first, so a win never leaves a resumable
    /// save behind.
    /// </summary>
    public void OnWinLevel(string id, int starsCount, bool badge, int points)
    {
        //when current level is success - remove saved level
        ClearSavedLevel();

        // Preloads the level whose number is one above the won id, for example level 8 after
        // winning 7.
        Singleton<GameManager>.Instance.Settings.PreloadLevel(int.Parse(id) + 1);
        // Wins on levels 5, 10, 15 and 25 each enable one craft item slot.
        if (id == "10")
        {
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Dynamite);
        }
        else if (id == "5")
        {
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Reins);
        }
        else if (id == "15")
        {
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Horseshoe);
        }
        else if (id == "25")
        {
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Saddle);
        }

        // On level 2, while the "killian" tutorial is unseen, the Bomb recipe and the
        // "ForgedInTheFire" quest requirements are merged by item and the player is topped up to
        // cover both. For example, 2 Wood for the bomb plus 3 Wood for the quest gives a need of 5
        // Wood.
        if (this.CurrentLevelNumber == 2)
        {
            if (Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("killian") == false)
            {
                Dictionary<GameData.ItemType, int> allItems = new Dictionary<GameData.ItemType, int>();
                CraftItemData data = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[GameData.CraftItemType.Bomb];
                int count = data.RequiredItems.Count;
                for (int j = 0; j < count; j++)
                {
                    allItems.Add(data.RequiredItems[j].Id, data.RequiredItems[j].Count);
                }
                QuestData qdata = Singleton<GameManager>.Instance.GameData.XMLquestsData["ForgedInTheFire"];
                for (int j = 0; j < qdata.RequiredItems.Count; j++)
                {
                    if (allItems.ContainsKey(qdata.RequiredItems[j].Id))
                    {
                        allItems[qdata.RequiredItems[j].Id] += qdata.RequiredItems[j].Count;
                    }
                    else
                    {
                        allItems.Add(qdata.RequiredItems[j].Id, qdata.RequiredItems[j].Count);
                    }
                }

                foreach (var item in allItems)
                {
                    TryAddItemsForBombAndFirstQuest(item.Key, item.Value);
                }
            }
        }

       


        // All of the map, total, neighbour, gate and reminder updates below run only when the won
        // id already has a map point.
        if (MapPointsData.ContainsKey(id))
        {
            int id_int = int.Parse(id);
            // Because items are zero-based and ids one-based, Items[id] is the next level, so
            // winning level 4 moves the map position to level 5's coordinates; after the last
            // level the position is left unchanged.
            if (Singleton<GameManager>.Instance.GameData.XMLmapData.Items.Count > id_int)
            {
                Singleton<GameManager>.Instance.Settings.User.MapLastPosX = Singleton<GameManager>.Instance.GameData.XMLmapData.Items[id_int].X;
                Singleton<GameManager>.Instance.Settings.User.MapLastPosY = Singleton<GameManager>.Instance.GameData.XMLmapData.Items[id_int].Y;
            }

            //Get existing data and modify if needed
            MapPointData existedData = MapPointsData[id];

            // Points, stars and badge only ever improve: the best score and star count are kept,
            // and a badge once earned stays earned.
            if (existedData.MaxPoints < points)
            {
                existedData.MaxPoints = points;
            }

            existedData.State = 2;
            // NormalModeEnded is set only for wins outside relaxed mode, and nothing here clears
            // it once set.
            if (Singleton<GameManager>.Instance.Player.RelaxedMode == false)
            {
                existedData.NormalModeEnded = true;
            }

            //Player can't remove badge, so only add one
            existedData.Badge = existedData.Badge || badge;
            if (existedData.Stars < starsCount)
            {
                existedData.Stars = starsCount;
            }

            MapPointsData[id] = existedData;
            
            // Totals are recomputed from every map point rather than incremented. For example,
            // points with 3, 2 and 0 stars and one badge give Stars 5 and Badges 1.
            int starsSum = 0;
            int badgesSum = 0;
            foreach (var item in MapPointsData)
            {
                starsSum += item.Value.Stars;
                if (item.Value.Badge)
                {
                    badgesSum++;
                }
            }

            Stars = starsSum;
            Badges = badgesSum;
            // Indexing Connections throws if the id has no entry. Neighbours not yet on the map
            // are added in state 1 with their animation unplayed, while existing points are left
            // as they are.
            List<string> connectedPoints = Singleton<GameManager>.Instance.GameData.XMLmapData.Connections[id];
            int count = connectedPoints.Count;
            for (int i = 0; i < count; i++)
            {
                if (!MapPointsData.ContainsKey(connectedPoints[i]))
                {
                    MapPointData newPoint = new MapPointData();
                    newPoint.Id = connectedPoints[i];
                    newPoint.Stars = 0;
                    newPoint.State = 1;
                    newPoint.AnimationShowed = false;
                    newPoint.NormalModeEnded = false;

                    MapPointsData[newPoint.Id] = newPoint;
                }
            }

            // The gate table is keyed by the next level number. A gate gets progress 1 the first
            // time it is reached, and any existing progress is kept.
            int gateIndex = int.Parse(id) + 1;

            if (Singleton<GameManager>.Instance.GameData.XMLmapGatesData.ContainsKey(gateIndex))
            {
                MapGateData gateData = Singleton<GameManager>.Instance.GameData.XMLmapGatesData[gateIndex];

                int gateId = gateData.GateId;

                if (!Singleton<GameManager>.Instance.Settings.User.MapGatesProgress.ContainsKey(gateId))
                {
                    Singleton<GameManager>.Instance.Settings.User.MapGatesProgress.Add(gateId, 1);
                }
            }

            // The reminder counts up only once the "Casino" upgrade has progress of 0 or more and
            // some daily reward is still uncollected.
            if (Singleton<GameManager>.Instance.Settings.GetUpgradeProgress("Casino") >= 0) //store opened case 
                if (Singleton<GameManager>.Instance.Player.IsAllDailyRewardsCollected() == false)
                {
                    DR_ReminderCounter++;
                }
		}
    }

    
    /// <summary>
    /// Raises one need to at least itemsNeeded. Food, Wood and Stone get the shortfall plus a
    /// random bonus from Unity's integer Random.Range(3, 25), that is 3 to 24. For example, 2 Wood
    /// against a need of 5 adds 3 plus the bonus. Other items get exactly the shortfall, so 1 held
    /// against 3 needed adds 2. Nothing changes when the player already has enough.
    /// </summary>
    public void TryAddItemsForBombAndFirstQuest(GameData.ItemType itemType, int itemsNeeded)
    {
        if (itemType == GameData.ItemType.Wood)
        {
            float woodNeeded = itemsNeeded - this.Resources[ResourceType.Wood];
            if (woodNeeded > 0)
            {
                this.Resources[ResourceType.Wood] += woodNeeded + UnityEngine.Random.Range(3, 25);
            }
        }
        else if (itemType == GameData.ItemType.Stone)
        {
            float stoneNeeded = itemsNeeded - this.Resources[ResourceType.Stone];
            if (stoneNeeded > 0)
            {
                this.Resources[ResourceType.Stone] += stoneNeeded + UnityEngine.Random.Range(3, 25);
            }
        }
        else if (itemType == GameData.ItemType.Food)
        {
            float foodNeeded = itemsNeeded - this.Resources[ResourceType.Food];
            if (foodNeeded > 0)
            {
                this.Resources[ResourceType.Food] += foodNeeded + UnityEngine.Random.Range(3, 25);
            }
        }
        else
        {
            int itemsToAdd = itemsNeeded - this.GetItemsCount(itemType);
            if (itemsToAdd > 0)
            {
                this.AddItem(itemType, itemsToAdd);
            }
        }
    }

    // Methods
    public int GetGoldCount()
    {
        return this.Gold;
    }

    /// <summary>
    /// Raises OnGoldCountChangedEvent after the change; AddGoldWithoutMessage changes the balance
    /// without the event.
    /// </summary>
    public void AddGold(int amount)
    {
        this.Gold += amount;
        EventData eventData = new EventData("OnGoldCountChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnGoldCountChangedEvent(eventData);
    }

    public void AddGoldWithoutMessage(int amount)
    {
        this.Gold += amount;
    }

    /// <summary>
    /// Subtracts without checking the balance, so callers that must keep gold non-negative check
    /// GetGoldCount first; the change event is raised.
    /// </summary>
    public void RemoveGold(int amount)
    {
        this.Gold -= amount;
        EventData eventData = new EventData("OnGoldCountChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnGoldCountChangedEvent(eventData);        
    }
    
    /// <summary>
    /// Returns true while the "Casino" upgrade has negative progress. Otherwise it returns false if
    /// any reward has Collected 0, or has Collected -1 and DayNum no later than gameDayCount. For
    /// example, on game day 3 an uncollected day-5 reward does not count, and an empty table gives
    /// true.
    /// </summary>
    public bool IsAllDailyRewardsCollected()
    {
        bool res = true;
        if (Singleton<GameManager>.Instance.Settings.GetUpgradeProgress("Casino") < 0)
        {
            return true;
        }

        for (int i = 0; i < DailyRewardsTable.Count; i++)
        {
            if (DailyRewardsTable[i].Collected == 0)
            {
                res = false;
            }
            if (DailyRewardsTable[i].Collected == -1 &&
                DailyRewardsTable[i].DayNum <= gameDayCount)
            {
                res = false;
            }

        }
        return res;
    }


    /// <summary>
    /// Returns a fixed count of 42 and does not read ArtefactItems.
    /// </summary>
    public int GetAllArtefactsCount()
    {
        return  (81 - 39);
    }

    /// <summary>
    /// True only when every ItemType from HouseWinderfall to Necklace2 inclusive has a positive
    /// count in ArtefactItems.
    /// </summary>
    public bool IsAllArtifactsCollected()
    {
        bool artifacts = true;
        for(GameData.ItemType i = GameData.ItemType.HouseWinderfall; i <= GameData.ItemType.Necklace2; i++)
        {
            if (this.ArtefactItems.ContainsKey(i) == false || this.ArtefactItems[i] <= 0)
            {
                artifacts = false;
            }
        }

        return artifacts;
    }

    /// <summary>
    /// Adds a quest as current unless the id is already current or new; the return value tells
    /// whether it was added.
    /// </summary>
    public bool AddQuest(string id)
    {
        // Check current quests

        if (this.CurrentQuests.Contains(id) == true)
        {
            return false;
        }
        
        if (this.NewQuests.Contains(id) == true)
        {
            return false;
        }

        this.CurrentQuests.Add(id);
        return true;
    }

    /// <summary>
    /// Same duplicate checks as AddQuest, but adds to NewQuests and saves the settings when it
    /// does.
    /// </summary>
    public bool AddNewQuest(string id)
    {
        // Check current quests

        if (this.CurrentQuests.Contains(id) == true)
        {
            return false;
        }

        if (this.NewQuests.Contains(id) == true)
        {
            return false;
        }

        this.NewQuests.Add(id);
        Singleton<GameManager>.Instance.Settings.Save(false);
        return true;
    }

    /// <summary>
    /// Adds the name to both lists only if neither holds it, so a quest is promoted at most once.
    /// </summary>
    public bool AddPromotedQuest(string questName)
    {
        if (!this.PromotedQuestsShowed.Contains(questName) && !this.PromotedQuests.Contains(questName))
        {
            this.PromotedQuests.Add(questName);
            this.PromotedQuestsShowed.Add(questName);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds count to the inventory entry, creating it if needed. no_item logs an error and still
    /// continues, because gold lives in Gold and not in the inventory.
    /// </summary>
    public void AddItem(GameData.ItemType type, int count = 1)
    {
        int amount = 0;
        if (type == GameData.ItemType.no_item)
        {
           UnityEngine.Debug.LogError("GOLD IS NOT ITEM!");
        }
        if (this.InventoryItems.ContainsKey(type) == true)
        {
            amount = this.InventoryItems[type];
        }
        this.InventoryItems[type] = amount + count;
    }

    /// <summary>
    /// Returns true only if some of the item remains. Reaching zero or below removes the key and
    /// returns false, so removing 3 from 3 returns false even though it succeeded; a missing key
    /// also returns false.
    /// </summary>
    public bool RemoveItem(GameData.ItemType type, int count = 1)
    {
        if (this.InventoryItems.ContainsKey(type) == true)
        {
            int value = this.InventoryItems[type];
            value -= count;
            if (value <= 0)
            {
                this.InventoryItems.Remove(type);
                return false;
            }
            else
            {
                this.InventoryItems[type] = value;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Maps no_item to the gold balance, and Food, Wood and Stone to the Resources floats truncated
    /// toward zero (7.9 becomes 7); other items come from the inventory, or 0 if absent.
    /// </summary>
    public int GetItemsCount(GameData.ItemType type)
    {
        if(type == GameData.ItemType.no_item)
        {
            return this.Gold;
        }
        else if (type == GameData.ItemType.Food)
        {
            return (int)this.Resources[ResourceType.Food];
        }
        else if (type == GameData.ItemType.Wood)
        {
            return (int)this.Resources[ResourceType.Wood];
        }
        else if (type == GameData.ItemType.Stone)
        {
            return (int)this.Resources[ResourceType.Stone];
        }
        else if (this.InventoryItems.ContainsKey(type) == true)
        {
            return this.InventoryItems[type];
        }

        return 0;
    }

    public int GetArtifactsCount(GameData.ItemType type)
    {
        if (this.ArtefactItems.ContainsKey(type) == true)
        {
            return this.ArtefactItems[type];
        }

        return 0;
    }


    /// <summary>
    /// Picks an artefact to award, skipping any in history. Lower Priority values are preferred,
    /// 999 works as a sentinel, and the result depends on the order of the set table. A set below
    /// the current best becomes the best, and its artefacts with no ArtefactItems key go to
    /// availItems, while the previous best's items move to availSoonItems. A set at or above the
    /// best adds its unowned artefacts to availSoonItems. Ties keep the first set.
    /// </summary>
    public GameData.ItemType GenerateRandomArtefact(List<GameData.ItemType> history = null)
    {
        //Artefacts of the unfinished sets with the lowest priority value are preferred, the others are kept as an alternative
        List<GameData.ItemType> availItems = new List<GameData.ItemType>();
        List<GameData.ItemType> availSoonItems = new List<GameData.ItemType>();
        int maxPriority = 999;

        foreach (var artefactSetData in Singleton<GameManager>.Instance.GameData.XMLartifactSetsData)
        {
            int priority = artefactSetData.Value.Priority;
            if (maxPriority <= priority)
            {
                for (int i = 0; i < artefactSetData.Value.RequiredItems.Count; i++)
                {
                    GameData.ItemType artefact = artefactSetData.Value.RequiredItems[i];
                    int artefactCount = -1;
                    // TryGetValue sets the count to 0 on a miss, so both absent artefacts and
                    // those with a zero count pass the next check.
                    ArtefactItems.TryGetValue(artefact, out artefactCount);
                    if (artefactCount <= 0)
                    {
                        if (history == null || history.Contains(artefact) == false)
                        {
                            availSoonItems.Add(artefact);
                        }
                    }
                }
            }
            else
            {
                List<GameData.ItemType> setItems = new List<GameData.ItemType>();
                for (int i = 0; i < artefactSetData.Value.RequiredItems.Count; i++)
                {
                    GameData.ItemType artefact = artefactSetData.Value.RequiredItems[i];
                    if (ArtefactItems.ContainsKey(artefact) == false)
                    {
                        if (history == null || history.Contains(artefact) == false)
                        {
                            setItems.Add(artefact);
                        }
                    }
                }
                // A better-priority set takes over only if it still has a candidate; sets with
                // nothing left are ignored.
                if (setItems.Count > 0)
                {
                    maxPriority = priority;
                    for (int i = 0; i < availItems.Count; i++)
                    {
                        availSoonItems.Add(availItems[i]);
                    }
                    availItems.Clear();
                    for (int i = 0; i < setItems.Count; i++)
                    {
                        availItems.Add(setItems[i]);
                    }
                }
            }
        }

        // No qualifying lower-priority set was found, so any artefact from HouseWinderfall to
        // Necklace2 is picked uniformly; the +1 is needed because the integer Random.Range
        // excludes its upper bound.
        if (maxPriority == 999)
        {
            return (GameData.ItemType)UnityEngine.Random.Range((int)GameData.ItemType.HouseWinderfall, (int)GameData.ItemType.Necklace2 + 1);
        }

        // A 0 or 1 coin flip: the best set's items are used on 0, or whenever availSoonItems is
        // empty, and the alternatives are used otherwise.
        int chance = UnityEngine.Random.Range(0, 2);
        if (availSoonItems.Count == 0 || chance == 0)
        {
            return availItems[UnityEngine.Random.Range(0, availItems.Count)];
        }

        return availSoonItems[UnityEngine.Random.Range(0, availSoonItems.Count)];
    }


    /// <summary>
    /// Returns the first artefact in enum order that has no ArtefactItems key; once every one has a
    /// key, it returns a uniformly random artefact.
    /// </summary>
    public GameData.ItemType GenerateNextNeededArtefact()
    {
        for (GameData.ItemType i = GameData.ItemType.HouseWinderfall; i <= GameData.ItemType.Necklace2; i++)
        {
            if (!ArtefactItems.ContainsKey(i))
            {
                return i;
            }
        }

        return (GameData.ItemType)UnityEngine.Random.Range((int)GameData.ItemType.HouseWinderfall, (int)GameData.ItemType.Necklace2 + 1); 
    }

    public void AddArtefactItem(GameData.ItemType type, int count = 1)
    {
        int amount = 0;
        if (this.ArtefactItems.ContainsKey(type) == true)
        {
            amount = this.ArtefactItems[type];
        }
        this.ArtefactItems[type] = amount + count;
    }

    public int GetArtefactItemsCount(GameData.ItemType type)
    {
        if (this.ArtefactItems.ContainsKey(type) == true)
        {
            return this.ArtefactItems[type];
        }

        return 0;
    }

    /// <summary>
    /// Picks with no history and adds one of the chosen artefact.
    /// </summary>
    public GameData.ItemType AddRandomArtefactItem()
    {
        GameData.ItemType resType = this.GenerateRandomArtefact();
        AddArtefactItem(resType, 1);
        return resType;
    }

    /// <summary>
    /// Unlocks every entry with this id; an unknown id changes nothing.
    /// </summary>
    public void UnlockQuest(string id)
    {
        int count = this.AvailableQuests.Count;

        for (int i = 0; i < count; i++)
        {
            if (this.AvailableQuests[i].Id == id)
            {
                this.AvailableQuests[i].Locked = false;
            }
        }
    }

    /// <summary>
    /// Returns the highest numeric map-point key, never less than 1; a non-numeric key makes
    /// int.Parse throw.
    /// </summary>
    public int GetMaxLevel()
    {
        int maxLevel = 1;
        int level = 0;
        foreach(var item in this.MapPointsData)
        {
            level = int.Parse(item.Key);
            if (level > maxLevel)
            {
                maxLevel = level;
            }
        }
        return maxLevel;
    }

    /// <summary>
    /// Resets both saved-level fields together, so IsCurrentLevelSaved returns false afterwards.
    /// </summary>
    public void ClearSavedLevel()
    {
        SavedLevel = -1;
        SavedLevelData = null;
    }


    /// <summary>
    /// Every level from 1 to LEVELS_COUNT must have a map point with a badge; a missing point
    /// counts as no badge.
    /// </summary>
    public bool IsAllBadgesCollected()
    {
        for(int i =  1; i <= Consts.LEVELS_COUNT; i++)
        {
            MapPointData data = null;
            MapPointsData.TryGetValue(i.ToString(), out data);
            if ( data == null || data.Badge ==  false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks only levels up to the highest unlocked one. Every id in that range must have a map
    /// point, and only levels whose map item type is "simple" need a badge.
    /// </summary>
    public bool IsAllStandartBadgesCollected()
    {
        int saveMax = GetMaxLevel();
        for (int i = 1; i <= saveMax; i++)
        {
            MapPointData data = null;
            MapPointsData.TryGetValue(i.ToString(), out data);
            if (data == null)
            {
                return false;
            }
            if (data.Badge == false && (Singleton<GameManager>.Instance.GameData.XMLmapData.Items[int.Parse(data.Id) - 1].Type == "simple"))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True only when map point "200" exists and has a state above 1, the value OnWinLevel writes
    /// on a win.
    /// </summary>
    public bool IsAllLevelsCompleted()
    {
        MapPointData data = null;
        MapPointsData.TryGetValue("200", out data);
        if (data == null || data.State <= 1)
        {
            return false;
        }
        return true;
    }
}
