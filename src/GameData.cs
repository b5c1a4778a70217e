/*
 * Loads every game table in its constructor from XML text assets under Resources/Data, filling
 * dictionaries and lists keyed by id, level, name or type. Each row comes from Row, which creates
 * the row object and lets Fill copy each XML attribute into the public field of the same name,
 * parsing enums by name and other values with the invariant culture; Rows does this for every
 * child element of one name. Child lists such as quest items, speeches and upgrade sprites are
 * read into their parent row after it is filled. Static helpers test item kinds by value range and
 * turn items into names and back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using UnityEngine;

/// <summary>
/// The game's tables, read once from Resources/Data/*.xml, with the enums and item helpers that go
/// with them. Attributes of a data row carry the names of the row class's fields.
/// </summary>
public class GameData
{
    /// <summary>
    /// None is negative so that "HiddenItem &gt;= 0" means a cell holds an item. Food, Wood and
    /// Stone share their values with ResourceType, since both are sent as the resource event type.
    /// Items from Phoenix on are quest items, those strictly between IKEventTotest and boost_energy
    /// are listed in the inventory, and the artefacts take the values 70 to 111.
    /// </summary>
    public enum ItemType
    {
        None = -1,
        Food,
        Wood,
        Stone,
        /// <summary>
        /// Value 3, the first after the resources; being a member, its name parses to itself rather
        /// than to None.
        /// </summary>
        no_item,
        GoldBar,
        GoldKey,
        SilverKey,
        gold_treasure_chest_key,
        silver_treasure_chest_key,
        PhoenixFeather,
        SlotToken,
        TradeTicket,
        OilCan,
        Dynamite,
        /// <summary>
        /// Insta_jump through Insta_tornado (14 to 19) form the range IsItemInstaCharger tests, so
        /// a charger placed after Insta_tornado would fall outside it.
        /// </summary>
        Insta_jump,
        Insta_bomb,
        Insta_fire,
        Insta_lightning,
        Insta_morningstar,
        Insta_tornado,
        RP_food,
        RP_stone,
        RP_wood,
        OB_machete,
        OB_gear,
        OB_key,
        OB_pickaxe,
        OB_axe,
        IKEventTotest,
        Phoenix,
        bandage,
        arcane_cinders,
        coal,
        iron_ore,
        rope,
        nails,
        herbs,
        candle,
        treasure_map,
        eye_of_all_seeing,
        necklace,
        boost_energy,
        /// <summary>
        /// Pinned to 70 so the artefacts keep their values: Relic1 is 71 and Relic38 is 108, while
        /// 42 to 69, after boost_energy, name no item.
        /// </summary>
        HouseWinderfall = 70,
        Relic1,
        Relic2,
        Relic3,
        Relic4,
        Relic5,
        Relic6,
        Relic7,
        Relic8,
        Relic9,
        Relic10,
        Relic11,
        Relic12,
        Relic13,
        Relic14,
        Relic15,
        Relic16,
        Relic17,
        Relic18,
        Relic19,
        Relic20,
        Relic21,
        Relic22,
        Relic23,
        Relic24,
        Relic25,
        Relic26,
        Relic27,
        Relic28,
        Relic29,
        Relic30,
        Relic31,
        Relic32,
        Relic33,
        Relic34,
        Relic35,
        Relic36,
        Relic37,
        Relic38,
        /// <summary>
        /// These three follow Relic38 as 109 to 111 and stay inside the artefact range, which ends
        /// at HouseMarrow.
        /// </summary>
        QuestSwampKetchup7,
        Necklace2,
        HouseMarrow
    }

    /// <summary>
    /// None comes first; the others follow the order of the power-up icons (index - 1).
    /// </summary>
    public enum PowerUpType
    {
        None,
        Bomb,
        Boots,
        Lightning,
        Morningstar,
        Tornado,
        Fire
    }

    /// <summary>
    /// Values index the blacksmith icon lists.
    /// </summary>
    public enum CraftItemType
    {
        None,
        Bomb,
        Brush,
        Dynamite,
        Reins,
        Horseshoe,
        Saddle,
        PhoenixFeather,
        GoldKey,
        OilCan,
        Lantern,
        Morningstar,
        MorningstarUpgrade,
        ShieldGamePiece2,
        ShieldGamePiece3,
        ShieldGamePiece4,
        SomeLast
    }

    public enum RewardType
    {
        RT_Gold,
        RT_PowerUp,
        RT_CraftItem,
        RT_Resource,
        RT_Artifact,
        RT_Piece,
        RT_SlotTocken,
        RT_Live,
        RT_PhoenixeFeather,
        RT_RoyalCommendation,
        RT_Blacksmith,
        RT_Casino,
        RT_Map,
        RT_Upgrade,
        RT_Extractor,
        RT_DowsingRod,
        RT_Bomb,
        RT_Morningstar,
        RT_MorningstarUpgrade,
        RT_ShieldGamePiece2,
        RT_ShieldGamePiece3,
        RT_ShieldGamePiece4
    }

    /// <summary>
    /// Values index the horse avatar buttons.
    /// </summary>
    public enum HorseState
    {
        Healthy,
        Normal,
        Malnourished,
        Dying
    }

    public enum DailyRewardType
    {
        DRT_Gold,
        DRT_PhoenixFeather,
        DRT_SlotTocken,
        DRT_GoldKey,
        DRT_PowerUp,
        DRT_Artifact
    }

    /// <summary>
    /// A shop slot takes its reward from the range its type falls in, so the order groups gold,
    /// feathers, the key and the token packs.
    /// </summary>
    public enum ShopItemType
    {
        CommonChestKey,
        EpicChest,
        Two,
        Five,
        GoldChestKey,
        SmallPack,
        BigPack,
        Star,
        StarPack
    }

    /// <summary>
    /// MapPointData.State as the user data saves it: 1 open.
    /// </summary>
    public enum MapPointState
    {
        Open = 1
    }

    public bool ShowMoreGames;
    public bool ShowLogo;
    public List<string> MoreGamesLinks = new List<string>();
    public List<string> CharactersNames = new List<string>();

    /// <summary>
    /// Filled by LoadMap before any other table.
    /// </summary>
    public MapData XMLmapData;
    /// <summary>
    /// Keyed by the row's LevelId; a later gate with the same level replaces the earlier one.
    /// </summary>
    public Dictionary<int, MapGateData> XMLmapGatesData = new Dictionary<int, MapGateData>();
    /// <summary>
    /// Obstacles and boats are keyed by their Level attribute, with the same replacement on
    /// duplicates.
    /// </summary>
    public Dictionary<int, MapObstacleData> XMLmapObstaclesData = new Dictionary<int, MapObstacleData>();
    public Dictionary<int, MapBoatData> XMLboatsData = new Dictionary<int, MapBoatData>();
    public Dictionary<string, UpgradeItemData> XMLupgradeItemsData = new Dictionary<string, UpgradeItemData>();
    public List<FakePointsData> XMLfakePointsData = new List<FakePointsData>();
    public Dictionary<string, QuestData> XMLquestsData = new Dictionary<string, QuestData>();
    public Dictionary<string, DialogsData> XMLdialogsData = new Dictionary<string, DialogsData>();
    /// <summary>
    /// Craft items, power-ups and shop items are keyed by their Id or Type field, a duplicate again
    /// replacing the earlier row.
    /// </summary>
    public Dictionary<CraftItemType, CraftItemData> XMLcraftItemsData = new Dictionary<CraftItemType, CraftItemData>();
    public Dictionary<PowerUpType, PowerUpData> XMLPowerUpData = new Dictionary<PowerUpType, PowerUpData>();
    public Dictionary<ShopItemType, ShopItemData> XMLshopItemsData = new Dictionary<ShopItemType, ShopItemData>();
    public Dictionary<string, ArtefactSetData> XMLartifactSetsData = new Dictionary<string, ArtefactSetData>();
    /// <summary>
    /// Filled through AddItem, one call per Item element.
    /// </summary>
    public CollectibleItemsData XMLItemsData = new CollectibleItemsData();
    /// <summary>
    /// One entry a badge stage: x the badges needed, y the gold paid.
    /// </summary>
    public List<Vector2> XMLbadgesData = new List<Vector2>();
    /// <summary>
    /// Each spline's points keep their order in the file.
    /// </summary>
    public Dictionary<string, List<Vector3>> XMLSplineData = new Dictionary<string, List<Vector3>>();

    public GameData()
    {
        LoadMap();

        foreach (XmlElement e in Load("Gates").SelectNodes("Gate"))
        {
            MapGateData gate = Row<MapGateData>(e);
            XMLmapGatesData[gate.LevelId] = gate;
        }
        foreach (XmlElement e in Load("MapObstacles").SelectNodes("Obstacle"))
        {
            XMLmapObstaclesData[int.Parse(e.GetAttribute("Level"))] = Row<MapObstacleData>(e);
        }
        foreach (XmlElement e in Load("Boats").SelectNodes("Boat"))
        {
            XMLboatsData[int.Parse(e.GetAttribute("Level"))] = Row<MapBoatData>(e);
        }
        foreach (XmlElement e in Load("Upgrades").SelectNodes("Upgrade"))
        {
            UpgradeItemData upgrade = Row<UpgradeItemData>(e);
            // The D and U child elements become the two sprite lists, each in file order.
            upgrade.DSprites = Rows<UpgradeElementData>(e, "D");
            upgrade.USprites = Rows<UpgradeElementData>(e, "U");
            XMLupgradeItemsData[upgrade.Id] = upgrade;
        }
        // A row stands for every level up to its Top, so the list holds one entry a level.
        foreach (XmlElement e in Load("FakePoints").SelectNodes("FakePoints"))
        {
            FakePointsData points = Row<FakePointsData>(e);
            // Each row gets its own new list, filled from the element's text.
            points.Percentages = new List<float>();
            // Only spaces separate the values, and the invariant culture makes "." the decimal
            // point: "10 12.5" gives 10 and 12.5.
            foreach (string percentage in e.InnerText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                points.Percentages.Add(float.Parse(percentage, CultureInfo.InvariantCulture));
            }
            // Rows must rise in Top: rows A with Top 3 and B with Top 5 give A, A, A, B, B, while
            // a row whose Top is not above the count adds nothing.
            while (XMLfakePointsData.Count < points.Top)
            {
                // The same object is added each time, so those levels share one row and its
                // Percentages list.
                XMLfakePointsData.Add(points);
            }
        }

        foreach (XmlElement e in Load("Quests").SelectNodes("Quest"))
        {
            QuestData quest = Row<QuestData>(e);
            quest.RequiredItems = Rows<QuestItemData>(e, "Item");
            XMLquestsData[quest.Id] = quest;
        }
        foreach (XmlElement e in Load("Characters").SelectNodes("Character"))
        {
            // Only the Name attribute is read; names keep file order.
            CharactersNames.Add(e.GetAttribute("Name"));
        }
        foreach (XmlElement e in Load("Dialogs").SelectNodes("Dialog"))
        {
            DialogsData dialog = Row<DialogsData>(e);
            dialog.Speeches = Rows<Speech>(e, "Speech");
            XMLdialogsData[dialog.Name] = dialog;
        }

        foreach (XmlElement e in Load("CraftItems").SelectNodes("CraftItem"))
        {
            CraftItemData craftItem = Row<CraftItemData>(e);
            craftItem.RequiredItems = Rows<QuestItemData>(e, "Item");
            XMLcraftItemsData[craftItem.Id] = craftItem;
        }
        foreach (XmlElement e in Load("PowerUps").SelectNodes("PowerUp"))
        {
            PowerUpData powerUp = Row<PowerUpData>(e);
            XMLPowerUpData[powerUp.Type] = powerUp;
        }
        foreach (XmlElement e in Load("ShopItems").SelectNodes("ShopItem"))
        {
            ShopItemData shopItem = Row<ShopItemData>(e);
            XMLshopItemsData[shopItem.Id] = shopItem;
        }
        foreach (XmlElement e in Load("ArtifactSets").SelectNodes("Set"))
        {
            ArtefactSetData artefactSet = Row<ArtefactSetData>(e);
            foreach (XmlElement item in e.SelectNodes("Item"))
            {
                // Item ids are parsed by enum name; a name that is no member makes Enum.Parse
                // throw and stops the load.
                artefactSet.RequiredItems.Add((ItemType)Enum.Parse(typeof(ItemType), item.GetAttribute("Id")));
            }
            XMLartifactSetsData[artefactSet.Id] = artefactSet;
        }
        foreach (XmlElement e in Load("Items").SelectNodes("Item"))
        {
            XMLItemsData.AddItem(Row<CollectibleItemData>(e));
        }
        foreach (XmlElement e in Load("Badges").SelectNodes("Badge"))
        {
            // Needed goes into x and Gold into y, both parsed with the invariant culture.
            XMLbadgesData.Add(new Vector2(float.Parse(e.GetAttribute("Needed"), CultureInfo.InvariantCulture), float.Parse(e.GetAttribute("Gold"), CultureInfo.InvariantCulture)));
        }
        foreach (XmlElement e in Load("Splines").SelectNodes("Spline"))
        {
            List<Vector3> points = new List<Vector3>();
            foreach (XmlElement point in e.SelectNodes("Point"))
            {
                // Attributes named x, y and z fill the Vector3's fields; a missing one stays 0.
                points.Add(Row<Vector3>(point));
            }
            XMLSplineData[e.GetAttribute("Name")] = points;
        }

        XmlElement moreGames = Load("MoreGames");
        // The root's attributes set this object's own fields, such as ShowMoreGames and ShowLogo;
        // a bool attribute must read true or false, in any case.
        Fill(this, moreGames);
        foreach (XmlElement e in moreGames.SelectNodes("Link"))
        {
            MoreGamesLinks.Add(e.GetAttribute("Url"));
        }
    }

    public static bool IsItemArtefact(ItemType item)
    {
        // Inclusive range 70 to 111, so all three items after Relic38 count as artefacts.
        return item >= ItemType.HouseWinderfall && item <= ItemType.HouseMarrow;
    }

    public static bool IsItemArtefact(string itemName)
    {
        // A name that is no item maps to None and so is not an artefact.
        return IsItemArtefact(GetInventoryItemFromString(itemName));
    }

    public static bool IsItemInstaCharger(ItemType item)
    {
        // True for values 14 to 19.
        return item >= ItemType.Insta_jump && item <= ItemType.Insta_tornado;
    }

    /// <summary>
    /// Returns None for a name that is no item.
    /// </summary>
    public static ItemType GetInventoryItemFromString(string itemName)
    {
        ItemType item;
        // TryParse is case-sensitive and also takes numbers: "Food" gives Food, "food" gives None,
        // "14" gives Insta_jump, and "50" parses but IsDefined rejects it, giving None.
        if (Enum.TryParse(itemName, out item) && Enum.IsDefined(typeof(ItemType), item))
        {
            return item;
        }
        return ItemType.None;
    }

    public static string GetStringFromInventoryItem(ItemType item)
    {
        // Gives the member name, which GetInventoryItemFromString turns back into the same item;
        // None gives "None".
        return item.ToString();
    }

    private void LoadMap()
    {
        XmlElement root = Load("Map");
        // The root's attributes fill the map row; PrepareConnections runs last, once items, zones
        // and backs are set.
        XMLmapData = Row<MapData>(root);
        foreach (MapItemData item in Rows<MapItemData>(root, "Item"))
        {
            XMLmapData.AddItemData(item);
        }
        XMLmapData.Zones = Rows<MapZoneData>(root, "Zone");
        XMLmapData.BacksData = Rows<MapLevelsBackData>(root, "LevelsBack");
        XMLmapData.PrepareConnections();
    }

    private static XmlElement Load(string name)
    {
        // Resources.Load returns null for a missing asset, and reading its text then throws, so
        // every table named here must exist.
        TextAsset asset = Resources.Load<TextAsset>("Data/" + name);
        XmlDocument document = new XmlDocument();
        // LoadXml throws on malformed XML, which stops the whole constructor.
        document.LoadXml(asset.text);
        return document.DocumentElement;
    }

    private static List<T> Rows<T>(XmlElement parent, string name) where T : new()
    {
        List<T> rows = new List<T>();
        // The name selects only direct child elements with that name.
        foreach (XmlElement e in parent.SelectNodes(name))
        {
            rows.Add(Row<T>(e));
        }
        return rows;
    }

    private static T Row<T>(XmlElement e) where T : new()
    {
        // Boxed first, so that fields of a struct row are set on the same copy.
        object row = new T();
        Fill(row, e);
        return (T)row;
    }

    /// <summary>
    /// Sets each field named by an attribute; attributes that name no field (row keys) are left.
    /// </summary>
    private static void Fill(object row, XmlElement e)
    {
        foreach (XmlAttribute attribute in e.Attributes)
        {
            // GetField finds public fields only; properties and non-public fields are never
            // filled.
            FieldInfo field = row.GetType().GetField(attribute.Name);
            if (field == null)
            {
                continue;
            }
            if (field.FieldType.IsEnum)
            {
                // Enum values are parsed by member name, case-sensitive; an unknown name throws.
                field.SetValue(row, Enum.Parse(field.FieldType, attribute.Value));
            }
            else
            {
                // Converted with the invariant culture: "1.5" fills a float field, while the same
                // text in an int field throws.
                field.SetValue(row, Convert.ChangeType(attribute.Value, field.FieldType, CultureInfo.InvariantCulture));
            }
        }
    }
}
