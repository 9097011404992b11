/*
 * Gives a UI element a press animation. On pointer down it tweens up to 1.1 scale; on pointer up
 * it plays a light haptic and a sound, then tweens back to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ButtonOffset : MonoBehaviour , IPointerDownHandler, IPointerUpHandler

{

    private RectTransform rect;     // 座標を制御するため
    private float size;             // サイズを制御するため

    void Start()
    {
        rect = GetComponent<RectTransform>();   // 座標を取得
    }

    public void OnPointerDown(PointerEventData eventData)
    {

        // Scale is set to 1 first, so the pop runs from the resting size, 1 up to 1.1, over 0.1
        // seconds.
        rect.transform.localScale = Vector3.one * 1;      // ボタンのスケールを代入

        // DOTweenでスケールを拡大
        rect.transform.DOScale(1.1f, 0.1f)
           .SetEase(Ease.OutQuad);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
        // When the 0.05-second shrink completes, the scale is set to exactly one.
        var complete = new TweenCallback(() => { rect.transform.localScale = Vector3.one; });
        // DOTweenでスケールを元に戻す
             rect.transform.DOScale(1f, 0.05f)
                .SetEase(Ease.OutQuad)
                .OnComplete(complete);

        SoundManager.Instance.PlaySE(SoundManager.Instance.SE_btnOff);  //autoboot of SE
    }
}
