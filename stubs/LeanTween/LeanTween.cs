// Stand-in for LeanTween (DentedPixel's tweening plug-in, not shipped here): real tweens run by the frame
// loop through a hidden behaviour; values move with the ease curves and callbacks fire on time.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine,
    easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc,
    easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic,
    easeOutElastic, easeInOutElastic, easeSpring, easeShake, punch, once, clamp, pingPong, animationCurve
}

public static class LeanTween
{
    private static int nextId;

    internal static LTDescr Add(LTDescr.Kind kind, GameObject target, float time)
    {
        LeanTweenRunner.Ensure();
        LTDescr d = new LTDescr(++nextId, kind, target, time);
        // No limit is put on how many tweens run at once, unlike LeanTween, whose pool has a
        // default maximum that LeanTween.init raises.
        LeanTweenRunner.tweens.Add(d);
        return d;
    }

    private static LTDescr Add(LTDescr.Kind kind, GameObject target, Vector3 to, float time)
    {
        LTDescr d = Add(kind, target, time);
        d.to = to;
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.Move, gameObject, to, time);

    /// <summary>Follows the transform: the end point is read again each frame.</summary>
    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.Move, gameObject, to.position, time);
        d.toTransform = to;
        return d;
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.MoveLocal, gameObject, to, time);

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) => Add(LTDescr.Kind.MoveLocalY, gameObject, new Vector3(to, 0f, 0f), time);

    /// <summary>Moves the anchored position's x, as LeanTween does for a RectTransform.</summary>
    public static LTDescr moveX(RectTransform rectTrans, float to, float time) => Add(LTDescr.Kind.CanvasMoveX, rectTrans.gameObject, new Vector3(to, 0f, 0f), time);

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.Rotate, gameObject, to, time);

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.RotateLocal, gameObject, to, time);

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.Scale, gameObject, to, time);

    /// <summary>Tweens the colour of the UI graphic on the RectTransform.</summary>
    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.CanvasColor, rectTrans.gameObject, time);
        d.toColor = to;
        return d;
    }

    public static LTDescr value(float from, float to, float time) => value(null, from, to, time);

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.Value, gameObject, new Vector3(to, 0f, 0f), time);
        d.from = new Vector3(from, 0f, 0f);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.Value, gameObject, to, time);
        d.from = from;
        d.onUpdateVector2 = callOnUpdate;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.ValueColor, gameObject, time);
        d.fromColor = from;
        d.toColor = to;
        d.onUpdateColor = callOnUpdate;
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) => delayedCall(null, delayTime, callback);

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return Add(LTDescr.Kind.Callback, gameObject, delayTime).setOnComplete(callback);
    }

    /// <summary>A timeline of callbacks and waits (LTSeq.append).</summary>
    public static LTSeq sequence(bool initSequence = true)
    {
        LTSeq seq = new LTSeq();
        seq.driver = Add(LTDescr.Kind.Sequence, null, 0f);
        seq.driver.sequence = seq;
        return seq;
    }

    public static bool isTweening(int uniqueId) => LeanTweenRunner.tweens.Exists(t => t.id == uniqueId);

    public static bool isTweening(GameObject gameObject) => gameObject != null && LeanTweenRunner.tweens.Exists(t => ReferenceEquals(t.target, gameObject));

    public static void cancel(GameObject gameObject) => cancel(gameObject, false);

    /// <summary>Stops the object's tweens; with callOnComplete their onComplete runs, as in LeanTween.</summary>
    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        if (gameObject == null)
            return;
        foreach (LTDescr t in LeanTweenRunner.tweens.ToArray())
            if (ReferenceEquals(t.target, gameObject))
                Cancel(t, callOnComplete);
    }

    public static void cancel(int uniqueId) => cancel(uniqueId, false);

    public static void cancel(int uniqueId, bool callOnComplete)
    {
        LTDescr t = LeanTweenRunner.tweens.Find(x => x.id == uniqueId);
        if (t != null)
            Cancel(t, callOnComplete);
    }

    public static void cancelAll(bool callComplete)
    {
        foreach (LTDescr t in LeanTweenRunner.tweens.ToArray())
            Cancel(t, callComplete);
    }

    private static void Cancel(LTDescr t, bool callOnComplete)
    {
        if (!LeanTweenRunner.tweens.Remove(t))
            return;
        if (callOnComplete)
            t.onComplete?.Invoke();
    }
}

