/*
 * Endlessly pulses the object's scale to 2 and back over 3 seconds, restarting the tween on enable
 * and pausing it on disable.
 */
using UnityEngine;
using DG.Tweening;

public class BalloonSize : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        transform.DOScale(2f, 3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
    }

    void OnEnable()
    {
        transform.DORestart(true);
    }

    void OnDisable()
    {
        transform.DOPause();
    }
}
