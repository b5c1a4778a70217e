/*
 * Keeps a "Cursor" container under this object aligned with the mouse in design-resolution
 * coordinates, and holds cursor visuals inside it. The rod effect is instantiated once, while
 * match-3 cursor prefabs are loaded by name when asked for. Events swap those cursors, hide or
 * show the system cursor, play a swing on the active cursor, and fade or toggle the rod. Another
 * event picks the rod's scale and offset from the player's custom-cursor setting, which Start
 * applies once directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorController : MonoBehaviour
{
    private GameObject _cursorContainer;
    private Vector3 _cursorOffset;
	private GameObject _cursor;
    private GameObject _dowsonRod;

    private CanvasGroup _dowsonRodCanvas;
	
	private void Start ()
	{
        _cursor = null;
        _cursorContainer = new GameObject();
        _cursorContainer.name = "Cursor";
        _cursorContainer.transform.SetParent(transform, false);

        // Shifts by half the design size, so a pointer at the centre of the design area maps to
        // local (0,0).
        _cursorOffset = new Vector3(-UIConsts.DESIGN_RESOLUTION.x/2, -UIConsts.DESIGN_RESOLUTION.y/2, 0);

        GameObject srcTile = Resources.Load("Prefabs/Effects/Sunburst/SunburstCursor", typeof(GameObject)) as GameObject;
		_dowsonRod = GameObject.Instantiate(srcTile) as GameObject;
		_dowsonRod.transform.SetParent(_cursorContainer.transform, false);

		_dowsonRodCanvas = _dowsonRod.GetComponent<CanvasGroup>();
        _dowsonRod.SetActive(false);

        EventManager.OnSetMatch3Cursor  += OnSetMatch3Cursor;
        EventManager.OnRemoveMatch3Cursor += OnRemoveMatch3Cursor;
        
        EventManager.OnPlaySmashAnim += OnPlaySmashAnim;
        EventManager.OnDownsonRodEvent += OnDownsonRodEvent;

		EventManager.OnChangeCursorSystemCustom += OnChangeCursorSystemCustom;

		// Calls the handler directly so the stored setting is applied before any change event
		// arrives.
		EventData dowsonEventData = new EventData(string.Empty);
		dowsonEventData.Data["custom"] = Singleton<GameManager>.Instance.Player.CustomCursor;
		OnChangeCursorSystemCustom(dowsonEventData);
	}

    private void OnDestroy()
    {
		EventManager.OnPlaySmashAnim -= OnPlaySmashAnim;
		EventManager.OnSetMatch3Cursor -= OnSetMatch3Cursor;
        EventManager.OnRemoveMatch3Cursor -= OnRemoveMatch3Cursor;
        EventManager.OnDownsonRodEvent -= OnDownsonRodEvent;
        EventManager.OnChangeCursorSystemCustom -= OnChangeCursorSystemCustom;
	}

	private void OnChangeCursorSystemCustom(EventData data)
	{
		bool isCustom = (bool)data.Data["custom"];

		// Without a custom cursor the rod uses 0.6 scale near the container origin. The custom
		// cursor gets full scale, placed further right and down.
		if( false == isCustom ) {
			_dowsonRod.transform.localScale = new UnityEngine.Vector3(0.6f, 0.6f, 1f);
			_dowsonRod.transform.localPosition = new UnityEngine.Vector3(7f, -15f, 0);
		} else {
			_dowsonRod.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
			_dowsonRod.transform.localPosition = new UnityEngine.Vector3(23f, -38f, 0);
		}
	}

    private void OnDownsonRodEvent(EventData e)
    {
        object val;
        if (e.Data.TryGetValue("alpha", out val))
        {
            // The payload must be a boxed float. The fade runs from the current alpha over 0.1 s,
            // and cancelling first stops an earlier fade from overwriting it.
            float endValue = (float)val;
		    LeanTween.cancel(_dowsonRod);
            LeanTween.value(_dowsonRod, _dowsonRodCanvas.alpha, endValue, 0.1f).setOnUpdate((float val2) => {
                _dowsonRodCanvas.alpha = val2;
            });
        }

        if (e.Data.ContainsKey("disable"))
        {
            _dowsonRod.SetActive(false);
        }

        // Checked after "disable", so an event that carries both keys leaves the rod active.
        if (e.Data.ContainsKey("enable"))
        {
            _dowsonRod.SetActive(true);
        }
    } 

    private void OnPlaySmashAnim(EventData e)
    {
        // Only the most recently set cursor swings: its Z angle goes to 350 and then back to 270
        // degrees, 0.08 s each.
        if (_cursor != null)
        {
            LeanTween.rotateZ(_cursor, 350.0f, 0.08f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() => {
                LeanTween.rotateZ(_cursor, 270.0f, 0.08f).setEase(LeanTweenType.easeInOutSine);
            });
        }
    }

    private void OnSetMatch3Cursor(EventData e)
    {
        string cursor_name = e.Data["cursor"].ToString();


        GameObject item_prefab = Resources.Load("Prefabs/UI/match_3_cursors/" + cursor_name, typeof(GameObject)) as GameObject;        
        // The cursor is created with the prefab's own position and rotation. Parenting it with
        // worldPositionStays false then keeps those values as local offsets from the container.
        _cursor = Instantiate(item_prefab, item_prefab.transform.position, item_prefab.transform.rotation) as GameObject;
        _cursor.transform.SetParent(_cursorContainer.transform, false);
        _cursor.transform.SetAsLastSibling();
        // The name is the key OnRemoveMatch3Cursor passes to Transform.Find, so it must match the
        // removal event's "cursor" value.
        _cursor.name = cursor_name;


        //скрываем оригинальный курсор мыши
		if (e.Data.ContainsKey("hide_original")) {
			// Resets the hardware cursor to the system default before hiding it.
			Cursor.SetCursor (null, Vector2.zero, CursorMode.Auto);
			Cursor.visible = false;
		}
    }

    private void OnRemoveMatch3Cursor(EventData e)
    {
        if (e.Data.ContainsKey("cursor"))
        {
            string cursor_name = e.Data["cursor"].ToString();
            
            Transform cursor_obj = _cursorContainer.transform.Find(cursor_name);

            if (cursor_obj != null)
            {
                GameObject item_go = cursor_obj.gameObject;

                if (item_go != null)
                {
                    Destroy(item_go);
                }
            }

            //показываем оригинальный курсор мыши
            if (e.Data.ContainsKey("show_original"))
            {
                Cursor.visible = true;
				if (Singleton<GameManager>.Instance.Player.CustomCursor)
				{
					// Restores the player's custom cursor through Settings after the system cursor
					// was hidden.
					Singleton<GameManager>.Instance.Settings.SetCustomCursor(true);
				}
            }
        }
        
        // Cleared even when the event has no "cursor" key, so later smash events do nothing until
        // a new cursor is set.
        _cursor = null;
    }

	public void AttachToCursor(GameObject obj)
	{
		// Parents while keeping the world position, so the object stays where it is now and then
		// follows the container.
		obj.transform.SetParent(_cursorContainer.transform);
	}

	private void Update()
	{
        Vector3 mousePosition = Input.mousePosition;
        
        // resX and resY are pixels per design unit, so resX times the design width equals the
        // camera's pixel width.
        float resX = Camera.main.pixelWidth / UIConsts.DESIGN_RESOLUTION.x;
        float resY = Camera.main.pixelHeight / UIConsts.DESIGN_RESOLUTION.y;

        mousePosition.x -= (Screen.width - resX * UIConsts.DESIGN_RESOLUTION.x) / 2.0f;
        // Removes the letterbox margins around the camera viewport. The next lines turn the
        // position into a 0–1 fraction and back into design units. With a design width of 1000, a
        // screen of 1200 and a camera width of 1000, mouse x 600 becomes 500, then 0.5, then 500,
        // and 0 after the offset.
        mousePosition.y -= (Screen.height - resY * UIConsts.DESIGN_RESOLUTION.y) / 2.0f;

		Vector3 pos = new Vector3(mousePosition.x / (UIConsts.DESIGN_RESOLUTION.x * resX), mousePosition.y / (UIConsts.DESIGN_RESOLUTION.y * resY), 1);

		float posX = pos.x * UIConsts.DESIGN_RESOLUTION.x;
		float posY = pos.y * UIConsts.DESIGN_RESOLUTION.y;
		
		Vector3 cursorPosition = new Vector3(posX, posY, 0.0f);

		_cursorContainer.transform.localPosition = cursorPosition + _cursorOffset;
	}
}
