/*
 * Backs one button in the decoration book: it keeps the entry's lock state and labels, and a tap
 * opens that entry's shop info or plays an error sound.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using DG.Tweening;

/// <summary>
/// 装飾ブック用ボタンのスクリプト
/// </summary>
public class DecoBtnInfo : MonoBehaviour
{
    /// <summary>解除済み</summary>
    [ReadOnly]
    public bool isUnlocked;
    /// <summary>管理番号</summary>
    [ReadOnly]
    public int objNum;
    /// <summary>解除に必要なレベル</summary>
    [ReadOnly]
    public int requireLevel;
    /// <summary>名前</summary>
    [ReadOnly]
    public string myName;

    public Image objImage;
    public Image priceHeartImage;
    public GameObject lockCover;
    public GameObject lockImage;
    public GameObject newImage;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI priceText;
    public TextMeshProUGUI valueText;
    public TextMeshProUGUI timeText;

    public void ThisButtonEvent()
    {
        // Debug mode skips the lock, so any entry can be opened; a locked entry in normal play
        // only plays the error sound.
        if (isUnlocked || DebugManager.Instance.isDebug) {
            DecorationManager.Instance.SetShopInfo(objNum);
        } else
        {
            SoundManager.Instance.PlaySE(SoundManager.Instance.SE_error);
        }
    }
}
