/*
 * Runs the magic shop UI: tab switching, an item popup, ticket or video payment and the effects of
 * each magic item. SetShopInfo records the chosen item number and payment type in two fields, and
 * PurchaseItem later reads both, so SetShopInfo has to run first. Paying by video hands off to
 * AdManager. Paying by tickets checks the balance, stops the god's farewell animation, removes
 * tickets and applies the item. Warp and time-slip wait for a MessageManager dialogue whose
 * callback runs UseOjiWarp or UseTimeSlip. Big-pockle and double-heart store an end time, and
 * CheckMagicTicketCondition shows a countdown while the ticket button is locked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using HedgehogTeam.EasyTouch;
using DG.Tweening;
using Sirenix.OdinInspector;

public class MagicManager : SingletonMonoBehaviour<MagicManager>
{
    #region 参照値
    /// <summary>
    /// Written by SetShopInfo and read by PurchaseItem to pick the price and effect; it also
    /// indexes itemImageSprites, so that array needs an entry at every item number used (index 5
    /// for ハート２倍).
    /// </summary>
    [ReadOnlyAttribute] public int selectedItemNum;
    /// <summary>
    /// Decides which branch PurchaseItem takes: a video ad, a ticket payment, or nothing for IAP.
    /// </summary>
    [ReadOnlyAttribute] public DataManager.PaymentType selectedPaymentType;

    /// <summary>
    /// Paired by index with listBoxes; ChangeTab loops over listBoxes.Length and reads tabs[i], so
    /// tabs must be at least as long.
    /// </summary>
    public GameObject[] tabs;
    public GameObject[] listBoxes;
    public Color OnColor;
    public Color OffColor;

    public GameObject shopScrollView;

    public TextMeshProUGUI ojiwarpBtnPriceText;

    [Header("【ポップアップ】")]
    public Image popupItemImage;
    public Sprite[] itemImageSprites;
    public TextMeshProUGUI popupTitleText;
    public TextMeshProUGUI popupCaptionText;
    public TextMeshProUGUI popupPurchaseBtnText;
    public GameObject popupPriceBox;
    public TextMeshProUGUI popupPurchaseBtnPriceText;

    [Header("【神ぽっくる】")]
    public Material godMat;

    public Button magicTicketBtn;
    public GameObject magicTicketTimeCover;
    public TextMeshProUGUI magicTicketTimeText;
    #endregion

    //　例　:　タブ1が押されたら
    //　MagicManager.Instance.ChangeTab(1) 　を呼ぶ
    public void ChangeTab(int _num)
    {
        Debug.Log("ChangeTab" + _num);

        // Shows only the list at _num and resets every tab to OffColor, then the selected tab
        // alone is set to OnColor below; an out-of-range _num throws at the indexing after the
        // loop.
        for (int i = 0; i < listBoxes.Length; i++)
        {
            //Listを出す
            listBoxes[i].SetActive(_num == i);
            //色を変える
            tabs[i].GetComponent<Image>().color = OffColor;
        }
        SingletonMonoBehaviour<SystemManager>.Instance.PopBoundAnimationMin(listBoxes[_num], 0.9f);
        tabs[_num].GetComponent<Image>().color = OnColor;
    }

  
    /// <summary>
    ///ショップの押された項目に連動する値を取得・表示
    /// </summary>
    /// <param name="_no"></param>
    public void SetShopInfo(int _no)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_click);

        selectedItemNum = _no;
        // Only the cases overwrite the popup texts, so a number outside 1–5 leaves the popup with
        // whatever the previous selection set.
        string itemTitle = "おじレーダー";

        switch (_no)
        {
            case 1://まほうチケット
                itemTitle = "まほうチケット";
                popupTitleText.text = itemTitle + "をゲットする";
                popupCaptionText.text = "CM視聴でまほうチケットプレゼント";
                popupPriceBox.SetActive(false);
                popupPurchaseBtnText.text = "CMをみる";
                selectedPaymentType = DataManager.PaymentType.Video;
                break;
            case 2://おじワープ
                itemTitle = "おじワープ";
                popupTitleText.text = itemTitle + "をつかう";
                popupCaptionText.text = "おじぽっくるの元にワープします";
                // The same flag is checked again in PurchaseItem to set the price to 0, so the
                // shown price and the charged price stay in step only while both checks match.
                if (PlayerPrefsEx.GetBool("IS_PURCHASED_OJIWARP"))
                {
                    popupPurchaseBtnText.text = "つかい放題";
                    popupPriceBox.SetActive(false);
                    popupPurchaseBtnPriceText.text = "0";

                }
                else
                {
                    popupPurchaseBtnText.text = "チケットを使用";
                    popupPriceBox.SetActive(true);
                    // Shown prices mirror the ticket prices in PurchaseItem: warp 1 (0 once
                    // bought), time slip 3, big pockle 1, double hearts 1.
                    popupPurchaseBtnPriceText.text = "1";
                }
                selectedPaymentType = DataManager.PaymentType.Ticket;

                break;
            case 3://タイムスリップ
                itemTitle = "タイムスリップ";
                popupTitleText.text = itemTitle + "をつかう";
                popupCaptionText.text = "時間を進ませておじぽっくるを出現させます";
                popupPriceBox.SetActive(true);
                popupPurchaseBtnText.text = "チケットを使用";
                popupPurchaseBtnPriceText.text = "3";
                selectedPaymentType = DataManager.PaymentType.Ticket;
                break;
			case 4://でかぽっくる
				itemTitle = "でかぽっくる";
				popupTitleText.text = itemTitle + "をつかう";
				popupCaptionText.text = "15分の間おじぽっくるが大きくなって見つかりやすく！";
				popupPriceBox.SetActive(true);
				popupPurchaseBtnText.text = "チケットを使用";
				popupPurchaseBtnPriceText.text = "1";
				selectedPaymentType = DataManager.PaymentType.Ticket;
				break;
			case 5://ハート２倍
				itemTitle = "ハート２倍";
				popupTitleText.text = itemTitle + "をつかう";
				popupCaptionText.text = "5分の間ハートの量が2倍に";
				popupPriceBox.SetActive(true);
				popupPurchaseBtnText.text = "チケットを使用";
				popupPurchaseBtnPriceText.text = "1";
				selectedPaymentType = DataManager.PaymentType.Ticket;
				break;

		}
        //ここに画像を入れる
        popupItemImage.sprite = itemImageSprites[selectedItemNum];
        SingletonMonoBehaviour<SystemManager>.Instance.PopBoundAnimationMin(popupItemImage.gameObject, 0);
        SingletonMonoBehaviour<GameManager>.Instance.PopUpWindow(SingletonMonoBehaviour<GameManager>.Instance.popupMagicShop);
    }

    /// <summary>
    /// 決定ボタンが押されて、アイテムを購入する
    /// </summary>
    public void PurchaseItem()
    {
        switch (selectedPaymentType)
        {
            case DataManager.PaymentType.Video:
                SingletonSerializedMonoBehaviour<AdManager>.Instance.WatchVideoAd(DataManager.RewardType.Ticket);
                break;
            case DataManager.PaymentType.Ticket:
                // Stays 0 for any item number without a case, so the balance check below then
                // passes for free.
                int price = 0;

                switch (selectedItemNum)
                {
                    case 2://おじワープ
                        if (PlayerPrefsEx.GetBool("IS_PURCHASED_OJIWARP"))
                        {
                            price = 0;
                        }
                        else
                        {
                            price = 1;
                        }
                        break;
                    case 3://タイムスリップ
                        price = 3;
                        break;
                    case 4://でかぽっくる
                    case 5://ハート２倍
                        price = 1;
                        break;
                }


				// Example: with 2 tickets a time slip (price 3) fails this test, so the error
				// popup shows and nothing is charged or closed.
				if (SingletonMonoBehaviour<GameManager>.Instance.ticket >= price)
				{
					// Before any magic runs, the god's farewell tween is killed and its jump-sound
					// coroutine stopped, and both references are nulled so later null checks treat
					// them as stopped.
					if (SingletonSerializedMonoBehaviour<PockleManager>.Instance.godByeByeSequence != null)
					{
						SingletonSerializedMonoBehaviour<PockleManager>.Instance.godByeByeSequence.Kill();
						SingletonSerializedMonoBehaviour<PockleManager>.Instance.godByeByeSequence = null;
					}
					//コインの足音を止める
					if (SingletonSerializedMonoBehaviour<PockleManager>.Instance.godByeByeJumpSoundCoroutine != null)
					{
						StopCoroutine(SingletonSerializedMonoBehaviour<PockleManager>.Instance.godByeByeJumpSoundCoroutine);
						SingletonSerializedMonoBehaviour<PockleManager>.Instance.godByeByeJumpSoundCoroutine = null;
					}
					switch (selectedItemNum)
                    {
                        case 2://おじワープ

                            // Warp needs at least one pockle to move to; it returns before
                            // charging tickets and before the shared closing steps below.
                            if (SingletonSerializedMonoBehaviour<PockleManager>.Instance.pockleList.Count == 0)
                            {
                                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_error);
                                SingletonMonoBehaviour<GameManager>.Instance.PopUpText("エラー", "おじぽっくるが\n出現していません");
                                SingletonMonoBehaviour<GameManager>.Instance.popupMagicShop.SetActive(false);
                                return;
                            }

                            if (PlayerPrefsEx.GetBool("IS_PURCHASED_OJIWARP"))
                            {
                                Debug.Log("無料使用");
                            }
                            else
                            {
                                // Tickets are taken only when the warp has not been bought.
                                SingletonMonoBehaviour<GameManager>.Instance.RemoveTicket(price);
                            }
                            // Warp and time slip prepare the scene (daytime weather, god camera
                            // mode, god position) and then show a dialogue. The effect itself runs
                            // only when the player taps past that message, through the callback
                            // stored by DisplayMessageDirect.
                            SingletonMonoBehaviour<WeatherManager>.Instance.ChangeWeaterBasedOnTime(true, SingletonMonoBehaviour<WeatherManager>.Instance.time); //天気を昼にする
							SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Camera);
                            SingletonMonoBehaviour<TutorialManager>.Instance.GodMove(new Vector3(-0.5f, -0.2f, 0.7f));
                            SingletonMonoBehaviour<MessageManager>.Instance.DisplayMessageDirect("よし、おじワープじゃな\nまかせるのじゃ！", UseOjiWarp);
                            break;
                        case 3://タイムスリップ
                            SingletonMonoBehaviour<GameManager>.Instance.RemoveTicket(price);
                            SingletonMonoBehaviour<WeatherManager>.Instance.ChangeWeaterBasedOnTime(true, SingletonMonoBehaviour<WeatherManager>.Instance.time); //天気を昼にする
							SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Camera);
                            SingletonMonoBehaviour<TutorialManager>.Instance.GodMove(new Vector3(-0.5f, -0.2f, 0.7f));
                            SingletonMonoBehaviour<MessageManager>.Instance.DisplayMessageDirect("よし、タイプスリップじゃな\nまかせるのじゃ！", UseTimeSlip);
                            break;
						case 4://でかぽっくる
							// Big pockle and double hearts take effect at once, with no dialogue.
							SingletonMonoBehaviour<GameManager>.Instance.RemoveTicket(price);
							MagicBigPockle();
							break;
                        case 5://ハート２倍
							SingletonMonoBehaviour<GameManager>.Instance.RemoveTicket(price);
							MagicDoubleCoin();
							break;


                    }
                    // Shared steps for every successful ticket item: coin sound, menu and popups
                    // closed, the magic-use challenge counted, and the UI canvas hidden.
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_coin);
                    SingletonMonoBehaviour<GameManager>.Instance.OpenMenu(false);
                    SingletonMonoBehaviour<GameManager>.Instance.CloseAllPopUp();
                    SingletonMonoBehaviour<ChallengeManager>.Instance.AddAndCheckChallengeValue(ChallengeNumber.UseMagic);//まほうつかいチャレンジ
                    SingletonMonoBehaviour<GameManager>.Instance.canvasUI.SetActive(false);

				}
                else
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_error);
                    SingletonMonoBehaviour<GameManager>.Instance.PopUpText("エラー", "チケットが\nたりません");
                   
                }
                break;
            // No action for this payment type.
            case DataManager.PaymentType.IAP:
                break;
        }
    }
    #region 魔法バージョン
    /// <summary>
    /// でかぽっくる
    /// </summary>
    [Button("MagicBigPockle")]
    void MagicBigPockle()
    {
        foreach (var pockle in SingletonSerializedMonoBehaviour<PockleManager>.Instance.pockleList)
        {
            // Every pockle in the list now is scaled to 0.2 × 3 = 0.6 on each axis.
            pockle.transform.localScale = Vector3.one * 0.2f * 3;
        }

        // 900 is added to currentTime in the same seconds unit CheckMagicTicketCondition turns
        // into a TimeSpan, which gives the 15 minutes the caption states.
        var endTime = SingletonMonoBehaviour<GameManager>.Instance.currentTime + 900L;
        // The end time is saved through PlayerPrefsEx and also copied into DataManager's field.
        PlayerPrefsEx.SetLong(DataManager.TIME_END_BIG_POCKLE, endTime);

        SingletonMonoBehaviour<DataManager>.Instance.timeEndBigPockle = endTime;
    }

	/// <summary>
	/// 2倍チケット
	/// </summary>
	[Button("MagicDoubleCoin")]
	void MagicDoubleCoin()
	{
		// 300 seconds, matching the 5-minute caption; it is stored the same two ways as the
		// big-pockle end time.
		var endTime = SingletonMonoBehaviour<GameManager>.Instance.currentTime + 300L;
		PlayerPrefsEx.SetLong(DataManager.TIME_END_DOUBLE_COIN, endTime);

		SingletonMonoBehaviour<DataManager>.Instance.timeEndDoubleCoin = endTime;
	}


	#endregion
	public void CheckMagicTicketCondition()
	{
		//まほうチケットのロック状態かどうかを確認
		bool isLocked = SingletonMonoBehaviour<DataManager>.Instance.timeEndTicketLock >= SingletonMonoBehaviour<GameManager>.Instance.currentTime;

        // Nothing is updated while the magic canvas is hidden.
        if (SingletonMonoBehaviour<GameManager>.Instance.canvasMagic.activeSelf)
        {
            if (isLocked)
            {
                var closeTime = SingletonMonoBehaviour<DataManager>.Instance.timeEndTicketLock - SingletonMonoBehaviour<GameManager>.Instance.currentTime;
                // The + 1 rounds the display up. A remaining 59 gives 60 s, shown as "01:00", and
                // a remaining 0 shows "00:01". Hours are not shown, so 3700 remaining reads
                // "01:41".
                System.TimeSpan timeSpan = new System.TimeSpan(0, 0, (int)closeTime + 1);
                SingletonMonoBehaviour<MagicManager>.Instance.magicTicketTimeCover.SetActive(true);
                SingletonMonoBehaviour<MagicManager>.Instance.magicTicketTimeText.text = string.Format("{0:D2}:{1:D2}",
                                                                                                 timeSpan.Minutes, timeSpan.Seconds);
                SingletonMonoBehaviour<MagicManager>.Instance.magicTicketBtn.interactable = false;
            }
            else
            {
                SingletonMonoBehaviour<MagicManager>.Instance.magicTicketTimeCover.SetActive(false);
                SingletonMonoBehaviour<MagicManager>.Instance.magicTicketBtn.interactable = true;
            }
        }	
	}

	public IEnumerator ShineGod()
    {

        float timer = 0;
        Color rimColor = Color.yellow;

		// Over 2.5 seconds the rim hue sweeps from 0 to 360 in proportion to elapsed time (at 1.25
		// s the hue is 180). The rim then gets a fixed brown and width 3.5, not the 2.5 set here.
		godMat.SetFloat("_RimWidth", 2.5f);
		while (timer<=2.5)
        {
            timer += Time.deltaTime;
             rimColor =  ColorHSV.FromHsv((int)(timer / 2.5f * 360), 150, 255);
            godMat.SetColor("_RimColor", rimColor);
            yield return null;
        }

         ColorUtility.TryParseHtmlString("#4F331A", out rimColor);
        godMat.SetColor("_RimColor", rimColor);

        godMat.SetFloat("_RimWidth", 3.5f);

    }


    //オジワープを使用
    public void UseOjiWarp()
    {
        // Order of the warp effect: hide UI, show the wand particle, flash the god, play the magic
        // action, stop BGM, start the magic sound after 0.4 s, then put the god in the box and
        // move the pockle.
        SingletonMonoBehaviour<GameManager>.Instance.canvasUI.SetActive(false);
        SingletonSerializedMonoBehaviour<PockleManager>.Instance.god.GetComponent<GodScript>().wandParticle.SetActive(true);
        StartCoroutine(ShineGod());
        SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodAction(GodActionName.Magic);

        SingletonMonoBehaviour<SoundManager>.Instance.StopBGM();
        StartCoroutine(SingletonMonoBehaviour<SoundManager>.Instance.DelayPlayStoppableSE(SingletonMonoBehaviour<SoundManager>.Instance.SE_magic, true, 0.4f));

        SingletonMonoBehaviour<TutorialManager>.Instance.GodInsertPockleBox();
        SingletonMonoBehaviour<MoveManager>.Instance.WarpPocklePos();

    }

    //タイムスリップを使用
    public void UseTimeSlip()
    {
        SingletonMonoBehaviour<GameManager>.Instance.canvasUI.SetActive(false);
        SingletonSerializedMonoBehaviour<PockleManager>.Instance.god.GetComponent<GodScript>().wandParticle.SetActive(true);
        StartCoroutine(ShineGod());
        SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodAction(GodActionName.Magic);

        SingletonMonoBehaviour<SoundManager>.Instance.StopBGM();
        StartCoroutine(SingletonMonoBehaviour<SoundManager>.Instance.DelayPlayStoppableSE(SingletonMonoBehaviour<SoundManager>.Instance.SE_magic, true, 0.4f));
        SingletonMonoBehaviour<TutorialManager>.Instance.GodInsertPockleBox();
        // The second step runs 2.5 seconds later, the length of the ShineGod sweep; nameof keeps
        // the Invoke name string in step with the method name.
        Invoke(nameof(InvokeUseTimeSlip), 2.5f);
    }

    //タイムスリップステップ続き
    public void InvokeUseTimeSlip()
    {
        // The wand particle turned on in UseTimeSlip is turned off here, before WeatherManager
        // skips time.
        SingletonSerializedMonoBehaviour<PockleManager>.Instance.god.GetComponent<GodScript>().wandParticle.SetActive(false);

        SingletonMonoBehaviour<WeatherManager>.Instance.SkipTime();
    }
}
