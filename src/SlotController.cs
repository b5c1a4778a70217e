using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Animates one slot-machine reel. Its items scroll down each frame and wrap back to the top.
/// StartTween sets the speed to maxSpeed. RotateCylinder then eases it toward minSpeed over
/// spinTime. After the speed drops below minSpeed and the winPosition item wraps, the reel slows
/// further and stops once that item reaches y ≈ 0. It then calls the parent SlotMachineController's
/// OnStopSpin.
/// </summary>
public class SlotController : MonoBehaviour {
	public float maxSpeed;
	public float minSpeed;
	public float spinTime;
	public int winPosition;
	public List<GameObject> objectsInSlot;

	public float currentSpeed;
	private float offset;
	private float currentTime;
	private float itemHeight;

	public int itemOnTop;

	private bool needStop;

	public bool isTween;

	public Sprite standaloneSprite;
	public Sprite standaloneSpriteGlow;
	public Sprite freetoplaySprite;
	public Sprite freetoplaySpriteGlow;

	void Awake () {
		// Every item is assumed to be as tall as the first. Wrapping and placement use this
		// height.
		itemHeight = objectsInSlot[0].GetComponent<RectTransform>().sizeDelta.y;
		InitializeSlot ();
	}

	void Start() {
		objectsInSlot[2].GetComponent<Image>().sprite = standaloneSprite;
		objectsInSlot [2].transform.FindChild ("Glow").GetComponent<Image> ().sprite = standaloneSpriteGlow;
		objectsInSlot [2].transform.FindChild ("Glow").GetComponent<Image> ().SetNativeSize ();
	}

	void Update () {
		if (isTween) {
			RotateCylinder();
		}
	}

	/// <summary>
	/// Stacks the items downward, starting from a random one and wrapping around the list. Example:
	/// with 5 items and height 100, the y values run 300, 200, 100, 0, -100.
	/// </summary>
	private void InitializeSlot () {
		isTween = false;
		int randElement = Random.Range (0, objectsInSlot.Count);
		for(int i = 0; i < objectsInSlot.Count; i++) {
			SetYPosition(objectsInSlot[randElement], (objectsInSlot.Count - i - 2)* itemHeight);
			randElement = randElement >= objectsInSlot.Count - 1 ? randElement = 0 : randElement = randElement + 1;
		}
	}

	/// <summary>
	/// Ignored while the reel is already spinning.
	/// </summary>
	public void StartTween() {
		if (!isTween) {
			currentSpeed = maxSpeed;
			isTween = true;
			needStop = false;
			currentTime = 0f;
		}
	}

	void RotateCylinder () {

		if(currentSpeed > minSpeed) {
			// The Lerp target runs from maxSpeed at time 0 to minSpeed - 1 at spinTime. The speed
			// therefore falls below minSpeed, and this block then stops running.
			currentSpeed = Mathf.Lerp (minSpeed - 1f, maxSpeed, 1f - currentTime/spinTime);
			// The step is clamped to at most one item height per frame, so no item skips a whole
			// position.
			offset = Mathf.Clamp (Time.deltaTime * currentSpeed, 1f, itemHeight);
			currentTime += Time.deltaTime;
		}

		if(needStop) {
			// Stops when the winning item's y, divided by 10, rounds to 0, that is when it lies
			// within about ±5 of zero.
			if (Mathf.Round(objectsInSlot[winPosition].transform.localPosition.y / 10f) == 0) {
				isTween = false;
				transform.parent.GetComponent<SlotMachineController>().OnStopSpin();
			}
			// While stopping, the speed drops by 280 per second but never below 20, so the reel
			// keeps creeping until the check above succeeds.
			currentSpeed = Mathf.Clamp (currentSpeed - Time.deltaTime * 280f, 20f, Mathf.Infinity);
			offset = Mathf.Clamp (Time.deltaTime * currentSpeed, 1f, Mathf.Infinity);
		}

		for (int i = 0; i < objectsInSlot.Count; i++) {
			objectsInSlot[i].transform.localPosition -= new Vector3(0, offset, 0);
			// An item at three heights below zero or lower jumps to one height above the current
			// highest item.
			if (objectsInSlot[i].transform.localPosition.y <= - itemHeight * 3) {
				MoveToTop (objectsInSlot[i]);
				if(currentSpeed < minSpeed) {
					if (i == winPosition) {
						needStop = true;
					}
				}
			}
		}
	}

	void MoveToTop (GameObject item) {
		float maxY = objectsInSlot[0].transform.localPosition.y;
		for (int i = 1; i < objectsInSlot.Count; i++) {
			maxY = Mathf.Max (maxY, objectsInSlot[i].transform.localPosition.y);
		}
		SetYPosition (item, maxY + itemHeight);
	}

	void SetYPosition(GameObject item, float y) {
		item.transform.localPosition = new Vector3(item.transform.localPosition.x, y, item.transform.localPosition.z);
	}

	/// <summary>
	/// Hides Component.transform and caches base.transform on first access.
	/// </summary>
	public Transform transform {
		get {
			if (myTransform == null) myTransform = base.transform;
			return myTransform;
		}
	}
	private Transform myTransform;

	/// <summary>
	/// Tweens from 7 down to 1 over 2.4 s. The glow is on while the integer part is even, so it
	/// blinks as the value crosses each integer and ends switched off.
	/// </summary>
	public void Blink() {
		Image outline = objectsInSlot [winPosition].transform.FindChild ("Glow").GetComponent<Image> ();
		LeanTween.value (gameObject, 7, 1, 2.4f)
			.setOnUpdate((float val) =>
				{
					outline.enabled = ((int)val % 2 == 0) ? true : false;
				})
			.setOnComplete(() =>
				{
					outline.enabled = false;
				});
	}
}
