/*
 * Init collects the child particle systems and stops them, Play starts them all and the timer, and
 * Update stops them after PlayTime and, if asked, destroys the effect.
 */
using UnityEngine;

/// <summary>
/// Plays the particle systems under it, limited to the Mask sprite's shape, for PlayTime seconds.
/// </summary>
public class MaskedParticles : MonoBehaviour
{
    public Sprite Mask;
    public GameObject ParentObject;
    public float PlayTime = 1f;
    public bool DestroyOnComplete = true;

    private ParticleSystem[] _particles = new ParticleSystem[0];
    /// <summary>
    /// A negative timer means idle, and Update then does nothing.
    /// </summary>
    private float _timer = -1f;

    public void Init()
    {
        // Play before Init plays nothing, as the array starts empty.
        _particles = GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem ps in _particles)
        {
            ps.Stop();
        }
        _timer = -1f;
    }

    public void Play()
    {
        foreach (ParticleSystem ps in _particles)
        {
            ps.Play();
        }
        _timer = 0f;
    }

    void Update()
    {
        if (_timer < 0f)
        {
            return;
        }
        _timer += Time.deltaTime;
        if (_timer >= PlayTime)
        {
            _timer = -1f;
            foreach (ParticleSystem ps in _particles)
            {
                // Skips systems already destroyed while the effect was playing.
                if (ps != null)
                {
                    ps.Stop();
                }
            }
            if (DestroyOnComplete)
            {
                // When ParentObject is set it is destroyed in place of this object, taking the
                // whole effect with it.
                Destroy(ParentObject != null ? ParentObject : gameObject);
            }
        }
    }
}