public class LTDescr
{
    internal enum Kind { Move, MoveLocal, MoveLocalY, CanvasMoveX, Rotate, RotateLocal, Scale, CanvasColor, Value, ValueColor, Callback, Sequence }

    internal readonly Kind kind;
    internal readonly GameObject target;
    internal Vector3 from, to;
    internal Color fromColor, toColor;
    internal Transform toTransform;
    internal float time, delay, passed;
    internal int direction = 1, loopsLeft;
    internal LeanTweenType easeType = LeanTweenType.linear, loopType = LeanTweenType.once;
    internal bool ignoreTimeScale, started;
    internal Action onComplete, onStart;
    internal Action<float> onUpdateFloat;
    internal Action<Vector2> onUpdateVector2;
    internal Action<Color> onUpdateColor;
    internal LTSeq sequence;

    internal LTDescr(int id, Kind kind, GameObject target, float time)
    {
        this.id = id;
        this.kind = kind;
        this.target = target;
        this.time = time;
    }

    public int id { get; }

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public LTDescr setEaseInOutSine() => setEase(LeanTweenType.easeInOutSine);

    public LTDescr setEaseInOutExpo() => setEase(LeanTweenType.easeInOutExpo);

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>Called each frame with the value of a value tween, or the eased ratio (0..1) of other tweens.</summary>
    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    /// <summary>Goes there and back; loops &lt;= 0 repeats forever (onComplete never fires).</summary>
    public LTDescr setLoopPingPong(int loops = -1)
    {
        loopType = LeanTweenType.pingPong;
        loopsLeft = loops <= 0 ? -1 : loops * 2;
        return this;
    }

    /// <summary>Advances the tween; true once it is finished (or its object is gone).</summary>
    internal bool Update(float dt)
    {
        if (!ReferenceEquals(target, null) && target == null)
            return true;
        if (!started)
        {
            delay -= dt;
            if (delay > 0f)
                return false;
            dt = -delay;
            started = true;
            Init();
            onStart?.Invoke();
        }
        if (kind == Kind.Sequence)
            return sequence.Advance(dt);
        passed = Mathf.Clamp(passed + dt * direction, 0f, time);
        Apply(time > 0f ? passed / time : 1f);
        if (direction > 0 ? passed < time : passed > 0f)
            return false;
        if (loopType != LeanTweenType.once && loopsLeft != 0)
        {
            if (loopsLeft > 0)
                loopsLeft--;
            if (loopsLeft != 0)
            {
                if (loopType == LeanTweenType.pingPong)
                    direction = -direction;
                else
                    passed = 0f;
                return false;
            }
        }
        LeanTweenRunner.tweens.Remove(this);
        onComplete?.Invoke();
        return true;
    }

    private static float ClosestAngle(float from, float to) => from + ((to - from) % 360f + 540f) % 360f - 180f;

    private void Init()
    {
        Transform t = target != null ? target.transform : null;
        switch (kind)
        {
            case Kind.Move:
                from = t.position;
                break;
            case Kind.MoveLocal:
                from = t.localPosition;
                break;
            case Kind.MoveLocalY:
                from = new Vector3(t.localPosition.y, 0f, 0f);
                break;
            case Kind.CanvasMoveX:
                from = new Vector3(((RectTransform)t).anchoredPosition.x, 0f, 0f);
                break;
            case Kind.Rotate:
            case Kind.RotateLocal:
                from = kind == Kind.Rotate ? t.eulerAngles : t.localEulerAngles;
                to = new Vector3(ClosestAngle(from.x, to.x), ClosestAngle(from.y, to.y), ClosestAngle(from.z, to.z));
                break;
            case Kind.Scale:
                from = t.localScale;
                break;
            case Kind.CanvasColor:
                UnityEngine.UI.Graphic graphic = target.GetComponent<UnityEngine.UI.Graphic>();
                fromColor = graphic != null ? graphic.color : toColor;
                break;
        }
    }

