using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite sheet: its texture and its frames by name.
/// </summary>
public class AtlasData
{
	public Texture2D texture;
	public Dictionary<string, Rect> frames = new Dictionary<string, Rect>();
}
