// Stand-in for the LeanTween plug-in: starts the tweens the game asks for; a hidden runner object steps them each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();
    // The runner: made on first use, kept across scene loads; tweens without an object hang on it.
    internal static GameObject tweenEmpty;

    private static void Init()
    {
        if (tweenEmpty != null)
            return;
        tweenEmpty = new GameObject("~LeanTween");
        tweenEmpty.AddComponent<LeanTween>();
        DontDestroyOnLoad(tweenEmpty);
    }

    private void Update()
    {
        // All tweens step first, then the finished ones are removed and complete, as the plug-in does.
        var finished = new List<LTDescr>();
        foreach (LTDescr tween in Tweens.ToArray())
        {
            if (tween.live && tween.Step(Time.deltaTime))
                finished.Add(tween);
        }
        foreach (LTDescr tween in finished)
        {
            if (!tween.live)
                continue;
            Remove(tween);
            tween.Complete();
        }
    }

    private static void Remove(LTDescr tween)
    {
        tween.live = false;
        Tweens.Remove(tween);
    }

    // A missing object gets no tween (as in the plug-in): the descriptor is never stepped.
    private static LTDescr Push(GameObject gameObject, float time)
    {
        Init();
        var tween = new LTDescr(gameObject != null ? gameObject.transform : null, time);
        if (gameObject != null)
            Tweens.Add(tween);
        return tween;
    }

    private static LTDescr Push(GameObject gameObject, float time, Vector3 to, Func<Transform, Vector3> read, Action<Transform, Vector3> write)
    {
        LTDescr tween = Push(gameObject, time);
        tween.to = to;
        tween.init = () => tween.from = read(tween.trans);
        tween.apply = () => write(tween.trans, tween.current);
        return tween;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Push(gameObject, time, to, t => t.position, (t, v) => t.position = v);
    }

    // A 2D target keeps the object's z.
    public static LTDescr move(GameObject gameObject, Vector2 to, float time)
    {
        return move(gameObject, new Vector3(to.x, to.y, gameObject.transform.position.z), time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Push(gameObject, time, to, t => t.localPosition, (t, v) => t.localPosition = v);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return Push(gameObject, time, new Vector3(to, 0f, 0f), t => new Vector3(t.localPosition.x, 0f, 0f), (t, v) =>
        {
            Vector3 p = t.localPosition;
            t.localPosition = new Vector3(v.x, p.y, p.z);
        });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Push(gameObject, time, new Vector3(to, 0f, 0f), t => new Vector3(t.localPosition.y, 0f, 0f), (t, v) =>
        {
            Vector3 p = t.localPosition;
            t.localPosition = new Vector3(p.x, v.x, p.z);
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Push(gameObject, time, to, t => t.localScale, (t, v) => t.localScale = v);
    }

    // Turns the shorter way round from the current world z angle.
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        LTDescr tween = Push(gameObject, time);
        tween.init = () =>
        {
            tween.from = new Vector3(tween.trans.eulerAngles.z, 0f, 0f);
            tween.to = new Vector3(ClosestRot(tween.from.x, to), 0f, 0f);
        };
        tween.apply = () =>
        {
            Vector3 e = tween.trans.eulerAngles;
            tween.trans.eulerAngles = new Vector3(e.x, e.y, tween.current.x);
        };
        return tween;
    }

    private static float ClosestRot(float from, float to)
    {
        float minusWhole = to - 360f;
        float plusWhole = to + 360f;
        float toDiff = Mathf.Abs(to - from);
        float minusDiff = Mathf.Abs(minusWhole - from);
        float plusDiff = Mathf.Abs(plusWhole - from);
        if (toDiff < minusDiff && toDiff < plusDiff)
            return to;
        return minusDiff < plusDiff ? minusWhole : plusWhole;
    }

    // Adds `add` degrees about the local axis, on top of whatever else turns the object.
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        LTDescr tween = Push(gameObject, time);
        tween.to = new Vector3(add, 0f, 0f);
        float last = 0f;
        tween.apply = () =>
        {
            tween.trans.localRotation = tween.trans.localRotation * Quaternion.AngleAxis(tween.current.x - last, axis);
            last = tween.current.x;
        };
        return tween;
    }

    // Fades the sprites of the object and its children (the plug-in tints their materials).
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        LTDescr tween = Push(gameObject, time);
        tween.to = new Vector3(to, 0f, 0f);
        tween.init = () => tween.from = new Vector3(StartColor(tween.trans).a, 0f, 0f);
        tween.apply = () => ForSprites(tween.trans, r => r.color = new Color(r.color.r, r.color.g, r.color.b, tween.current.x));
        return tween;
    }

    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        LTDescr tween = Push(gameObject, time);
        tween.toColor = to;
        tween.init = () => tween.fromColor = StartColor(tween.trans);
        tween.apply = () => ForSprites(tween.trans, r => r.color = tween.currentColor);
        return tween;
    }

    // The object's sprite colour, else its first child's that has a sprite; white when there is none.
    private static Color StartColor(Transform trans)
    {
        SpriteRenderer own = Existing<SpriteRenderer>(trans);
        if (own != null)
            return own.color;
        foreach (Transform child in trans)
        {
            SpriteRenderer r = Existing<SpriteRenderer>(child);
            if (r != null)
                return r.color;
        }
        return Color.white;
    }

    private static void ForSprites(Transform trans, Action<SpriteRenderer> set)
    {
        SpriteRenderer r = Existing<SpriteRenderer>(trans);
        if (r != null)
            set(r);
        foreach (Transform child in trans)
            ForSprites(child, set);
    }

    // The component if the object has it (a lookup that does not make one on a placeholder).
    private static T Existing<T>(Transform trans) where T : Component
    {
        T[] found = trans.GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }

    // Fades the Text of the element and of its children.
    public static LTDescr textAlpha(RectTransform rectTransform, float to, float time)
    {
        LTDescr tween = Push(rectTransform.gameObject, time);
        tween.to = new Vector3(to, 0f, 0f);
        tween.init = () =>
        {
            Text text = Existing<Text>(tween.trans);
            tween.from = new Vector3(text != null ? text.color.a : 1f, 0f, 0f);
        };
        tween.apply = () => TextAlpha(tween.trans, tween.current.x);
        return tween;
    }

    private static void TextAlpha(Transform trans, float a)
    {
        Text text = Existing<Text>(trans);
        if (text != null)
        {
            Color c = text.color;
            text.color = new Color(c.r, c.g, c.b, a);
        }
        foreach (Transform child in trans)
            TextAlpha(child, a);
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = Push(gameObject, time);
        tween.from = new Vector3(from, 0f, 0f);
        tween.to = new Vector3(to, 0f, 0f);
        return tween;
    }

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        LTDescr tween = Push(gameObject, time);
        tween.from = from;
        tween.to = to;
        return tween;
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr tween = Push(gameObject, time);
        tween.fromColor = from;
        tween.toColor = to;
        return tween;
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        Init();
        return delayedCall(tweenEmpty, delayTime, callback);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return Push(gameObject, delayTime).setOnComplete(callback);
    }

    public static void cancel(GameObject gameObject)
    {
        cancel(gameObject, false);
    }

    // Stops every tween of the object; with callOnComplete their onComplete runs.
    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        Transform trans = gameObject.transform;
        foreach (LTDescr tween in Tweens.ToArray())
        {
            if (!tween.live || !ReferenceEquals(tween.trans, trans))
                continue;
            Remove(tween);
            if (callOnComplete)
                tween.CallOnComplete();
        }
    }
}
