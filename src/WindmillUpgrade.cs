/*
 * Spins the child named Blades about its z axis at 15 degrees per second, wrapping the angle to 0
 * once it passes 360.
 */
using UnityEngine;

public class WindmillUpgrade : MonoBehaviour
{
	float speed;
	Transform blades;

	void Start()
	{
		speed = 15f;
		blades = transform.Find("Blades");
	}
	
	void Update()
	{
		Vector3 rot = blades.localRotation.eulerAngles;
		rot.z += Time.deltaTime * speed;
		if (rot.z > 360f)
			rot.z = 0;
		blades.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z);
	}
}
