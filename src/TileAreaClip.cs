/*
 * Gives this sprite a clipping material that shows only a central window of its atlas rectangle,
 * with a rock-top overlay drawn by a child above it; ShowAll then tweens the window open over 0.2
 * seconds.
 */
using UnityEngine;

public class TileAreaClip : MonoBehaviour {

	private Material _mat;

	private SpriteRenderer myRenderer;
	
	
	void Start () {
		var go = new GameObject();
		go.transform.SetParent(gameObject.transform, false);

		var clip = go.AddComponent<SpriteRenderer>();
		clip.sortingLayerName = "Blockers";
		clip.sortingOrder = 1;

		clip.sprite = Resources.Load("art/match3/board/top_item_in_rock", typeof(Sprite)) as Sprite;

		_mat = new Material(Shader.Find("Sprites/ClipArea"));
		
		myRenderer = GetComponent<SpriteRenderer>();
		myRenderer.material = _mat;
		
		float offset;
		float textureWidth = myRenderer.sprite.texture.width;
		float textureHeight= myRenderer.sprite.texture.height;
		// Each side is trimmed by half of what exceeds HALF_TILE_SIZE plus 22 pixels, in UV units:
		// a 200-pixel-wide rect with a 60-pixel half tile in a 512 texture trims (200-60-22)/2/512
		// ≈ 0.115.
		offset = (myRenderer.sprite.rect.width - MatchConsts.HALF_TILE_SIZE.x - 22) / 2.0f / textureWidth;
		_mat.SetFloat("_MinX", myRenderer.sprite.rect.position.x / textureWidth + offset);
		_mat.SetFloat("_MaxX", ((myRenderer.sprite.rect.position.x + myRenderer.sprite.rect.width) / textureWidth) - offset);
		offset = (myRenderer.sprite.rect.height - MatchConsts.HALF_TILE_SIZE.y - 22) / 2.0f / textureHeight;
		_mat.SetFloat("_MinY", myRenderer.sprite.rect.position.y / textureHeight + offset);
		_mat.SetFloat("_MaxY", ((myRenderer.sprite.rect.position.y + myRenderer.sprite.rect.height) / textureHeight) - offset);
	}

	void createTweenerForBorder(string borderName, float toValue)
	{
		var tween = LeanTween.value(gameObject, _mat.GetFloat(borderName), toValue, 0.2f)
			.setOnUpdate((float val) => 
			{
				_mat.SetFloat(borderName, val);								
			});
	}

	public void ShowAll()
	{
		// The bounds are in whole-texture UV, so 0 and 1 reveal the entire texture, not just this
		// sprite's rect.
		createTweenerForBorder("_MinX", 0.0f);
		createTweenerForBorder("_MinY", 0.0f);
		createTweenerForBorder("_MaxX", 1.0f);
		createTweenerForBorder("_MaxY", 1.0f);
	}

}
