/*
 * Restarts a random group of the listed particle systems, then schedules itself again after a
 * random delay. Stars keep twinkling at irregular intervals for as long as the object lives.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogoParticlesRandomizer : MonoBehaviour {
	public List<ParticleSystem> Particles;
	public float MinDelay = 5.0f;
	public float MaxDelay = 10.0f;
	public int MinStarsAtOnce = 1;
	public int MaxStarsAtOnce = 1;

	// Use this for initialization
	void Start () {
		PlayNextParticle();
	}
	
	private void PlayNextParticle()
	{
		List<int> indices = new List<int>();
		for(int i=0; i < Particles.Count; ++i) {
			indices.Add(i);
		}
		// The integer Random.Range excludes its maximum, so the +1 includes MaxStarsAtOnce.
		// Settings of 1 and 3 give one to three stars.
		int startsCount = Random.Range(MinStarsAtOnce, MaxStarsAtOnce + 1);
		for(int i=0; i < startsCount; ++i) {
			int indexInList = Random.Range(0, indices.Count);
			int particleIndex = indices[indexInList];
			// Removing the picked index keeps each system from being chosen twice in one round.
			indices.RemoveAt(indexInList);
			// Stopping before Play restarts a system that is still playing.
			Particles[particleIndex].Stop();
			Particles[particleIndex].Play();
		}

		float delay = Random.Range(MinDelay, MaxDelay);
		Invoke("PlayNextParticle", delay);
	}
}
