/*
 * Loops the Boat and Wake children forever: the wake pulses in scale while the boat bobs and
 * rocks. Both children must exist, or the Find lookups throw.
 */
using UnityEngine;

public class BoatUpgrade : MonoBehaviour 
{
	private void Start()
	{
		GameObject boat = transform.Find("Boat").gameObject;
		boat.transform.localRotation = Quaternion.Euler(0, 0, 5);

		GameObject wake = transform.Find("Wake").gameObject;

		LeanTween.scale(wake, new Vector3(0.9f, 0.9f, 1.0f), 1.5f)
			.setLoopPingPong()
			.setLoopCount(-1)
			.setEase(LeanTweenType.easeInOutSine);
		
		LeanTween.moveLocalY(boat, -0.01f, 1.3f)
			.setLoopPingPong()
			.setLoopCount(-1)
			.setEase(LeanTweenType.easeInOutSine);
		
		// Starting from the 5° tilt, a −6° rotation swings the boat between 5° and −1°.
		LeanTween.rotateAroundLocal(boat, new Vector3(0, 0, 1), -6.0f, 1.3f)
			.setLoopPingPong()
			.setLoopCount(-1)
			.setEase(LeanTweenType.easeInOutSine);
    }
}
