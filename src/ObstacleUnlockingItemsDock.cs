/*
 * Shows a vertical stack of slots inside this UI object, one for each collected obstacle-unlocking
 * item, keyed by item name. A collected event instantiates a slot prefab at the next free row and
 * flies the item's sprite from the given screen point into it. A used event flies the slot toward
 * the screen centre, fires the unlock animation event with the obstacle id when the tween ends,
 * destroys the slot and slides the remaining slots up. Save writes the held keys to the player's
 * saved level data, and load replays them as collected events without animation. The dictionary
 * and the key list must stay in step, because relocation indexes the list by position and looks
 * each key up in the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ObstacleUnlockingItemsDock : MonoBehaviour
{
    /// <summary>
    /// Scale of the item image while it sits in a slot; it tweens from 1 down to this on collect
    /// and back up to 1 on use.
    /// </summary>
    private static float ITEMS_SCALE_IN_SLOT = 0.6f;

    /// <summary>
    /// Slot objects by item name, used for duplicate checks and lookups; _obstaclesKeysList keeps
    /// the order that decides each slot's row.
    /// </summary>
    private Dictionary<string, GameObject> _ObstacleUnlockingItemsContainerList;
    /// <summary>
    /// Item names in collection order; index i is row i from the top.
    /// </summary>
    private List <string> _obstaclesKeysList;

    private GameObject _dock;
    private float _dockWidth;
    private float _dockHeight;
    /// <summary>
    /// Holds the most recently created slot and is only meaningful inside
    /// OnObstacleItemCollectedEvent.
    /// </summary>
    private GameObject _obstacleUnlockingItemsContainer;
    /// <summary>
    /// Slot prefab height plus a gap, refreshed on each collect; rows are this far apart.
    /// </summary>
    private float _itemSlotHeight;
    /// <summary>
    /// Anchored position of the top row; only its y is used.
    /// </summary>
    private Vector2 _basePos;
    
    // Use this for initialization
    void Start()
    {
        _ObstacleUnlockingItemsContainerList = new Dictionary<string, GameObject>();
        _obstaclesKeysList = new List<string>();
        _dock = this.gameObject;
        // Dock size is read once here and is used for row placement and both coordinate
        // conversions, so a later resize of the dock is not picked up.
        _dockWidth = _dock.GetComponent<RectTransform>().rect.width;
        _dockHeight = _dock.GetComponent<RectTransform>().rect.height;
    }

    // --------------------------------------------------------
    void Awake()
    {
        // Handlers are added in Awake and removed in OnDestroy, so a destroyed dock is no longer
        // called by the static events.
        EventManager.OnObstacleItemCollectedEvent += OnObstacleItemCollectedEvent;
        EventManager.OnObstacleItemUsedEvent += OnObstacleItemUsedEvent;
        EventManager.OnObstacleItemSaveLoadEvent += OnObstacleItemSaveLoadEvent;
    }

    // --------------------------------------------------------
    void OnDestroy()
    {
        EventManager.OnObstacleItemCollectedEvent -= OnObstacleItemCollectedEvent;
        EventManager.OnObstacleItemUsedEvent -= OnObstacleItemUsedEvent;
        EventManager.OnObstacleItemSaveLoadEvent -= OnObstacleItemSaveLoadEvent;
    }

    // --------------------------------------------------------
    void OnObstacleItemSaveLoadEvent(EventData e)
    {
        // SAVE 
        if (e.Data.ContainsKey("Save"))
        {
            foreach (KeyValuePair<string, GameObject> pair in _ObstacleUnlockingItemsContainerList)
            {
                // Keys are appended without clearing CollectedOBItems first, so whatever the list
                // already holds is kept.
                Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedOBItems.Add(pair.Key);
            }
        }
        // LOAD
        else if (e.Data.ContainsKey("Load"))
        {
            foreach (string item in Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedOBItems)
            {
                // Each saved name is replayed through the collect handler with NoAnim set, so the
                // slot is built in its row with the image already shrunk and centred; x and y must
                // be present for that handler's casts, though they do not change the final
                // position.
                EventData eData = new EventData("ObstacleItemCollectedEvent");
                eData.Data["NoAnim"] = true;
                eData.Data["itemName"] = item;
                eData.Data["x"] = 0f;
                eData.Data["y"] = 0f;
                OnObstacleItemCollectedEvent(eData); 
                // The item also goes back into the player's obstacle inventory, parsed from its
                // name.
                Singleton<GameManager>.Instance.Player.ObstacleItems.Add(GameData.GetInventoryItemFromString(item));
            }
        }
    }

    // --------------------------------------------------------
    void OnObstacleItemUsedEvent(EventData e)
    {
        // the container is empty
        if (_ObstacleUnlockingItemsContainerList.Count <= 0) return;

        // ckeck if there is an item for the obstacle that was used
        string obstacleKey = (string)e.Data["itemName"];
        // Unknown names are ignored, so a used event for an item that was never collected does
        // nothing.
        if (!_ObstacleUnlockingItemsContainerList.ContainsKey(obstacleKey)) return;

        // get the current item info 
        GameObject currentObstacle = _ObstacleUnlockingItemsContainerList[obstacleKey];

        // increase brightness
        currentObstacle.GetComponent<Image>().CrossFadeAlpha(1f, 0f, true);

        // fade out
        currentObstacle.GetComponent<Image>().CrossFadeAlpha(0f, 0.1f, true);
        Vector3 currgetPos = currentObstacle.GetComponent<RectTransform>().anchoredPosition3D;

        // Destination is the centre of the design resolution passed through localToFixed, which
        // works out to x = dockWidth/2 - width/2 and y = height/2 - dockHeight/2.
        Vector3 targetPos = new Vector3(UIConsts.DESIGN_RESOLUTION.x / 2f, UIConsts.DESIGN_RESOLUTION.y / 2f, 0f);
        targetPos = localToFixed(targetPos);
        // The entry leaves both collections before the tweens start, so RelocationObstacleIcon
        // below packs the other slots into the freed row while this one flies away; the closures
        // keep their own reference to the object.
        _ObstacleUnlockingItemsContainerList[obstacleKey] = null;
        _ObstacleUnlockingItemsContainerList.Remove(obstacleKey);
        _obstaclesKeysList.Remove(obstacleKey);

        GameObject obstacleImage = HelperFunctions.GetChildGameObject(currentObstacle, "Image");

        // first anim
        LeanTween.value(obstacleImage,
            ITEMS_SCALE_IN_SLOT,
            1f,
            UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((float val) =>
            {
                obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val, val, 1f);
            });

        // second anim
        LeanTween.value(currentObstacle,
            currgetPos,
            targetPos,
            UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((Vector3 val) =>
            {
                currentObstacle.GetComponent<RectTransform>().anchoredPosition3D = val;
            })
            // on complete
            .setOnComplete(() =>
            {
                // notify that the obstacle unlock animation should play
                int obstacleId = (int)e.Data["obstacleId"];
                // obstacleId must be in the used event's data; it is read only when the fly tween
                // ends.
                EventData eData = new EventData("OnPlayObstacleUnlockAnimEvent");
                eData.Data["obstacleId"] = obstacleId;
                Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(eData);

                // remove the obstacle
                currentObstacle.transform.SetParent(null);
                // Detached from the dock first, then destroyed.
                Destroy(currentObstacle);
            });

        // relocation the items in the container
        RelocationObstacleIcon();
    }

    // --------------------------------------------------------
    void RelocationObstacleIcon()
    {
        // Rows follow _obstaclesKeysList order, not dictionary order: with keys A, B, C and A
        // used, B tweens to row 0 and C to row 1.
        for (int i = 0; i < _ObstacleUnlockingItemsContainerList.Count; i++)
        {
            GameObject currentObstacle = _ObstacleUnlockingItemsContainerList[_obstaclesKeysList[i]];

            // Each slot in turn moves to the front of the sibling list, so after the loop the last
            // key is the first child and draws beneath the others.
            currentObstacle.transform.SetAsFirstSibling();

            Vector3 currentPos = currentObstacle.GetComponent<RectTransform>().anchoredPosition3D;
            Vector3 targetPos = new Vector3(0, _basePos.y - i * _itemSlotHeight, 0);

            LeanTween.value(currentObstacle,
                                currentPos,
                                targetPos,
                                UIConsts.EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME)
                .setEase(UIConsts.EFFECTS_RELOCATION_OBSTACLE_EASE)
                .setDelay(UIConsts.EFFECTS_RELOCATION_OBSTACLE_DELAY_TIME)
                .setOnUpdate((Vector3 val) =>
                {
                    currentObstacle.GetComponent<RectTransform>().anchoredPosition3D = val;
                });
        }
    }

    // --------------------------------------------------------
    void OnObstacleItemCollectedEvent(EventData e)
    {
        // do nothing if this container for this obstacle item already exist
        string key = (string)e.Data["itemName"];
        // A repeated name returns early, so each item name has at most one slot.
        if (_ObstacleUnlockingItemsContainerList.ContainsKey(key)) return;

        // create the container from prefab
        _obstacleUnlockingItemsContainer = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/match_3_main_menu/ObstacleUnlockingItemsContainer"));
        _obstacleUnlockingItemsContainer.name = "ObstacleSlot_"+ key; 
        _obstacleUnlockingItemsContainer.transform.SetParent(_dock.transform);

        // Spacing is known only after the first collect; relocation can only run later than that,
        // because a used event needs a non-empty dictionary.
        _itemSlotHeight = _obstacleUnlockingItemsContainer.GetComponent<RectTransform>().rect.height + UIConsts.EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT;
        // Top row sits half a slot below the dock's top edge: dockHeight 600 and slot height 100
        // give y = 250.
        _basePos = new Vector2(0, _dockHeight / 2f - _itemSlotHeight / 2f);

        // The new slot takes the row equal to the count before adding; continuing the example, a
        // third item sits at 250 - 2 * 100 = 50.
        _obstacleUnlockingItemsContainer.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, _basePos.y - _ObstacleUnlockingItemsContainerList.Count * _itemSlotHeight, 0);
        _obstacleUnlockingItemsContainer.transform.localScale = new Vector3(1, 1, 1);

        // save the container 
        _ObstacleUnlockingItemsContainerList.Add(key, _obstacleUnlockingItemsContainer);

        // create absolute list of keys 
        _obstaclesKeysList.Add(key);

        // Tween params
        Vector3 from = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0f);
        Vector3 to = new Vector3(0, 0, 0);
        Vector3 o = _obstacleUnlockingItemsContainer.GetComponent<RectTransform>().anchoredPosition3D;
        // The screen point from the event is converted into the slot's local space, offset by the
        // slot's own position, so the image starts where the item was picked up.
        from = fixedToLocal(from, o);

        // container image 
        GameObject currentObstacle = _ObstacleUnlockingItemsContainerList[key];

        // bright out
        currentObstacle.GetComponent<Image>().CrossFadeAlpha(0f, 0f, true);
        // The slot background is made transparent at once, then faded in over 0.2 seconds.
        currentObstacle.GetComponent<Image>().CrossFadeAlpha(1f, 0.2f, true);
 
        // set image 
        Sprite itemSprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, key + ".png");

        GameObject obstacleImage = HelperFunctions.GetChildGameObject(currentObstacle, "Image");
        RectTransform rc = (RectTransform)obstacleImage.GetComponent<RectTransform>();
        rc.anchoredPosition3D = from;

        Image img = obstacleImage.GetComponent<Image>();
        img.sprite = itemSprite;
        // The image is sized to its sprite before the scale tween shrinks it.
        img.SetNativeSize();

        // Only the presence of NoAnim counts, not its value.
        if (!e.Data.ContainsKey("NoAnim"))
        {
            // 1) Scales first anim
            LeanTween.value(obstacleImage,
                                1f,
                                ITEMS_SCALE_IN_SLOT,
                                UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                .setOnUpdate((float val) =>
                {
                    obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val, val, 1f);
                });

            // 2) Position second anim
            LeanTween.value(obstacleImage,
                                from,
                                to, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                .setOnUpdate((Vector3 val) =>
                {
                    obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = val;
                });
        }
        else
        {
            // set without anim
            obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(ITEMS_SCALE_IN_SLOT, ITEMS_SCALE_IN_SLOT, 1f);
            obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = to;
        }
    }

    // --------------------------------------------------------
    private Vector3 fixedToLocal(Vector3 pos, Vector3 bPos)
    {
        // Same formula as localToFixed, but also subtracts bPos.y so the result is relative to the
        // slot; with a design width of 1000 and a dock 200 wide, x = 900 becomes -(1000 - 900 -
        // 100) = 0, and y is flipped against the design height.
        pos.x = (UIConsts.DESIGN_RESOLUTION.x - pos.x - _dockWidth / 2f) * -1f;
        pos.y = UIConsts.DESIGN_RESOLUTION.y - pos.y - bPos.y - _dockHeight / 2f;
        return pos;
    }

    // --------------------------------------------------------
    private Vector3 localToFixed(Vector3 pos)
    {
        // x becomes x + dockWidth/2 - design width, and y becomes design height - y -
        // dockHeight/2.
        pos.x = (UIConsts.DESIGN_RESOLUTION.x - pos.x - _dockWidth / 2f) * -1f;
        pos.y = UIConsts.DESIGN_RESOLUTION.y - pos.y - _dockHeight / 2f;
        return pos;
    }
}
