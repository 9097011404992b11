// Stand-in for DOTween: the settings and control extension methods on tweens and sequences
// (SetEase, SetDelay, SetLoops, SetRelative, From, OnComplete, Append, Join, Play, Restart, Kill).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) { t.ease = ease; t.curve = null; } return t; }
        /// <summary>The curve is read over 0..1; an empty curve (a blank placeholder) falls back to the ease.</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { if (t != null) t.curve = animCurve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (t != null) { t.loops = loops; t.loopType = loopType; } return t; }
        public static T SetRelative<T>(this T t) where T : Tween { if (t != null) t.relative = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T From<T>(this T t) where T : Tweener { t?.ApplyFrom(); return t; }

        public static Sequence Append(this Sequence s, Tween t) { s?.Insert(0, t, true); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s?.Insert(s.LastInsert, t, false); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Kill(): stops without completing. Kill(true): jumps to the end and fires OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete) t.CompleteNow();
            t.active = false;
        }

        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active && t.parent == null) t.playing = true; return t; }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (changeDelayTo >= 0) t.delay = changeDelayTo;
            t.Rewind(includeDelay);
            t.playing = true;
        }
    }
}
