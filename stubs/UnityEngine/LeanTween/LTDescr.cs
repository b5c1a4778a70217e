// Stand-in for the LeanTween plug-in: one tween, its chained settings and its step over game time.
using System;
using UnityEngine;

public class LTDescr
{
    private enum Loop
    {
        Once,
        Clamp,
        PingPong
    }

    internal Transform trans;
    internal Vector3 from;
    internal Vector3 to;
    internal Color fromColor;
    internal Color toColor;
    // The tweened value of this step (eased), for the setter and the update callbacks.
    internal Vector3 current;
    internal Color currentColor;
    // Reads the start value when the tween starts (after its delay); then writes the value each step.
    internal Action init;
    internal Action apply;
    internal bool live = true;

    private readonly float _time;
    private float _passed;
    private float _delay;
    private float _direction = 1f;
    private bool _started;
    private int _loopCount;
    private Loop _loop = Loop.Once;
    private LeanTweenType _ease = LeanTweenType.linear;
    private bool _destroyOnComplete;
    private Action _onComplete;
    private Action<float> _onUpdateFloat;
    private Action<Vector3> _onUpdateVector3;
    private Action<Color> _onUpdateColor;

    internal LTDescr(Transform trans, float time)
    {
        this.trans = trans;
        _time = time <= 0f ? float.Epsilon : time;
    }

    public LTDescr setDelay(float delay)
    {
        _delay = delay;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        _ease = easeType;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        _loop = Loop.PingPong;
        _loopCount = _loopCount == 0 ? -1 : _loopCount;
        return this;
    }

    // Each pass counts one (a ping-pong there and back is two); -1 loops for ever.
    public LTDescr setLoopCount(int loopCount)
    {
        if (_loop == Loop.Once)
            _loop = Loop.Clamp;
        _loopCount = loopCount;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        _onUpdateFloat = onUpdate;
        return this;
    }

    /// <summary>
    /// The stub ignores onUpdateParam, while LeanTween keeps it as the tween's update parameter.
    /// </summary>
    public LTDescr setOnUpdate(Action<Vector3> onUpdate, object onUpdateParam = null)
    {
        _onUpdateVector3 = onUpdate;
        return this;
    }

    public LTDescr setOnUpdateColor(Action<Color> onUpdate)
    {
        _onUpdateColor = onUpdate;
        return this;
    }

    public LTDescr setDestroyOnComplete(bool doesDestroy)
    {
        _destroyOnComplete = doesDestroy;
        return this;
    }

    /// <summary>Advances by dt; true when the last pass has ended (or the object is gone).</summary>
    internal bool Step(float dt)
    {
        if (_delay > 0f)
        {
            _delay -= dt;
            return false;
        }
        if (trans == null)
            return true;
        if (!_started)
        {
            _started = true;
            init?.Invoke();
        }
        _passed = Mathf.Clamp(_passed + dt * _direction, 0f, _time);
        float ratio = _passed / _time;
        float e = ratio >= 1f ? 1f : (ratio <= 0f ? 0f : Ease(_ease, ratio));
        current = e == 1f ? to : (e == 0f ? from : from + (to - from) * e);
        currentColor = e == 1f ? toColor : (e == 0f ? fromColor : new Color(
            fromColor.r + (toColor.r - fromColor.r) * e, fromColor.g + (toColor.g - fromColor.g) * e,
            fromColor.b + (toColor.b - fromColor.b) * e, fromColor.a + (toColor.a - fromColor.a) * e));
        apply?.Invoke();
        _onUpdateFloat?.Invoke(current.x);
        _onUpdateVector3?.Invoke(current);
        _onUpdateColor?.Invoke(currentColor);
        bool passEnded = _direction > 0f ? _passed >= _time : _passed <= 0f;
        if (!passEnded)
            return false;
        _loopCount--;
        if (_loopCount == 0 || _loop == Loop.Once)
            return true;
        if (_loop == Loop.PingPong)
            _direction = -_direction;
        else
            _passed = 0f;
        return false;
    }

    /// <summary>Removes the finished tween's object if asked, then calls onComplete (not when the object is gone).</summary>
    internal void Complete()
    {
        if (_destroyOnComplete && trans != null && trans.gameObject != LeanTween.tweenEmpty)
            UnityEngine.Object.Destroy(trans.gameObject);
        if (trans != null)
            _onComplete?.Invoke();
    }

    internal void CallOnComplete()
    {
        _onComplete?.Invoke();
    }

    // Robert Penner's easing equations on the time ratio t in (0, 1).
    private static float Ease(LeanTweenType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeOutQuad:
                return -t * (t - 2f);
            case LeanTweenType.easeInOutQuad:
                t *= 2f;
                if (t < 1f)
                    return 0.5f * t * t;
                t -= 1f;
                return -0.5f * (t * (t - 2f) - 1f);
            case LeanTweenType.easeInCubic:
                return t * t * t;
            case LeanTweenType.easeOutCubic:
                t -= 1f;
                return t * t * t + 1f;
            case LeanTweenType.easeInOutCubic:
                t *= 2f;
                if (t < 1f)
                    return 0.5f * t * t * t;
                t -= 2f;
                return 0.5f * (t * t * t + 2f);
            case LeanTweenType.easeInOutQuart:
                t *= 2f;
                if (t < 1f)
                    return 0.5f * t * t * t * t;
                t -= 2f;
                return -0.5f * (t * t * t * t - 2f);
            case LeanTweenType.easeInSine:
                return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
            case LeanTweenType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI * 0.5f);
            case LeanTweenType.easeInOutSine:
                return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case LeanTweenType.easeInOutBounce:
                return t < 0.5f ? (1f - BounceOut(1f - t * 2f)) * 0.5f : BounceOut(t * 2f - 1f) * 0.5f + 0.5f;
            case LeanTweenType.easeInBack:
                return t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack:
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            case LeanTweenType.easeInOutBack:
                const float s2 = s * 1.525f;
                t *= 2f;
                if (t < 1f)
                    return 0.5f * (t * t * ((s2 + 1f) * t - s2));
                t -= 2f;
                return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
            default:
                return t;
        }
    }

    private static float BounceOut(float t)
    {
        if (t < 1f / 2.75f)
            return 7.5625f * t * t;
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
