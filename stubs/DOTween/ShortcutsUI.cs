// Stand-in for DOTween: the UI shortcuts that the game calls (DOTween's UI module: CanvasGroup.DOFade;
// DOTween Pro's TextMesh Pro shortcuts: TMP_Text.DOColor and TMP_Text.DOScale).
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new ValueTweener<float>(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration) =>
            new ValueTweener<Color>(target, () => target.color, c => target.color = c, endValue, duration);
        /// <summary>Scales the text's transform; the text is the tween's target (so DOKill on it stops this).</summary>
        public static Tweener DOScale(this TMP_Text target, float endValue, float duration) =>
            new ValueTweener<Vector3>(target, () => target.transform.localScale, v => target.transform.localScale = v, Vector3.one * endValue, duration);
    }
}