    private void Apply(float ratio)
    {
        float e = LeanTweenEase.Evaluate(easeType, ratio);
        if (toTransform != null)
            to = toTransform.position;
        Vector3 v = from + (to - from) * e;
        Color c = fromColor + (toColor - fromColor) * e;
        Transform t = target != null ? target.transform : null;
        switch (kind)
        {
            case Kind.Move:
                t.position = v;
                break;
            case Kind.MoveLocal:
                t.localPosition = v;
                break;
            case Kind.MoveLocalY:
                t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z);
                break;
            case Kind.CanvasMoveX:
                RectTransform rt = (RectTransform)t;
                rt.anchoredPosition = new Vector2(v.x, rt.anchoredPosition.y);
                break;
            case Kind.Rotate:
                t.eulerAngles = v;
                break;
            case Kind.RotateLocal:
                t.localEulerAngles = v;
                break;
            case Kind.Scale:
                t.localScale = v;
                break;
            case Kind.CanvasColor:
                UnityEngine.UI.Graphic graphic = target.GetComponent<UnityEngine.UI.Graphic>();
                if (graphic != null)
                    graphic.color = c;
                break;
            case Kind.ValueColor:
                onUpdateColor?.Invoke(c);
                break;
        }
        if (kind == Kind.Value)
        {
            onUpdateVector2?.Invoke(new Vector2(v.x, v.y));
            onUpdateFloat?.Invoke(v.x);
        }
        else
            onUpdateFloat?.Invoke(e);
    }
}

/// <summary>A timeline: callbacks appended at the time reached by the waits appended before them.</summary>
public class LTSeq
{
    private readonly List<KeyValuePair<float, Action>> items = new List<KeyValuePair<float, Action>>();
    private float total, elapsed;
    private int next;
    internal LTDescr driver;

    public int id => driver.id;

    public LTSeq append(float delay)
    {
        total += delay;
        return this;
    }

    public LTSeq append(Action callback)
    {
        items.Add(new KeyValuePair<float, Action>(total, callback));
        return this;
    }

    /// <summary>Stretches the timeline appended so far by the factor (2 = twice as slow), as LeanTween does.</summary>
    public LTSeq setScale(float timeScale)
    {
        for (int i = next; i < items.Count; i++)
            items[i] = new KeyValuePair<float, Action>(elapsed + (items[i].Key - elapsed) * timeScale, items[i].Value);
        total = elapsed + (total - elapsed) * timeScale;
        return this;
    }

    internal bool Advance(float dt)
    {
        elapsed += dt;
        while (next < items.Count && items[next].Key <= elapsed)
            items[next++].Value?.Invoke();
        return next >= items.Count && elapsed >= total;
    }
}

public static class LeanTweenExt
{
    public static LTDescr LeanMove(this GameObject gameObject, Vector3 to, float time) => LeanTween.move(gameObject, to, time);

    public static LTDescr LeanScale(this GameObject gameObject, Vector3 to, float time) => LeanTween.scale(gameObject, to, time);

    public static LTDescr LeanMove(this Transform transform, Vector3 to, float time) => LeanTween.move(transform.gameObject, to, time);

    public static LTDescr LeanMoveLocal(this Transform transform, Vector3 to, float time) => LeanTween.moveLocal(transform.gameObject, to, time);

    public static LTDescr LeanRotate(this Transform transform, Vector3 to, float time) => LeanTween.rotate(transform.gameObject, to, time);

    public static LTDescr LeanScale(this Transform transform, Vector3 to, float time) => LeanTween.scale(transform.gameObject, to, time);
}

/// <summary>The hidden behaviour whose Update advances every tween (created on first use, kept across scenes).</summary>
internal sealed class LeanTweenRunner : MonoBehaviour
{
    private static LeanTweenRunner instance;
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    internal static void Ensure()
    {
        if (instance != null)
            return;
        tweens.Clear();
        GameObject go = new GameObject("~LeanTween");
        go.hideFlags = HideFlags.HideAndDontSave;
        DontDestroyOnLoad(go);
        instance = go.AddComponent<LeanTweenRunner>();
    }

    private void Update()
    {
        foreach (LTDescr t in tweens.ToArray())
        {
            if (!tweens.Contains(t))
                continue;
            bool done;
            try
            {
                done = t.Update(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
            }
            if (done)
                tweens.Remove(t);
        }
    }
}

internal static class LeanTweenEase
{
    private const float Back = 1.70158f;

