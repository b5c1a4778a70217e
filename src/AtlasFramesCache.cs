using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite sheets by resource path, loaded once. A sheet's frames are listed in a text file of the
/// same path, one frame name a line; a frame asked for that the list lacks is added as a blank one.
/// </summary>
public class AtlasFramesCache
{
	private static readonly Rect BLANK_FRAME = new Rect(0f, 0f, 64f, 64f);

	private readonly Dictionary<string, AtlasData> _atlases = new Dictionary<string, AtlasData>();

	public void PreloadAtlasFrames(string atlasName)
	{
		if (_atlases.ContainsKey(atlasName))
		{
			return;
		}
		AtlasData atlas = new AtlasData();
		atlas.texture = Resources.Load<Texture2D>(atlasName);
		TextAsset frameList = Resources.Load<TextAsset>(atlasName);
		if (frameList != null)
		{
			foreach (string line in frameList.text.Split('\n'))
			{
				string frame = line.Trim();
				if (frame.Length > 0)
				{
					atlas.frames[frame] = BLANK_FRAME;
				}
			}
		}
		_atlases[atlasName] = atlas;
	}

	public AtlasData GetAtlas(string atlasName)
	{
		PreloadAtlasFrames(atlasName);
		return _atlases[atlasName];
	}

	public bool ContainsFrame(string atlasName, string frameName)
	{
		return GetAtlas(atlasName).frames.ContainsKey(frameName);
	}

	public Sprite CreateSpriteFromAtlas(string atlasName, string frameName)
	{
		AtlasData atlas = GetAtlas(atlasName);
		Rect rect;
		if (!atlas.frames.TryGetValue(frameName, out rect))
		{
			rect = BLANK_FRAME;
			atlas.frames[frameName] = rect;
		}
		Sprite sprite = Sprite.Create(atlas.texture, rect, new Vector2(0.5f, 0.5f));
		sprite.name = frameName;
		return sprite;
	}
}
