/*
 * Unity component that records which tile type a blocker object represents.
 */
using UnityEngine;

public class Blocker : MonoBehaviour
{
	public TileType BlockerType;

}
