/*
 * Positions a depth marker on Cave levels and destroys itself on any other level type. A position
 * event maps a 0–1 fraction onto the StartMarkerY–EndMarkerY range. A "MoveToBotoom" event instead
 * tweens the marker to BottomCavePositionY over 3 s.
 */
using UnityEngine;

public class CaveMeter : MonoBehaviour
{
	public float StartMarkerY;
	public float EndMarkerY;
	public float BottomCavePositionY;
	public GameObject Marker;

	private void Awake()
	{
		EventManager.OnCaveMarkerPositionChangedEvent += OnCaveMarkerPositionChangedEvent; 
	}

	private void OnDestroy()
	{
		EventManager.OnCaveMarkerPositionChangedEvent -= OnCaveMarkerPositionChangedEvent;
	}

	private void OnCaveMarkerPositionChangedEvent(EventData e)
	{
		if(e.Data.ContainsKey("MoveToBotoom"))
		{
			LeanTween.cancel(Marker);
			LeanTween.moveLocalY(Marker, BottomCavePositionY, 3.0f);

		}
		else
		{
			float percent = (float)e.Data["Position"];
			bool animated = (bool)e.Data["Animated"];
			UpdatePosition(percent, animated);
		}
	}

	private void Start()
	{
		if ( Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType != LevelType.Cave ) {
			Destroy(this.gameObject);
			return;
		}

		UpdatePosition(0.0f, false);
	}

	private void UpdatePosition(float percent, bool animated)
	{
		Vector3 coords = Marker.transform.localPosition;
		// Mathf.Lerp clamps percent to 0..1. With ends of 0 and 100, a percent of 0.25 gives 25.
		coords.y = Mathf.Lerp(StartMarkerY, EndMarkerY, percent);
		LeanTween.cancel(Marker);
		// A move without animation still runs as a 0.01 s tween, which also replaces any marker
		// tween already running.
		LeanTween.moveLocalY(Marker, coords.y, animated ? 1.0f : 0.01f);
	}
}
