// Stand-in for DOTween: the shortcut extensions on engine objects that the game calls (Transform,
// RectTransform) and the control shortcuts on any component target (DOKill, DOPause, DORestart).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform ----
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new ValueTweener<Vector3>(target, () => target.position, v => target.position = v, endValue, duration);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new ValueTweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            new ValueTweener<float>(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            new ValueTweener<float>(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        public static Tweener DOScale(this Transform target, float endValue, float duration) => DOScale(target, Vector3.one * endValue, duration);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        /// <summary>Shakes the scale around its start value (a decaying wave here, not random) and ends on it.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            var t = new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, Vector3.zero, duration);
            t.ease = Ease.Linear;
            // The randomness argument is ignored here, while DOTween uses it to vary the direction
            // of each shake. Each shake here is the same sine offset on all three axes.
            t.lerp = (start, end, f) => f >= 1 ? start : start + Vector3.one * (strength * Mathf.Sin(f * vibrato * Mathf.PI) * (fadeOut ? 1 - f : 1));
            return t;
        }

        // ---- RectTransform ----
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            new ValueTweener<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            new ValueTweener<float>(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);

        // ---- control by target ----
        public static int DOKill(this Component target, bool complete = false) => TweenManager.ForTarget(target, t => t.Kill(complete));
        public static int DOPause(this Component target) => TweenManager.ForTarget(target, t => t.playing = false);
        public static int DORestart(this Component target, bool includeDelay = true) => TweenManager.ForTarget(target, t => t.Restart(includeDelay));
    }
}
