/*
 * Keeps the food, wood and stone counters on screen in step with collection events, counting each
 * label toward its new total with a tween. Collection events supply absolute totals: SetCount
 * tweens the label from its shown value to the total, and UpdateCount writes each frame's value
 * and records it. The same object shows resource effects that fly along random splines to the
 * matching counter, driven by a ZActionWorker ticked in Update. It also spawns floating popups for
 * resource veins and resource pots at event positions converted into UI space.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ResourcesDock : MonoBehaviour
{
    /// <summary>
    /// Count is the target total, and CurrentCount is the value the label shows right now.
    /// </summary>
    public class ResourceCounter
    {
        public Text AText;
        public int Count;
        public int CurrentCount;
    }

    /// <summary>
    /// Seconds of tween per unit of change, capped at 3.0 s in SetCount.
    /// </summary>
    private const float CHANGE_SPEED = 0.025f;
    /// <summary>
    /// Horizontal spacing between the three counters, used to aim each effect at its own counter.
    /// </summary>
    private const float RESOURCES_EFFECT_OFFSET = 100.0f;

    public Dictionary<ResourceType, ResourceCounter> Counters
    {
        get;
        set;
    }

    private GameObject[] _effectPrefabs;

    private GameObject _resourcePotPrefab;

    private ZActionWorker _worker;

	void Awake()
    {
        EventManager.OnResourceCollectedEvent += OnResourceCollected;
        EventManager.OnResourceVeinGiveResource += OnResourceVeinGiveResource;
        EventManager.OnResourceVeinDepleted += OnResourceVeinDepleted;

        EventManager.OnShowAddResourceEffect += OnShowAddResourceEffect;

        EventManager.OnResourcePotCollectedEvent += OnResourcePotCollectedEvent;


        // The prefab for resource type t is stored at index t - 1.
        _effectPrefabs = new GameObject[3];

        _effectPrefabs[0] = Resources.Load("Prefabs/Effects/ResourcesEffect1", typeof(GameObject)) as GameObject;
        _effectPrefabs[1] = Resources.Load("Prefabs/Effects/ResourcesEffect2", typeof(GameObject)) as GameObject;
        _effectPrefabs[2] = Resources.Load("Prefabs/Effects/ResourcesEffect3", typeof(GameObject)) as GameObject;

        _resourcePotPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/ResourcePotPopup", typeof(GameObject)) as GameObject;

        _worker = new ZActionWorker();
    }

    void Update()
    {
        _worker.UpdateActions(Time.deltaTime);
    }

	void OnDestroy()
    {
        EventManager.OnResourceCollectedEvent -= OnResourceCollected;
        EventManager.OnResourceVeinGiveResource -= OnResourceVeinGiveResource;
        EventManager.OnResourceVeinDepleted -= OnResourceVeinDepleted;

        EventManager.OnShowAddResourceEffect -= OnShowAddResourceEffect;

        EventManager.OnResourcePotCollectedEvent -= OnResourcePotCollectedEvent;

    }

    void OnResourcePotCollectedEvent(EventData e)
    {
        string type = (string)e.Data["type"];
        int count = (int)e.Data["count"];
        Vector3 worldPoint = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0.0f);
        worldPoint = TransformPositionFromScreenToLocalUI(worldPoint);

        // This converter has no y shift of its own, so half the design height is added here.
        worldPoint.y += UIConsts.DESIGN_RESOLUTION.y / 2.0f;

        GameObject popupObj = Instantiate(_resourcePotPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        popupObj.GetComponent<ResourcePotPopup>().StartAnimation(type, count);
        // Parented to this dock's parent, not to the dock, so the converted position is read in
        // the parent's space.
        popupObj.transform.SetParent(this.transform.parent.transform, false);
        popupObj.transform.localPosition = worldPoint;
    }

    /// <summary>
    /// Simpler than the version used for vein popups: it only flips y and shifts x by half the
    /// design width, ignoring this object's own position.
    /// </summary>
    Vector3 TransformPositionFromScreenToLocalUI(Vector3 startPos)
    {
        startPos.y *= -1.0f;
        startPos.x -= UIConsts.DESIGN_RESOLUTION.x / 2.0f;

        return startPos;
        
    }

    void OnShowAddResourceEffect(EventData e)
    {
        int type = (int)e.Data["type"];

        // Types above 3 are left to other listeners, such as the power-up meter's type 4.
        if (type > 3)
            return;

        Vector3 startScreenPoint = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0.0f);
        // Aims at the counter for this type: type 1 ends 100 left of the dock, type 2 at its
        // center and type 3 at 100 right, all 30 units up.
        Vector3 endUIPoint = this.transform.position + new Vector3(-RESOURCES_EFFECT_OFFSET + (type - 1) * RESOURCES_EFFECT_OFFSET, 30.0f, 0.0f);

        startScreenPoint = TransformPositionFromScreenToLocalUI(startScreenPoint);

        GameObject effectObj = Instantiate(_effectPrefabs[type - 1], Vector3.zero, Quaternion.identity) as GameObject;
        effectObj.transform.SetParent(this.transform, false);
        effectObj.transform.localPosition = startScreenPoint;

        List<Vector3> p = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", Random.Range(1, 4))];

        MoveSplineAction a = new MoveSplineAction(effectObj, p, startScreenPoint, endUIPoint, 1.0f);

        _worker.AddParalelAction(a);

        Destroy(effectObj, 1.5f);
    }

    void OnResourceVeinDepleted(EventData e)
    {
        GameObject popupObj = CreateResourceVeinPopup("Prefabs/UI/match_3_main_menu/ResourceVeinDepletedPopup", e);

        Text amountText = popupObj.transform.Find("Text").GetComponent<Text>();
        amountText.text = Localer.GetText("ResourceVeinDepleted");
    }

	void OnResourceVeinGiveResource(EventData e)
    {
        GameObject popupObj = CreateResourceVeinPopup("Prefabs/UI/match_3_main_menu/ResourceVeinPopup", e);

        Image image = popupObj.transform.Find("Image").GetComponent<Image>();
        Text amountText = popupObj.transform.Find("Text").GetComponent<Text>();

        // e.Data["amount"] is concatenated as an object, so any value type formats through its
        // ToString.
        amountText.text = "+" + e.Data["amount"];

        // Event types are zero-based here: 0 maps to Food, 1 to Wood, 2 to Stone, and anything
        // higher shows the chip sprite with the shifted number.
        int type = (int)e.Data["type"] + 1;

        if (type == 1)
        {
            image.sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", "Food.png");
        }
        else if (type == 2)
        {
            image.sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", "Wood.png");
        }
        else if (type == 3)
        {
            image.sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", "Stone.png");
        }
        else
        {
            image.sprite = MatchAnimFabrik.GetChipSprite(type);
        }
    }

    GameObject CreateResourceVeinPopup(string popupName, EventData e)
    {
        GameObject popupObj = MatchAnimFabrik.InstantiateObjectWithName(popupName, this.gameObject);

        Vector3 startScreenPoint = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0.0f);

        // Same mapping as the power-up meter: the result is (x - lx - W/2, H/2 - y - ly).
        startScreenPoint.y *= -1.0f;
        startScreenPoint += this.transform.localPosition * -1.0f;
        startScreenPoint.x -= UIConsts.DESIGN_RESOLUTION.x / 2.0f;
        startScreenPoint.y += UIConsts.DESIGN_RESOLUTION.y / 2.0f;

        popupObj.transform.localPosition = startScreenPoint;

        // Rises 60 units over 1.3 s, then the object is destroyed when the move completes.
        LeanTween.moveLocal(popupObj, startScreenPoint + new Vector3(0.0f, 60f, 0.0f), 1.3f).setEase(LeanTweenType.easeInOutSine).setDestroyOnComplete(true);


        CanvasGroup group = popupObj.GetComponent<CanvasGroup>();

        group.alpha = 0.0f;

        // Fades in over 0.2 s, then fades out over 0.2 s after a 1.0 s delay. It is fully
        // transparent at 1.2 s, before the 1.3 s destroy.
        LeanTween.value(popupObj, group.alpha, 1.0f, 0.2f).setOnUpdate((float val) =>
        {
            group.alpha = val;
        });
        LeanTween.value(popupObj, 1.0f, 0.0f, 0.2f).setDelay(1.0f).setOnUpdate((float val) =>
        {
            group.alpha = val;
        });


        return popupObj;
    }

    void OnResourceCollected(EventData e)
    {
        // This key re-syncs the food label from the user's saved resources, ignoring the event's
        // type and amount.
        if ((e.Data).ContainsKey("update_food_force"))
        {
            SetCount(ResourceType.Food, (int)Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Food]);
            return;
        }

        int type = (int)e.Data["type"];

        // Only types 0 to 2 are counted here, and each is cast directly to ResourceType.
        if (type > 2)
            return;

        int count = (int)e.Data["amount"];

        SetCount((ResourceType)type, count);
    }

    void Start()
    {
        // The counters exist only from Start onward. Each is bound to a child Text found by name
        // and then set without animation to the player's stored totals.
        Counters = new Dictionary<ResourceType, ResourceCounter>();

        ResourceCounter foodCounter = new ResourceCounter();
        foodCounter.AText = transform.Find("FoodCount").GetComponent<Text>();
        Counters[ResourceType.Food] = foodCounter;

        ResourceCounter woodCounter = new ResourceCounter();
        woodCounter.AText = transform.Find("WoodCount").GetComponent<Text>();
        Counters[ResourceType.Wood] = woodCounter;

        ResourceCounter stoneCounter = new ResourceCounter();
        stoneCounter.AText = transform.Find("StoneCount").GetComponent<Text>();
        Counters[ResourceType.Stone] = stoneCounter;

        UserData u = Singleton<GameManager>.Instance.Player;

        int food = (int)u.Resources[ResourceType.Food];
        int wood = (int)u.Resources[ResourceType.Wood];
        int stone = (int)u.Resources[ResourceType.Stone];


        SetCountForce(ResourceType.Food, food);
        SetCountForce(ResourceType.Wood, wood);
        SetCountForce(ResourceType.Stone, stone);

    }
    void SetCount(ResourceType type, int count)
    {
        Counters[type].Count = count;
        GameObject containerObj = Counters[type].AText.gameObject;


        LeanTween.cancel(containerObj);
         // A change of 40 takes 1.0 s, while a change of 200 would take 5.0 s and is capped to 3.0
         // s.
         var time = CHANGE_SPEED * Mathf.Abs(Counters[type].Count - Counters[type].CurrentCount); ;
         if (time > 3.0f)
         {
             time = 3.0f;
         }


        // Starts from the shown value, so a new target interrupting a running tween continues
        // smoothly from where it was.
        LeanTween.value(containerObj, Counters[type].CurrentCount, Counters[type].Count, time).setOnUpdate((float val) =>
        {
            UpdateCount(type, (int)val);
        }
        );
    }

    void SetCountForce(ResourceType type, int count)
    {
        // Types without a counter are ignored. Cancelling the label's tween first stops a running
        // tween from overwriting the forced value.
        if (Counters.ContainsKey(type))
        {
            GameObject containerObj = Counters[type].AText.gameObject;
            LeanTween.cancel(containerObj);
            Counters[type].Count = count;
            UpdateCount(type, count);
        }
    }

    void UpdateCount(ResourceType type, int count)
    {
        // The label text and CurrentCount are always updated together, so the next SetCount tween
        // starts from what is on screen.
        Counters[type].AText.text = count.ToString();
        Counters[type].CurrentCount = count;
    }
    
}
