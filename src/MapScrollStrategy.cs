/*
 * Scrolls the map camera by mouse drag with decaying momentum, and moves it smoothly to positions
 * the map requests. Drag deltas accumulate into _scrollSpeed in OnMouseMove, and Update applies
 * and damps that speed each frame. A move to a position blocks mouse input until the tween ends,
 * and any new drag or programmatic move first cancels the current motion through StopScroll.
 */
using UnityEngine;

public class MapScrollStrategy : IMapStrategy
{

	#region Fields

	#region Privatefields

	/// <summary>
	/// Holds the pointer position from the previous press or move; the initial value matters only
	/// before any input arrives.
	/// </summary>
	private Vector2 _lastPos;
	private Vector2 _scrollSpeed;

	private bool _mouseDown;
	private bool _scrolling;
	/// <summary>
	/// While set, mouse presses and moves are ignored.
	/// </summary>
	private bool _movingToPos;

	#endregion

	#endregion

	#region Publicmethods

	#region IMapStrategymethods

	public void OnCreate(MapScript map)
	{
		_lastPos = new Vector2(100f, 100f);
		_scrollSpeed = new Vector2(0f, 0f);

		_mouseDown = false;
		_scrolling = false;
		_movingToPos = false;
	}

	public void OnInit(MapScript map)
	{
	}

	public void Update(MapScript map, float dt)
	{
		if (_scrolling)
		{
			// Damps the speed by 1 - 2·dt, clamped to the range 0 to 1, then moves the camera by
			// speed·6·dt inside the map's valid bounds; for example, dt 0.016 keeps 96.8% of the
			// speed each frame.
			float ratio = Mathf.Max(0f, Mathf.Min(1f, 1f - 2f * dt));
			_scrollSpeed *= ratio;
			Vector2 newPos = (Vector2)map.ACamera.transform.position;
			newPos += _scrollSpeed * (dt * 6f);
			newPos = map.ValidatePoint(newPos);
			map.ACamera.transform.position = new Vector3(newPos.x, newPos.y, map.ACamera.transform.position.z);

			// Momentum ends once both axes fall below 0.02, and the map is told that scrolling has
			// ended.
			if (Mathf.Abs(_scrollSpeed.x) < 0.02f
			    && Mathf.Abs(_scrollSpeed.y) < 0.02f)
			{
				_scrolling = false;
				_scrollSpeed.x = _scrollSpeed.y = 0f;
                map.SetMapValue(MapValueType.MVT_MapScrollEnd, 0, 0, string.Empty, new Vector2());
			}


            // hide arrow
            if (map.Tutor30CheckForPos)
            {
                var camPos = (Vector2)map.ACamera.transform.position;
                // The tutorial arrow hides once the camera enters this rectangle, and only while
                // momentum scrolling is active.
                if (camPos.x < 36.6f
                    && camPos.x > 21.18f
                    && camPos.y < 29f
                    && camPos.y > 18.7f)
                {
                    map.HideArrowAtRight();
                }
            }
        }
	}

	public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
	{
		// Opening a new quest or completing one halts any drift or camera tween.
		if (type == MapValueType.MVT_NewQuestBubbleClicked
		    || type == MapValueType.MVT_QuestCompleted)
		{
			StopScroll(map);
		}
		else if (type == MapValueType.MVT_MoveMapToPos)
		{
			MoveToPos(pos, map);
		}
	}

	/// <summary>
	/// A press stops the current momentum and starts measuring the drag from this point.
	/// </summary>
	public void OnMouseDown(MapScript map, Vector2 pos)
	{
		if (_movingToPos)
			return;

		_mouseDown = true;
		_lastPos = pos;
		StopScroll(map);
	}

	public void OnMouseMove(MapScript map, Vector2 pos)
	{
		if (_movingToPos)
			return;

		if (_mouseDown)
		{
			// _lastPos is set on press, so each drag's first delta is measured from the press
			// position.
			Vector2 delta = _lastPos - pos;
			if (delta.magnitude > 0f)
			{
				UpdateMinScrollVector(delta.x);
				UpdateMinScrollVector(delta.y);
				// Deltas add to the speed, so fast drags build momentum that Update then decays.
				_scrollSpeed += delta;
				if (!_scrolling)
				{
					map.SetMapValue(MapValueType.MVT_MapScrollStart, 0, 0, string.Empty, pos);
				}

				SetCustomSrollCursor();

				map.SetMapValue(MapValueType.MVT_Scroll, 0, 0, string.Empty, pos);
				_scrolling = true;

                // The first real drag marks tutorial 30 as shown, and the check flag is cleared.
                if (map.Tutor30CheckStartScroll)
                {
                    map.Tutor30CheckStartScroll = false;
                    Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("30");
                }
			}
		}
		// Updated even without a press, so a later drag always measures from the latest position.
		_lastPos = pos;
	}

	public void OnMouseUp(MapScript map, Vector2 pos)
	{
		if (_mouseDown)
		{
			_mouseDown = false;
			ReleaseCustomScrollCursor();
		}
	}

	#endregion

	#endregion

	#region Privatemethods

	/// <summary>
	/// Raises any magnitude above 0.005 to at least 0.03 and keeps its sign; for example, -0.01
	/// gives -0.03, 0.05 stays 0.05 and 0.004 is unchanged.
	/// </summary>
	private float UpdateMinScrollVector(float vec)
	{
		if (Mathf.Abs(vec) > 0.005f)
		{
			vec = Mathf.Max(0.03f, Mathf.Abs(vec)) * (vec < 0f ? -1f : 1f);
		}
		return vec;
	}

	private void SetCustomSrollCursor()
	{
		Singleton<GameManager>.Instance.Settings.SetCustomCursorForce("custom_cursor_move");
	}

	private void ReleaseCustomScrollCursor()
	{
		Singleton<GameManager>.Instance.Settings.RefreshCursor();
	}

	/// <summary>
	/// Cancels every tween on the camera, so a move to a position in progress stops too, and mouse
	/// input works again.
	/// </summary>
	private void StopScroll(MapScript map)
	{
		_scrollSpeed = new Vector2(0f, 0f);
		_movingToPos = false;
		LeanTween.cancel(map.ACamera.gameObject);
	}

	private void MoveToPos(Vector2 pos, MapScript map)
	{
		StopScroll(map);
		// The target is clamped to valid map bounds before tweening.
		pos = map.ValidatePoint(pos);

		_movingToPos = true;

		var time = MapConsts.MAP_MOVE_TIME;
		LeanTween.move(map.ACamera.gameObject, pos, time)
			.setEase(LeanTweenType.easeInOutQuart)
			.setOnComplete(() =>
			{
				_movingToPos = false;
			});

		// Clears the flag again after the move time, separately from the tween's own completion
		// callback.
		LeanTween.delayedCall(time,
									() =>
									{
										_movingToPos = false;
									});
	}

	#endregion

}
