/*
 * Spins a loading icon clockwise by one degree per frame and resets its rotation to zero each time
 * it is enabled.
 */
using UnityEngine;

public class RatateLoading : MonoBehaviour
{
    private RectTransform _Rect;

    private void OnEnable()
    {
        if (!_Rect) _Rect = GetComponent<RectTransform>();
        _Rect.eulerAngles = Vector3.zero;
    }

    void Update()
    {
        _Rect.Rotate(Vector3.back);
    }
}
