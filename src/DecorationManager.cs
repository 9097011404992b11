/*
 * Runs the decoration feature: it builds shop buttons from the decoration data rows, tracks how
 * many of each item the player has acquired and placed, and steers placing, rotating and removing
 * decoration objects in the scene. CreateList must run first, because decoBtnList keeps a null at
 * index 0 so that button index i matches data row i, which SetShopInfo, UpdateList and
 * CheckNewBudge rely on. Tapping an item either starts placement at once, when an owned copy is
 * left over, or opens the exchange popup, whose purchase leads to CreateDecoration. While isEdit
 * is set, Update keeps the object under construction on the ground point at the screen centre.
 * SetComplete plays a drop tween and only then registers the object and rewrites the saved
 * PlayerPrefs string, which CreateInitialDecorationArray reads back at startup.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Sirenix.OdinInspector;

/// <summary>
/// Both dictionaries use the lowercased English name as their key, and that same name is also used
/// as the GameObject name and as the Resources path suffix.
/// </summary>
public class DecorationManager : SingletonSerializedMonoBehaviour<DecorationManager> {
	/// <summary>
	/// ChangeView shows exactly one view per mode; Edit and Delete also set isEdit and hide the tab
	/// box and menu canvas.
	/// </summary>
	public enum DecoMode {
		List,
		Delete,
		Edit
	}

	/// <summary>
	/// Placed scene objects per name; RemoveDictPlacedObj drops a key once its list becomes empty.
	/// </summary>
	public Dictionary<string, List<GameObject>> dictPlacedObj = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Acquired count per name; here it is only ever incremented. Remaining copies are this value
	/// minus the placed list count, e.g. 3 acquired and 2 placed leaves 1, so tapping the item
	/// places it without opening the popup.
	/// </summary>
	public Dictionary<string, int> dictPurchasedValue = new Dictionary<string, int>();
	/// <summary>
	/// Row index shared by SetShopInfo, PurchaseItem and CheckVideoDecoLock; it stays set after the
	/// popup closes.
	/// </summary>
	[ReadOnly] public int selectedItemNum;
	[ReadOnly] public List<GameObject> decoBtnList = new List<GameObject>();
	public Color OnColor;
	public Color OffColor;

	[ReadOnly] public bool isEdit;
	/// <summary>
	/// The object currently being positioned, or null; CreateDecoration sets it, and the
	/// SetComplete tween callback or RemoveDecoration clears it.
	/// </summary>
	[ReadOnly] public GameObject buildObj;
	public GameObject decorationBox;

	public Material exceptionMat;
	public AnimationCurve removeAnim;

	/// <summary>
	/// hit and setPos are kept between frames, so when a raycast misses, setPos keeps the last
	/// valid ground point.
	/// </summary>
	RaycastHit hit;
	Ray ray;
	Vector3 setPos;
	float maxSetDist = 100f;

	[Header("UI")]
	public GameObject listView;
	public GameObject tabBox;
	public GameObject[] tabs;
	public GameObject[] listScrollViews;
	public GameObject[] unitBoxes;
	public GameObject deleteScrollView;
	public GameObject deleteUnitBox;
	public Image deleteViewCover;
	public GameObject deleteView;
	public GameObject editView;
	public Button btnComplete;
	public TextMeshProUGUI[] placedValueTexts;

	public GameObject adFrame;

	public TextMeshProUGUI videoBtnTitleText;
	public TextMeshProUGUI videoBtnTimerText;

	[Header("【パーティクル】")]
	public GameObject partcleDecorationSmoke;

	[Header("【プレファブ】")]
	public GameObject decoUnitPrefab;
	public GameObject deleteUnitPrefab;

	[Header("【交換ポップアップ】")]
	public Image popupUnitCardImage;
	public Image popupDecoImage;
	public TextMeshProUGUI popupTitleText;
	public TextMeshProUGUI popupValueText;
	public TextMeshProUGUI popupPurchaseBtnText;
	public GameObject popupPriceBox;
	public Image popupPurchaseBtnIcon;
	public TextMeshProUGUI popupPurchaseBtnPriceText;

	[Header("【色】")]
	public Color normalColor;
	public Color goldColor;
	public Color placedAllColor;
	public Color notHaveColor;

	[Header("【スプライト】")]
	public Sprite heartImage;
	public Sprite goldHeartImage;
	public Sprite ticketImage;
	public Sprite videoImage;

	/// <summary>
	/// Lerp with factor deltaTime*10 closes about a sixth of the remaining gap per frame at 60 fps,
	/// so the object glides toward the aim point instead of snapping to it.
	/// </summary>
	void Update() {
		if (isEdit && buildObj != null) {
			SearchSetPos();
			buildObj.transform.position = Vector3.Lerp(buildObj.transform.position, setPos, Time.deltaTime * 10);
		}
	}

	/// <summary>
	/// The native ad is shown only on tab 1, and only once tutorialNum reaches 100. The loop runs
	/// over listScrollViews, so tabs needs at least as many entries.
	/// </summary>
	public void ChangeTab(int _num) {
		//チュートリアルが完了したらバナーの表示をONにする
		if (TutorialManager.Instance.tutorialNum >= 100) {
			AdManager.Instance.ShowNative (_num == 1);
		} else {
			AdManager.Instance.ShowNative (false);
		}
			
		for (int i = 0; i < listScrollViews.Length; i++) {
			bool isOn = _num == i;
			// 画像を黄色に
			tabs[i].GetComponent<Image>().color = isOn ? OnColor : OffColor;

			// ボードを表示ON/OFF
			listScrollViews[i].SetActive(isOn);
			if (isOn) {
				SystemManager.Instance.PopBoundAnimationMin (listScrollViews [i],  0.9f);
				// Each time a tab opens, its list scrolls back to the start.
				listScrollViews[i].GetComponent<ScrollRect> ().horizontalNormalizedPosition = 0f;
			}
		}
	}

	/// <summary>
	/// 交換ウィンドウの表示 & データをセット (null 0:キャンセル   1~:商品)
	/// </summary>
	public void SetShopInfo(int _no) {
		// If the player still owns an unplaced copy, the method goes straight to placement and
		// skips both the click sound and the popup.
		selectedItemNum = _no;
		popupPurchaseBtnText.transform.parent.GetComponent<Button>().interactable = true;
		GameManager.Instance.decorationTabNewBudge.SetActive (false);

		DecoBtnInfo decoBtnInfo = decoBtnList[selectedItemNum].GetComponent<DecoBtnInfo>();
		string nameEn = MessageManager.Instance.decorationData.nameEn[selectedItemNum].ToLower();

		if (decoBtnInfo.newImage.activeSelf) {
			decoBtnInfo.newImage.SetActive (false);
		}

		// Missing keys count as zero, so items never bought or never placed need no dictionary
		// entry.
		int placedValue = 0;
		if (dictPlacedObj.ContainsKey(nameEn)) {
			placedValue = dictPlacedObj[nameEn].Count;
		}
		int purchasedValue = 0;
		if (dictPurchasedValue.ContainsKey(nameEn)) {
			purchasedValue = dictPurchasedValue[nameEn];
		}
		int remainingValue = purchasedValue - placedValue;

		if (remainingValue > 0) {
			CreateDecoration(nameEn);
			return;
		} 

		SoundManager.Instance.PlaySE(SoundManager.Instance.SE_click);

		// ポップアップウィンドウ設定
		int price = int.Parse(MessageManager.Instance.decorationData.price[selectedItemNum]);
		popupUnitCardImage.color = decoBtnList[selectedItemNum].GetComponent<Image>().color;
		popupDecoImage.sprite = Resources.Load<Sprite>("Image/Decoration/" + nameEn);
		popupTitleText.text = MessageManager.Instance.decorationData.nameJa[selectedItemNum] + "を設置する";
		popupValueText.text = decoBtnInfo.valueText.text;

		int paymentType = int.Parse(MessageManager.Instance.decorationData.paymentType[selectedItemNum]);

		// Payment type 0 is the video item with no price box, 1 is priced with heartImage and 2
		// with goldHeartImage; any other value leaves the button labels as they were.
		switch (paymentType) {
			case 0:
				popupPriceBox.SetActive(false);
				// The lock counts as active while the end time is at or after the current time, so
				// it is still locked at the exact end second.
				bool isDecoLocked = DataManager.Instance.timeEndDecoLock >= GameManager.Instance.currentTime;
				popupPurchaseBtnText.transform.parent.GetComponent<Button>().interactable = !isDecoLocked;
				if (isDecoLocked) {
					// ロック時間計算
					long diffTimeSec = DataManager.Instance.timeEndDecoLock - GameManager.Instance.currentTime;
					// Adding one second rounds the display up, e.g. a 59 s difference shows
					// "01:00". Only the minute and second parts are formatted.
					TimeSpan t = new TimeSpan(0, 0 ,(int)diffTimeSec + 1);
					string leftTimeStr = string.Format("{0:D2}:{1:D2}", 
						t.Minutes,
						t.Seconds);
					popupPurchaseBtnText.text = leftTimeStr;
				} else {
					popupPurchaseBtnText.text = "CMをみる";
				}
				break;

			case 1:
				popupPurchaseBtnText.text = "こうかん";
				popupPriceBox.SetActive(true);
				popupPurchaseBtnPriceText.text = price.ToString();
				popupPurchaseBtnIcon.sprite = heartImage;
				break;

			case 2:
				popupPurchaseBtnText.text = "こうかん";
				popupPriceBox.SetActive(true);
				popupPurchaseBtnPriceText.text = price.ToString();
				popupPurchaseBtnIcon.sprite = goldHeartImage;
				break;
		}

		SystemManager.Instance.PopBoundAnimationMin(popupUnitCardImage.gameObject, 0f);

		// PopupWindowを開く
		GameManager.Instance.PopUpWindow(GameManager.Instance.popupDecorationShop);
		AdManager.Instance.ShowNative (false);
	}

	/// <summary>
	/// A row gets its badge only when the current level equals its required level exactly, so this
	/// fires at the moment of unlocking, not afterwards. The method returns true if any row
	/// matched. Row 0 is skipped to keep decoBtnList aligned.
	/// </summary>
	public bool CheckNewBudge() {
		bool isNew = false;
		for (int i = 1; i < MessageManager.Instance.decorationData.nameEn.Length; i++) {
			// レベル到達通知
			if (GameManager.Instance.level == int.Parse (MessageManager.Instance.decorationData.level [i])) {
				Debug.Log ("メニュータブ通知");
				GameManager.Instance.menuButtonBudge.SetActive (true);
				GameManager.Instance.decorationTabNewBudge.SetActive (true);
				DecoBtnInfo decoBtnInfo = decoBtnList [i].GetComponent<DecoBtnInfo> ();
				decoBtnInfo.newImage.SetActive (true);
				isNew = true;
			}
		}
		return isNew;
	}

		// アイテムリストを作成
	public void CreateList() {
		decoBtnList.Add(null);

		for (int i = 1; i < MessageManager.Instance.decorationData.nameEn.Length; i++) {
			// ボタンのプレファブ作成
			var unitObj = Instantiate(decoUnitPrefab);

			// The payment type is used as an index into unitBoxes, so there must be a box for
			// every payment type that appears in the data.
			unitObj.transform.SetParent(unitBoxes[int.Parse(MessageManager.Instance.decorationData.paymentType[i])].transform);
			unitObj.transform.localScale = Vector3.one;

			string nameEn = MessageManager.Instance.decorationData.nameEn[i].ToLower();
			int price = int.Parse(MessageManager.Instance.decorationData.price[i]);

			unitObj.name = nameEn;

			DecoBtnInfo decoBtnInfo = unitObj.GetComponent<DecoBtnInfo>();
			decoBtnInfo.objNum = i;
			decoBtnInfo.myName = nameEn;
			decoBtnInfo.requireLevel = int.Parse(MessageManager.Instance.decorationData.level[i]);
			decoBtnInfo.objImage.sprite = Resources.Load<Sprite>("Image/Decoration/" + nameEn);
			decoBtnInfo.nameText.text = MessageManager.Instance.decorationData.nameJa[i];
			switch (int.Parse(MessageManager.Instance.decorationData.paymentType[i])) {
			case 0:
				decoBtnInfo.priceText.text = "CMをみる";
				decoBtnInfo.priceHeartImage.sprite = DecorationManager.Instance.videoImage;
				unitObj.GetComponent<Image> ().color = normalColor;

				break;
			case 1:
				decoBtnInfo.priceText.text = price.ToString();
				decoBtnInfo.priceHeartImage.sprite = DecorationManager.Instance.heartImage;
				unitObj.GetComponent<Image> ().color = normalColor;

				break;
			case 2:
				decoBtnInfo.priceText.text = price.ToString();
				decoBtnInfo.priceHeartImage.sprite = DecorationManager.Instance.goldHeartImage;
				unitObj.GetComponent<Image> ().color = goldColor;
				break;
			}

			decoBtnList.Add(unitObj);
		}

		DecorationManager.Instance.listScrollViews[1].GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
	}

	// アイテムリストのソート
	public void UpdateList() {
		int ornamentCount = 0;
		// This counter starts at 1, so the first purchased type-1 button goes to the second slot
		// of its box.
		int partsCount = 1;
		int rareCount = 0;

		for (int i = 1; i < decoBtnList.Count; i++) {
			DecoBtnInfo decoBtnInfo = decoBtnList[i].GetComponent<DecoBtnInfo>();

			bool isUnlocked = GameManager.Instance.level >= decoBtnInfo.requireLevel;
			decoBtnInfo.isUnlocked = isUnlocked;
			decoBtnInfo.lockCover.SetActive(!isUnlocked);
			decoBtnInfo.valueText.transform.parent.gameObject.SetActive(isUnlocked);

			string nameEn = decoBtnInfo.myName;

			int purchasedValue = 0;
			if (dictPurchasedValue.ContainsKey(nameEn)) {
				purchasedValue = dictPurchasedValue[nameEn];
			}
			int placedValue = 0;
			if (dictPlacedObj.ContainsKey(nameEn)) {
				placedValue = dictPlacedObj[nameEn].Count;
			}
			int remainingValue = purchasedValue - placedValue;
				
			// Never acquired: unlocked items get notHaveColor and locked ones become fully
			// transparent.
			if (purchasedValue == 0) {
				decoBtnInfo.valueText.text = 0.ToString();
				if (isUnlocked) {
					decoBtnInfo.GetComponent<Image> ().color = notHaveColor;
				} else {
					decoBtnInfo.GetComponent<Image>().color = Color.clear;
				}
					
			} else {
				switch (int.Parse(MessageManager.Instance.decorationData.paymentType[i])) {
					case 0:
						decoBtnList[i].transform.SetSiblingIndex(ornamentCount);
						ornamentCount++;
						decoBtnInfo.GetComponent<Image> ().color = normalColor;
						break;
					case 1:
						decoBtnList[i].transform.SetSiblingIndex(partsCount);
						partsCount++;
						decoBtnInfo.GetComponent<Image> ().color = normalColor;
						break;
					case 2:
						decoBtnList[i].transform.SetSiblingIndex(rareCount);
						rareCount++;
						decoBtnInfo.GetComponent<Image> ().color = goldColor;
						break;
				}

				// Shows remaining over total with a smaller total, e.g. 3 acquired and 1 placed
				// gives "2<size=20>/3</size>"; when none are left the 0 is drawn in red.
				if (remainingValue == 0) {
					decoBtnInfo.valueText.text = "<color=red>0</color><size=20>/" + purchasedValue + "</size>";
				} else {
					decoBtnInfo.valueText.text = remainingValue + "<size=20>/" + purchasedValue + "</size>";
				}
			}
			decoBtnInfo.priceText.gameObject.SetActive(isUnlocked);
		}
			
	}
		
	/// <summary>
	/// Blur is on only in list mode. List mode does not clear isEdit; SetCancel and SetComplete do
	/// that.
	/// </summary>
	void ChangeView(DecoMode _decoMode) {
		SystemManager.Instance.SetBlur(_decoMode == DecoMode.List);
		listView.SetActive(_decoMode == DecoMode.List);
		deleteView.SetActive(_decoMode == DecoMode.Delete);
		editView.SetActive(_decoMode == DecoMode.Edit);
		tabBox.SetActive(true);

		if (_decoMode == DecoMode.Edit || _decoMode == DecoMode.Delete ) {
			// 編集モード中のタブを見えなくする（操作を変える）
			isEdit = true;
			GameManager.Instance.canvasDecoration.GetComponent<Image>().enabled = false;
			tabBox.SetActive(false);
			GameManager.Instance.canvasMenu.SetActive(false);
		}
	}

	// シーン内に存在する飾りの設置数を更新
	public void UpdatePlacedValueText() {
		int placedValue = 0;
		List<string> keys = new List<string>(dictPlacedObj.Keys);
		foreach (string key in keys) {
			placedValue += dictPlacedObj[key].Count;
		}

		for (int i = 0; i < placedValueTexts.Length; i++) {
			placedValueTexts[i].text = placedValue.ToString();
			if (GetDictPlacedObjValue() < PlayerPrefs.GetInt(DataManager.LEVEL)) {
				placedValueTexts[i].color = Color.white;
			}
		}
	}

	// 消去カードを作成する
	public void CreateDeleteCard(GameObject _obj) {
		var deleteCard = Instantiate(deleteUnitPrefab, deleteUnitBox.transform);
		deleteCard.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Decoration/" + _obj.name);	// 飾りの画像をセット
		deleteCard.GetComponent<DeleteBtnInfo>().obj = _obj;	// 対応したオブジェクトを登録する
		deleteCard.name = _obj.name;	// 判定用の名前をセット
		_obj.GetComponent<DecoObjInfo>().deleteCard = deleteCard;	// オブジェクトから対応した消去カードを取得できるように登録する
	}

	//飾りボタン押下
	public void OpenListView() {
		ChangeView(DecoMode.List);
		exceptionMat.SetColor("_EmissionColor", Color.red);
		UpdateList();
		ChangeTab(1);
	}

	/// <summary>
	/// Marks every placed object through SetAllMaterial(true) and sets the shared emission colour
	/// to blue.
	/// </summary>
	public void OpenDeleteView() {
		ChangeView(DecoMode.Delete);

		// 配置済みのオブジェクトを青色に光らせる
		var keys = new List<string>(dictPlacedObj.Keys);
		foreach (var key in keys) {
			for (int i = 0; i < dictPlacedObj[key].Count; i++) {
				dictPlacedObj[key][i].GetComponent<DecoObjInfo>().SetAllMaterial(dictPlacedObj[key][i],true);

				Color _color;
				ColorUtility.TryParseHtmlString("#008BFF", out _color);
				exceptionMat.SetColor("_EmissionColor", _color);
			}
		}

		//空は雨
		WeatherManager.Instance.ChangeWeaterBasedOnTime(true, WeatherManager.Instance.time);

		deleteScrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
		AdManager.Instance.ShowNative (false);
	}

	/// <summary>
	/// Undoes the SetAllMaterial marking on every placed object, then returns to list mode through
	/// SetCancel.
	/// </summary>
	public void CloseDeleteView() {
		ChangeView(DecoMode.Delete);

		// 配置済みのオブジェクトを青色に光らせるのをやめる（色を戻す）
		var keys = new List<string>(dictPlacedObj.Keys);
		foreach (var key in keys) {
			for (int i = 0; i < dictPlacedObj[key].Count; i++) {
				dictPlacedObj[key][i].GetComponent<DecoObjInfo>().SetAllMaterial(dictPlacedObj[key][i],false);
			}
		}

		// モードをビルドにする
		SetCancel();
	}

	// 選択中のアイテムを交換する
	public void PurchaseItem() {
		string objName = MessageManager.Instance.decorationData.nameEn[selectedItemNum].ToLower();
		int price = int.Parse(MessageManager.Instance.decorationData.price[selectedItemNum]);

		bool isMoneyEnough = false;
		int paymentType = int.Parse(MessageManager.Instance.decorationData.paymentType[selectedItemNum]);

		switch (paymentType) {
			case 0:
				isMoneyEnough = true;
				break;
			case 1:
				isMoneyEnough = GameManager.Instance.heart >= price;
				break;

			case 2:
				isMoneyEnough = GameManager.Instance.goldHeart >= price;
				break;
		}
			
		// お支払い処理
		if (isMoneyEnough) {
			switch (paymentType) {
				case 0:
					AdManager.Instance.WatchVideoAd (DataManager.RewardType.Decoration);
					break;

				case 1:
					GameManager.Instance.RemoveHeart(price);
					break;

				case 2:
					GameManager.Instance.RemoveGoldHeart(price);
					break;
			}

			// AddDataToDictionary must run before UpdateList so the new copy shows in the counts,
			// and before CreateDecoration so the data already includes it when placement starts.
			if (paymentType == 1 || paymentType == 2) {
				GameManager.Instance.UpdatePointInfo();
				// 使用したら落とす
				SoundManager.Instance.PlaySE(SoundManager.Instance.SE_coin);
				// 交換データを辞書登録
				AddDataToDictionary(objName);
				// ボタンリストを更新
				UpdateList();

				GameManager.Instance.PopUpText("交換完了", MessageManager.Instance.decorationData.nameJa[selectedItemNum] + "を\n手に入れました！");
				// カード生成
				CreateDecoration(objName);

				// 初めて手にいれたら解析に送信
				if (dictPurchasedValue.ContainsKey(objName.ToLower()) && dictPurchasedValue[objName] == 1) {
					string firstEventName = (DebugManager.Instance.isDebug ? "DEBUG_" : string.Empty) + "グッズ初購入レベル" + " (" + MessageManager.Instance.decorationData.nameJa[selectedItemNum] + ")";
					var firstEventData = new Dictionary<string, object> {
						{ "レベル", GameManager.Instance.level }
					};
					Analytics.CustomEvent(firstEventName, firstEventData);
				}

				// 購入履歴を送信
				string eventName = (DebugManager.Instance.isDebug ? "DEBUG_" : string.Empty) + "購入したもの";
				var eventData = new Dictionary<string, object> {
					{ "グッズ名", MessageManager.Instance.decorationData.nameJa[selectedItemNum]}
				};
				Analytics.CustomEvent(eventName, eventData);
			}

		} else {
			// Type 0 never fails the affordability check, so only the currency types have a
			// shortage message.
			switch (paymentType) {
				case 1:
					GameManager.Instance.PopUpText("ハート不足", "ハートがたりません");
					break;
				case 2:
					GameManager.Instance.PopUpText("ハート不足", "金のハートがたりません");
					break;
			}
			SoundManager.Instance.PlaySE(SoundManager.Instance.SE_error);
		}

		GameManager.Instance.popupDecorationShop.SetActive(false);
	}

	/// <summary>
	/// The whole dictionary is written to PlayerPrefs on every increment, so purchases persist even
	/// if placement is cancelled.
	/// </summary>
	public void AddDataToDictionary(string _objName) {
		// dictに登録
		if (!dictPurchasedValue.ContainsKey(_objName.ToLower())) {
			dictPurchasedValue[_objName.ToLower()] = 0;
		}
		dictPurchasedValue[_objName.ToLower()]++;

		// PlayerPrefsに保存
		PlayerPrefsEx.SetDictionary(DataManager.PURCHASED_DECORATIONS_VALUE, dictPurchasedValue);
	}

	// 輪郭を生成してBuild状態にする
	public void CreateDecoration(string _objName) {
		// Only one object can be under construction, so any unfinished one is destroyed before the
		// new one is made.
		if (buildObj != null) {
			Destroy(buildObj);
			buildObj = null;
		}
			
		//空は雨
		WeatherManager.Instance.ChangeWeaterBasedOnTime(true, WeatherManager.Instance.time);

		var prefab = "Prefab/Decoration/" + _objName;
		// Loads the prefab by name; the result is parented under decorationBox, which
		// CleanUpAllDecoration later clears.
		buildObj = Instantiate(Resources.Load(prefab), decorationBox.transform) as GameObject;
		buildObj.name = _objName;

		// colliderを切る
		var decoObjInfo = buildObj.GetComponent<DecoObjInfo>();
		// The ridable collider stays off while placing and is turned back on in the SetComplete
		// callback.
		if (decoObjInfo.ridableColObj != null) {
			decoObjInfo.ridableColObj.SetActive(false);
		}

		// Adds 180 to face the camera, then adds 30 and truncates to round to the nearest multiple
		// of 60. For example, a yaw of 100 gives (100+210)/60 = 5.17, truncated to 5, so 300
		// degrees.
		float rot = (int)(((MoveManager.Instance.CamParentTrans.localEulerAngles.y + 180f + 30f) / 60)) * 60f;
		buildObj.transform.localEulerAngles = new Vector3(0, rot, 0);

		// 編集画面へ
		ChangeView(DecoMode.Edit);

		// 初期位置設定
		SearchSetPos();
		// The position is set directly once so the object does not lerp in from the decorationBox
		// origin.
		buildObj.transform.position = setPos;
		// 決定ボタンを有効にする
		btnComplete.interactable = true;

		AdManager.Instance.ShowNative (false);
		TutorialManager.Instance.CreatedCardboard ();
	}

	/// <summary>
	/// Aims at the ground under the screen centre within maxSetDist, accepting only hits that pass
	/// the ground tag check. If the hit point is more than 25 units from the camera, it casts again
	/// straight down from 25 units along the view ray, so the object stays near the player.
	/// </summary>
	void SearchSetPos () {
		ray = Camera.main.ScreenPointToRay (new Vector2 (Screen.width / 2, Screen.height / 2));
		if (Physics.Raycast (ray, out hit, maxSetDist, TouchManager.Instance.groundLayer) && GameManager.Instance.CheckGroundTag (hit.collider.gameObject)) {
			setPos = hit.point;
		}

		float dist = 25f;
		// hit is a field, so if the first raycast missed, this distance check uses the previous
		// hit point.
		if (Vector3.Distance (MoveManager.Instance.CamTrans.position, hit.point) > dist) {
			Vector3 tmpPos = MoveManager.Instance.CamParentTrans.position + ray.direction * dist;
			// The downward cast starts at height 20 and reaches 30 units, down to y = -10.
			tmpPos.y = 20f;
			if (Physics.Raycast (tmpPos, Vector3.down, out hit, 30f, TouchManager.Instance.groundLayer) && GameManager.Instance.CheckGroundTag (hit.collider.gameObject)) {
				setPos = hit.point;
			}
		}
	}

	/// <summary>
	/// オブジェクトを回転させる (true:→:右回転  false:←:左回転)
	/// </summary>
	public void Rotate(bool _right) {
		Vector3 tmpEuler = buildObj.transform.localEulerAngles;
		tmpEuler.y += _right ? 30 : -30;
		buildObj.transform.localEulerAngles = tmpEuler;

		//SE
		SoundManager.Instance.PlaySE (SoundManager.Instance.SE_punyu);
	}
		
	/// <summary>
	/// オブジェクト配置完了
	/// </summary>
	public void SetComplete() {
		Vector3 objPos = buildObj.transform.position;
		GameObject particle = Instantiate (partcleDecorationSmoke);
		particle.transform.position = objPos;
		particle.transform.localEulerAngles = buildObj.transform.localEulerAngles;

		// The smoke emitter shape is scaled to a quarter of the object's particleSize so the puff
		// matches the object's footprint.
		Vector3 particleSize = buildObj.GetComponent<DecoObjInfo> ().particleSize * 0.25f;
		ParticleSystem ps = particle.GetComponent<ParticleSystem>();
		var shapes = ps.shape;
		shapes.scale = particleSize;

		// 飾りの削除用カードを生成
		CreateDeleteCard(buildObj);

		// 飾りビューへ
		isEdit = false;
		GameManager.Instance.ChangeCanvas(GameManager.Instance.canvasUI);
		//空は雨
		WeatherManager.Instance.ChangeWeaterBasedOnTime(true, WeatherManager.Instance.time);
		GameManager.Instance.canvasDecoration.GetComponent<Image>().enabled = true;

		if (buildObj.name == "balloonship") {
			StartCoroutine(buildObj.GetComponent<DecoObjInfo>().BalloonShip());
		}

		// From() makes the object start 2 units higher and bounce down to where it was placed over
		// one second.
		buildObj.transform.DOMove(buildObj.transform.position + Vector3.up * 2, 1.0f)
			.SetEase(Ease.OutBounce)
			.From()
			.OnComplete(() => {
				// DictPlacedObjへの登録
				AddDictPlacedObj(buildObj);
				// PlayerPrefsへの管理
				SetDecorationArray();

				var decoData = buildObj.GetComponent<DecoObjInfo> ();

				if (GameManager.Instance.level == 6 && PlayerPrefsEx.GetBool (DataManager.IS_REQUESTED_REVIEW) == false) {
					Invoke (nameof (InvokeCheckReview), 0.5f);
				}

				if (decoData.ridableColObj != null) {
					decoData.ridableColObj.SetActive (true);
				}

				// 参照を外す
				buildObj = null;
				DecorationManager.Instance.UpdateList();


				MessageManager.Instance.CloseNarration();

				TutorialManager.Instance.CompleteSetCardboard ();
			});
	}

	public void InvokeCheckReview() {
	}

	/// <summary>
	/// Leaves edit mode and returns to the list. An object still under construction is shrunk and
	/// removed; a placed object is not affected.
	/// </summary>
	public void SetCancel() {
		isEdit = false;
		GameManager.Instance.canvasDecoration.GetComponent<Image>().enabled = true;
		GameManager.Instance.canvasMenu.SetActive (true);
		OpenListView();

		if (buildObj != null) {
			RemoveDecoration(buildObj);
		}

		TutorialManager.Instance.HighlightCardboard ();
	}
		
	/// <summary>
	/// Used both for an object under construction and for placed objects. After the 0.5 s shrink it
	/// destroys the card, unregisters the object, saves the new state and destroys the object.
	/// </summary>
	public void RemoveDecoration(GameObject _obj) {
		// 飾りを小さくして消す
		_obj.transform.DOScale(Vector3.zero, 0.5f).SetEase(removeAnim).OnComplete(() => {
			// 消去カードを消す
			Destroy(_obj.GetComponent<DecoObjInfo>().deleteCard);
			// DictPlacedObjの管理
			RemoveDictPlacedObj(_obj);
			// PlayerPrefsの管理
			SetDecorationArray();

			// オブジェクトを消す
			Destroy(_obj);
			buildObj = null;
		});
	}

	// PlayerPrefsに配置中の飾りの情報を書き込む
	public void SetDecorationArray() {
		var dataArray = new List<string>();
		List<string> keys = new List<string>(dictPlacedObj.Keys);
		foreach (string key in keys) {
			for (int i = 0; i < dictPlacedObj[key].Count; i++) {
				var data = new string[5];
				GameObject decoObj = dictPlacedObj[key][i];

				data[0] = decoObj.name.ToLower();
				// InvariantCulture always uses a dot as the decimal mark, so no decimal comma can
				// be confused with the field separator.
				data[1] = decoObj.transform.position.x.ToString("f1", CultureInfo.InvariantCulture);
				data[2] = decoObj.transform.position.y.ToString("f1", CultureInfo.InvariantCulture);
				data[3] = decoObj.transform.position.z.ToString("f1", CultureInfo.InvariantCulture);
				data[4] = Mathf.RoundToInt(decoObj.transform.eulerAngles.y).ToString();

				string dataStr = data[0] + "," + data[1] + "," + data[2] + "," + data[3] + "," + data[4];
				dataArray.Add(dataStr);
			}
		}

		// 配列の要素を「／」区切りで連結して書き込む
		string arrayStr = string.Join("/", dataArray.ToArray());

		PlayerPrefs.SetString(DataManager.PLASED_DECORATIONS_INFO, arrayStr);
		DecorationManager.Instance.UpdatePlacedValueText();
	}

	// ゲーム開始時にPlayerPrefsに設置済み飾りのノートがあったら追加する
	public void CreateInitialDecorationArray() {
		if (PlayerPrefs.HasKey(DataManager.PLASED_DECORATIONS_INFO) && !string.IsNullOrEmpty(PlayerPrefs.GetString(DataManager.PLASED_DECORATIONS_INFO))) {
			// 文字列の区切りを分解して配列に変換
			var dataArray = PlayerPrefs.GetString(DataManager.PLASED_DECORATIONS_INFO).Split("/"[0]);
			for (int i = 0; i < dataArray.Length; i++) {
				var data = dataArray[i].Split(","[0]);
				string objName = data[0];
				float posx = float.Parse(data[1], CultureInfo.InvariantCulture);
				float posy = float.Parse(data[2], CultureInfo.InvariantCulture);
				float posz = float.Parse(data[3], CultureInfo.InvariantCulture);
				float roty = float.Parse(data[4], CultureInfo.InvariantCulture);

				Vector3 posVec = new Vector3(posx, posy, posz);
				Vector3 rotVec = new Vector3(0, roty, 0);

				// Prefab化して値をセット
				GameObject obj = null;
				var prefab = "Prefab/Decoration/" + objName;
				obj = Instantiate(Resources.Load(prefab), decorationBox.transform) as GameObject;
				obj.transform.position = posVec;
				obj.transform.eulerAngles = rotVec;
				obj.name = objName;	// 判定用の名前をセット

				if (objName == "balloonship") {
					StartCoroutine(obj.GetComponent<DecoObjInfo>().BalloonShip());
				}

				AddDictPlacedObj(obj);
				CreateDeleteCard(obj);
			}
		}
	}

	/// <summary>
	/// The key is the lowercased object name; adding the same object twice lists it twice.
	/// </summary>
	public void AddDictPlacedObj(GameObject _obj) {
		string nameEn = _obj.name.ToLower();
		if (!dictPlacedObj.ContainsKey(nameEn)) {
			// キーが登録されていないとき
			dictPlacedObj[nameEn] = new List<GameObject>();
		}
		dictPlacedObj[nameEn].Add(_obj);
	}

	/// <summary>
	/// Removing empty lists keeps dictPlacedObj.Count equal to the number of distinct kinds placed,
	/// which CleanUpAllDecoration checks.
	/// </summary>
	public void RemoveDictPlacedObj(GameObject _obj) {
		string nameEn = _obj.name.ToLower();
		if (!dictPlacedObj.ContainsKey(nameEn)) {
			Debug.LogWarning("Dict内にキーが登録されていません:" + nameEn);
		} else {
			dictPlacedObj[nameEn].Remove(_obj);
			if (dictPlacedObj[nameEn].Count == 0) {
				dictPlacedObj.Remove(nameEn);
			}
		}
	}

		//飾り配置の上限値をチェック

	public int GetDictPlacedObjValue() {
		List<string> keys = new List<string>(dictPlacedObj.Keys);
		int placedValue = 0;
		foreach (string key in keys) {
			placedValue += dictPlacedObj[key].Count;
		}
		return placedValue;
	}

	// CM飾りの発売待ち時間やタイマー表示
	public void CheckVideoDecoLock() {
		bool isDecoLocked = DataManager.Instance.timeEndDecoLock >= GameManager.Instance.currentTime;
		if (GameManager.Instance.canvasDecoration.activeSelf) {
				
			if (isDecoLocked) {
				// ロック時間計算
				long diffTimeSec = DataManager.Instance.timeEndDecoLock - GameManager.Instance.currentTime;
				TimeSpan t = new TimeSpan(0, 0 ,(int)diffTimeSec + 1);
				string leftTimeStr = string.Format("{0:D2}:{1:D2}", 
					t.Minutes,
					t.Seconds);

				videoBtnTitleText.gameObject.SetActive (false);
				videoBtnTimerText.gameObject.SetActive (true);
				videoBtnTimerText.text = leftTimeStr;

				if (GameManager.Instance.popupDecorationShop.activeSelf && int.Parse(MessageManager.Instance.decorationData.paymentType[selectedItemNum]) == 0) {
					popupPurchaseBtnText.text = leftTimeStr;
				}

			} else {
				videoBtnTitleText.gameObject.SetActive (true);
				videoBtnTimerText.gameObject.SetActive (false);
			}
		}
	}

	// 全ての飾りを撤去する
	public void CleanUpAllDecoration() {
		if (PlayerPrefsEx.GetBool (DataManager.IS_FINISHED_TUTORIAL)) {
			// PlayerPrefsから削除
			PlayerPrefs.DeleteKey(DataManager.PLASED_DECORATIONS_INFO);

			SoundManager.Instance.PlaySE (SoundManager.Instance.SE_clean);

			if (dictPlacedObj.Count > 0) {
				// シーン上の飾りオブジェクトを削除
				foreach (Transform decoration in decorationBox.transform) {
					Destroy (decoration.gameObject);
				}
					
				foreach (Transform childCard in deleteUnitBox.transform) {
					Destroy (childCard.gameObject);
				}
					
				// Keys are copied to a list so entries can be removed while iterating.
				List<string> keys = new List<string> (DecorationManager.Instance.dictPlacedObj.Keys);
				foreach (string key in keys) {
					dictPlacedObj.Remove (key);
				}
			}
			GameManager.Instance.OpenMenu(false);
			GameManager.Instance.PopUpText("撤去完了", "すべてのグッズをかたづけました");
		} else {
			SoundManager.Instance.PlaySE (SoundManager.Instance.SE_error);
		}
	}
}
