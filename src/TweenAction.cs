using System;
using UnityEngine;

/// <summary>
/// Calls an action each frame with a value eased from fromTo.x to fromTo.y along the curve (linear
/// without one), ends with the last value, raises onFinish and removes itself.
/// </summary>
public class TweenAction : MonoBehaviour
{
    private Action<float> Callback;
    private Vector2 FromTo;
    private float Duration;
    private AnimationCurve Curve;
    private bool IgnoreTimeScale;
    private float Elapsed;
    public Action onFinish = () => { };

    public static TweenAction addTweenAction(GameObject go, Action<float> action, Vector2 fromTo, float duration, AnimationCurve curve = null)
    {
        var tween = go.AddComponent<TweenAction>();
        tween.Callback = action;
        tween.FromTo = fromTo;
        tween.Duration = duration;
        tween.Curve = curve;
        return tween;
    }

    public TweenAction ignoreTimeScale(bool ignore)
    {
        IgnoreTimeScale = ignore;
        return this;
    }

    /// <summary>Applies the value at normalised time t.</summary>
    public void action(float t)
    {
        Callback(Mathf.Lerp(FromTo.x, FromTo.y, Curve != null ? Curve.Evaluate(t) : t));
    }

    void Update()
    {
        Elapsed += IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (Elapsed < Duration)
        {
            action(Elapsed / Duration);
            return;
        }
        action(1);
        onFinish();
        Destroy(this);
    }
}
