/*
 * A collectible reward icon: a heart, a gold heart or a ticket. It moves in to pos and then bobs
 * without end. Once it is pressed, swiped over or timed out, it credits the reward through
 * GameManager, flies to the matching goal and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;


public class HeartScript : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
{
    /// <summary>
    /// isSwiped lets DeleteSelf credit the reward only once, even if pointer down, pointer enter
    /// and the delayed coroutine all call it.
    /// </summary>
    public bool isSwiped;
    [SerializeField]
    private RewardType rewardType;
    public enum RewardType
    {
        Heart,
        GoldHeart,
        Ticket,
    }
    public Vector2 pos;
	void Start () {
        // The image becomes a raycast target only after 0.5 seconds, the length of the entry move.
        Invoke(nameof(AllowTouch), 0.5f);

        RectTransform rect = GetComponent<RectTransform>();    // 座標を取得

        Sequence seq = DOTween.Sequence();
        seq.Append(rect.DOLocalMove(pos, 0.5f).SetEase(Ease.OutQuad));
        seq.Join(rect.DOShakeScale(1.5f, 1, 20, 90, true));
        // Anchored positionのyの位置を変化　↓
        rect.DOAnchorPosY(20, 1f)
            .SetEase(Ease.InOutQuad)        // アニメーション
            .SetLoops(-1, LoopType.Yoyo)   // ループ
            .SetRelative()                  // 相対値に変更
            .SetDelay(Random.Range(0f, 1f));// ディレイ
    }
    private void AllowTouch()
    {
        GetComponent<Image>().raycastTarget = true;
    }

    public void DeleteSelf()
    {
        if(!isSwiped)
        {
            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
            isSwiped = true; 
            RectTransform rect = GetComponent<RectTransform>();    // 座標を取得
            // The endless bobbing from Start is stopped so it does not pull against the flight.
            rect.DOKill();
            Sequence seq = DOTween.Sequence();
            SoundManager.Instance.PlaySE(SoundManager.Instance.SE_touch);
            Vector3 goal = Vector3.zero;
            switch(rewardType)
            {
                case RewardType.Heart:
                    GameManager.Instance.AddHeart();
                    goal = TouchManager.Instance.heartGoal.transform.localPosition;
                    break;
                case RewardType.GoldHeart:
                    GameManager.Instance.AddGoldHeart();
                    goal = TouchManager.Instance.goldHeartGoal.transform.localPosition;
                    break;
                case RewardType.Ticket:
                    GameManager.Instance.AddTicket();
                    goal = TouchManager.Instance.ticketGoal.transform.localPosition;
                    break;
            }
            // The icon heads for a point 20 left of and 20 above the goal's local position over
            // one second. After half a second it shrinks to zero over 0.5 seconds, so it vanishes
            // as the one-second Destroy fires.
            seq.Append(rect.DOAnchorPos(new Vector3(goal.x - 20, goal.y + 20), 1f).SetEase(Ease.InOutQuad));
            seq.Join(rect.DOShakeScale(1.5f, 1, 20, 90, true));
            seq.Join(rect.DOScale(0f, 0.5f).SetDelay(0.5f).SetEase(Ease.InOutQuad));
            Destroy(this.gameObject,1f);
        }
    }
    /// <summary>
    /// Collects the icon automatically after _time seconds; if the icon was already touched,
    /// isSwiped turns this into a no-op.
    /// </summary>
    public IEnumerator DeleteSelfCoroutine(float _time)
    {
        yield return new WaitForSeconds(_time);
        DeleteSelf();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press sets the shared canSwipeHeart flag, after which dragging over other icons
        // collects them through OnPointerEnter.
        TouchManager.Instance.canSwipeHeart = true;
        DeleteSelf();
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (TouchManager.Instance.canSwipeHeart)
        {
            DeleteSelf();
        }
    }
}
