// Stand-in for NGUI's tweens (UITweener, TweenScale, TweenPosition, TweenAlpha, TweenColor): each runs its
// value from `from` to `to` over `duration` seconds of game time in Update, eased by `method`; at the end it
// disables itself and sends callWhenFinished (with the tween) to eventReceiver. Not NGUI.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

    public Method method = Method.Linear;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    float mFactor;            // 0 at from, 1 at to
    float mDirection = 1f;    // +1 towards to, -1 back towards from

    /// <summary>Plays towards `to` (forward) or back towards `from`, from where the tween stands.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    void Update()
    {
        mFactor += duration > 0f ? mDirection * Time.deltaTime / duration : mDirection;
        bool done = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
        mFactor = Mathf.Clamp01(mFactor);
        Sample(mFactor);
        if (!done) return;
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
    }

    void Sample(float factor)
    {
        float f = factor;
        if (method == Method.EaseIn) f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - factor));
        else if (method == Method.EaseOut) f = Mathf.Sin(0.5f * Mathf.PI * factor);
        else if (method == Method.EaseInOut) f = factor - Mathf.Sin(2f * Mathf.PI * factor) / (2f * Mathf.PI);
        OnUpdate(f);
    }

    /// <summary>Sets the tweened value at factor f (0 = from, 1 = to).</summary>
    protected abstract void OnUpdate(float f);

    /// <summary>Adds or reuses the tween on go and restarts it forward with no callback. A duration of 0
    /// sets the end value at once (so a following Begin starts from it) and finishes on the next frame.</summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.enabled = true;
        return comp;
    }

    protected static T Started<T>(T comp) where T : UITweener
    {
        if (comp.duration <= 0f) comp.OnUpdate(1f);
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void OnUpdate(float f) { transform.localScale = from + (to - from) * f; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        return Started(comp);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float f) { transform.localPosition = from + (to - from) * f; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        return Started(comp);
    }
}

/// <summary>Fades every widget on the object and under it, as a panel's alpha does.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    public float alpha
    {
        get { UIWidget[] w = GetComponentsInChildren<UIWidget>(true); return w.Length > 0 ? w[0].alpha : 1f; }
        set { foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = value; }
    }

    protected override void OnUpdate(float f) { alpha = Mathf.Lerp(from, to, f); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        return Started(comp);
    }
}

/// <summary>Colours the first widget on the object or under it.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    public Color color
    {
        get { UIWidget w = Widget(); return w != null ? w.color : Color.white; }
        set { UIWidget w = Widget(); if (w != null) w.color = value; }
    }
    UIWidget Widget() { UIWidget[] w = GetComponentsInChildren<UIWidget>(true); return w.Length > 0 ? w[0] : null; }

    protected override void OnUpdate(float f) { color = Color.Lerp(from, to, f); }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.color;
        comp.to = color;
        return Started(comp);
    }
}
