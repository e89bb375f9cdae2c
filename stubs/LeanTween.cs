// Stand-in for the LeanTween tweening library (not its code): value tweens and delayed calls,
// stepped once a frame by the host, with the eases the game uses.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    public int id;
    internal GameObject owner;
    internal float time, elapsed;
    internal bool unscaled;
    internal Action<float> update;
    internal Action complete;
    internal Func<float, float> ease = t => t;

    public LTDescr setEaseOutSine() { ease = t => Mathf.Sin(t * Mathf.PI / 2); return this; }
    public LTDescr setEaseInSine() { ease = t => 1 - Mathf.Cos(t * Mathf.PI / 2); return this; }
    public LTDescr setEaseOutQuad() { ease = t => t * (2 - t); return this; }
    public LTDescr setEaseInQuad() { ease = t => t * t; return this; }
    public LTDescr setOnComplete(Action onComplete) { complete = onComplete; return this; }
    /// <summary>Runs on unscaled time.</summary>
    public LTDescr setUseEstimatedTime(bool useEstimatedTime) { unscaled = useEstimatedTime; return this; }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    public static LTDescr value(GameObject gameObject, Action<float> onUpdate, float from, float to, float time) =>
        Add(gameObject, time, t => onUpdate(Mathf.LerpUnclamped(from, to, t)));

    public static LTDescr value(GameObject gameObject, Action<Color> onUpdate, Color from, Color to, float time) =>
        Add(gameObject, time, t => onUpdate(Color.Lerp(from, to, t)));

    public static LTDescr delayedCall(float delay, Action onComplete) => Add(null, delay, null).setOnComplete(onComplete);

    /// <summary>An unknown id does nothing.</summary>
    public static void cancel(int id) => tweens.RemoveAll(t => t.id == id);

    public static void cancelAll() => tweens.Clear();

    static LTDescr Add(GameObject owner, float time, Action<float> update)
    {
        var tween = new LTDescr { id = ++lastId, owner = owner, time = time, update = update };
        tweens.Add(tween);
        return tween;
    }

    /// <summary>A tween whose object is destroyed stops.</summary>
    internal static void Update()
    {
        foreach (LTDescr t in tweens.ToArray())
        {
            if (!tweens.Contains(t)) continue;
            if (!ReferenceEquals(t.owner, null) && !t.owner) { tweens.Remove(t); continue; }
            t.elapsed += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            float ratio = t.time > 0 ? Mathf.Clamp01(t.elapsed / t.time) : 1;
            t.update?.Invoke(t.ease(ratio));
            if (ratio < 1) continue;
            tweens.Remove(t);
            t.complete?.Invoke();
        }
    }
}
