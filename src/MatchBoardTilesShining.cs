/*
 * Shine starts a countdown of Delay seconds; when it ends, the material's glow texture offset is
 * tweened along x from 0.5 to _endOffset over 0.45 seconds.
 */
using UnityEngine;
using X_UniTMX;

public class MatchBoardTilesShining : MonoBehaviour {

	public Material Material;
	public float Delay;

	private float _startOffset = 0.5f;
	private float _endOffset;
	private float _speed = 0.45f;
	private float _timer;

	 void Start () {
		// A negative timer means idle, and Update only counts while it is non-negative.
		_timer = -1.0f;
	}

	void Update () {
		if (_timer >= 0.0f)
		{
			_timer += Time.deltaTime;
			if (_timer >= Delay)
			{
				_timer = -1.0f;
				MakeBlick();
			}
		}
	}

	public void Shine()
	{
		_timer = 0.0f;
	}

	private void MakeBlick ()
	{
		if (Material != null)
		{
			var tween = LeanTween.value(gameObject, _startOffset, _endOffset, _speed)
				.setOnUpdate((float val) => 
					{
						Material.SetTextureOffset("_MKGlowTex", new Vector2(val, 0.0f));
					});
		}

	}

}
