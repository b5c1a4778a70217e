/*
 * Pans the object when the user drags with the first touch on iOS and Android, or with the left
 * mouse button elsewhere. On press it records the pointer and object positions. Each following
 * frame it sets the position to that origin minus the drag in viewport units, times panSpeed.
 */
using UnityEngine;

public class CameraInputMover : MonoBehaviour 
{
	public float panSpeed = 1.0f;

	private Vector3 mouseOrigin;
	private bool isPanning;
	private bool touchPressed = false;
	private Vector3 cameraOrigin;	

	void Update ()
	{
		Vector3 mousePosition = Vector3.zero;

		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					touchPressed = true;
				}
			}

			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					touchPressed = false;
				}
			}

			if (Input.touchCount > 0)
			{
				mousePosition = Input.GetTouch(0).position;
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				touchPressed = true;
			}

			if (Input.GetMouseButtonUp(0))
			{
				touchPressed = false;
			}
			
			mousePosition = Input.mousePosition;
		}

		if (touchPressed)
		{
			if (!isPanning)
			{
				mouseOrigin = mousePosition;
				cameraOrigin = transform.position;
				isPanning = true;
			}
		}
		else if (isPanning)
		{
			isPanning = false;
		}

		if (isPanning) {	
			// On a 1920 px wide viewport, a 960 px drag to the right gives 0.5, so with panSpeed 1
			// the object moves 0.5 units left.
			Vector3 pos = -Camera.main.ScreenToViewportPoint(mousePosition - mouseOrigin) * panSpeed;
			transform.position = cameraOrigin + pos;
		}
	}
}
