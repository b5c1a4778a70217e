/*
 * Bobs a cloud 0.03 up and back forever. Each leg takes a random 1–1.5 s, and the start waits a
 * random 0–0.5 s so clouds move out of step.
 */
using UnityEngine;

public class Cloud : MonoBehaviour 
{
	private static float MOVE_Y = 0.03f;
	private static float MOVE_Y_TIME_MIN = 1.0f;
	private static float MOVE_Y_TIME_MAX = 1.5f;

	private float _moveTime;

	private void Start() 
	{
		_moveTime = Random.Range(MOVE_Y_TIME_MIN, MOVE_Y_TIME_MAX);
		// Invoke looks up StartAnimation by name, so renaming that method leaves the cloud still.
		Invoke("StartAnimation", Random.Range(0.0f, 0.5f));
	}

	private void StartAnimation()
	{
		LeanTween.moveLocalY(gameObject, transform.localPosition.y + MOVE_Y, _moveTime)
		.setLoopPingPong()
		.setEase(LeanTweenType.easeInOutSine)
		.setLoopCount(-1);
	}
}
