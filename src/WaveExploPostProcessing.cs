using UnityEngine;

/// <summary>
/// A shock wave drawn over the camera's image from a screen point; it spreads and fades in
/// WAVE_TIME seconds.
/// </summary>
public class WaveExploPostProcessing : MonoBehaviour
{
    public const float WAVE_TIME = 0.5f;

    public Vector2 Center { get; private set; }
    public float Strength { get; private set; }
    private float _time = -1f;

    public static WaveExploPostProcessing Get(Camera camera)
    {
        WaveExploPostProcessing wave = camera.GetComponent<WaveExploPostProcessing>();
        if (wave == null)
        {
            wave = camera.gameObject.AddComponent<WaveExploPostProcessing>();
        }
        return wave;
    }

    public void StartIt(Vector2 screenPos, float strength)
    {
        Center = screenPos;
        Strength = strength;
        _time = 0f;
    }

    void Update()
    {
        if (_time < 0f)
        {
            return;
        }
        _time += Time.deltaTime;
        if (_time >= WAVE_TIME)
        {
            _time = -1f;
            Strength = 0f;
        }
    }
}
