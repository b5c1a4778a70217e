using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves an object's local position from one point to another along a spline from the spline table.
/// Spline points are in path space: x runs from 0 at the start to 1 at the end, y is the sideways
/// offset in lengths of the path.
/// </summary>
public class MoveSplineAction : ZAction
{
    private GameObject _object;
    private List<Vector3> _points;
    private Vector3 _from;
    private Vector3 _to;
    private float _time;
    private float _endTime;

    public MoveSplineAction(GameObject obj, List<Vector3> points, Vector3 from, Vector3 to, float time)
    {
        _object = obj;
        _points = points;
        _from = from;
        _to = to;
        _time = 0f;
        _endTime = time;
    }

    public override void Start()
    {
        if (_object != null)
        {
            _object.transform.localPosition = _from;
        }
    }

    public override void Update(float dt)
    {
        if (_object == null)
        {
            SetComplete();
            return;
        }
        _time += dt;
        float t = _endTime > 0f ? Mathf.Min(_time / _endTime, 1f) : 1f;
        _object.transform.localPosition = GetPoint(t);
        if (t >= 1f)
        {
            SetComplete();
        }
    }

    private Vector3 GetPoint(float t)
    {
        if (_points == null || _points.Count < 2)
        {
            return _from + (_to - _from) * t;
        }
        float segment = t * (_points.Count - 1);
        int i = Mathf.Min((int)segment, _points.Count - 2);
        Vector3 p = _points[i] + (_points[i + 1] - _points[i]) * (segment - i);
        Vector3 path = _to - _from;
        Vector3 side = new Vector3(-path.y, path.x, 0f);
        return _from + path * p.x + side * p.y;
    }
}
