// Stand-in for DOTween: the tween types (Tween, Tweener, Sequence) and their time logic: delays,
// loops (Restart / Yoyo, -1 infinite), start values captured when a tween starts (after its delay),
// From, relative end values, a few real eases, and nested tweens driven by their sequence.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal const float Eps = 1e-4f;
        internal object target;
        internal float delay, elapsed, at;      // at: insertion time inside the parent sequence
        internal int loops = 1, lastLoop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool relative, active = true, playing = true, started, completed;
        internal TweenCallback onComplete;
        internal Sequence parent;

        internal abstract float Duration { get; }
        internal abstract void Startup();
        /// <summary>Shows the position `local` (0..Duration) of a loop.</summary>
        internal abstract void Render(float local);
        internal virtual bool TargetGone() => target is UnityEngine.Object o && o == null;

        /// <summary>Loop count; infinite loops count as one inside a sequence, as in DOTween.</summary>
        internal int Loops => loops < 0 ? (parent != null ? 1 : -1) : Math.Max(loops, 1);
        internal float Full => Loops < 0 ? float.PositiveInfinity : delay + Duration * Loops;

        /// <summary>Moves the tween to `e` seconds after its (re)start, delay included.</summary>
        internal void GoTo(float e)
        {
            elapsed = e;
            if (e < delay)
            {
                if (started) { lastLoop = 0; Render(0); }
                completed = false;
                return;
            }
            if (!started) { started = true; Startup(); }
            float p = e - delay, d = Duration;
            int n = Loops;
            if (n > 0 && p >= d * n - Eps)
            {
                if (completed) return;
                if (lastLoop < n - 1) Render(loopType == LoopType.Yoyo && lastLoop % 2 == 1 ? 0 : d);
                Render(loopType == LoopType.Yoyo && n % 2 == 0 ? 0 : d);
                completed = true;
                if (parent == null) active = false;
                TweenManager.Call(onComplete);
                return;
            }
            completed = false;
            int loop = d > 0 ? (int)(p / d) : 0;
            // Crossing into a later loop: finish the loop that was running first (nested callbacks).
            if (loop > lastLoop) Render(loopType == LoopType.Yoyo && lastLoop % 2 == 1 ? 0 : d);
            lastLoop = loop;
            float local = p - loop * d;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = d - local;
            Render(local);
        }

        /// <summary>Jumps to the end (the end of one loop if infinite) and completes.</summary>
        internal void CompleteNow()
        {
            if (!started) { started = true; Startup(); }
            if (Loops > 0) GoTo(Full);
            else if (!completed) { Render(Duration); completed = true; TweenManager.Call(onComplete); }
            active = false;
        }

        internal void Rewind(bool includeDelay)
        {
            lastLoop = 0;
            completed = false;
            float e = includeDelay ? 0 : delay;
            if (started) GoTo(e); else elapsed = e;
        }
    }

    public abstract class Tweener : Tween
    {
        internal float duration;
        internal override float Duration => duration;
        internal abstract void ApplyFrom();

        internal float Eased(float t)
        {
            if (curve != null && curve.length > 0) return curve.Evaluate(t);
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t;
            }
        }
    }

    /// <summary>A tween of one value through a getter and a setter (every shortcut is one).</summary>
    sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly T endValue;
        T start, end;
        internal Func<T, T, float, T> lerp = Ops<T>.Lerp;

        internal ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            start = getter();
            end = relative ? Ops<T>.Add(start, endValue) : endValue;
        }

        internal override void Render(float local) => setter(lerp(start, end, Eased(duration > 0 ? Mathf.Clamp01(local / duration) : 1)));

        /// <summary>From(): the target jumps to the given value now and tweens back to where it was.</summary>
        internal override void ApplyFrom()
        {
            if (started) return;
            end = getter();
            start = relative ? Ops<T>.Add(end, endValue) : endValue;
            started = true;
            setter(start);
        }
    }

    static class Ops<T>
    {
        internal static readonly Func<T, T, float, T> Lerp = (Func<T, T, float, T>)Ops.Lerp(typeof(T));
        internal static readonly Func<T, T, T> Add = (Func<T, T, T>)Ops.Add(typeof(T));
    }

    static class Ops
    {
        internal static Delegate Lerp(Type t) =>
            t == typeof(float) ? (Func<float, float, float, float>)Mathf.LerpUnclamped :
            t == typeof(Vector2) ? (Func<Vector2, Vector2, float, Vector2>)((a, b, f) => a + (b - a) * f) :
            t == typeof(Vector3) ? (Func<Vector3, Vector3, float, Vector3>)Vector3.LerpUnclamped :
            t == typeof(Color) ? (Func<Color, Color, float, Color>)Color.LerpUnclamped : (Delegate)null;
        internal static Delegate Add(Type t) =>
            t == typeof(float) ? (Func<float, float, float>)((a, b) => a + b) :
            t == typeof(Vector2) ? (Func<Vector2, Vector2, Vector2>)((a, b) => a + b) :
            t == typeof(Vector3) ? (Func<Vector3, Vector3, Vector3>)((a, b) => a + b) :
            t == typeof(Color) ? (Func<Color, Color, Color>)((a, b) => a + b) : (Delegate)null;
    }

    /// <summary>A timeline of nested tweens: Append runs after the others, Join with the last appended.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        float lastInsert, lastLocal;

        internal Sequence() { ease = Ease.Linear; TweenManager.Add(this); }

        internal override float Duration
        {
            get { float d = 0; foreach (var c in children) d = Math.Max(d, c.at + c.Full); return d; }
        }

        internal override bool TargetGone()
        {
            if (base.TargetGone()) return true;
            foreach (var c in children) if (c.TargetGone()) return true;
            return false;
        }

        internal void Insert(float time, Tween t, bool append)
        {
            if (t == null || t.parent != null || ReferenceEquals(t, this)) return;
            if (append) time = Duration;
            TweenManager.Remove(t);
            t.parent = this;
            t.at = lastInsert = time;
            children.Add(t);
        }

        internal float LastInsert => lastInsert;

        internal override void Startup() { }

        internal override void Render(float local)
        {
            bool back = local < lastLocal;
            lastLocal = local;
            for (int i = 0; i < children.Count && active; i++)
            {
                var c = children[back ? children.Count - 1 - i : i];
                float e = local - c.at;
                if (c.completed && e >= c.Full - Eps) continue;   // done and stays done
                if (e < 0 && c.elapsed <= 0) continue;            // not reached (or already rewound)
                c.GoTo(e);
            }
        }
    }
}
