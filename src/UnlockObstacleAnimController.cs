/*
 * Plays the clip1 animation Count times with Delay seconds between runs, counting runs each time
 * OnEndAnimation is called, then fades out and destroys the parent object.
 */
using UnityEngine;

public class UnlockObstacleAnimController : MonoBehaviour {

	public ParticleSystem[] Particles;
	public Animator Anim;


	public int EmitCount = 20;
	public int Count = 3;
	public float Delay = 0.3f;
	public bool PlayOnStart = true;


	private int _count;

	// Use this for initialization
	void Start () {
		_count = Count;
		if (PlayOnStart)
		{
			PlayAnim();
		}
	}

	public void EmitParticle()
	{
		foreach (var particle in Particles)
		{
			particle.Emit(EmitCount);
		}
	}

	public void OnEndAnimation()
	{
		_count--;
		if (_count > 0)
		{
			Invoke("PlayAnim", Delay);
		}
		else
		{
			LeanTween.alpha(transform.gameObject, 0.0f, UIConsts.HIDE_TWEEN_TIME)
				.setOnComplete(() => 
				               {
					Destroy(transform.parent.gameObject);
				});

		}
	}

	private void PlayAnim()
	{
		Anim.Play("clip1");
	}

	public void Play()
	{
		// Resets the repeat counter so Play can replay the sequence after Start has already used
		// it up.
		_count = Count;
		PlayAnim();
	}
}
