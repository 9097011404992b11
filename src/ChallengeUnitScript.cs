/*
 * Holds one challenge row's progress, reward data and UI references, and passes a tap on its claim
 * button to ChallengeManager with the row's number.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChallengeUnitScript : MonoBehaviour
{
    /// <summary>戦略の番号</summary>
    [ReadOnly]
    public int num;
    /// <summary>現在の進行率</summary>
    [ReadOnly]
    public float rate;
    /// <summary>目標の値</summary>
    [ReadOnly]
    public int goalValue;
    /// <summary>完了してます</summary>
    [ReadOnly]
    public bool isCompleted;
    /// <summary>受取済み</summary>
    [ReadOnly]
    public bool isRewarded;
    /// <summary>戦略の種類</summary>
    [ReadOnly]
    public DataManager.RewardType challengeRewardType;
    /// <summary>戦略の値</summary>
    [ReadOnly]
    public int challengeRewardValue;

    //下段
    public TextMeshProUGUI themeText;
    public TextMeshProUGUI rateText;
    public TextMeshProUGUI rewardValueText;

    public TextMeshProUGUI buttonText;

    public GameObject progressBar;
    public GameObject getButton;

    public Image itemImage;

    /// <summary>
    /// ボタンイベント
    /// </summary>
    public void GetRewardMyReward()
    {
        // Both flags are checked, so a tap on a row that is unfinished or already claimed does
        // nothing; isRewarded is not changed here, so whatever fills this row must update it after
        // a claim.
        if ((isCompleted) && (!isRewarded))
        {
            ChallengeManager.Instance.GetReward(num);
        }
    }
}
