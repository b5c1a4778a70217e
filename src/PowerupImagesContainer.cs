/*
 * Component holding an inspector-assigned array of power-up sprites.
 */
using UnityEngine;

public class PowerupImagesContainer : MonoBehaviour
{
	public Sprite[] PowerupImages;
}
