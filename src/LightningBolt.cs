using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One jagged bolt between two points; it fades a little on each UpdateBolt and is complete once
/// invisible.
/// </summary>
public class LightningBolt : MonoBehaviour
{
    public float FadeOutRate = 0.03f;

    private List<Vector2> _points = new List<Vector2>();
    private int _maxSegments = 1;
    private Color _color = Color.white;
    private float _alpha = 0f;

    public bool IsComplete
    {
        get { return _alpha <= 0f; }
    }

    public void Initialize(int maxSegments)
    {
        _maxSegments = Mathf.Max(1, maxSegments);
        _points.Clear();
        _alpha = 0f;
    }

    /// <summary>
    /// Inner points are spread along the line and pushed sideways by up to a tenth of its length.
    /// </summary>
    public void ActivateBolt(Vector2 source, Vector2 dest, Color color, float thickness)
    {
        _color = color;
        _alpha = 1f;
        _points.Clear();
        Vector2 line = dest - source;
        float length = line.magnitude;
        Vector2 normal = length > 0f ? new Vector2(-line.y, line.x) / length : Vector2.zero;
        float sway = length * 0.1f;
        _points.Add(source);
        for (int i = 1; i < _maxSegments; i++)
        {
            float along = (float)i / _maxSegments;
            _points.Add(source + line * along + normal * Random.Range(-sway, sway));
        }
        _points.Add(dest);
    }

    /// <summary>
    /// The point at the given share (0 to 1) of the bolt's path.
    /// </summary>
    public Vector2 GetPoint(float position)
    {
        if (_points.Count == 0)
        {
            return (Vector2)transform.position;
        }
        float segment = Mathf.Clamp01(position) * (_points.Count - 1);
        int i = Mathf.Min((int)segment, _points.Count - 2);
        if (i < 0)
        {
            return _points[0];
        }
        return _points[i] + (_points[i + 1] - _points[i]) * (segment - i);
    }

    public void UpdateBolt()
    {
        _alpha -= FadeOutRate;
    }

    public void Draw()
    {
        if (_points.Count > 0)
        {
            transform.position = _points[0];
        }
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            Color c = _color;
            c.a = Mathf.Max(0f, _alpha);
            sprite.color = c;
        }
    }
}
