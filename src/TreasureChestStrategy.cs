/*
 * Manages treasure chests on a match board. OnInit reads chest tiles from the map layer named
 * TreasureChests and builds TreasureChest records with their covered cells and area. It hides
 * chests in areas that are not visible and restores chests that were opened in a saved level.
 * Resting the mouse on a chest cell near the chest's anchor for 0.2 seconds shows an info popup
 * through events, and leaving onto UI closes it. A key-used event triggers the unlock, which
 * scores, spends a key, swaps in the opened sprite and later gives the chest's hidden item. Timed
 * steps run through a ZActionWorker that Update drives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TreasureChestStrategy : IBoardStrategy
{
    /// <summary>
    /// Score points added at the chest's anchor cell when the chest opens.
    /// </summary>
    private static int SCORE_FOR_OPEN_TC = 50;
    private MatchBoard _board;
    private ZActionWorker _actionWorker;
    private TreasureChest _unlockingChest;
    private Texture2D _openedChestsTexture;
    /// <summary>
    /// Screen-space pixel distance from the chest's anchor cell within which hovering arms the
    /// popup.
    /// </summary>
    private static float POPUP_HOTZONE_RADIUS = 60f;
    /// <summary>
    /// Cell under the mouse that armed the hover timer; it is null when no popup is pending.
    /// </summary>
    private Cell _overCell;
    private float _overTimer;
    private bool _popupVisible;
    /// <summary>
    /// Set when a popup opens, so that the next BVT_MouseLeaveOnUI is ignored once.
    /// </summary>
    private bool _ignoreMouseEnterUI;

    public TreasureChestStrategy()
    {
        _overTimer = 0f;
        _overCell = null;
        _popupVisible = false;
        _actionWorker = new ZActionWorker();
        _unlockingChest = null;
        _ignoreMouseEnterUI = false;
    }

    public void OnUnInit()
    {
        EventManager.OnChestKeyUsedEvent -= OnChestKeyUsedEvent;
        EventManager.OnHideTreasureChestPopupEvent -= OnHideTreasureChestPopupEvent;
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        // The chest list is cleared and rebuilt from the map on each init. Ids therefore restart
        // at 0 and follow tile order, column by column.
        board.MatchBoardData.TreasureChestsData.Clear();
        foreach (X_UniTMX.TileLayer layer in board.MapData.Layers)
            if (layer.NameWithoutIndex == "TreasureChests")
            {
                for (int i = 0; i < layer.Tiles.Width; i++)
                    for (int j = 0; j < layer.Tiles.Height; j++)
                    {
                        X_UniTMX.Tile t = layer.Tiles[i, j];
                        if (t != null && t.HasProperty("ChestType"))
                        {
                            TreasureChest chest = new TreasureChest();
                            // The id equals the chest's index in TreasureChestsData. Saved
                            // opened-chest ids only match if the same map yields the same order.
                            chest.Id = board.MatchBoardData.TreasureChestsData.Count;
                            if (t.GetPropertyAsString("ChestType") == "goldenkey")
                            {
                                chest.Type = TreasureChestType.TCT_ItemGold;
                                // A goldenkey chest on the map enables the GoldKey craft slot; any
                                // other ChestType value makes a silver chest.
                                Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.GoldKey);
                            }
                            else
                            {
                                chest.Type = TreasureChestType.TCT_ItemSilver;
                            }
                            chest.Pos = new BoardPos(i, j);
                            chest.IsOpened = false;
                            board.MatchBoardData.TreasureChestsData.Add(chest);
                        }
                    }
            }
        string texturePath = "art/match3/board/openchests_sheet";
        _openedChestsTexture = Resources.Load<Texture2D>(texturePath);
        Dictionary<int, TreasureChest> tcsById = new Dictionary<int, TreasureChest>();
        foreach (TreasureChest chest in board.MatchBoardData.TreasureChestsData)
        {
            Cell cell = board.GetCell(chest.Pos.x, chest.Pos.y);
            // A negative x scale on the chest object marks a mirrored chest, and this flag is
            // passed on to the popup.
            chest.Flipped = cell.ChestGameObject.transform.localScale.x < 0;
            int chestArea = cell.AreaIndex;
            // Collects the cells in a block around Pos, with offsets from -size/2 to +size/2 on
            // each axis. Integer division means a size of 3 gives offsets -1..1 (3 cells), and a
            // size of 2 also gives -1..1. The area is that of the last covered cell with a
            // nonnegative area, and falls back to the anchor cell's area.
            for (int dx = -MatchConsts.TreasureChestSize.x / 2; dx <= MatchConsts.TreasureChestSize.x / 2; dx++)
                for (int dy = -MatchConsts.TreasureChestSize.y / 2; dy <= MatchConsts.TreasureChestSize.y / 2; dy++)
                {
                    Cell chestCell = board.GetCell(chest.Pos.x + dx, chest.Pos.y + dy);
                    if (chestCell)
                    {
                        chest.Cells.Add(chestCell);
                        if (chestCell.AreaIndex >= 0)
                            chestArea = chestCell.AreaIndex;
                    }
                }
            chest.AreaIndex = chestArea;
            // Only areas 0, -1 and -2 count as visible; chests in any other area start hidden,
            // together with their cells.
            bool visible = chestArea == 0 || chestArea == -2 || chestArea == -1;
            foreach (Cell chestCell in chest.Cells)
            {
                chestCell.Visible = visible;
                if (chestCell.ChestGameObject != null)
                {
                    chestCell.ChestGameObject.SetActive(visible);
                    // Covered cells that hold the chest object take the chest's area, so the whole
                    // chest belongs to one area.
                    chestCell.AreaIndex = chestArea;
                }
            }
            // The per-area total is incremented per chest, while the board total is set further
            // down from the list count.
            _board.MatchBoardData.AreaData[chest.AreaIndex].BadgeStatistic.TrasureChestsTotal++;
            tcsById.Add(chest.Id, chest);
        }

        //restore board state when die and show ad
        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            foreach (int openedTCId in Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.OpenedTreasureChests)
            {
                // The dictionary indexer throws if a saved id has no chest on this map.
                TreasureChest tcToOpen = tcsById[openedTCId];
                tcToOpen.IsOpened = true;
                // Restored chests get the opened sprite without a fade.
                SwapOpenedTextureInChestCells(tcToOpen, false);
            }
        }

        // Both key counters start at zero on every init, even for a restored level.
        board.MatchBoardData.GoldTreasureChestKeysAvailable = 0;
        board.MatchBoardData.SilverTreasureChestKeysAvailable = 0;
        board.MatchBoardData.BadgeStatistic.TrasureChestsTotal = board.MatchBoardData.TreasureChestsData.Count;
        EventManager.OnChestKeyUsedEvent += OnChestKeyUsedEvent;
        EventManager.OnHideTreasureChestPopupEvent += OnHideTreasureChestPopupEvent;
    }

    private void ShowPopup(TreasureChest chest)
    {
        Cell cell = _board.GetCell(chest.Pos);
        // The popup starts at the cell under the mouse and moves to the chest's anchor cell; both
        // positions are given in screen space.
        Vector3 fromScreen = _board.ConvertPositionFromLocalToScreenSpace(_board.CellOnMouse.transform.position);
        Vector3 toScreen = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);
        EventData data = new EventData("OnShowTreasureChestPopupEvent");
        data.Data["x"] = fromScreen.x;
        data.Data["y"] = fromScreen.y;
        data.Data["finalX"] = toScreen.x;
        data.Data["finalY"] = toScreen.y;
        data.Data["chestId"] = chest.Id;
        data.Data["flipped"] = chest.Flipped;
        Singleton<GameManager>.Instance.EventManager.CallOnShowTreasureChestPopupEvent(data);
        _popupVisible = true;
        _ignoreMouseEnterUI = true;
    }

    private void OnHideTreasureChestPopupEvent(EventData e)
    {
        _popupVisible = false;
    }

    private void ClosePopup()
    {
        EventData data = new EventData("OnHideTreasureChestPopupEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnHideTreasureChestPopupEvent(data);
        _popupVisible = false;
        _overCell = null;
    }

    private void OnChestKeyUsedEvent(EventData e)
    {
        e.Log();
        // The event carries chestId and itemType; itemType arrives as an int and is cast to the
        // enum. An unknown chest id does nothing.
        int chestId = (int)e.Data["chestId"];
        TreasureChest chest = GetTreasureChestById(chestId);
        if (chest != null)
        {
            // The unlock goes through the board value channel, where OnSetValue delays it. The
            // inventory item is taken away immediately, before the unlock finishes.
            _board.SetBoardValue(BoardValueType.BVT_UnlockTreasureChest, chest.Id, 0f, BoardPos.Zero);
            GameData.ItemType itemType = (GameData.ItemType)(int)e.Data["itemType"];
            Singleton<GameManager>.Instance.Player.InventoryItems[itemType]--;
        }
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        _actionWorker.UpdateActions(dt);
        // The timer grows only while a cell is armed and no popup is showing. After 0.2 seconds
        // the popup opens and the timer resets. _overCell stays set until ClosePopup, so the popup
        // opens again 0.2 seconds after an external hide event if the cell is still armed.
        if (_overCell && !_popupVisible)
        {
            _overTimer += dt;
            if (_overTimer >= 0.2f)
            {
                TreasureChest foundChest = GetTreasureChestByCell(_overCell);
                ShowPopup(foundChest);
                _overTimer = 0f;
            }
        }
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // The cheat opens a closed chest found by board position immediately. The normal unlock
        // waits 2.4 seconds before finishing.
        if (type == BoardValueType.BVT_UnlockTreasureChestByCheat)
        {
            Cell cellToUnlock = board.GetCell(boardPos);
            TreasureChest chest = GetTreasureChestByCell(cellToUnlock);
            if (chest != null && !chest.IsOpened)
            {
                FinishUnlockingAnimation(chest);
            }
        }
        else if (type == BoardValueType.BVT_UnlockTreasureChest)
        {
            TreasureChest chest = GetTreasureChestById(id);
            _actionWorker.AddParalelAction(new ExecuteAction(() =>
            {
                FinishUnlockingAnimation(chest);
            }, 2.4f));
        }
        else if (type == BoardValueType.BVT_HiddenItemFound)
        {
            Cell chestCell = board.GetCell(boardPos);
            // A negative HiddenItem means there is no item. A negative value plays the rune sound,
            // anything else the item sound. Chest keys raise the matching key count 2 seconds
            // later.
            if (chestCell && (int)chestCell.HiddenItem >= 0)
            {
                if (value < 0)
                {
                    MusicManager.playSingleSound("collect_chronicle_rune");
                }
                else
                {
                    MusicManager.playSingleSound("collect_item");
                }
                if (chestCell.HiddenItem == GameData.ItemType.gold_treasure_chest_key)
                {
                    _actionWorker.AddParalelAction(new ExecuteAction(() =>
                    {
                        _board.MatchBoardData.GoldTreasureChestKeysAvailable ++;
                    }, 2f));
                }
                else if (chestCell.HiddenItem == GameData.ItemType.silver_treasure_chest_key)
                {
                    _actionWorker.AddParalelAction(new ExecuteAction(() =>
                    {
                        _board.MatchBoardData.SilverTreasureChestKeysAvailable ++;
                    }, 2f));
                }
            }
        }
        // This is a separate if, not an else-if, so it is checked for every type after the
        // branches above.
        if (type == BoardValueType.BVT_OnCellMouseEnter)
        {
            Cell cell = board.GetCell(boardPos.x, boardPos.y);
            // Hover applies only to an active chest object inside the active rect, on a cell that
            // holds no chip and lacks CA_OB_Accessible. Any other cell entered closes the popup.
            if (cell != null
                && MatchHelperTools.IsPointInRect(boardPos, board.ActiveRect)
                && cell.CellType == CellType.CT_TreasureChest
                && cell.ChestGameObject != null
                && cell.ChestGameObject.activeSelf
                && !cell.IsChip() && !cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_Accessible))
            {
                TreasureChest foundChest = GetTreasureChestByCell(cell);
                if (foundChest != null)
                {
                    if (!foundChest.IsOpened)
                    {
                        Cell bottomLeftChestCell = board.GetCell(foundChest.Pos);
                        Vector3 chestPositionScreenSpace = Camera.main.WorldToScreenPoint(bottomLeftChestCell.transform.position);
                        Vector3 cursorPositionScreenSpace = Input.mousePosition;
                        float distance = Vector3.Distance(cursorPositionScreenSpace, chestPositionScreenSpace);
                        // The cell is armed only when the cursor is within 60 pixels of the anchor
                        // cell on screen. Opened chests never arm.
                        if (distance < POPUP_HOTZONE_RADIUS)
                        {
                            _overCell = cell;
                            _overTimer = 0f;
                        }
                    }
                }
            }
            else
            {
                ClosePopup();
            }
        }
        else if (type == BoardValueType.BVT_MouseLeaveOnUI)
        {
            // The first leave after a popup opens is swallowed and clears the flag. Later leaves
            // reset the hover state and close the popup if it is showing.
            if(!_ignoreMouseEnterUI)
            {
                _overTimer = 0f;
                _overCell = null;
                if(_popupVisible)
                {
                    ClosePopup();
                }
            }
            else
            {
                _ignoreMouseEnterUI = false;
            }
        }
    }

    /// <summary>
    /// Linear search by id that returns null when no chest matches.
    /// </summary>
    private TreasureChest GetTreasureChestById(int id)
    {
        foreach(TreasureChest tc in _board.MatchBoardData.TreasureChestsData)
        {
            if(id == tc.Id)
            {
                return tc;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the chest whose covered cells include one at the same board position. A null or
    /// destroyed cell returns null through Unity's bool conversion.
    /// </summary>
    private TreasureChest GetTreasureChestByCell(Cell cellToTest)
    {
        if (cellToTest)
        {
            foreach (TreasureChest tc in _board.MatchBoardData.TreasureChestsData)
            {
                foreach (Cell cell in tc.Cells)
                {
                    if (cell.BoardPos == cellToTest.BoardPos)
                    {
                        return tc;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The steps run in order: score, sound, key decrement by chest type, statistics, mark as
    /// opened, sprite swap, and finally the reward 1 second later.
    /// </summary>
    private void FinishUnlockingAnimation(TreasureChest chest)
    {
        Cell cellChest = _board.GetCell(chest.Pos);
        _board.AddScorePoints(cellChest, SCORE_FOR_OPEN_TC, false);
        MusicManager.playSound("treasure_chest_unlock");
        _unlockingChest = chest;
        if (_unlockingChest != null)
        {
            if (_unlockingChest.Type == TreasureChestType.TCT_ItemGold)
            {
                _board.MatchBoardData.GoldTreasureChestKeysAvailable--;
            }
            else
            {
                _board.MatchBoardData.SilverTreasureChestKeysAvailable--;
            }

            _board.MatchBoardData.BadgeStatistic.TrasureChestsOpened++;
            _board.MatchBoardData.AreaData[chest.AreaIndex].BadgeStatistic.TrasureChestsOpened++;
            _unlockingChest.IsOpened = true;
            ClosePopUp();
            SwapOpenedTextureInChestCells(_unlockingChest);
            _actionWorker.AddParalelAction(new ExecuteAction(() =>
            {
                GiveReward(chest);
            }, 1f));
        }
    }

    private void SwapOpenedTextureInChestCells(TreasureChest chest, bool animated = true)
    {
        foreach (Cell chestCell in chest.Cells)
        {
            GameObject chestGo = chestCell.GetGameObjectFromLayer(MatchConsts.TILED_LAYER_CHEST);
            if (chestGo != null)
            {
                SpriteRenderer sr = chestGo.GetComponent<SpriteRenderer>();
                // A clone of the closed chest stays on top and fades out, giving a crossfade to
                // the opened sprite beneath. When not animated, the clone is destroyed at once.
                GameObject cloneTCObj = UnityEngine.Object.Instantiate(chestGo);
                cloneTCObj.transform.position = chestGo.transform.position;
                // The opened sprite is cut from the opened-chests sheet at the same rect and
                // pixels-per-unit as the current sprite.
                sr.sprite = Sprite.Create(_openedChestsTexture, sr.sprite.rect, new Vector2(0.5f, 0.5f), sr.sprite.pixelsPerUnit);
                if (animated)
                {
                    LeanTween.alpha(cloneTCObj, 0f, UIConsts.HIDE_TWEEN_TIME).setOnComplete(() =>
                    {
                        UnityEngine.Object.Destroy(cloneTCObj);
                    });
                }
                else
                {
                    UnityEngine.Object.Destroy(cloneTCObj);
                }
            }
        }
    }

    private void GiveReward(TreasureChest chest)
    {
        Cell chestCell = _board.GetCell(chest.Pos);
        // Passes the anchor cell's hidden item to the board as a collect value, updates
        // statistics, and requests a normal refresh 4 seconds later.
        _board.SetBoardValue(BoardValueType.BVT_CollectItem, (int)chestCell.HiddenItem, 0f, chestCell.BoardPos);
        _board.UpdateBoardStatistic(false);

        _actionWorker.AddParalelAction(new ExecuteAction(() =>
        {
            _board.SetMustRefresh(RefreshType.RT_Normal);
        }, 4f));
    }

    private void ClosePopUp()
    {
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
