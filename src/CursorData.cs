using UnityEngine;

/// <summary>
/// A mouse cursor: its picture, hot spot and how it is drawn.
/// </summary>
public class CursorData
{
	public Texture2D Texture;
	public Vector2 HotSpot;
	public CursorMode CursorMode;
}
