/*
 * Repeatedly spawns a scaled-down board effect on this object every seven seconds, destroying each
 * copy after the same span.
 */
using UnityEngine;

public class LastLevelTilesParticleSpawner : MonoBehaviour {

	private const float TIME_TO_REPEAT_EFFECT = 7.0f;
	private float _timer;

	void Start () {
		// Primes the timer at the full interval so the first effect spawns on the first frame.
		_timer = TIME_TO_REPEAT_EFFECT;
	}

	void Update () {
		_timer += Time.deltaTime;
		if (_timer >= TIME_TO_REPEAT_EFFECT)
		{
			_timer = 0;
			var effect = MatchAnimFabrik.InstantiateBoardEffect("LastLevelTileEffect", gameObject);

			effect.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
			Destroy(effect, TIME_TO_REPEAT_EFFECT);
		}
	}
}
