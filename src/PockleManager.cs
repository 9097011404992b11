/*
 * Spawns, dresses, places, tracks and removes the pockle creatures in the park, and drives the
 * guide character kept in god. LoadPockle picks a pockle number: either an undiscovered one whose
 * decoration requirements CheckRequireObj accepts, or a random already-found one. It builds that
 * pockle through CreatePockle, SelectTexture and SetParameter, then places it on the ground with
 * SetRandomPosition or on a placed decoration with SetPockleInDecoObj. DeletePockle is the other
 * end of that path: it records the find in foundCount and dictFoundCount, saves both, refreshes
 * the picture book entry on a first find and destroys the object. GameManager.isAppearNewPockle is
 * shared between the two: LoadPockle sets it when a new kind spawns and skips new kinds while it
 * is set, and DeletePockle clears it on a first find. SetGodMode moves the guide between the
 * camera, park, leaving and hidden modes, and the leaving mode chains into the hidden one through
 * a tween.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reached through the generic singleton base; several methods here also call back into their own
/// class through SingletonSerializedMonoBehaviour&lt;PockleManager&gt;.Instance instead of this.
/// </summary>
public class PockleManager : SingletonSerializedMonoBehaviour<PockleManager>
{
    /// <summary>
    /// Find counts indexed by pockle number, the same index used by the pockleData name arrays.
    /// DeletePockle increments one slot and writes only that slot back, so the array must be at
    /// least as long as nameEn.
    /// </summary>
    [ReadOnly] public int[] foundCount;

    [Header("共通")]
    [ReadOnly] public GameObject god;
    public GameObject godPosCamera;
    /// <summary>
    /// Park spot the guide is moved back to when SetGodMode enters Out.
    /// </summary>
    public GameObject godPosPark;
    /// <summary>
    /// Base model cloned by CreatePockle. It needs PockleScript, CharacterController, a BODY child
    /// and the metarig bone paths that SelectTexture and SetParameter look up by name.
    /// </summary>
    public GameObject pocklePrefab;
    public GameObject zukanPocklePrefab;
    public GameObject godPrefab;
    /// <summary>
    /// Exit tween built in Return mode. Its completion callback kills it and sets it to null, and
    /// DeletePockle kills it before the completion finale so that it cannot fire its switch to Out.
    /// </summary>
    public Sequence godByeByeSequence;
    /// <summary>
    /// Handle of the delayed jump sound that is started together with the exit tween.
    /// </summary>
    public Coroutine godByeByeJumpSoundCoroutine;

    /// <summary>
    /// Maps each English name to its index in the pockleData arrays. It is filled once in Start,
    /// and LoadPockle uses it to find David's number.
    /// </summary>
    public Dictionary<string, int> dictPockleNum = new Dictionary<string, int>();
    /// <summary>
    /// Maps each English name to the number of times that kind has been found; a missing key means
    /// never found. Spawn choice depends only on whether an entry is 0 or at least 1. DeletePockle
    /// creates entries and saves the whole dictionary after each find.
    /// </summary>
    public Dictionary<string, int> dictFoundCount = new Dictionary<string, int>();
    public Dictionary<string, int> dictPockleRank = new Dictionary<string, int>();
    public Dictionary<string, int> dictReleaseCondition = new Dictionary<string, int>();


    /// <summary>
    /// Every clone made by CreatePockle is added here, TV demo ones included. LoadPockle compares
    /// this count to the level maximum, and the nearest and farthest searches scan it.
    /// </summary>
    [ReadOnly] public List<GameObject> pockleList = new List<GameObject>();

    /// <summary>
    /// Index 0 of the name arrays is skipped here and in every loop over nameEn below, so pockle
    /// numbers start at 1.
    /// </summary>
    private void Start()
    {
        // ぽっくる名と番号の辞書を作成
        for (int i = 1; i < MessageManager.Instance.pockleData.nameEn.Length; i++)
        {
            // If a name repeats, its first index is kept and later duplicates are ignored.
            if (!dictPockleNum.ContainsKey(MessageManager.Instance.pockleData.nameEn[i]))
            {
                dictPockleNum[MessageManager.Instance.pockleData.nameEn[i]] = i;
            }
        }
    }

    /// <summary>
    /// Pockleの生成関数
    /// </summary>
    public void LoadPockle()
    {
        // Spawn cap: if the level maximum is 10 and 10 clones are tracked, the method returns at
        // once and UpdatePockleValue is not called.
        if (pockleList.Count >= GameManager.Instance.GetMaxPockleValue(GameManager.Instance.level)) return;


        // isNewType chooses between two paths below: fixed placement for a new kind, or the
        // weighted ground or decoration placement.
        bool isNewType = false;
        int genPockle = 0;
        string appearObjName = string.Empty;
        int appearPosNum = 0;

        // 新種ぽっくるの生成に分岐
        if (!GameManager.Instance.isAppearNewPockle)
        {
            // Numbers are scanned in ascending order and the first that was never found and meets
            // its requirements is taken. When two kinds are eligible, the lower number always
            // comes first.
            for (int i = 1; i < MessageManager.Instance.pockleData.nameEn.Length; i++)
            {
                if (dictFoundCount.GetValueEx(MessageManager.Instance.pockleData.nameEn[i], 0) == 0 && CheckRequireObj(i))
                {
                    isNewType = true;
                    genPockle = i;
                    // Setting the flag here blocks this whole branch on later calls until
                    // DeletePockle clears it on a first find.
                    GameManager.Instance.isAppearNewPockle = true;
                    // The guide announcement happens only after the tutorial; during the tutorial
                    // the new pockle still spawns, silently.
                    if (PlayerPrefsEx.GetBool(DataManager.IS_FINISHED_TUTORIAL))
                    {
                        SetGodMode(DataManager.GodMode.Camera);
                        MessageManager.Instance.DisplayMessageDirect("おや、新種ぽっくるが現れたようじゃのう！", TutorialManager.Instance.GodInsertPockleBox);
                    }
                    Debug.Log("未発見ぽっくるを" + MessageManager.Instance.pockleData.nameJa[i] + "に決定、出現！");
                    break;
                }
            }
        }
        if (!isNewType)
        {
            // Fallback pool of every kind found at least once, picked uniformly. With no finds and
            // no eligible new kind, the pool is empty and nothing spawns.
            List<int> mainPockle = new List<int>();
            for (int i = 1; i < MessageManager.Instance.pockleData.nameEn.Length; i++)
            {
                if (dictFoundCount.GetValueEx(MessageManager.Instance.pockleData.nameEn[i], 0) >= 1)
                {
                    mainPockle.Add(i);
                }
            }
            if (mainPockle.Count == 0)
            {
                Debug.LogError("出現できるぽっくるが存在しません");
                return;
            }

            genPockle = mainPockle[UnityEngine.Random.Range(0, mainPockle.Count)];
        }

        // The clone starts under pockleBox. SetPockleInDecoObj later reparents it to a decoration
        // anchor, while ground placement keeps this parent.
        GameObject genPockleObj = CreatePockle(genPockle, GameManager.Instance.pockleBox.transform);
        genPockleObj.GetComponent<PockleScript>().isVideoPockle = false;

        //Davidを出現させる場合は噴水オフ
        if (genPockle == SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictPockleNum["David"])
        {
            GameManager.Instance.fountainDavid.SetActive(false);
        }

        if (isNewType)
        {
            // The pockle's data row gives the decoration key it must appear on, lower-cased, and
            // the index of the anchor on that decoration.
            appearObjName = MessageManager.Instance.pockleData.appearObjName[genPockle].ToLower();
            appearPosNum = int.Parse(MessageManager.Instance.pockleData.appearPosNum[genPockle]);

            //指定したオブジェクトが生成されているかどうか判定
            switch (appearObjName)
            {
                // 赤風船・青風船・黄風船・緑風船・ピンク風船があるかチェック
                case "balloon":
                    // The checks run in order and each match overwrites the previous one, so the
                    // last placed colour wins: with red and pink balloons both placed, a pink one
                    // is used. If no colour is placed the name stays balloon, and the lookup below
                    // succeeds only if that plain key is itself placed.
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("balloonred"))
                    {
                        appearObjName = "balloonred";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("balloonblue"))
                    {
                        appearObjName = "balloonblue";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("balloonyellow"))
                    {
                        appearObjName = "balloonyellow";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("balloongreen"))
                    {
                        appearObjName = "balloongreen";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("balloonpink"))
                    {
                        appearObjName = "balloonpink";
                    }
                    break;
                // 金属ゴミ箱・プラゴミ箱があるかチェック
                case "trashbox":
                    // Same last-match-wins rule for bins: trashboxblue beats trashboxred, which
                    // beats trashboxcan.
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("trashboxcan"))
                    {
                        appearObjName = "trashboxcan";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("trashboxred"))
                    {
                        appearObjName = "trashboxred";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("trashboxblue"))
                    {
                        appearObjName = "trashboxblue";
                    }
                    break;
                // For vending machines, black beats blue, which beats red.
                case "vending":
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("vendingred"))
                    {
                        appearObjName = "vendingred";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("vendingblue"))
                    {
                        appearObjName = "vendingblue";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("vendingblack"))
                    {
                        appearObjName = "vendingblack";
                    }
                    break;
                // For tents, orange beats blue, which beats pink, which beats green. Any name not
                // covered by this switch is used unchanged.
                case "tent":
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("tentgreen"))
                    {
                        appearObjName = "tentgreen";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("tentpink"))
                    {
                        appearObjName = "tentpink";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("tentblue"))
                    {
                        appearObjName = "tentblue";
                    }
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("tentorange"))
                    {
                        appearObjName = "tentorange";
                    }
                    break;
            }

            // A random placed instance of the chosen kind is used, but the anchor index stays
            // fixed at appearPosNum rather than being random.
            if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey(appearObjName))
            {
                int cnt = SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj[appearObjName].Count;
                GameObject decoObj = SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj[appearObjName][UnityEngine.Random.Range(0, cnt)];
                DecoObjInfo decoObjInfo = decoObj.GetComponent<DecoObjInfo>();

                // An instance without anchors only logs an error; the new pockle then stays where
                // CreatePockle put it.
                if (decoObjInfo.pocklePos.Length == 0)
                {
                    Debug.LogError(decoObj.name + "には位置情報オブジェクトを登録していません");
                }
                else
                {
                    //指定した位置にPockleをセットする
                    SetPockleInDecoObj(decoObjInfo, genPockleObj, appearObjName, appearPosNum);
                }
            }
            else
            {
                Debug.LogError("新種が出現できるオブジェクトがありません");
            }
        }
        else
        {
            //レベルと生成位置数から、台座にぽっくるが出現する確率を重みづけして決める
            int ground = GameManager.Instance.GetGroundRank(GameManager.Instance.level) * 5;
            // The ground weight grows with the level's ground rank (rank 3 gives 15). The
            // decoration weight is the value DecorationManager reports. Both are passed as the
            // weights for "Ground" and "Decoration".
            int decoration = SingletonSerializedMonoBehaviour<DecorationManager>.Instance.GetDictPlacedObjValue();

            Debug.Log("登場比率は地面:" + ground + "/デコレーション:" + decoration);


            string appearPattern = SystemManager.Instance.GetRandomProbability(new string[] { "Ground", "Decoration" }, new int[] { ground, decoration });

            switch (appearPattern)
            {
                // "none" is the error result of the weighted pick; the pockle is then left
                // unplaced at its spawn parent.
                case "none":
                    Debug.LogError("不正な値です");
                    break;
                //地面に出現する場合
                case "Ground":
                    SetRandomPosition(genPockleObj);
                    break;

                //デコレーションに出現する場合
                case "Decoration":
                    // The kind is picked uniformly among the placed keys, then an instance of it,
                    // then an anchor, each uniformly. A kind with one instance therefore has the
                    // same chance of being picked as a kind with ten.
                    List<string> list = new List<string>(SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.Keys);
                    appearObjName = list[UnityEngine.Random.Range(0, list.Count)];
                    int cnt = SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj[appearObjName].Count;
                    GameObject decoObj = SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj[appearObjName][UnityEngine.Random.Range(0, cnt)];
                    DecoObjInfo decoObjInfo = decoObj.GetComponent<DecoObjInfo>();
                    // The int upper bound is exclusive, so a decoration with 3 anchors gives index
                    // 0, 1 or 2.
                    appearPosNum = UnityEngine.Random.Range(0, decoObjInfo.pocklePos.Length);

                    //指定した位置にPockleをセットする
                    SetPockleInDecoObj(decoObjInfo, genPockleObj, appearObjName, appearPosNum);
                    break;
            }
        }

        if (genPockleObj != null)
        {
            // Big mode lasts while timeEndBigPockle is not earlier than the current time; the
            // scale is then 0.6, three times 0.2.
            bool isBigType = SingletonMonoBehaviour<DataManager>.Instance.timeEndBigPockle >= GameManager.Instance.currentTime;
            if (isBigType)
            {
                genPockleObj.transform.localScale = Vector3.one * 0.2f * 3.0f;
            }
        }
        // Reached after every spawn that gets this far; the early returns above skip it.
        GameManager.Instance.UpdatePockleValue();
    }

    /// <summary>
    /// TV画面のデモンストレーション用ぽっくる出現関数
    /// </summary>
    public void LoadPockleToTVScreen()
    {
        // Only already-found kinds are used, picked uniformly, and none of the new-kind or
        // placement logic runs.
        int genPockle = 0;
        List<int> mainPockle = new List<int>();

        for (int i = 1; i < MessageManager.Instance.pockleData.nameEn.Length; i++)
        {
            if (dictFoundCount.GetValueEx(MessageManager.Instance.pockleData.nameEn[i], 0) >= 1)
            {
                mainPockle.Add(i);
            }
        }

        if (mainPockle.Count == 0)
        {
            Debug.LogError("出現できるぽっくるが存在しません");
            return;
        }

        genPockle = mainPockle[UnityEngine.Random.Range(0, mainPockle.Count)];

        // This clone is also added to pockleList, so it counts toward the spawn cap in LoadPockle.
        GameObject genPockleObj = CreatePockle(genPockle, GameManager.Instance.pockleBox.transform);
        // It is snapped to the TV anchor and frozen: Stick action, movement off and
        // CharacterController disabled, so nothing moves it away from the anchor.
        genPockleObj.transform.SetPositionAndRotation(TVScreenTexture.Instance.pocklePosObj.transform.position, TVScreenTexture.Instance.pocklePosObj.transform.rotation);
        genPockleObj.GetComponent<PockleScript>().SetAction(DataManager.ActionMode.Stick);
        genPockleObj.GetComponent<PockleScript>().isMove = false;
        genPockleObj.GetComponent<CharacterController>().enabled = false;
        // Marks this as the TV demo pockle; LoadPockle sets the same flag to false for park
        // pockles.
        genPockleObj.GetComponent<PockleScript>().isVideoPockle = true;

        GameManager.Instance.UpdatePockleValue();

    }

    /// <summary>
    /// 出現条件オブジェクトを満たしているかチェック
    /// </summary>
    /// <param name="_pockleNum">ぽっくる番号</param>
    /// <returns>演算結果</returns>
    public bool CheckRequireObj(int _pockleNum)
    {
        // A park with no placed decorations at all rejects every kind, whatever its requirement
        // text says.
        List<string> list = new List<string>(SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.Keys);

        //デコレーション数値が0の場合は出現しない
        int totalDecoCount = 0;
        foreach (string key in list)
        {
            totalDecoCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj[key].Count;
        }
        if (totalDecoCount == 0)
        {
            return false;
        }

        // The requirement format is item:count entries separated by '/'. For example
        // "balloon:2/tent:1" needs two balloons of any colours and one tent of any colour. "/"[0]
        // is just the '/' character.
        string require = MessageManager.Instance.pockleData.requireObj[_pockleNum];

        //要求対象が複数あるかを考慮し分割する
        string[] itemsList = require.Split("/"[0]);
        bool find = true;
        // Every entry must pass. A failed count sets find to false, and the check at the top of
        // the loop stops before the next entry.
        for (int i = 0; i < itemsList.Length; i++)
        {
            //エラー検知のために抜けー
            if (!find) break;

            //アイテム種と数量のセット
            string[] items = itemsList[i].Split(":"[0]);

            //要求条件の記述がミスっていた場合
            if (items.Length <= 1)
            {
                // An entry without ':' fails the whole check. An empty requirement string splits
                // into one empty entry, so it lands here and returns false.
                Debug.LogError("アイテムもしくは数量が記述されていません");
                find = false;
                break;
            }

            //要求するオブジェクト名
            string objName = items[0].ToLower();

            //要求数量
            int requiredCount = int.Parse(items[1]);

            //lowerとして扱われた値が設置数と合致するか
            int placedCount = 0;
            switch (objName)
            {
                default:
                    // Any name that is not a group counts only that exact key; a key that is
                    // absent counts as 0.
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey(objName))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj[objName].Count;
                    }
                    break;

                // Group names add up every placed colour variant. For example, 1 red and 2 blue
                // balloons give placedCount = 3.
                case "balloon":
                    //赤風船
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("balloonred"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["balloonred"].Count;
                    }
                    //青風船
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("balloonblue"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["balloonblue"].Count;
                    }
                    //黄風船
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("balloonyellow"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["balloonyellow"].Count;
                    }
                    //緑風船
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("balloongreen"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["balloongreen"].Count;
                    }
                    //ピンク風船
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("balloonpink"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["balloonpink"].Count;
                    }
                    break;

                case "trashbox":
                    //金属ゴミ箱
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("trashboxcan"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["trashboxcan"].Count;
                    }
                    //赤プラゴミ箱
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("trashboxred"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["trashboxred"].Count;
                    }
                    //青プラゴミ箱
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("trashboxblue"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["trashboxblue"].Count;
                    }
                    break;

                case "vending":
                    //赤自動販売機
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("vendingred"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["vendingred"].Count;
                    }
                    //青自動販売機
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("vendingblue"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["vendingblue"].Count;
                    }
                    //黒自動販売機
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("vendingblack"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["vendingblack"].Count;
                    }
                    break;

                case "tent":
                    //緑テント
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("tentgreen"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["tentgreen"].Count;
                    }
                    //ピンクテント
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("tentpink"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["tentpink"].Count;
                    }
                    //青テント
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("tentblue"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["tentblue"].Count;
                    }
                    //オレンジテント
                    if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj.ContainsKey("tentorange"))
                    {
                        placedCount += SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPlacedObj["tentorange"].Count;
                    }
                    break;
            }

            // Example: balloon:2 with only one red balloon placed gives placedCount 1, which is
            // less than 2, so the check fails.
            if (placedCount < requiredCount)
            {
                find = false;
            }
        }

        return find;
    }

    /// <summary>
    /// Pockleをデコレーションオブジェクトに出現させる関数
    /// </summary>
    /// <param name="_DecoObjInfo">デコレーションオブジェクトの情報を持つクラス</param>
    /// <param name="_pockle">対象Pockle</param>
    /// <param name="_decoName">辞書登録名</param>
    /// <param name="_appearPosNum">辞書と紐づいたListのインデックス</param>
    public void SetPockleInDecoObj(DecoObjInfo _DecoObjInfo, GameObject _pockle, string _decoName, int _appearPosNum)
    {
        //生成ポジション取得
        GameObject pos = _DecoObjInfo.pocklePos[_appearPosNum].posObj;

        //ぽっくるを生成物に情報登録
        _DecoObjInfo.belongPockle = _pockle;

        //子オブジェクトに生成ポジションを指定
        _pockle.transform.SetParent(pos.transform);

        //生成ポジションにPockleの座標と回転をリセットする
        _pockle.transform.SetPositionAndRotation(pos.transform.position, pos.transform.rotation);

        //このオブジェクトを持つぽっくるが追加された時に起動
        switch (_decoName)
        {
            //風船動かす
            case "balloonred":
            // All five colours share the Balloon coroutine. Coroutines here run on this manager,
            // not on the decoration, so they stop if this manager is disabled or destroyed.
            case "balloonblue":
            case "balloonyellow":
            case "balloongreen":
            case "balloonpink":
                Debug.Log("風船動かす");
                StartCoroutine(_DecoObjInfo.Balloon());
                break;

            //ブランコを動かす
            case "blanco":
                // Swing riders get a core SphereCollider radius of 1 before the swing coroutine
                // starts.
                _pockle.GetComponent<PockleScript>().core.GetComponent<SphereCollider>().radius = 1f;
                StartCoroutine(_DecoObjInfo.Blanco());
                break;

            //シーソーを動かす
            case "seesaw":
                StartCoroutine(_DecoObjInfo.Seesaw());
                break;

            //ハンモックを動かす
            case "hammock":
                StartCoroutine(_DecoObjInfo.Hammock());
                break;

            //マンホールをはじけさす
            case "manhole":
                StartCoroutine(_DecoObjInfo.Manhole());
                break;

            //気球を動かす
            case "balloonship":
                StartCoroutine(_DecoObjInfo.BalloonShip());
                break;

        }

        //ぽっくるにアクションを設定し、移動不可にする
        DataManager.ActionMode actionMode = _DecoObjInfo.pocklePos[_appearPosNum].action;
        // The action comes from the same anchor entry as the position, so the pose matches the
        // spot. Movement and CharacterController are turned off because the pockle now follows the
        // decoration's transform.
        _pockle.GetComponent<PockleScript>().SetAction(actionMode);
        _pockle.GetComponent<PockleScript>().isMove = false;
        _pockle.GetComponent<CharacterController>().enabled = false;
    }

    /// <summary>
    /// 引数で指定した番号のぽっくるが入ったPrefabを生成する
    /// </summary>
    /// <param name="_no">何番のぽっくるを作りたいのか</param>
    /// <returns></returns>
    public GameObject CreatePockle(int _no, Transform _parentTransform)
    {
        // _no indexes pockleData.nameEn. The clone is named after the English name, which
        // SelectTexture also uses to build its resource paths.
        string pockleName = MessageManager.Instance.pockleData.nameEn[_no];
        GameObject clone = Instantiate(pocklePrefab, _parentTransform);
        clone.name = pockleName;


        SelectTexture(clone, pockleName);

        PockleScript pockle = clone.GetComponent<PockleScript>();

        pockle.pockleNo = _no;
        pockle.pockleName = pockleName;

        // mapPosGap is a random flat offset of up to 50 units: an angle of 90° and a length of 30
        // give (0, 0, 30). The cos/sin vector is already unit length before it is normalised.
        float randomDirAngle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
        Vector3 randomDir = new Vector3(Mathf.Cos(randomDirAngle), 0, Mathf.Sin(randomDirAngle));
        float randomLength = UnityEngine.Random.Range(0f, 50f);

        pockle.mapPosGap = randomDir.normalized * randomLength;
        // Each created clone is tracked here, whatever path created it.
        pockleList.Add(clone);

        return clone;
    }

    public void SelectTexture(GameObject _pockle, string _pockleName)
    {
        // For the name David this gives Prefab/Pockle/David/David, and the suffixes below form
        // DavidMat, DavidHead and so on.
        string path = "Prefab/Pockle/" + _pockleName + "/" + _pockleName;
        PockleScript p = _pockle.GetComponent<PockleScript>();

        //----------文字列を元に各モデルをインスタンス化----------

        //ぽっくる本体
        if (Resources.Load(path + "Mat"))
        {
            // The same loaded material is assigned to BODY and, when the model has one, to
            // BODY_LOW.
            Material mat = Resources.Load(path + "Mat") as Material;
            _pockle.transform.Find("BODY").GetComponent<Renderer>().material = mat;

            if (_pockle.transform.Find("BODY_LOW"))
            {
                _pockle.transform.Find("BODY_LOW").GetComponent<Renderer>().material = mat;
            }
        }
        else Debug.LogError(path + "Matという名前のファイルは存在しません");

        //頭
        if (Resources.Load(path + "Head"))
        {
            // Each optional part is loaded twice, once to test that it exists and once to
            // instantiate it. A part missing from Resources is skipped, and its PockleScript field
            // is left unset.
            GameObject headTexture = Instantiate(Resources.Load(path + "Head")) as GameObject;
            SetParameter(headTexture, _pockle, "metarig/hips/spine/neck/head", "head");
            p.headModel = headTexture;
        }

        //胴体
        if (Resources.Load(path + "Body"))
        {
            GameObject bodyTexture = Instantiate(Resources.Load(path + "Body")) as GameObject;
            SetParameter(bodyTexture, _pockle, "metarig/hips", "body");
            p.bodyModel = bodyTexture;
        }

        //手
        if (Resources.Load(path + "Hand"))
        {
            GameObject handTexture = Instantiate(Resources.Load(path + "Hand")) as GameObject;
            SetParameter(handTexture, _pockle, "metarig/hips/spine/shoulder.R/upper_arm.R/forearm.R", "hand");
            p.handModel = handTexture;
        }

        //羽
        if (Resources.Load(path + "Wing"))
        {
            GameObject wingTexture = Instantiate(Resources.Load(path + "Wing")) as GameObject;
            SetParameter(wingTexture, _pockle, "metarig/hips/spine", "wing");
            p.wingModel = wingTexture;
        }
        //羽独自モデルがないばあいは共通モデルを装着
        else
        {
            // The listed names get no wing at all; every other kind without its own wing gets the
            // shared Prefab/Pockle/wing.
            switch (_pockleName)
            {
                case "Turtle":
                case "King":
                case "Peacock":
                case "Samurai":
                case "Worm":
                case "Diver":
                    break;
                default:
                    GameObject wingTexture = Instantiate(Resources.Load("Prefab/Pockle/wing")) as GameObject;
                    SetParameter(wingTexture, _pockle, "metarig/hips/spine", "wing");
                    p.wingModel = wingTexture;
                    break;
            }
        }
    }

    /// <summary>
    /// _path is a slash-separated bone path under the clone, resolved with Transform.Find. The part
    /// is scaled to 0.01 and given a fixed local position and rotation for its part name; an
    /// unknown _name keeps whatever local pose the reparenting left.
    /// </summary>
    private void SetParameter(GameObject _obj, GameObject _clone, string _path, string _name)
    {
        _obj.transform.parent = _clone.transform.Find(_path).gameObject.transform;
        _obj.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        switch (_name)
        {
            case "head":
                _obj.transform.localPosition = new Vector3(0.0f, -0.107f, 0.0038f);
                _obj.transform.localEulerAngles = new Vector3(0.36f, 0f, 0f);
                break;
            case "body":
                _obj.transform.localPosition = new Vector3(0.0f, -0.007f, 0.0380f);
                _obj.transform.localEulerAngles = new Vector3(-60f, 0f, 0f);
                break;
            case "wing":
                _obj.transform.localPosition = new Vector3(0.00f, -0.04f, 0.0025f);
                _obj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                break;
            case "hand":
                _obj.transform.localPosition = new Vector3(0.099f, -0.037f, -0.0100f);
                _obj.transform.localEulerAngles = new Vector3(2.3f, 6.3f, 102.4f);
                break;
        }
        // The layer is copied to the part and to its direct children only; deeper descendants keep
        // their own layers.
        _obj.layer = _clone.layer;
        foreach (Transform children in _obj.transform)
        {
            children.gameObject.layer = _clone.layer;
        }
    }

    //ぽっくるの不透明度を変更
    public void SetPockleOpacity(GameObject _pockle, float _opacity)
    {
        // Writes the shader float _Alpha on each renderer. Reading Renderer.material gives each
        // renderer its own material instance, so other pockles that share the asset are not
        // changed.
        PockleScript pScript = _pockle.GetComponent<PockleScript>();

        _pockle.transform.Find("BODY").GetComponent<Renderer>().material.SetFloat("_Alpha", _opacity);
        _pockle.transform.Find("BODY_LOW").GetComponent<Renderer>().material.SetFloat("_Alpha", _opacity);

        if (pScript.bodyModel != null)
        {
            pScript.bodyModel.GetComponent<Renderer>().material.SetFloat("_Alpha", _opacity);
        }
        if (pScript.headModel != null)
        {
            pScript.headModel.GetComponent<Renderer>().material.SetFloat("_Alpha", _opacity);
        }
        if (pScript.handModel != null)
        {
            pScript.handModel.GetComponent<Renderer>().material.SetFloat("_Alpha", _opacity);
        }
        if (pScript.wingModel != null)
        {
            // The wing material sits on a child named Wing, not on the wing root; a wing model
            // without that child is left as it is.
            if (pScript.wingModel.transform.Find("Wing"))
            {
                pScript.wingModel.transform.Find("Wing").gameObject.GetComponent<Renderer>().material.SetFloat("_Alpha", _opacity);
            }
        }
    }

    /// <summary>
    /// 出会った時に発見フラグをたててから破壊する
    /// </summary>
    /// <param name="_pockle"></param>
    public void DeletePockle(GameObject _pockle)
    {
        // Both find records are updated and saved before anything reads them, because the
        // first-find test and the completion scan below depend on the new count.
        int pockleNo = _pockle.GetComponent<PockleScript>().pockleNo;

        //発見数を加算し、セーブする
        foundCount[pockleNo]++;

        // Only this pockle's slot of the saved array is rewritten; the whole name-keyed dictionary
        // is saved separately below.
        PlayerPrefsEx.ExchangeIntArray(DataManager.ARRAY_FOUND_COUNT, pockleNo, foundCount[pockleNo]);

        string pockleName = _pockle.GetComponent<PockleScript>().pockleName;
        if (!dictFoundCount.ContainsKey(pockleName))
        {
            dictFoundCount[pockleName] = 0;
        }
        dictFoundCount[pockleName]++;

        PlayerPrefsEx.SetDictionary(DataManager.DICT_FOUND_COUNT, dictFoundCount);


        //カメラの下の地面位置を取得し、移動位置に設定する
        if (Physics.Raycast(MoveManager.Instance.CamTrans.position, Vector3.down, out RaycastHit hit, 30, TouchManager.Instance.groundLayer))
        {
            TouchManager.Instance.SetMovePosition(hit.point);
        } else
        {
            TouchManager.Instance.SetMovePosition(MoveManager.Instance.CamTrans.position + Vector3.down * MoveManager.Instance.viewHeight);
        }


        bool isFinish = false;
        //新種を発見した場合、ずかんのぽっくるを再生成してＮＥＷを表示する
        if (dictFoundCount.GetValueEx(pockleName, 0) == 1)
        {
            Debug.Log("新種発見！");

            //未発見表示を消し、ぽっくるのオブジェクトを消去し、差し替える
            Destroy(ZukanManager.Instance.boxList[pockleNo].GetComponent<BoxScript>().pockle);
            ZukanManager.Instance.CreateListPockle(pockleNo, ZukanManager.Instance.boxList[pockleNo]);

            //差し替えたぽっくるのアニメーション制御＋名前テキストの更新
            BoxScript boxScript = ZukanManager.Instance.boxList[pockleNo].GetComponent<BoxScript>();
            boxScript.pockle.GetComponent<Animator>().speed = 1.0f;
            boxScript.nameText.text = MessageManager.Instance.pockleData.nameJa[pockleNo];

            Debug.Log("メニュータブ通知");

            GameManager.Instance.menuButtonBudge.SetActive(true);
            GameManager.Instance.zukanTabNewBudge.SetActive(true);

            //NEW表示をして帰る
            ZukanManager.Instance.boxList[pockleNo].GetComponent<BoxScript>().newImage.SetActive(true);
            // Clearing the flag lets LoadPockle spawn the next undiscovered kind.
            GameManager.Instance.isAppearNewPockle = false;


            //フルコンプしていた時のクライマックス演出
            for (int i = 1; i < MessageManager.Instance.pockleData.nameEn.Length; i++)
            {
                // Walks numbers from 1 upward and breaks at the first kind not yet found. The
                // finale fires only when the walk reaches the last index with every kind found and
                // the completed flag still unset; if kind 7 is unfound, the loop stops at 7.
                if (dictFoundCount.GetValueEx(MessageManager.Instance.pockleData.nameEn[i], 0) >= 1)
                {
                    if (i == MessageManager.Instance.pockleData.nameEn.Length - 1 && !PlayerPrefsEx.GetBool(DataManager.IS_COMPLETED_ALL))
                    {
                        SoundManager.Instance.PlaySE(SoundManager.Instance.SE_fanfare);
                        StartCoroutine(SoundManager.Instance.FadeOutChangeBGM(SoundManager.Instance.BGM_god, 2f));
                        GameManager.Instance.canvasWatch.SetActive(false);
                        GameManager.Instance.canvasUI.SetActive(false);
                        MessageManager.Instance.DisplayMessageNumber(70);
                        if (godByeByeSequence != null)
                        {
                            // Stops any running exit tween before the guide is pulled back to the
                            // camera for the finale.
                            godByeByeSequence.Kill();
                        }
                        SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Camera);
                        // isFinish suppresses the usual delayed exit further down.
                        isFinish = true;
                    }
                }
                else
                {
                    Debug.Log("まだ全種類見つけていない");
                    break;
                }
            }


        }

        Debug.Log(MessageManager.Instance.pockleData.nameJa[pockleNo] + "を発見、" + dictFoundCount[pockleName] + "人目");

        //チャレンジでの発見数 + 1
        ChallengeManager.Instance.AddAndCheckChallengeValue(ChallengeNumber.FindPockle);

        // Destroyed only after every read of its PockleScript above.
        Destroy(_pockle);

        if (!isFinish)
        {
            // After a normal find, a guide that is in camera mode is sent away one second later
            // through InvokeGodByeBye. This is skipped during the tutorial and after the finale.
            if (PlayerPrefsEx.GetBool(DataManager.IS_FINISHED_TUTORIAL) && SingletonSerializedMonoBehaviour<PockleManager>.Instance.god.GetComponent<GodScript>().godMode == DataManager.GodMode.Camera)
            {
                Invoke(nameof(InvokeGodByeBye), 1);
            }
        }
    }

    #region ぽっくる捜索

    /// <summary>
    /// カメラとの距離が一番近いぽっくるを特定する
    /// </summary>
    public void SearchNearPockle()
    {
        // 0 doubles as "nothing found yet", so an empty list leaves nearPockle null and the
        // distance at 0.
        GameManager.Instance.nearPockleDist = 0;
        GameManager.Instance.nearPockle = null;
        for (int i = 0; i < pockleList.Count; i++)
        {
            float dist = Vector3.Distance(MoveManager.Instance.CamParentTrans.position, pockleList[i].transform.position);

            if (GameManager.Instance.nearPockleDist == 0 || GameManager.Instance.nearPockleDist > dist)
            {
                GameManager.Instance.nearPockleDist = dist;
                GameManager.Instance.nearPockle = pockleList[i].gameObject;
            }
        }
    }
    /// <summary>
    /// カメラとの距離が一番遠いぽっくるを特定する
    /// </summary>
    public void SearchFarPockle()
    {
        // The distance must be strictly greater than the current longest, so a pockle at distance
        // 0 is never picked; an empty list leaves farPockle null.
        GameManager.Instance.farPockle = null;
        float longest = 0;
        GameObject far = null;
        for (int i = 0; i < pockleList.Count; i++)
        {
            float dist = Vector3.Distance(MoveManager.Instance.CamParentTrans.position, pockleList[i].transform.position);

            if (dist > longest)
            {
                far = pockleList[i].gameObject;
                longest = dist;
            }
        }

        if (far != null)
        {
            GameManager.Instance.farPockle = far;
        }
    }


    public void SetRandomPosition(GameObject _pockle)
    {
        // The int bound excludes 5, so one draw in five (value 0) gives a fixed pockle that does
        // not walk; the rest walk.
        bool isBalloon = UnityEngine.Random.Range(0, 5) == 0;
        _pockle.GetComponent<PockleScript>().isMove = !isBalloon;
        _pockle.GetComponent<CharacterController>().enabled = !isBalloon;

        Vector3 genPos = Vector3.zero;
        Quaternion genAngle = Quaternion.Euler(Vector3.zero);
        if (isBalloon)
        {
            //着地しないぽっくるは固定の位置・角度オブジェクトから生成する
            _pockle.GetComponent<PockleScript>().isMove = !isBalloon;
            _pockle.GetComponent<CharacterController>().enabled = !isBalloon;
            int whileCount = 0;
            GameObject posAngleObj = null;
            do
            {
                // Random children of posAngleFixed are drawn until CheckGroundTag accepts one.
                // After 101 draws the loop gives up and uses the last child drawn anyway.
                int rand = UnityEngine.Random.Range(0, GameManager.Instance.posAngleFixed.transform.childCount);
                posAngleObj = GameManager.Instance.posAngleFixed.transform.GetChild(rand).gameObject;
                whileCount++;
                if (whileCount > 100)
                {
                    Debug.LogError("Whileエラー発生！");
                    break;
                }
            } while (!GameManager.Instance.CheckGroundTag(posAngleObj));

            genPos = posAngleObj.transform.position;
            genAngle = posAngleObj.transform.rotation;
        }
        else
        {
            int whileCount = 0;
            // Ground spots: a random point 12 to 200 units from the world origin in XZ is raycast
            // straight down from height 20 over 30 units, so only hits between heights 20 and -10
            // count, and only if the hit collider passes CheckGroundTag.
            LayerMask layerMask = TouchManager.Instance.groundLayer | TouchManager.Instance.objectLayer;
            do
            {
                float randomDirAngle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
                Vector3 randomDir = new Vector3(Mathf.Cos(randomDirAngle), 0, Mathf.Sin(randomDirAngle));
                float randomLength = UnityEngine.Random.Range(12f, 200f);
                Vector3 randomPosGap = randomDir.normalized * randomLength;
                if (Physics.Raycast(new Vector3(randomPosGap.x, 20, randomPosGap.z), Vector3.down, out RaycastHit hit, 30, layerMask))
                {
                    if (GameManager.Instance.CheckGroundTag(hit.collider.gameObject))
                    {
                        genPos = hit.point;
                    }
                }

                whileCount++;
                if (whileCount > 100)
                {
                    Debug.LogError("Whileエラー発生！");
                    break;
                }
            } while (genPos == Vector3.zero);

            Debug.LogWarning(whileCount + "回目でぽっくる生成");
            // Walking pockles get a random yaw; fixed ones keep the rotation of their anchor
            // object.
            genAngle = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0));
        }

        _pockle.transform.SetPositionAndRotation(genPos, genAngle);
    }

    /// <summary>
    /// 案内係のアニメーションをトリガーさせる
    /// </summary>
    public void SetGodAction(string _actionName)
    {
        // Does nothing before SetGodMode has created the guide.
        if (god != null)
        {
            god.GetComponent<Animator>().SetTrigger(_actionName);
        }
    }

    public void SetGodMode(DataManager.GodMode _godMode)
    {
        // The guide is created on first use, whatever mode is requested.
        if (god == null)
        {
            god = Instantiate(godPrefab);
            god.GetComponent<GodScript>().godLookPos = TutorialManager.Instance.godLookPos;
        }

        // Activated in every mode, including Out, which deactivates it again further down.
        god.SetActive(true);

        switch (_godMode)
        {
            //カメラモードの場合はカメラに追従させ、タッチ判定を無効にする
            case DataManager.GodMode.Camera:
                god.GetComponent<GodScript>().core.GetComponent<SphereCollider>().enabled = false;

                god.transform.SetParent(MoveManager.Instance.CamParentTrans);
                // godMode still holds the previous mode here because it is only updated at the
                // end. Coming back from Out, the guide is put 20 units up and 50 ahead of the
                // camera; otherwise it keeps its position.
                if (god.GetComponent<GodScript>().godMode == DataManager.GodMode.Out)
                {
                    god.transform.position = MoveManager.Instance.CamTrans.position + MoveManager.Instance.CamTrans.up * 20 + MoveManager.Instance.CamTrans.forward * 50;
                }
                god.transform.LookAt(MoveManager.Instance.CamTrans);

                break;

            //公園モードの場合はタッチ判定を有効にする
            case DataManager.GodMode.Park:
                // Before the tutorial ends, Park mode changes only the active state and the
                // recorded mode.
                if (PlayerPrefsEx.GetBool(DataManager.IS_FINISHED_TUTORIAL))
                {
                    god.GetComponent<GodScript>().core.GetComponent<SphereCollider>().enabled = true;
                    god.transform.SetParent(GameManager.Instance.pockleBox.transform);
                }
                break;

            case DataManager.GodMode.Return:
                //退場演出
                SetGodAction(GodActionName.ByeBye);
                // Timeline: the ByeBye trigger fires now, then after a 3 s delay verticalValue
                // rises to 1 over 1 s with InBack easing. The jump sound plays at 3.5 s, and on
                // completion the guide switches to Out and the sequence clears itself.
                godByeByeSequence = DOTween.Sequence();
                godByeByeSequence.
                    Append(
                    DOTween.To(() => god.GetComponent<GodScript>().verticalValue, value => god.GetComponent<GodScript>().verticalValue = value, 1, 1)
                    .SetEase(Ease.InBack)
                    .SetDelay(3)
                    )
                    .OnComplete(() =>
                    {
                        SetGodMode(DataManager.GodMode.Out);

                        godByeByeSequence.Kill();
                        godByeByeSequence = null;
                    });

                godByeByeJumpSoundCoroutine = StartCoroutine(SoundManager.Instance.DelayPlaySE(SoundManager.Instance.SE_jump, 3.5f));
                break;

            case DataManager.GodMode.Out:
                // Out resets verticalValue to 0, disables touch, reparents the guide to pockleBox
                // at the park spot and hides it.
                god.GetComponent<GodScript>().verticalValue = 0;
                god.GetComponent<GodScript>().core.GetComponent<SphereCollider>().enabled = false;
                god.transform.SetParent(GameManager.Instance.pockleBox.transform);
                god.transform.position = godPosPark.transform.position;
                god.SetActive(false);
                break;
        }
        // Recorded last in every mode. For Return, the Out set later by the tween's completion
        // overwrites this value.
        god.GetComponent<GodScript>().godMode = _godMode;
    }


    /// <summary>
    /// Parameterless wrapper so that Invoke can call SetGodMode(Return) by name after a delay.
    /// </summary>
    private void InvokeGodByeBye()
    {
        SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Return);
    }
    #endregion
}
