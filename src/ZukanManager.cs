/*
 * Builds a collection book. Start fills a scrolling list with one box per entry from index 1, and
 * each box holds a model that stays frozen and unnamed until its entry is found. The detail page
 * reuses one detailPockle, and UpdateDetailContents rebuilds it for a number; the arrows, rank-up
 * and ticket release each change state and then call it again. Rank may rise to found count
 * divided by GameManager.rankup_interval, capped at rankup_limit, and the same test drives the
 * rank-up button and the badges.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Analytics;

public class ZukanManager : SingletonMonoBehaviour<ZukanManager> {

	[Header( "プレファブ" )]
	public GameObject zukanUnitPrefab;

    [Header("ゲームオブジェクト")]
    public GameObject contentBox;
    public GameObject listScrollView;

    [Header("詳細ページ")]
	public GameObject detailPockle;
	public GameObject detailNextBtn;
	public GameObject detailPreviousBtn;
    public GameObject btnRankUp;
    public Image backGround;
    public TextMeshProUGUI endReleaseConditionLockText;
    public GameObject btnShowReleaseConditionPopup;
   public Button btnReleaseConditionByVideo;
   public GameObject conditionImageBox;
   public TextMeshProUGUI detailConditionText;
	public Image[] conditionImages;
	public TextMeshProUGUI[] conditionNameTexts;

	[Header( "テキスト" )]
	public TextMeshProUGUI detailNumText;
	public TextMeshProUGUI detailNameText;
	public TextMeshProUGUI detailCaptionText;
	public TextMeshProUGUI detailHeartValueText;
	public TextMeshProUGUI detailFindValueText;
	
	[Header( "パーティクルプレファブ" )]
	public GameObject Particle_smokes;

    [Header("マテリアル")]
    public Material blackMat;

    // 内部
    [ReadOnly] public List<GameObject> boxList;
    /// <summary>
    /// Index into the pockleData arrays for the entry on the detail page. The arrow buttons keep it
    /// between 1 and nameEn.Length-1, and RankUp ignores 0 or less.
    /// </summary>
    [ReadOnly] public int detailPockleNum;

	private void Start() {

        listScrollView.SetActive(true);

		CreateZukanList();
		
	}

	/// <summary>
	/// Index 0 of the name table is the black entry and is skipped, so nameNum is both the last
	/// index and the box count: 5 names give boxes 1 to 4.
	/// </summary>
	public void CreateZukanList(){

		// 辞書に登録されているぽっくるをズラっと並べる
		int nameNum = MessageManager.Instance.pockleData.nameEn.Length - 1;

        // Filler for index 0, so boxList[i] is the box for entry i, as RankUp and
        // CheckExistRankUpPockle expect.
        boxList.Add(null);
		for( int i = 1; i <= nameNum; i++ ){

			GameObject zukanUnit = Instantiate( zukanUnitPrefab, contentBox.transform );
            boxList.Add(zukanUnit);

            zukanUnit.name = "Box" + i;

            // ボックスの設定
            BoxScript boxScript = zukanUnit.GetComponent<BoxScript>();
            boxScript.pockleNum = i;

            CreateListPockle(i, zukanUnit);

            // 名前を表示する
            string name = PockleManager.Instance.dictFoundCount.GetValueEx(MessageManager.Instance.pockleData.nameEn[i], 0) >= 1 ? MessageManager.Instance.pockleData.nameJa[i] : "？？？";
            boxScript.nameText.text = name;

        }

        // The width is ceil(nameNum/2) times 280, plus floor(nameNum/2) times 10, plus fixed parts
        // of 3560. With nameNum 21 that gives 1780+3080+100+280+1500 = 6740.
        float _width = 1780 + ((nameNum / 2 + nameNum % 2) * 280) + (nameNum / 2) * 10 + 280 + 1500;
        backGround.GetComponent<RectTransform>().sizeDelta = new Vector2(_width, 904);

        // The badge check indexes boxList, so it runs only after every box exists.
        ZukanManager.Instance.CheckExistRankUpPockle();

    }

    /// <summary>
    /// Puts a model into a list box and stores it on the BoxScript. An entry that has not been
    /// found gets Animator speed 0, so its model stands still.
    /// </summary>
    public void CreateListPockle(int _num, GameObject _parentBox)
    {
        GameObject _pockle = CreateZukanPockle(_num, _parentBox.transform);
        BoxScript boxScript = _parentBox.GetComponent<BoxScript>();
        boxScript.pockle = _pockle;

        if (PockleManager.Instance.dictFoundCount.GetValueEx(MessageManager.Instance.pockleData.nameEn[_num], 0) == 0)
        {
            _pockle.GetComponent<Animator>().speed = 0;
        }

        _pockle.name = "POCKLE" + _num;
        _pockle.transform.localScale = Vector3.one * 80;
        _pockle.transform.localPosition = new Vector3(0, -90, -100);
    }

	// =========================================================
	// ぽっくるを生成する。黒いの部分は一部共通部分なのでDataManager.PockleNoで判別する。
	public GameObject CreateZukanPockle( int _no, Transform _parentTransform ){

		// Number 0 keeps the name Black instead of reading nameEn[0]. The name becomes the object
		// name and is passed to SelectTexture to pick the look.
		string name = "Black";
		if( _no != 0 ){
			name = MessageManager.Instance.pockleData.nameEn[_no];
		}

		GameObject instance = Instantiate( PockleManager.Instance.zukanPocklePrefab, _parentTransform );
		instance.name = name;
		instance.GetComponent<ZukanPockleScript>().pockleNo = _no;
		instance.GetComponent<ZukanPockleScript>().SelectTexture( instance, name );
		return instance;

    }

	// =========================================================
	// 詳細ページのコンテンツ情報を更新する
	public void UpdateDetailContents( int _num ){

        // モデルを削除する
        ZukanPockleScript zukanPockleScript = detailPockle.GetComponent<ZukanPockleScript>();
        // The one detail model serves every entry, so each part model left from the last entry is
        // destroyed and its reference cleared before SelectTexture runs for the new one. The null
        // checks skip parts the last entry did not have.
        if(zukanPockleScript.bodyModel!= null)
        {
            Destroy(zukanPockleScript.bodyModel);
            zukanPockleScript.bodyModel = null;
        }
        if (zukanPockleScript.headModel != null)
        {
            Destroy(zukanPockleScript.headModel);
            zukanPockleScript.headModel = null;
        }

        if (zukanPockleScript.handModel != null)
        {
            Destroy(zukanPockleScript.handModel);
            zukanPockleScript.handModel = null;
        }

        if (zukanPockleScript.wingModel != null)
        {
            Destroy(zukanPockleScript.wingModel);
            zukanPockleScript.wingModel = null;
        }

        zukanPockleScript.pockleNo = _num;

        // ボタン
        UpdateDetailRank(_num);

        // 条件を満たしているかどうか
        bool isRequire = false;

        // テクスチャの変更
        string name = MessageManager.Instance.pockleData.nameEn[_num];
        detailPockle.GetComponent<ZukanPockleScript>().SelectTexture( detailPockle, name );
		// Faces front at 180 degrees, the angle DragRotatePockle eases back to.
		detailPockle.transform.localEulerAngles = new Vector3( 0, 180, 0 );

        // 見つけた情報を辞書から取得
        if( PockleManager.Instance.dictFoundCount.GetValueEx(name, 0 ) >= 1 )
        {

            // Found at least once: the model animates and the real texts are shown. Being found
            // also counts as meeting the condition, so the condition icons appear.
            detailPockle.GetComponent<Animator>().speed = 1;

            string nameJa = MessageManager.Instance.pockleData.nameJa[_num];

            // 称号を検索・取得
            string caption = MessageManager.Instance.pockleData.captionJa[_num];

            // ぽっくるの名前
            if( PockleManager.Instance.dictPockleRank.ContainsKey( name ) )
            {
                // A stored rank, even 0, is shown as a ＋ suffix, so rank 3 reads as the name
                // followed by ＋3. At rankup_limit or more, a small (MAX) is added.
                detailNameText.text = nameJa + "＋" + PockleManager.Instance.dictPockleRank[name];

                if (PockleManager.Instance.dictPockleRank[name] >= GameManager.rankup_limit) // 10が最大値
                {
                    detailNameText.text += "<size=36>(MAX)</size>";
                }
            }
            else
            {
                detailNameText.text = nameJa;
            }
            

            // タイトルに改行が含まれる場合の置き換え
            caption = MessageManager.Instance.ConvertLineFeedText( caption );
			detailCaptionText.text = caption;

            // いいね
            UpdateDetailHeart(_num);

            // 見つけた回数
            detailFindValueText.text = PockleManager.Instance.dictFoundCount[name] + " 人";

            // 見つけた
            isRequire = true;

			// 登場演出
			detailPockle.transform.localPosition = new Vector3( -370, -340, -250 );
			// With From(), the tween runs from y = -200 to the -340 just set, so the model drops
			// 140 units and bounces into place.
			detailPockle.transform.DOLocalMoveY( -200, 1.0f ).SetEase( Ease.OutBounce ).From();

		}
		else
		{
            // Not found: frozen model and filler texts. The condition icons still show if
            // dictReleaseCondition has this name, which ReleaseConditionByTicket adds.
            detailPockle.GetComponent<Animator>().speed = 0;

            detailNameText.text = "？？？ぽっくる";
			detailCaptionText.text = "まだ見つかってないよ";
			detailHeartValueText.text = "? ? ?";
			detailFindValueText.text = "0 回";

            // 出現条件が解放されているかどうか
            if (PockleManager.Instance.dictReleaseCondition.ContainsKey(name))
            {
                isRequire = true;
            }
        }

        // 出現条件が満たされているかどうか
        if (isRequire)
		{
			// 出現条件の解放
			string[] requireObj = MessageManager.Instance.pockleData.requireObj[_num].Split( '/' );

			// 出現条件の装飾画像を全部非表示にする
			for( int i = 0; i <conditionImages.Length; i++ ){
				conditionImages[i].gameObject.SetActive( false );
			}
			
			// requireObj holds slash-separated name:count pairs, so "x:2/y:4" gives two rows. Row
			// i uses conditionImages[i] and conditionNameTexts[i], so there must be no more pairs
			// than images.
			for( int i = 0; i < requireObj.Length; i++ ){

				string[] conditionStr = requireObj[i].Split( ':' );
                string strLower = conditionStr[0].ToLower();

				// 装飾物の名前を検索
				string decoName = "不明な装飾物";
				// Starts at 1 and compares lower-cased names. The unknown-decoration text stays
				// when nothing matches.
				for( int j = 1 ; j < MessageManager.Instance.decorationData.nameEn.Length ; j++ ){
					if( strLower.Equals( MessageManager.Instance.decorationData.nameEn[j].ToLower() ) ){
						decoName = MessageManager.Instance.decorationData.nameJa[j];
						break;
					}
				}

				// 数字
				int sufficientValue = int.Parse( conditionStr[1] );

				// 画像を読み込んで表示
				conditionImages[i].sprite = Resources.Load<Sprite>("Image/Decoration/" + strLower);
				conditionImages[i].gameObject.SetActive( true );
	
				// These four kinds accept any variant, so the label reads どれでもx plus the count;
				// others show only x and the count.
				if( strLower == "balloon" || strLower == "trashbox" || strLower == "vending" || strLower == "tent" ){ // 同じ種類の装飾が4つになればOK
					conditionNameTexts[i].text = "どれでもx" + sufficientValue;
				} else {
					conditionNameTexts[i].text = "x" + sufficientValue;
				}
				
			}

        }
        else
        {
            // Locked: the button that opens the release popup bounces, and the toggles below hide
            // the condition icons.
            SystemManager.Instance.PopBoundAnimationMin(btnShowReleaseConditionPopup, 0.8f);
        }

        // These three toggles show either the condition icons or the locked prompt, never both.
        btnShowReleaseConditionPopup.SetActive(!isRequire);
        detailConditionText.gameObject.SetActive(!isRequire);
        conditionImageBox.SetActive(isRequire);

        // 数字
        detailNumText.text = "No." + _num.ToString( "00" );

        // 矢印ボタン
        ShowArrowBtn();

    }

    /// <summary>
    /// Next is usable below the last index and Previous above 1. With 22 names, Next turns off at
    /// 21, and Previous turns off at 1.
    /// </summary>
    private void ShowArrowBtn(){
		detailNextBtn.GetComponent<Button>().interactable = ( detailPockleNum < MessageManager.Instance.pockleData.nameEn.Length - 1 );
		detailPreviousBtn.GetComponent<Button>().interactable = ( detailPockleNum > 1 );
	}
    
	/// <summary>
	/// Moves one entry and refreshes. It relies on the arrow buttons' interactable state to stay in
	/// range.
	/// </summary>
	public void ChangeNextPockle( bool _next ){
        if(_next)detailPockleNum++;
        else detailPockleNum--;
		UpdateDetailContents( detailPockleNum );
    }

    // -----------------------------------------------------
    public void RankUp()
    {
        if (detailPockleNum <= 0) return;
        SoundManager.Instance.PlaySE(SoundManager.Instance.SE_fanfare);

        string targetPockle = MessageManager.Instance.pockleData.nameEn[detailPockleNum];
        int beforeRank = 0;

        // A missing rank is created as 0 so the += below has a key to add to.
        if (!PockleManager.Instance.dictPockleRank.ContainsKey(targetPockle))
        {
            PockleManager.Instance.dictPockleRank[targetPockle] = 0;
        }
        else
        {
            // gap is floor(found / rankup_interval) minus the current rank, so one press can raise
            // the rank by more than one. With interval 5, found 17 and rank 1, the gap is 3-1 = 2
            // and the rank becomes 3, then it is clamped to 0..rankup_limit.
            beforeRank = PockleManager.Instance.dictPockleRank[targetPockle];
        }

        // そのぽっくるの見つけた回数から計算した最大ランクと実際のランクとの差分を求める
        int gap = PockleManager.Instance.dictFoundCount[targetPockle] / GameManager.rankup_interval - beforeRank;

        // 差分を加える
        PockleManager.Instance.dictPockleRank[targetPockle] += gap;

        // 最大値を10にする
        PockleManager.Instance.dictPockleRank[targetPockle] = Mathf.Clamp(PockleManager.Instance.dictPockleRank[targetPockle], 0, GameManager.rankup_limit);

        // Saved before the page refresh, which reads the rank back from the dictionary.
        PlayerPrefsEx.SetDictionary(DataManager.DICT_POCKLE_RANK, PockleManager.Instance.dictPockleRank);

        UpdateDetailContents(detailPockleNum);

        // Only this entry's list badge is cleared. The tab and menu badges that
        // CheckExistRankUpPockle set stay as they are.
        boxList[detailPockleNum].GetComponent<BoxScript>().budge.SetActive(false);
    }

    /// <summary>
    /// Shows the rank-up button with a bounce when floor(found / rankup_interval) is above the
    /// stored rank and the rank is below rankup_limit. With interval 5, found 9 and rank 1, the
    /// test is 1 &gt; 1, so the button is hidden.
    /// </summary>
    public void UpdateDetailRank(int _pockleNum)
    {
        int rank = 0;
        string name = MessageManager.Instance.pockleData.nameEn[_pockleNum];

        if (PockleManager.Instance.dictPockleRank.ContainsKey(name))
        {
            rank = PockleManager.Instance.dictPockleRank[name];
        }

        if (PockleManager.Instance.dictFoundCount.GetValueEx(name, 0) / GameManager.rankup_interval > rank && rank < GameManager.rankup_limit)
        {
            btnRankUp.SetActive(true);
            SystemManager.Instance.PopBoundAnimationMin(btnRankUp, 0.8f);
        } else
        {
            btnRankUp.SetActive(false);
        }
    }

    /// <summary>
    /// The base is the heart table value times 10, and rank adds 10 per level as a separate part:
    /// heart 3 at rank 2 shows "30 + 20". A heart value that is not a number makes int.Parse throw.
    /// </summary>
    public void UpdateDetailHeart(int _pockleNum)
    {
        int rank = 0;
        string name = MessageManager.Instance.pockleData.nameEn[_pockleNum];

        if (PockleManager.Instance.dictPockleRank.ContainsKey(name))
        {
            rank = PockleManager.Instance.dictPockleRank[name];
        }

        if (rank == 0)
        {
            detailHeartValueText.text = (int.Parse(MessageManager.Instance.pockleData.heart[_pockleNum]) * 10).ToString();
        }
        else
        {
            detailHeartValueText.text = (int.Parse(MessageManager.Instance.pockleData.heart[_pockleNum]) * 10).ToString() + " + " + (rank * 10).ToString();
        }
    }

    /// <summary>
    /// Sets each list badge with the same test as UpdateDetailRank. Any eligible entry also turns
    /// on the collection tab badge and the menu button badge, but this method never turns those two
    /// off.
    /// </summary>
    public void CheckExistRankUpPockle()
    {
        for (int i = 1; i < MessageManager.Instance.pockleData.nameEn.Length; i++) // 黒ぽっくるを除く、全ぽっくる種類について
        {
            int rank = 0;
            string name = MessageManager.Instance.pockleData.nameEn[i];

            if (PockleManager.Instance.dictPockleRank.ContainsKey(name))
            {
                rank = PockleManager.Instance.dictPockleRank[name];
            }

            if (PockleManager.Instance.dictFoundCount.GetValueEx(name, 0) / GameManager.rankup_interval > rank && rank < GameManager.rankup_limit)
            {
                boxList[i].GetComponent<BoxScript>().budge.SetActive(true);
                GameManager.Instance.zukanTabBudge.SetActive(true);
                Debug.Log("メニュータブ通知");
                GameManager.Instance.menuButtonBudge.SetActive(true);
            }
            else
            {
                boxList[i].GetComponent<BoxScript>().budge.SetActive(false);
            }
        }
    }

    #region ticket

    public void OpenReleasePockleConditionPopUp()
    {
        // The popup opens first, because CheckReleaseCondition only updates the texts while it is
        // active.
        GameManager.Instance.PopUpWindow(GameManager.Instance.popupReleasePockleCondition);
        CheckReleaseCondition();
    }

    public void CheckReleaseCondition()
    {
        // Locked while the end time is at or after the current time. The values are counted in
        // seconds, as the TimeSpan below reads them.
        bool isLocked = DataManager.Instance.timeEndReleaseConditionLock >= GameManager.Instance.currentTime;

        if (GameManager.Instance.popupReleasePockleCondition.activeSelf) // ポップ開いてる
        {
            if (isLocked) // ロック中
            {
                long remainTime = DataManager.Instance.timeEndReleaseConditionLock - GameManager.Instance.currentTime;
                // The +1 rounds up, so the last second shows 00:01 and not 00:00. Minutes drops
                // whole hours, so 3700 seconds left shows 01:41.
                var timeSpan = new TimeSpan(0, 0, (int)remainTime + 1);
                SingletonMonoBehaviour<ZukanManager>.Instance.endReleaseConditionLockText.text = string.Format("{0:D2}:{1:D2}",
                timeSpan.Minutes,
                timeSpan.Seconds);
                SingletonMonoBehaviour<ZukanManager>.Instance.btnReleaseConditionByVideo.interactable = false;
            }
            else // 解放可能
            {
                SingletonMonoBehaviour<ZukanManager>.Instance.endReleaseConditionLockText.text = "無料で見る";
                SingletonMonoBehaviour<ZukanManager>.Instance.btnReleaseConditionByVideo.interactable = true;

            }
        }
    }


    public void ReleaseConditionByVideo()
    {
        // The popup is closed and the analytics event is logged right after this call returns.
        AdManager.Instance.WatchVideoAd(DataManager.RewardType.ReleaseCondition);

        GameManager.Instance.popupReleasePockleCondition.SetActive(false);

        string message;
        // In debug, the event name gets a DEBUG_ prefix.
        if (DebugManager.Instance.isDebug)
        {
            message = "DEBUG_";
        }
        else
        {
            message = "";
        }

        message += "出現条件の解放";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("解放手段", "動画視聴");
        eventData.Add("ぽっくる", MessageManager.Instance.pockleData.nameJa[SingletonMonoBehaviour<ZukanManager>.Instance.detailPockleNum]);

        Analytics.CustomEvent(message, eventData);
    }

    public void ReleaseConditionByTicket()
    {
        // A ticket is removed before the release is stored. An existing entry is kept as it is,
        // but the dictionary is saved either way.
        if (GameManager.Instance.ticket >= 1)
        {
            GameManager.Instance.RemoveTicket(1);

            string name = MessageManager.Instance.pockleData.nameEn[SingletonMonoBehaviour<ZukanManager>.Instance.detailPockleNum];
            if (!PockleManager.Instance.dictReleaseCondition.ContainsKey(name))
            {
                PockleManager.Instance.dictReleaseCondition[name] = 1;
            }
            PlayerPrefsEx.SetDictionary(DataManager.DICT_RELEASE_CONDITION, PockleManager.Instance.dictReleaseCondition);

            // Refreshes the page so the condition icons replace the locked prompt for this entry.
            SingletonMonoBehaviour<ZukanManager>.Instance.UpdateDetailContents(SingletonMonoBehaviour<ZukanManager>.Instance.detailPockleNum);

            GameManager.Instance.CloseAllPopUp();

            SoundManager.Instance.PlaySE(SoundManager.Instance.SE_coin);

            string message;
            if (DebugManager.Instance.isDebug)
            {
                message = "DEBUG_";
            }
            else
            {
                message = "";
            }

            message += "出現条件の解放";
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("解放手段", "チケット消費");
            eventData.Add("ぽっくる", MessageManager.Instance.pockleData.nameJa[SingletonMonoBehaviour<ZukanManager>.Instance.detailPockleNum]);

            Analytics.CustomEvent(message, eventData);
        }
        else
        {
            // Without a ticket, an error sound and a message play, and the condition popup is set
            // active again.
            SoundManager.Instance.PlaySE(SoundManager.Instance.SE_error);
            GameManager.Instance.PopUpText("チケット不足", "チケットが\nたりません");
            GameManager.Instance.popupReleasePockleCondition.SetActive(true);
        }
    }

    #endregion
}