    private static float Pow(float x, float p) => MathF.Pow(x, p);

    private static float In(float t, float p) => Pow(t, p);

    private static float Out(float t, float p) => 1f - Pow(1f - t, p);

    private static float InOut(float t, float p) => t < 0.5f ? Pow(2f, p - 1f) * Pow(t, p) : 1f - Pow(-2f * t + 2f, p) / 2f;

    private static float BounceOut(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d)
            return n * t * t;
        if (t < 2f / d)
            return n * (t -= 1.5f / d) * t + 0.75f;
        if (t < 2.5f / d)
            return n * (t -= 2.25f / d) * t + 0.9375f;
        return n * (t -= 2.625f / d) * t + 0.984375f;
    }

    internal static float Evaluate(LeanTweenType type, float t)
    {
        const float pi = MathF.PI;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return In(t, 2f);
            case LeanTweenType.easeOutQuad: return Out(t, 2f);
            case LeanTweenType.easeInOutQuad: return InOut(t, 2f);
            case LeanTweenType.easeInCubic: return In(t, 3f);
            case LeanTweenType.easeOutCubic: return Out(t, 3f);
            case LeanTweenType.easeInOutCubic: return InOut(t, 3f);
            case LeanTweenType.easeInQuart: return In(t, 4f);
            case LeanTweenType.easeOutQuart: return Out(t, 4f);
            case LeanTweenType.easeInOutQuart: return InOut(t, 4f);
            case LeanTweenType.easeInQuint: return In(t, 5f);
            case LeanTweenType.easeOutQuint: return Out(t, 5f);
            case LeanTweenType.easeInOutQuint: return InOut(t, 5f);
            case LeanTweenType.easeInSine: return 1f - MathF.Cos(t * pi / 2f);
            case LeanTweenType.easeOutSine: return MathF.Sin(t * pi / 2f);
            case LeanTweenType.easeInOutSine: return -(MathF.Cos(pi * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Pow(2f, -10f * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f)
                    return t;
                return t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
            case LeanTweenType.easeInCirc: return 1f - MathF.Sqrt(1f - t * t);
            case LeanTweenType.easeOutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f : (MathF.Sqrt(1f - Pow(-2f * t + 2f, 2f)) + 1f) / 2f;
            case LeanTweenType.easeInBounce: return 1f - BounceOut(1f - t);
            case LeanTweenType.easeOutBounce: return BounceOut(t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
            case LeanTweenType.easeInBack: return (Back + 1f) * t * t * t - Back * t * t;
            case LeanTweenType.easeOutBack: return 1f + (Back + 1f) * Pow(t - 1f, 3f) + Back * Pow(t - 1f, 2f);
            case LeanTweenType.easeInOutBack:
                const float b = Back * 1.525f;
                return t < 0.5f
                    ? Pow(2f * t, 2f) * ((b + 1f) * 2f * t - b) / 2f
                    : (Pow(2f * t - 2f, 2f) * ((b + 1f) * (2f * t - 2f) + b) + 2f) / 2f;
            case LeanTweenType.easeInElastic:
                if (t <= 0f || t >= 1f)
                    return t;
                return -Pow(2f, 10f * t - 10f) * MathF.Sin((10f * t - 10.75f) * 2f * pi / 3f);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                    return t;
                return Pow(2f, -10f * t) * MathF.Sin((10f * t - 0.75f) * 2f * pi / 3f) + 1f;
            case LeanTweenType.easeInOutElastic:
                if (t <= 0f || t >= 1f)
                    return t;
                float s = MathF.Sin((20f * t - 11.125f) * 2f * pi / 4.5f);
                return t < 0.5f ? -(Pow(2f, 20f * t - 10f) * s) / 2f : Pow(2f, -20f * t + 10f) * s / 2f + 1f;
            case LeanTweenType.easeSpring:
                return (MathF.Sin(t * pi * (0.2f + 2.5f * t * t * t)) * Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            // easeShake, punch and animationCurve fall through to the linear ratio here, while
            // LeanTween gives punch and easeShake their own curves, which swing out and end back
            // at the start value.
            default:
                return t;
        }
    }
}
