/*
 * Runs once, on Awake. It clamps this RectTransform's horizontal anchors into the screen's safe
 * area, converted to anchor space, and stretches the rect to full height.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// SafeArea外を触っても反応しないように、SafeAreaに沿って左右のRectTransformを再計算する。
/// </summary>
 public class SafeAreaBounds : MonoBehaviour
 {
     RectTransform target;

     void Awake()
     {
         target = GetComponent<RectTransform>();
         ApplySafeArea();
     }

     void ApplySafeArea()
     {
         Rect safeArea = Screen.safeArea;
         Vector2 anchorMin = safeArea.position;
         Vector2 anchorMax = safeArea.position + safeArea.size;

         // Pixels become 0 to 1 anchors; for example, a safe area starting at x = 132 on a
         // 2436-wide screen gives 132 / 2436 ≈ 0.054.
         anchorMin.x /= Screen.width;
         anchorMin.y /= Screen.height;

         anchorMax.x /= Screen.width;
         anchorMax.y /= Screen.height;

         // Only x is clamped. The y anchors are forced to 0 and 1, so the vertical safe area is
         // ignored.
         target.anchorMin = new Vector2(Mathf.Clamp(target.anchorMin.x, anchorMin.x, anchorMax.x), 0);
         target.anchorMax = new Vector2(Mathf.Clamp(target.anchorMax.x, anchorMin.x, anchorMax.x), 1);
     }
 }
