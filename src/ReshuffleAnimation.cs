/*
 * A Unity component whose lifecycle methods are all empty, so it does nothing.
 */
using UnityEngine;

public class ReshuffleAnimation : MonoBehaviour
{
    void Awake()
    {
    }

    void OnDestroy()
    {
    }

    void Start ()
    {
	}

    void Update ()
    {
	}
}
