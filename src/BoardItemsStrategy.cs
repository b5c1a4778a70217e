/*
 * Seeds hidden items under a match board when it is initialised, then credits and animates them
 * when they are uncovered. OnInit first places fixed items from map layers' "putitem" properties,
 * spread apart within each area. It then fills silver and gold treasure-chest cells, item-in-rock
 * cells, ground cells on worker levels and crates from pools in the collectible data, biased
 * towards items the settings list as needed and towards items the player holds few of. Playing a
 * level again lowers most rewards. During play, OnSetValue starts the CollectItem coroutine on the
 * uncovered cell: it may swap the item, credits the player, updates badge statistics and, outside
 * scripted play, fires animation events before routing to a per-kind Collect method. OnInit must
 * run before any OnSetValue call, because it sets _board, _levelAlreadyPlayed and the substitute
 * list that collection reads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BoardItemsStrategy : IBoardStrategy
{
    /// <summary>
    /// Screen-space height in the units returned by ConvertPositionFromLocalToScreenSpace. A
    /// collected cell above it starts its flight MIN_ITEM_POSITION_TO_FLY lower, and the animation
    /// event gets moveup = true.
    /// </summary>
    public const float MINIMUM_HEIGHT_TO_FLY_ITEM = 140.0f;

    /// <summary>
    /// One batch per qualifying map layer, holding that layer's listed items and its candidate
    /// cells. The list is built and emptied within OnInit.
    /// </summary>
    private List<ItemPlacingBatchData> _placingJobs = null;
    private MatchBoard _board = null;
    /// <summary>
    /// The one insta charger allowed in generated pools. GenerateItemsForCells drops every other
    /// insta charger and resets this to None once it places one, so later pools in the same OnInit
    /// then get no insta charger at all. OnInit picks a fresh one after the silver chests.
    /// </summary>
    private GameData.ItemType _instaForThisLevel;
    /// <summary>
    /// True when the saved map point for the current level has state 2 or higher. It removes
    /// artefact chances, pushes rocks towards resource pots, shrinks ground and crate counts and
    /// halves resource-pot amounts.
    /// </summary>
    private bool _levelAlreadyPlayed = false;
    /// <summary>
    /// Non-artefact gold-chest items other than PhoenixFeather, filled in OnInit. It is the pool
    /// for replacing chest phoenix feathers and for replacing chest artefacts the player already
    /// owns when they are collected.
    /// </summary>
    private List<GameData.ItemType> _itemToChangeArtefactInGTC = new List<GameData.ItemType>();

    public BoardItemsStrategy()
    {
        _placingJobs = new List<ItemPlacingBatchData>();
        _levelAlreadyPlayed = false;
    }

    public void OnUnInit()
    {
    }

    /// <summary>
    /// Linear search of the player's saved chest data by board position. With no match it falls
    /// back to silver, so an unlisted chest start cell joins the silver pool.
    /// </summary>
    TreasureChestType GetTreasureChestTypeByCell(Cell cell)
    {
        foreach (var item in Singleton<GameManager>.Instance.Player.MatchBoardData.TreasureChestsData)
        {
            if (item.Pos == cell.BoardPos)
                return item.Type;
        }
        return TreasureChestType.TCT_ItemSilver;
    }

    /// <summary>
    /// Gives each cell one hidden item from a working copy of itemsSource and returns those cells.
    /// Every cell consumes the front of the list, so the pool needs at least as many entries as
    /// cells. itemsNeededDict is shared and decremented across calls, so pools processed later see
    /// smaller needs.
    /// </summary>
    private List<Cell> GenerateItemsForCells(List<GameData.ItemType> itemsSource, List<Cell> cells, Dictionary<GameData.ItemType, int> itemsNeededDict)
    {

        List<Cell> cellsTreeasureItems = new List<Cell>();
        int cellsCount = cells.Count;
        if (cellsCount > 0)
        {
            List<GameData.ItemType> items = new List<GameData.ItemType>();
            items.AddRange(itemsSource);

            foreach (var n in itemsSource)
            {
                // Insta chargers other than this level's chosen one are dropped. Once
                // _instaForThisLevel is None, all of them are.
                if (GameData.IsItemInstaCharger(n) && n != _instaForThisLevel)
                {
                    items.Remove(n);
                }
            }

            // The shuffle gives random order among types with equal inventory counts, because the
            // OrderBy below is stable.
            SharpTools.Shuffle<GameData.ItemType>(items);

            // Sort items dependent on how many player have in inventory
            Dictionary<GameData.ItemType, int> itemsToSortDict = new Dictionary<GameData.ItemType, int>();
            foreach (var item in items)
                itemsToSortDict.Add(item, Singleton<GameManager>.Instance.Player.GetItemsCount(item));

            items.Clear();

            // The list is rebuilt in ascending order of the player's inventory count, so the
            // scarcest items come first.
            foreach (KeyValuePair<GameData.ItemType, int> kvp in itemsToSortDict.OrderBy(key => key.Value))
            {
                items.Add(kvp.Key);
            }


            List<GameData.ItemType> itemKeysInOrder = new List<GameData.ItemType>();
            // Needed keys are visited from the largest remaining need down.
            foreach (KeyValuePair<GameData.ItemType, int> kvp in itemsNeededDict.OrderByDescending(key => key.Value))
            {
                itemKeysInOrder.Add(kvp.Key);
            }



            // Each needed item is moved forward with an 85% chance. Levels numbered below 3 make
            // it certain.
            int chance = 85;

            if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber < 3)
            {
                chance = 100;
            }

            // Place needed items to items list first
            foreach (var key in itemKeysInOrder)
            {
                for (int i = 0; i < items.Count; ++i)
                {
                    if (items[i] == key)
                    {
                        // A key is moved forward only while it is still needed and unreserved
                        // cells remain. Its need and the cell budget each drop by one. Only the
                        // first matching entry is checked, then the loop breaks.
                        if (itemsNeededDict[key] > 0 && MatchHelperTools.GetChance(chance))
                        {
                            if(cellsCount > 0)
                            {

                                // Each move inserts at index 0, so the last key moved ends up
                                // first. Example: needs {coal:3, cinders:1} with two cells give
                                // the front [cinders, coal]. With one cell, only coal is moved,
                                // because the budget hits 0.
                                GameData.ItemType tempItem = items[i];
                                items.RemoveAt(i);
                                items.Insert(0, tempItem);

                                itemsNeededDict[key]--;
                                cellsCount--;
                            }
                        }
                        break;
                    }
                }
            }

            // A 20% roll puts the level's insta charger ahead of everything, including needed
            // items already moved forward.
            if (_instaForThisLevel != GameData.ItemType.None && MatchHelperTools.GetChance(20))
            {
                int index = items.IndexOf(_instaForThisLevel);
                if (index >= 0)
                {
                    GameData.ItemType tempItem = items[index];
                    items.RemoveAt(index);
                    items.Insert(0, tempItem);
                }
            }

            foreach (var item in cells)
            {
                // Consumes the front item. Placing an insta charger clears _instaForThisLevel,
                // which keeps a second one out of later pools.
                item.HiddenItem = items[0];
                if (GameData.IsItemInstaCharger(item.HiddenItem))
                    _instaForThisLevel = GameData.ItemType.None;
                items.RemoveAt(0);
                cellsTreeasureItems.Add(item);
            }
        }
        return cellsTreeasureItems;
    }

    /// <summary>
    /// Returns a shuffled copy with floor(artefactCount × percent) artefacts removed, chosen in
    /// shuffled order. Example: 5 artefacts at 0.8 leave 1, and at 1.0 leave none. List.Remove
    /// drops only the first equal entry each time.
    /// </summary>
    private List<GameData.ItemType> RemoveArtefactsFromList(List<GameData.ItemType> sourceList, float percent)
    {
        List<GameData.ItemType> resultList = new List<GameData.ItemType>();
        resultList.AddRange(sourceList);

        List<GameData.ItemType> artefacts = new List<GameData.ItemType>();

        SharpTools.Shuffle<GameData.ItemType>(resultList);

        foreach (var item in resultList)
        {
            if (GameData.IsItemArtefact(item))
            {
                artefacts.Add(item);
            }
        }

        int countToRemove =(int)(artefacts.Count * percent);
        for (int i = 0; i < countToRemove; ++i)
        {
            resultList.Remove(artefacts[i]);
        }

        return resultList;
    }

    /// <summary>
    /// Runs placement in a fixed order: layer batches, then silver chests, gold chests, rocks,
    /// ground, crates. The shared needed-items counts are used up in that order. Only gold-chest
    /// and rock cells end up in the list passed to PrioritizeArtifactsCollection.
    /// </summary>
    public void OnInit(MatchBoard board)
    {
        _board = board;

        // This first pick serves only the silver chests.
        _instaForThisLevel = MatchHelperTools.GetRandomInstaCharger();

        List<Cell> cells = new List<Cell>(); 

        // Starts true while the player still lacks some artefact. Later steps clear it to stop
        // rock artefacts.
        bool needToPlacePresents = !Singleton<GameManager>.Instance.Player.IsAllArtifactsCollected();

        MapPointData data = null;
        if (Singleton<GameManager>.Instance.Player.MapPointsData.TryGetValue(Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(), out data))
        {
            if (data.State >= 2)
            {
                _levelAlreadyPlayed = true;
            }
        }

        int itemsCount = 0;
        // Only layers named Main, New or HiddenArea (index suffix removed) and carrying properties
        // are read. Each "putitem" property value is one item name.
        foreach (var layer in board.MapData.Layers)
        {
            var propertyBag = layer.Properties;
            if (null != propertyBag)
            {
                if (layer.NameWithoutIndex == "Main" || layer.NameWithoutIndex == "New" || layer.NameWithoutIndex == "HiddenArea")
                {
                    List<String> itemStrings = new List<string>();

                    foreach (var item in layer.Properties)
                    {
                        if (item.Name.StartsWith("putitem"))
                        {
                            String value = item.RawValue;
                            // This legacy key name is read as the silver key.
                            if (value == "treasure_chest_key") // HOT FIX!!!!!
                            {
                                value = "silver_treasure_chest_key";
                            }
                            itemStrings.Add(value);
                            itemsCount++;
                        }
                    }
                    if (itemStrings.Count > 0)
                    {
                        ItemPlacingBatchData batchData = new ItemPlacingBatchData();
                        batchData.AreaIndex = layer.Index;
                        // Compares the full layer name, unlike the suffix-free check above. A
                        // match moves the batch to area index -2.
                        if (layer.Name == "HiddenArea")
                        {
                            batchData.AreaIndex = -2;
                        }
                        foreach (var item in itemStrings)
                        {
                            GameData.ItemType type = GameData.GetInventoryItemFromString(item);
                            // Names that do not parse are logged and skipped. The layer's item
                            // count still includes them.
                            if (type != GameData.ItemType.None)
                            {
                                batchData.ItemsList.Add(type);
                            }
                            else
                            {
                                Debug.LogError("BoardItemsStrategy: ItemPlacingBatchData error item name <" + item + ">");
                            }
                        }
                        _placingJobs.Add(batchData);
                    }
                }
            }
        }
        if (_placingJobs.Count > 0)
        {
            // fillCellsList
            for (int stringIndex = 0; stringIndex < board.BoardSize.x; ++stringIndex)
            {
                for (int column = 0; column < board.BoardSize.y; ++column)
                {
                    Cell cell = board.GetCell(stringIndex, column);
                    if (IsGroundCellForItem(board, cell) || (cell != null && cell.CellType == CellType.CT_Crate && cell.TileType == TileType.TT_Crate))
                    {
                        foreach (var batchData in _placingJobs)
                        {
                            if (batchData.AreaIndex == cell.AreaIndex)
                            {
                                batchData.CellsList.Add(cell);
                            }
                        }
                    }
                }
            }

            foreach (var batchData in _placingJobs)
            {
                ProcessPlacementBatch(batchData);

                // Totals go up once per batch, not once per item in it.
                board.MatchBoardData.BadgeStatistic.TotalItems++;
                _board.MatchBoardData.AreaData[batchData.AreaIndex].BadgeStatistic.TotalItems++;
            }
            _placingJobs.Clear();
        }
        // A second scan, after the batches have been placed, sorts cells still empty into pools.
        // One cell can land in several lists. Ground cells next to a batch-placed item are now
        // excluded, because IsGroundCellForItem sees that item.
        List<Cell> groundCells = new List<Cell>();
        List<Cell> silverTreasureCells = new List<Cell>();
        List<Cell> treasureCells = new List<Cell>();
        List<Cell> crateCells = new List<Cell>();
        List<Cell> itemInRockCells = new List<Cell>();
        for (int stringIndex = 0; stringIndex < board.BoardSize.x; ++stringIndex)
        {
            for (int column = 0; column < board.BoardSize.y; ++column)
            {
                Cell cell = board.GetCell(stringIndex, column);
                if (cell != null && cell.HiddenItem == GameData.ItemType.None)
                {
                    if (IsGroundCellForItem(board, cell))
                    {
                        groundCells.Add(cell);
                    }
                    if (cell.TileAttributes.ContainsAttr(CellAttribute.CA_TC_Start))
                    {
                        if (GetTreasureChestTypeByCell(cell) == TreasureChestType.TCT_ItemSilver)
                        {
                            silverTreasureCells.Add(cell);
                        }
                        else
                        {
                            treasureCells.Add(cell);
                        }
                    }
                    if (cell.CellType == CellType.CT_ItemInRock)
                    {
                        itemInRockCells.Add(cell);
                    }
                    if (cell.TileType == TileType.TT_Crate)
                    {
                        crateCells.Add(cell);
                    }
                }
            }
        }

        Dictionary<GameData.ItemType, int> itemsNeededDict = Singleton<GameManager>.Instance.Settings.GetItemsNeeded();

        bool levelIsTutorial = false;
        UserData player = Singleton<GameManager>.Instance.Player;
        // Tutorial case: on level 2, with no arcane cinders, no coal and no Blacksmith upgrade
        // progress above 0, the need becomes exactly one of each. It also forces two ground item
        // cells on worker levels.
        if (player.CurrentLevelNumber == 2 && player.GetItemsCount(GameData.ItemType.arcane_cinders) <= 0 && player.GetItemsCount(GameData.ItemType.coal) <= 0)
        {
            if (!player.UpgradesProgress.ContainsKey("Blacksmith") || (player.UpgradesProgress.ContainsKey("Blacksmith") && player.UpgradesProgress["Blacksmith"] <= 0))
            {
                itemsNeededDict.Clear();
                itemsNeededDict.Add(GameData.ItemType.arcane_cinders, 1);
                itemsNeededDict.Add(GameData.ItemType.coal, 1);
                levelIsTutorial = true;
            }
        }

        string str1 = "Needed items befor placement: ";
        List<GameData.ItemType> itemTypeList = new List<GameData.ItemType>();
        if (itemsNeededDict.Count > 0)
        {
            foreach (var item in itemsNeededDict)
            {

                for (int i = 0; i < item.Value; ++i)
                {
                    itemTypeList.Add(item.Key);

                    str1 += item.Key.ToString() + ", ";
                }
            }
        }

        CollectibleItemsData collectiebleData = Singleton<GameManager>.Instance.GameData.XMLItemsData;
        List<Cell> cellsTreeasureItems = GenerateItemsForCells(collectiebleData.ItemsInSilverTreasureChest, silverTreasureCells, itemsNeededDict);

        // Artefacts stay out of the gold-chest pool (factor 1.0) when all are collected or the
        // level is replayed. On a first play with artefacts outstanding, 20% of them are kept.
        float needArtefactPercentRemoveFromList = 1.0f;
        if (needToPlacePresents)
        {
            if (_levelAlreadyPlayed)
                needArtefactPercentRemoveFromList = 1.0f;
            else
                needArtefactPercentRemoveFromList = 0.8f;
        }

        // A fresh insta charger pick for the remaining pools, whether or not the silver chests
        // used the first one.
        _instaForThisLevel = MatchHelperTools.GetRandomInstaCharger();

        List<GameData.ItemType> GTCList = RemoveArtefactsFromList(collectiebleData.ItemsInGoldTreasureChest, needArtefactPercentRemoveFromList);

        // GENERATE ITEMS FOR GOLD TREASURE CELLS
        cells.AddRange(GenerateItemsForCells(GTCList, treasureCells, itemsNeededDict));

        // Move off artifacts from golden treasore to random items ;)
        foreach(var item in collectiebleData.ItemsInGoldTreasureChest)
        {
            // Any artefact in the configured gold-chest pool turns off rock artefacts for this
            // level, even when RemoveArtefactsFromList took it out.
            if (GameData.IsItemArtefact(item))
            {
                needToPlacePresents = false;
            }
            else
            {
                if(item != GameData.ItemType.PhoenixFeather)
                _itemToChangeArtefactInGTC.Add(item);
            }
        }

        // Each gold chest holding a phoenix feather has a 50% chance to get a random substitute
        // item instead.
        foreach (var cell in treasureCells)
        {
            if (cell.HiddenItem == GameData.ItemType.PhoenixFeather)
            {
                if (MatchHelperTools.GetChance(50))
                {
                    cell.HiddenItem = _itemToChangeArtefactInGTC[UnityEngine.Random.Range(0, _itemToChangeArtefactInGTC.Count)];
                }
            }
        }


        // GENERATE ITEMS FOR ROCKS
        List<GameData.ItemType> rockItemsList = new List<GameData.ItemType>();

        rockItemsList.InsertRange(0, collectiebleData.ItemsInRocks);

        List<GameData.ItemType> artefactsToRemove = new List<GameData.ItemType>();
        List<Cell> cellsItemFromRocks = new List<Cell>();

        // Rock cells are generated from the rock pool with its artefacts stripped. Those
        // artefacts, minus types already keyed in the player's artefact inventory and then
        // shuffled, become the rock artefact candidates.
        foreach (var item in rockItemsList)
        {
            if (GameData.IsItemArtefact(item))
            {
                artefactsToRemove.Add(item);
            }
        }
        foreach (var item in artefactsToRemove)
        {
            rockItemsList.Remove(item);
        }

        SharpTools.Shuffle<Cell>(itemInRockCells);

        Dictionary<GameData.ItemType, int> artefactInventory = Singleton<GameManager>.Instance.Player.ArtefactItems;
        foreach (var kvp in artefactInventory)
        {
            artefactsToRemove.Remove(kvp.Key);
        }
        SharpTools.Shuffle<GameData.ItemType>(artefactsToRemove);
        cellsItemFromRocks.InsertRange(0, GenerateItemsForCells(rockItemsList, itemInRockCells, itemsNeededDict));

        foreach (var cell in cellsItemFromRocks)
        {
            // On replay, each rock item is swapped for a random resource pot with a 60% chance.
            if(_levelAlreadyPlayed && MatchHelperTools.GetChance(60))
            {
                cell.HiddenItem = MatchHelperTools.GetRandomResourcePot();
            }

            // A rock artefact roll happens only on a first play, at 15%, and only while
            // needToPlacePresents holds. A success clears it, so one cell per init can pass the
            // roll.
            bool needArtefact = true;
            if (_levelAlreadyPlayed)
                needArtefact = false;
            else
                needArtefact = MatchHelperTools.GetChance(15);

            if (!needToPlacePresents)
                needArtefact = false;

            if (needArtefact)
            {
                needToPlacePresents = false;
                // The counter lives on the player and carries across levels, so an artefact is
                // placed only on the pass that brings it to 4. Example: 2→3 places nothing, and
                // the next pass 3→4 places the first candidate and resets it to 0.
                Singleton<GameManager>.Instance.Player.RockArtefactsCounter++;
                if (Singleton<GameManager>.Instance.Player.RockArtefactsCounter == 4)
                {
                    cell.HiddenItem = artefactsToRemove[0];
                    artefactsToRemove.RemoveAt(0);
                    Singleton<GameManager>.Instance.Player.RockArtefactsCounter = 0;
                }
            }
            // Rock cells are disabled and their visual refreshed to show the hidden item.
            cell.Enabled = false;
            cell.UpdateItemInRock();
        }
        cells.AddRange(cellsItemFromRocks);


        if(_board.MatchBoardData.LevelType == LevelType.LevelType_Worker)
        {
            // Ground items take 2.5% of eligible ground cells, rounded down and capped at 20.
            // Example: 300 cells give 7.5, so 7; 1000 cells hit the cap of 20.
            int groundCount = Mathf.FloorToInt(Mathf.Min(20, groundCells.Count * 0.025f));
            if(levelIsTutorial)
            {
                groundCount = 2;
            }
            SharpTools.Shuffle<Cell>(groundCells);

            List<Cell> groundItemCells = new List<Cell>();
            for (int i = 0; i < groundCount; ++i)
            {
                Cell cell = groundCells[0];
                groundCells.RemoveAt(0);

                // Removing the picked cell's 3×3 neighbours from the candidates keeps ground items
                // from touching each other.
                for (int stringIndex = -1; stringIndex <= 1; ++stringIndex)
                {
                    for (int column = -1; column <= 1; ++column)
                    {
                        Cell tempCell = board.GetCell(cell.BoardPos.x + stringIndex, cell.BoardPos.y + column);
                        if (tempCell != null)
                        {
                            groundCells.Remove(tempCell);
                        }
                    }
                }
                groundItemCells.Add(cell);
            }

            if (_levelAlreadyPlayed)
            {
                // Replay drops a third of the picks, rounded down. Example: 7 picks lose 2 and
                // leave 5.
                int itemsToRemoveCount = groundItemCells.Count / 3;
                if (itemsToRemoveCount > 0)
                    groundItemCells.RemoveRange(0, itemsToRemoveCount);
            }

            // Ground items are not added to the artefact-prioritised list.
            GenerateItemsForCells(collectiebleData.ItemsInGroundTiles, groundItemCells, itemsNeededDict);
        }

        // GENERATE ITEMS FOR CRATES
        int crateCount = Mathf.FloorToInt(Mathf.Min(20, crateCells.Count * 0.05f));
        if (_levelAlreadyPlayed)
            crateCount /= 3;

        List<Cell> crateItemCells = new List<Cell>();
        SharpTools.Shuffle<Cell>(crateCells);
        for (int i = 0; i < crateCount; ++i)
        {
            Cell cell = crateCells[0];
            crateCells.RemoveAt(0);

            crateItemCells.Add(cell);
        }

        GenerateItemsForCells(collectiebleData.ItemsInCrates, crateItemCells, itemsNeededDict);

        str1 = "Needed items after placement: ";
        itemTypeList = new List<GameData.ItemType>();
        if (itemsNeededDict.Count > 0)
        {
            foreach (var item in itemsNeededDict)
            {
                for (int i = 0; i < item.Value; ++i)
                {
                    itemTypeList.Add(item.Key);

                    str1 += item.Key.ToString() + ", ";
                }
            }
        }


        /////////////// prioritize artifacts collection
        PrioritizeArtifactsCollection(cells);
    }

    /// <summary>
    /// Replaces every artefact on the given cells with one from the player's
    /// GenerateRandomArtefact, passing the artefacts already assigned in this pass. Rock cells get
    /// their visual refreshed to match the new item.
    /// </summary>
    void PrioritizeArtifactsCollection(List<Cell> cells)
    {
        List<GameData.ItemType> alreadyCollected = new List<GameData.ItemType>();
        foreach (var cell in cells)
        {
            if (GameData.IsItemArtefact(cell.HiddenItem))
            {
                cell.HiddenItem = Singleton<GameManager>.Instance.Player.GenerateRandomArtefact(alreadyCollected);
                if (cell.CellType == CellType.CT_ItemInRock)
                    cell.UpdateItemInRock();
                alreadyCollected.Add(cell.HiddenItem);
            }
        }
    }

    /// <summary>
    /// Item kinds are recognised by name prefix. CollectItem and StartFlyItemToPanel route items
    /// through these checks.
    /// </summary>
    public static bool IsResourcePot(string itemName)
    {
        return (itemName.StartsWith("RP_"));
    }
    public static bool IsInstaCharge(string itemName)
    {
        return (itemName.StartsWith("Insta_"));
    }
    public static bool IsObstacleItem(string itemName)
    {
        return (itemName.StartsWith("OB_"));
    }
    public static bool IsMapItem(string itemName)
    {
        return (itemName == "map");
    }
    public static bool IsJournalItem(string itemName)
    {
        return (itemName == "journal");
    }

    /// <summary>
    /// A ground-family tile qualifies only when no cell in its 3×3 block, itself included, has a
    /// HiddenItem value of 0 or more. Off-board neighbours returned as null are ignored. A null
    /// cell gives false.
    /// </summary>
    private bool IsGroundCellForItem(MatchBoard board, Cell cell)
    {
        bool result = (cell != null && (cell.TileType == TileType.TT_Ground || cell.TileType == TileType.TT_Grass || cell.TileType == TileType.TT_Sand || cell.TileType == TileType.TT_Dirt || cell.TileType == TileType.TT_TopDirt));
        if (result)
        {
            for (int i = -1; i <= 1; ++i)
            {
                for (int j = -1; j <= 1; ++j)
                {
                    Cell tempCell = board.GetCell(cell.BoardPos.x + i, cell.BoardPos.y + j);
                    if (tempCell != null)
                    {
                        if (tempCell.HiddenItem >= 0)
                        {
                            return false;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Each listed item goes to a random remaining candidate, which is then removed along with its
    /// 3×3 neighbours so batch items never touch. A batch whose area has no candidate cells places
    /// nothing.
    /// </summary>
    private void ProcessPlacementBatch(ItemPlacingBatchData batchData)
    {
        if (batchData.CellsList.Count > 0)
        {
            foreach (var itemType in batchData.ItemsList)
            {
                Cell cell = batchData.CellsList[UnityEngine.Random.Range(0, batchData.CellsList.Count)];
                batchData.CellsList.Remove(cell);
                cell.HiddenItem = itemType;

                RemoveNeighboursCells(batchData.CellsList, cell);
            }
        }
    }

    private void RemoveNeighboursCells(List<Cell> cells, Cell cell)
    {
        for (int stringIndex = -1; stringIndex <= 1; ++stringIndex)
        {
            for (int column = -1; column <= 1; ++column)
            {
                // The centre offset (0,0) is included, but by then that cell has already been
                // removed by the caller.
                RemoveCellFromList(cells, cell.BoardPos + new BoardPos(stringIndex, column));
            }
        }
    }

    private void RemoveCellFromList(List<Cell> cells, BoardPos cellPos)
    {
        foreach (var cell in cells)
        {
            if (cell.BoardPos == cellPos)
            {
                // Breaking right after Remove is required: changing a List while a foreach
                // enumerates it makes the next MoveNext throw.
                cells.Remove(cell);
                break;
            }
        }
    }

    /// <summary>
    /// All placement happens in OnInit and collection is driven by OnSetValue, so these interface
    /// callbacks do no work here.
    /// </summary>
    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // Reacts only to tile-get and collect-item events on a cell that still has a hidden item.
        if (type == BoardValueType.BVT_TileGet || type == BoardValueType.BVT_CollectItem)
        {
            Cell cell = board.GetCell(boardPos.x, boardPos.y);
            if (cell != null && cell.HiddenItem >= 0)
            {
                float itemFoundSign = 1;
                // For these events the float value carries the tile type. A rock tile reports the
                // found item with sign -1, any other tile with +1.
                TileType tileType = (TileType)value;
                if (tileType == TileType.TT_ItemRock)
                {
                    itemFoundSign = -1;
                }

                GameData.ItemType itemId = cell.HiddenItem;

                board.SetBoardValue(BoardValueType.BVT_HiddenItemFound, (int)itemId, itemFoundSign, cell.BoardPos);

                // The item id is captured now because CollectItem clears the cell's HiddenItem.
                // The coroutine runs on the cell's own component.
                cell.StartCoroutine(CollectItem(board, itemId, boardPos));
            }
        }
    }

    /// <summary>
    /// Searches every chest on the board for one covering the given position. Returns null for a
    /// null or destroyed cell and when no chest matches.
    /// </summary>
    TreasureChest GetTreasureChestByCell(Cell cellToTest)
    {
        if (cellToTest)
        {
            foreach (var chest in _board.MatchBoardData.TreasureChestsData)
            {
                foreach (var cell in chest.Cells)
                {
                    if (cell.BoardPos == cellToTest.BoardPos)
                        return chest;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Resolves the final item and amount, credits the player, updates statistics and clears the
    /// cell. Outside scripted play, it then animates and hands the item to StartFlyItemToPanel
    /// after the collect animation time.
    /// </summary>
    private IEnumerator CollectItem(MatchBoard board, GameData.ItemType itemId, BoardPos boardPos)
    {
        Cell cell = board.GetCell(boardPos.x, boardPos.y);

        if (itemId != GameData.ItemType.None)
        {
            string itemName = GameData.GetStringFromInventoryItem(itemId);

            if (GameData.IsItemArtefact(itemName) && cell.CellType == CellType.CT_TreasureChest)
            {
                // An artefact in a chest that the player already owns is credited as a random
                // non-artefact gold chest item. Both itemId and itemName name the substitute
                // below.
                if (Singleton<GameManager>.Instance.Settings.User.ArtefactItems.ContainsKey(itemId))
                {
                    itemId = _itemToChangeArtefactInGTC[UnityEngine.Random.Range(0, _itemToChangeArtefactInGTC.Count)];
                    itemName = GameData.GetStringFromInventoryItem(itemId);
                }
            }

            // Resource pots are re-rolled to a random pot. A silver key is also turned into a pot
            // once the player already holds six or more. itemName keeps the pre-conversion name
            // here.
            if (IsResourcePot(itemName) || (itemId == GameData.ItemType.silver_treasure_chest_key && Singleton<GameManager>.Instance.Player.GetItemsCount(GameData.ItemType.silver_treasure_chest_key) >= 6))
            {
                itemId = MatchHelperTools.GetRandomResourcePot();
                cell.HiddenItem = itemId;
            }
            else if (IsInstaCharge(itemName))
            {
                // An insta charge becomes a random one from the needed list. With none needed, the
                // coroutine ends before any credit, statistics or animation.
                List<GameData.ItemType> neededInsta = MatchHelperTools.GetNeededInstaCharges();
                if(neededInsta.Count <= 0)
                {
                    yield break;
                }
                itemId = neededInsta[UnityEngine.Random.Range(0, neededInsta.Count)];
            }

            int count = 1;

            // Ordinary items from gold chests give 1 or 2, since Random.Range with ints excludes
            // the upper bound. Maps, the all-seeing eye, artefacts and pots stay at 1.
            if (cell.CellType == CellType.CT_TreasureChest)
            {
                TreasureChest chest = GetTreasureChestByCell(cell);
                if (chest.Type == TreasureChestType.TCT_ItemGold)
                {
                    if (
                        itemId != GameData.ItemType.treasure_map
                        && itemId != GameData.ItemType.eye_of_all_seeing
                        && !GameData.IsItemArtefact(itemId)
                        && !IsResourcePot(itemName)
                    )
                    {
                        count = UnityEngine.Random.Range(1, 3);
                    }
                }
            }


            if (itemId == GameData.ItemType.PhoenixFeather)
            {
                Singleton<GameManager>.Instance.Settings.User.Feathers+= count;
            }
            else if (itemId == GameData.ItemType.SlotToken)
            {
                Singleton<GameManager>.Instance.Settings.User.SlotTokens+= count;
            }
            else if (itemId == GameData.ItemType.TradeTicket)
            {
                Singleton<GameManager>.Instance.Settings.User.TradeTickets+= count;
            }
            else if (itemId == GameData.ItemType.GoldBar)
            {
                // Gold bars give 6 to 9. They are not credited here: AddGold runs later through
                // CollectGoldBar.
                count = UnityEngine.Random.Range(6, 10);
            }
            else if (GameData.IsItemArtefact(itemId))
            {
                Singleton<GameManager>.Instance.Settings.User.AddArtefactItem(itemId, 1);
                _board.MatchBoardData.FlyingItemToInventory = true;
            }
            else if (!IsObstacleItem(itemName))
            {
                for (int i = 0; i < count; ++i)
                {
                    Singleton<GameManager>.Instance.Settings.User.AddItem(itemId, 1);
                }
            }

            board.MatchBoardData.BadgeStatistic.CollectedItems++;
            _board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.CollectedItems++;

            cell.HiddenItem = GameData.ItemType.None;

            if(!Singleton<GameManager>.Instance.ScriptedPlayMode)
            {
                MusicManager.playSound("collect_item");
                cell.UpdateItemInRock();
                Vector3 screenPos = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);

                // moveUp decides whether the flight start is shifted down after the animation.
                bool moveUp = screenPos.y > MINIMUM_HEIGHT_TO_FLY_ITEM;

                EventData evt = new EventData("OnItemCollectedShowAnimaion");
                evt.Data["x"] = screenPos.x;
                evt.Data["y"] = screenPos.y;
                evt.Data["item"] = itemId;
                evt.Data["moveup"] = moveUp;
                evt.Data["count"] = count;
                Singleton<GameManager>.Instance.EventManager.CallOnItemCollectedShowAnimaion(evt);

                // The flight starts only after the collect animation time has passed.
                yield return new WaitForSeconds(Match3MainMenuWindowUIController.COLLECT_ANIMATION_TIME);

                Vector3 endPos = screenPos;

                if (moveUp)
                    endPos -= new Vector3(0, Match3MainMenuWindowUIController.MIN_ITEM_POSITION_TO_FLY, 0);

                StartFlyItemToPanel(itemId, endPos, count);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Refreshes the board statistics, then routes by the name of the final item id to the matching
    /// collect handler. Anything not caught by the earlier checks only gets the generic inventory
    /// event, because CollectItem has already added it.
    /// </summary>
    private void StartFlyItemToPanel(GameData.ItemType itemId, Vector3 screenPos, int count)
    {
        _board.UpdateBoardStatistic(false);
        string itemName = GameData.GetStringFromInventoryItem(itemId);
        if (IsResourcePot(itemName))
        {
            CollectResourcePotItem(itemName, itemId, screenPos);
        }
        else if (IsObstacleItem(itemName))
        {
            CollectObstacleItem(itemName, screenPos);
        }
        else if (itemId == GameData.ItemType.GoldBar)
        {
            CollectGoldBar(itemName, screenPos, count);
        }
        else if (IsInstaCharge(itemName))
        {
            CollectInstaCharger(itemName, screenPos, count);
        }
        else
        {
            CollectInventoryItem(itemName, screenPos);
        }
    }

    private void CollectInstaCharger(string itemName, Vector3 pos, int count)
    {
        EventData evt = new EventData("OnInstaChargeCollectedEvent");
        evt.Data["x"] = pos.x;
        evt.Data["y"] = pos.y;
        evt.Data["itemName"] = itemName;
        evt.Data["count"] = count;
        Singleton<GameManager>.Instance.EventManager.CallOnInstaChargeCollectedEvent(evt);

        GameData.ItemType instaItemType = GameData.GetInventoryItemFromString(itemName);
        GameData.PowerUpType powerup = MatchHelperTools.GetPowerUpForInsta(instaItemType);

        // The power-ups are added only after 1.2 times the flight tween time, so the counter
        // changes around when the flying effect arrives.
        LeanTween.delayedCall(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME * 1.2f,
            () =>
            {
                AddPowerUpFromInstacharge(powerup, count);
            });

    }

    private void AddPowerUpFromInstacharge(GameData.PowerUpType powerup, int count)
    {
        // Adds count charges of the power-up mapped from the insta type. Tutorial "15" is queued
        // the first time, if it has not been shown yet.
        Singleton<GameManager>.Instance.Player.PowerUpCounter[powerup] += count;
        EventData evt = new EventData("OnPowerUpChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(evt);
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("15"))
            Singleton<GameManager>.Instance.ShowTutorialDelayed("15", 0.5f);
    }

    private void CollectResourcePotItem(string itemName, GameData.ItemType itemId, Vector3 pos)
    {
        // RP_stone maps to Stone, RP_wood to Wood, and any other pot to Food. The amount is 50 to
        // 99, halved on replay with integer division (77 becomes 38).
        ResourceType resType = ResourceType.Food;
        if (itemId == GameData.ItemType.RP_stone)
        {
            resType = ResourceType.Stone;
        }
        else if (itemId == GameData.ItemType.RP_wood)
        {
            resType = ResourceType.Wood;
        }
        int val = UnityEngine.Random.Range(50, 100);
        if (_levelAlreadyPlayed)
            val = val / 2;
        _board.SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)resType, val, BoardPos.Zero);

        EventData evt = new EventData("OnResourcePotCollectedEvent");
        evt.Data["x"] = pos.x;
        evt.Data["y"] = pos.y;
        evt.Data["type"] = itemName;
        evt.Data["count"] = val;
        Singleton<GameManager>.Instance.EventManager.CallOnResourcePotCollectedEvent(evt);
    }


    private void CollectGoldBar(string itemName, Vector3 pos, int count)
    {
        EventData evt = new EventData("OnGoldBarCollectedEvent");
        evt.Data["x"] = pos.x;
        evt.Data["y"] = pos.y;
        evt.Data["itemName"] = itemName;
        Singleton<GameManager>.Instance.EventManager.CallOnGoldBarCollectedEvent(evt);
        // The gold from CollectItem's 6–9 roll is added after the tween time. The event itself
        // carries no amount.
        LeanTween.delayedCall(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME,
            () =>
            {
                AddGoldBar(count);
            }
        );
    }

    private void AddGoldBar(int count)
    {
        Singleton<GameManager>.Instance.Settings.User.AddGold(count);
    }

    /// <summary>
    /// Only announces the item for its UI flight. The inventory credit already happened in
    /// CollectItem.
    /// </summary>
    private void CollectInventoryItem(string itemName, Vector3 pos)
    {
        EventData evt = new EventData("OnInvenoryItemCollectedEvent");
        evt.Data["x"] = pos.x;
        evt.Data["y"] = pos.y;
        evt.Data["itemName"] = itemName;
        Singleton<GameManager>.Instance.EventManager.CallOnInvenoryItemCollectedEvent(evt);
    }

    private void CollectObstacleItem(string itemName, Vector3 pos)
    {
        // The obstacle type is recorded on the player before the event is sent.
        Singleton<GameManager>.Instance.Player.ObstacleItems.Add(GameData.GetInventoryItemFromString(itemName));

        EventData evt = new EventData("OnObstacleItemCollectedEvent");
        evt.Data["x"] = pos.x;
        evt.Data["y"] = pos.y;
        evt.Data["itemName"] = itemName;
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemCollectedEvent(evt);
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
