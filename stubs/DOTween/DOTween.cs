// Stand-in for DOTween: the DOTween entry class (Sequence, To, ToAlpha), the delegates and enums
// that the game names, and the tween manager that advances every live tween once per frame from
// the player loop (EngineLoop.afterUpdate), killing silently the ones whose target was destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>The eases that the game names; OutQuad is the default, as in DOTween.</summary>
    public enum Ease { Linear, OutQuad, InOutQuad, InBack, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new ValueTweener<float>(null, getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new ValueTweener<Color>(null, getter, setter, endValue, duration);
        /// <summary>Tweens only the alpha of a colour; the other channels are read live.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            new ValueTweener<float>(null, () => getter().a, a => { var c = getter(); c.a = a; setter(c); }, endValue, duration);
    }

    /// <summary>Holds the root tweens (not the ones nested in sequences) and advances them each frame.</summary>
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static int generation = -1;

        internal static void Add(Tween t)
        {
            // EngineLoop.Reset() drops every afterUpdate handler: subscribe again after each reset.
            if (generation != EngineLoop.resetCount)
            {
                generation = EngineLoop.resetCount;
                tweens.Clear();
                EngineLoop.afterUpdate += Update;
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t) => tweens.Remove(t);

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing) continue;
                if (t.TargetGone()) { t.active = false; continue; }   // safe mode: the target is gone
                try { t.GoTo(t.elapsed + Time.deltaTime); }
                catch (Exception ex)
                {
                    t.active = false;
                    Debug.LogWarning("DOTween safe mode: a tween was killed after an error in its getter or setter: " + ex.Message);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        /// <summary>Calls a tween callback; an exception is logged, as the engine logs one thrown by a script.</summary>
        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        /// <summary>Applies an action to the live root tweens whose target is the given object.</summary>
        internal static int ForTarget(object target, Action<Tween> action)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, target)) { action(t); n++; }
            return n;
        }
    }
}
