/*
 * Holds a Unity game's level-design simulator, several small scene behaviours, the daily-challenge
 * manager and tables of named constants. The simulator is driven from inspector buttons. Each find
 * picks the first undiscovered pockle whose decoration requirements it can afford and buys the
 * missing decorations. It then adds hearts, advances level, rank and turn counters, and appends to
 * three parallel log strings. The challenge manager keeps progress and state per challenge in
 * PlayerPrefsEx int arrays and rebuilds its UI list from them; a state moves from 0 to 1 on
 * completion and to 2 when the reward is taken. Cars, clouds, stars and billboards each adjust
 * their own Transform every frame.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#region  LevelDisignChecker
/// <summary>
/// Simulation state lives in plain serialized fields. Init must run, then InitPockleInfo, before
/// any find, because FindPockle indexes pockleInfo and the purchase checks look decoration names up
/// in dictDecoNum.
/// </summary>
public class LevelDisignChecker : SingletonSerializedMonoBehaviour<LevelDisignChecker> {
    [ReadOnly] public int touchCount;
    [ReadOnly] public int levelTouchCount;
    [ReadOnly] public int level;
    [ReadOnly] public int levelPoint;
    /// <summary>
    /// Earned by every find and spent on decorations with payment type 1.
    /// </summary>
    [ReadOnly] public int heart;
    /// <summary>
    /// Raised by 100 on each level up and spent on decorations with payment type 2.
    /// </summary>
    [ReadOnly] public int goldHeart;
    /// <summary>
    /// Finds left in the current turn; when it reaches zero a new turn begins.
    /// </summary>
    [ReadOnly] public int turnValue;
    [ReadOnly] public int turnCount;
    /// <summary>
    /// On every completed find, levelupString, findPockleString and rankUpString each get exactly
    /// one comma-terminated entry, which is empty when nothing happened, so the n-th entry of all
    /// three describes the same find.
    /// </summary>
    [Multiline] public string levelupString;
    [Multiline] public string findPockleString;
    [Multiline] public string rankUpString;
    /// <summary>
    /// Touches needed to reach each level, indexed by the level reached.
    /// </summary>
    [ReadOnly] public int[] levelTouchCounts;
    public PockleInfo[] pockleInfo;

    [Button("初期化", ButtonSizes.Gigantic)]
    public void Init() {
        touchCount = 0;
        levelTouchCount = 0;
        level = 1;
        levelPoint = 0;
        heart = 0;
        goldHeart = 0;
        turnValue = 1;
        turnCount = 0;
        levelupString = string.Empty;
        findPockleString = string.Empty;
        rankUpString = string.Empty;

        // One PockleInfo per row of the pockle name table; row 0 is created but every loop below
        // starts at 1.
        int pockleNum = MessageManager.Instance.pockleData.nameEn.Length;
        pockleInfo = new PockleInfo[pockleNum];
        for (int i = 0; i < pockleNum; i++) {
            pockleInfo[i] = new PockleInfo();
        }

        // Clearing both dictionaries means InitPockleInfo has to run again before FindPockle can
        // resolve decoration names.
        dictHasValue.Clear();
        dictDecoNum.Clear();

        // 100 slots, written at index level on each level up.
        levelTouchCounts = new int[100];
    }

    /// <summary>
    /// dictHasValue holds the owned count per lower-case decoration name; dictDecoNum maps the same
    /// name to its row in decorationData.
    /// </summary>
    public Dictionary<string, int> dictHasValue = new Dictionary<string, int>();
    public Dictionary<string, int> dictDecoNum = new Dictionary<string, int>();

    [Button("配列情報初期化", ButtonSizes.Small)]
    public void InitPockleInfo() {
        // Copies Japanese names into pockleInfo and registers every decoration row with an owned
        // count of 0; row 0 is skipped in both tables.
        for (int i = 1; i < MessageManager.Instance.pockleData.nameEn.Length; i++) {
            pockleInfo[i].name = MessageManager.Instance.pockleData.nameJa[i];
        }
        for (int i = 1; i < MessageManager.Instance.decorationData.nameEn.Length; i++) {
            string decoName = MessageManager.Instance.decorationData.nameEn[i].ToLower();
            // When two rows lower-case to the same name, the first row's index is kept and later
            // rows are ignored.
            if (!dictHasValue.ContainsKey(decoName)) {
                dictHasValue[decoName] = 0;
                dictDecoNum[decoName] = i;
            }
        }
        // The simulation starts owning one cardboard: the 0 set above becomes 1.
        dictHasValue["cardboard"]++;
    }

    [Button("ぽっくる発見*100", ButtonSizes.Gigantic)]
    public void FindPockle100() {
        // The batch buttons just call FindPockle repeatedly, so counters, logs and turns advance
        // exactly as with single clicks.
        for (int i = 0; i < 100; i++) {
            FindPockle();
        }
    }

    [Button("ぽっくる発見*10", ButtonSizes.Gigantic)]
    public void FindPockle10() {
        for (int i = 0; i < 10; i++) {
            FindPockle();
        }
    }

    [Button("ぽっくる発見", ButtonSizes.Gigantic)]
    public void FindPockle() {
        // Both touch counters advance before any check, so they count the call even when it
        // returns early below.
        touchCount++;
        levelTouchCount++;
        int pockleNum = 0;
        bool isNew = false;
        // Scans in table order and takes the first undiscovered pockle whose requirements pass.
        // CheckRequireObj also buys the missing decorations, so this scan spends hearts as a side
        // effect.
        for (int i = 1; i < MessageManager.Instance.pockleData.nameEn.Length; i++) {
            if (pockleInfo[i].find == 0) {
                if (CheckRequireObj(i)) {
                    pockleNum = i;
                    isNew = true;
                    break;
                }
            }
        }

        // 新しく見つけられるぽっくるがいない時
        if (pockleNum == 0) {
            // Falls back to a uniformly random pockle that has already been found. With none found
            // yet, the call logs an error and returns after only the two touch counters have
            // changed.
            List<int> pockleFind = new List<int>();
            for (int i = 1; i < MessageManager.Instance.pockleData.nameEn.Length; i++) {
                if (pockleInfo[i].find > 0) {
                    pockleFind.Add(i);
                }
            }
            if (pockleFind.Count == 0) {
                Debug.LogError("出現できるぽっくるが存在しません");
                return;
            }
            pockleNum = pockleFind[UnityEngine.Random.Range(0, pockleFind.Count)];
        }
        // ハートにぽっくるのレアリティ*10、ランクアップボーナス*10加算
        int rare = int.Parse(MessageManager.Instance.pockleData.heart[pockleNum]) * 10;
        // Example: a heart value of "3" and rank 2 give rare 30 plus bonus 20, so 50 points go to
        // both levelPoint and heart.
        int bonus = pockleInfo[pockleNum].rank * 10;
        int point = rare + bonus;
        levelPoint += point;
        heart += point;

        // A new species logs its index in findPockleString; a repeat find logs an empty entry.
        if (isNew) {
            Debug.Log($"<color=green>新種</color>{MessageManager.Instance.pockleData.nameJa[pockleNum]}({rare}+{bonus})発見/{levelPoint}pt");
            findPockleString += $"{pockleNum},";
        }
        else {
            Debug.Log($"{MessageManager.Instance.pockleData.nameJa[pockleNum]}({rare}+{bonus})/{levelPoint}pt");
            findPockleString += $",";
        }

        // At most one level up per find. With a threshold of 100 and levelPoint 230, 100 is
        // subtracted, leaving 130, and level increments; the surplus is only tested again on the
        // next find.
        if (levelPoint >= int.Parse(MessageManager.Instance.levelData.levelUpPoint[level])) {
            int levelUpPoint = int.Parse(MessageManager.Instance.levelData.levelUpPoint[level]);
            levelPoint -= levelUpPoint;
            level++;
            Debug.Log($"{levelUpPoint}pt使用/<color=red>レベル{level}にアップ</color>");

            // レベルアップすると金のハート+100
            goldHeart += 100;
            // The touches spent on this level are stored under the new level number, then the
            // per-level counter restarts.
            levelTouchCounts[level] = levelTouchCount;
            levelTouchCount = 0;
            levelupString += level + ",";
        }
        else {
            levelupString += $",";
        }

        // find is incremented before the rank test so this find counts toward the next rank.
        pockleInfo[pockleNum].find++;

        // Integer division: with an interval of 5, rank rises on the 5th, 10th and 15th find, at
        // most one rank per find, and stops once rankup_limit is reached.
        if (pockleInfo[pockleNum].find / GameManager.rankup_interval > pockleInfo[pockleNum].rank && pockleInfo[pockleNum].rank < GameManager.rankup_limit) {
            pockleInfo[pockleNum].rank++;
            Debug.Log(MessageManager.Instance.pockleData.nameJa[pockleNum] + "のランクが" + pockleInfo[pockleNum].rank + "に上がりました！");
            rankUpString += $"{pockleNum},";
        } else {
            rankUpString += $",";
        }

        // Each find uses one slot of the turn. When the slots run out, turnCount increments and
        // the new turn size is whatever GameManager.GetMaxPockleValue returns for the current
        // level.
        turnValue--;
        if (turnValue <= 0) {
            turnCount++;
            turnValue = GameManager.Instance.GetMaxPockleValue(level);
            Debug.Log("--------------待機--------------" + turnValue + "人出現！");
        }
    }

    /// <summary>
    /// The requirement string holds slash-separated name:count pairs. Purchases are made only after
    /// the whole set passes the affordability check.
    /// </summary>
    public bool CheckRequireObj(int _pockleNum) {
        string requireObj = MessageManager.Instance.pockleData.requireObj[_pockleNum];
        string[] stringArray = requireObj.Split('/');
        if (CheckCanPurchaseObjs(stringArray)) {
            PurchaseAll(stringArray, _pockleNum);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A dry run: it works on local copies of heart and goldHeart so that several requirements paid
    /// in the same currency are tested against their combined cost, and no real state changes.
    /// </summary>
    public bool CheckCanPurchaseObjs(string[] _stringArray) {
        bool canPurchase = true;
        int heartLeft = this.heart;
        int goldHeartLeft = this.goldHeart;

        for (int i = 0; i < _stringArray.Length; i++) {
            // Once one pair fails, the loop stops at the top of the next iteration.
            if (canPurchase == false) {
                break;
            }

            string[] pair = _stringArray[i].Split(':');
            // A pair without a ':' fails the whole check.
            if (pair.Length <= 1) {
                Debug.LogError("アイテムもしくは数量が記述されていません");
                canPurchase = false;
                break;
            }

            string decorationName = pair[0].ToLower();
            // Short names map to one specific variant. The same table appears in PurchaseAll, and
            // both must match or the check and the purchase would resolve to different
            // decorations.
            switch (decorationName) {
                case "balloon": decorationName = "balloonred"; break;
                case "trashbox": decorationName = "trashboxcan"; break;
                case "vending": decorationName = "vendingred"; break;
                case "tent": decorationName = "tentgreen"; break;
            }
            int requireNum = int.Parse(pair[1]);

            int decorationNum = dictDecoNum[decorationName];
            int decorationLevel = int.Parse(MessageManager.Instance.decorationData.level[decorationNum]);
            int decorationPrice = int.Parse(MessageManager.Instance.decorationData.price[decorationNum]);

            // A decoration whose level exceeds the player's fails the check; the continue then
            // reaches the break at the top of the loop.
            if (level < decorationLevel) {
                canPurchase = false;
                continue;
            }

            int decorationPaymentType = int.Parse(MessageManager.Instance.decorationData.paymentType[decorationNum]);
            switch (decorationPaymentType) {
                // Payment type 0 needs no currency and always passes here.
                case 0:
                    break;
                case 1: // ハートで支払う
                    // Only the shortfall is charged, to the test and to the running balance.
                    // Example: price 10, need 3, own 2 needs and subtracts 10.
                    if (heartLeft < (decorationPrice * (requireNum - dictHasValue[decorationName]))) {
                        canPurchase = false;
                    } else {
                        heartLeft -= decorationPrice * Mathf.Max(0, requireNum - dictHasValue[decorationName]);
                    }
                    break;
                case 2: // 金のハートで支払う
                    // Same shortfall rule in gold hearts: an already-satisfied requirement passes
                    // the test and subtracts nothing.
                    if (goldHeartLeft < (decorationPrice * (requireNum - dictHasValue[decorationName]))) {
                        canPurchase = false;
                    } else {
                        goldHeartLeft -= decorationPrice * Mathf.Max(0, requireNum - dictHasValue[decorationName]);
                    }
                    break;
            }
        }

        return canPurchase;
    }

    /// <summary>
    /// Buys the shortfall of each required decoration one unit at a time, changing the real
    /// balances and ownership counts. Owned decorations are kept, not consumed, so later pockles
    /// can count them again. Example: need 3 and own 1 gives two purchases.
    /// </summary>
    public void PurchaseAll(string[] _stringArray, int _pockleNum) {
        for (int i = 0; i < _stringArray.Length; i++) {
            string[] pair = _stringArray[i].Split(':');
            string decorationName = pair[0].ToLower();
            int requireNum = int.Parse(pair[1]);

            switch (decorationName) {
                case "balloon": decorationName = "balloonred"; break;
                case "trashbox": decorationName = "trashboxcan"; break;
                case "vending": decorationName = "vendingred"; break;
                case "tent": decorationName = "tentgreen"; break;
            }

            int decorationNum = dictDecoNum[decorationName];
            int decorationPrice = int.Parse(MessageManager.Instance.decorationData.price[decorationNum]);

            // A requirement that is already met spends nothing.
            if (dictHasValue[decorationName] < requireNum) {
                int shortage = requireNum - dictHasValue[decorationName];
                for (int j = 0; j < shortage; j++) {
                    int decorationPaymentType = int.Parse(MessageManager.Instance.decorationData.paymentType[decorationNum]);
                    switch (decorationPaymentType) {
                        // Type 0 adds the item without charging anything.
                        case 0:
                            dictHasValue[decorationName]++;
                            Debug.Log($"{MessageManager.Instance.pockleData.nameJa[_pockleNum]}のために動画を見て<color=blue>{decorationName}を買いました</color>");
                            break;
                        case 1: // ハートで支払う
                            // Each unit is charged only if the balance still covers it; otherwise
                            // that unit is not added and the loop moves on.
                            if (heart >= decorationPrice) {
                                heart -= decorationPrice;
                                dictHasValue[decorationName]++;
                                Debug.Log($"{MessageManager.Instance.pockleData.nameJa[_pockleNum]}のために{decorationPrice}pt使用して<color=blue>{decorationName}を買いました</color>");
                            }
                            break;
                        case 2: // 金のハートで支払う
                            if (goldHeart >= decorationPrice) {
                                goldHeart -= decorationPrice;
                                dictHasValue[decorationName]++;
                                Debug.Log($"{MessageManager.Instance.pockleData.nameJa[_pockleNum]}のために<color=yellow>金のハートを{decorationPrice}pt</color>使用して<color=blue>{decorationName}を買いました</color>");
                            }
                            break;
                    }
                }
            }
        }
    }
}
#endregion LevelDisignChecker

#region CarScript
/// <summary>
/// Moves the object by move each frame and wraps it across a ±300 x range, picking a new texture on
/// every wrap.
/// </summary>
public class CarScript : MonoBehaviour {

    Transform myTransform;
    public Vector3 move;
    public Material myMaterial;

    // Use this for initialization
    void Start()
    {
        // Caches the Transform and sets an initial texture before the first Update.
        myTransform = this.GetComponent<Transform>();
        ChangeColor();
    }

    // Update is called once per frame
    void Update()
    {
        // Past x 300 the car reappears at -290, inside the bound, so on the next frame it moves
        // again instead of wrapping back; the branch below mirrors this at the left edge.
        if (myTransform.position.x > 300f) {
            Vector3 newPos = myTransform.position;
            newPos.x = -290.0f;
            myTransform.position = newPos;
            ChangeColor();
        }
        else if (myTransform.position.x < -300f) {
            Vector3 newPos = myTransform.position;
            newPos.x = 290.0f;
            myTransform.position = newPos;
            ChangeColor();
        }
        else {
            // Translate defaults to local space, and move is applied once per frame exactly as
            // given.
            myTransform.Translate(move);
        }


    }

    void ChangeColor()
    {
        // Integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can be
        // picked.
        myMaterial.mainTexture = GameManager.Instance.carColor[UnityEngine.Random.Range(0, GameManager.Instance.carColor.Length)];
    }
}
#endregion CarScript

#region CloudScript
/// <summary>
/// 回転を制御するコンポーネント。 
/// </summary>
public class CloudScript : MonoBehaviour {
    private Transform _transform;
    [UnityEngine.SerializeField] [UnityEngine.Range(0, 50)] public float speed;
 
    private void Start() {
        _transform = this.GetComponent<Transform>();
    }
 
    private void LateUpdate() {
        // speed is in degrees per second about Y; multiplying by deltaTime keeps the turn rate the
        // same at any frame rate, e.g. speed 20 at 50 fps turns 0.4 degrees per frame.
        _transform.Rotate(new Vector3(0, speed * Time.deltaTime, 0));
    }
}
#endregion CloudScript

#region StarScript
/// <summary>
/// Resets world rotation to zero in LateUpdate, after Update-phase rotations, so the object ends
/// each frame unrotated even when a parent turns.
/// </summary>
public class StarScript : MonoBehaviour {
    private Transform _transform;
 
    private void Start() {
        _transform = this.GetComponent<Transform>();
    }
 
    private void LateUpdate() {
        _transform.eulerAngles = Vector3.zero;
    }
}
#endregion StarScript

#region LookAtCamera
/// <summary>
/// Turns the object to face the main camera about the vertical axis only.
/// </summary>
public class LookAtCamera : MonoBehaviour {
    void Update ()
    {
        Vector3 h_pos = Camera.main.transform.position;
        // Replacing the target's height with the object's own keeps the look direction horizontal,
        // so the object stays upright.
        h_pos.y = transform.position.y;
        transform.LookAt(h_pos);
    }
}
#endregion LookAtCanera

#region LookAtCameraAll
/// <summary>
/// 常時カメラの方を向いてくれるオブジェクト。 
/// </summary>
public class LookAtCameraAll : MonoBehaviour {
    void Update() {
        // Unlike LookAtCamera, this also tilts to follow the camera's height.
        transform.LookAt(Camera.main.transform.position);
    }
}
#endregion LookAtCanera

#region ChallengeManager
/// <summary>
/// Shows daily challenges from stored progress and applies completion and rewards. Per challenge,
/// state 0 is in progress, 1 is completed and 2 is reward taken.
/// </summary>
public class ChallengeManager : SingletonMonoBehaviour<ChallengeManager> {
    [ReadOnly] public float moveDist;                            //歩いた距離（カメラの移動距離）
    [ReadOnly] public float moveGoalDist;                        //歩く距離のチャレンジのゴール距離
    /// <summary>
    /// One instantiated list unit per challenge, indexed by the ChallengeNumber constants.
    /// </summary>
    [ReadOnly] public GameObject[] challengeLists;              //リスト数
    public TextMeshProUGUI restTimeText;                                    //デイリーチャレンジの残り時間
    public GameObject challengeScrollView;                                  //チャレンジのスクロールビュー
    public Color challengeCompleteColor;                                    //チャレンジ完了時の色
    public Color challengeProgressColor;                                    //チャレンジ途中の色
    public GameObject challengeUnitPrefab;                                  //リスト用プレハブ
    public GameObject challengeListBox;                                     //リストの入る箱
    /// <summary>
    /// Length of challengeLists and of both stored challenge arrays.
    /// </summary>
    public const int CHALLENGE_LIST_VALUE = 6;                              //デイリーチャレンジの種類数
    /// <summary>
    /// Index 0 is the heart sprite, 1 the ticket and 2 the gold heart, as assigned in
    /// UpdateChallengeList.
    /// </summary>
    public Sprite[] rewardImage;
    private void Start() {
        Debug.Log("ChallengeManagerのStart");

        //初期化とリストの生成
        challengeLists = new GameObject[CHALLENGE_LIST_VALUE];
        // The list has to be built first, because the next line reads the goal (5000) from the
        // MoveDistance unit.
        SingletonMonoBehaviour<ChallengeManager>.Instance.UpdateChallengeList();

        //デイリーチャレンジのゴール距離を記録
        moveGoalDist = challengeLists[ChallengeNumber.MoveDistance].GetComponent<ChallengeUnitScript>().goalValue;
    }

    //残り時間を更新する処理
    public void UpdateRestTimeText() {
        //デイリーチャレンジのページが開かれてたら
        if (SingletonMonoBehaviour<GameManager>.Instance.canvasChallenge.activeSelf) {

            //現在の時間
            long currentTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;

            //残り時間
            long restTime = SingletonMonoBehaviour<DataManager>.Instance.timeEndDailyChallenge - currentTime;

            //デイリーチャレンジの時間は負の値を取らないようにする
            if (restTime < 0) {
                // Once the deadline has passed, a new one is set for the end of today and all
                // challenge progress is cleared before the remaining time is recomputed.
                ResetLimitTime();
                restTime = SingletonMonoBehaviour<DataManager>.Instance.timeEndDailyChallenge - currentTime;
            }
            //残り時間表示
            System.TimeSpan t = new System.TimeSpan(0, 0, (int)restTime + 1);
            // The added second makes the display count down to 1 rather than 0; e.g. 3661 seconds
            // left shows 01:01:02.
            restTimeText.text = "残り " +  string.Format("{0:D2}時間{1:D2}分{2:D2}秒", t.Hours, t.Minutes, t.Seconds) + "（午前00:00にリセットされます）";
        }
    }
    //残り時間のリセット
    public void ResetLimitTime() {
        //二十四時のDatetime型の構成
        int year = DateTime.Now.Year;
        // The deadline is 23:59:59 local time on the current day, stored in whole seconds since
        // DateTime's zero point, the same unit UpdateRestTimeText compares against.
        int month = DateTime.Now.Month;
        int day = DateTime.Now.Day;
        DateTime dateTime = new DateTime(year, month, day, 23, 59, 59);

        //次の一日までの時間
        SingletonMonoBehaviour<DataManager>.Instance.timeEndDailyChallenge = dateTime.Ticks / TimeSpan.TicksPerSecond;
        // Persisting the deadline lets the reset survive a restart.
        PlayerPrefsEx.SetLong(DataManager.TIME_END_DAILY_CHALLENGE, SingletonMonoBehaviour<DataManager>.Instance.timeEndDailyChallenge);

        //デイリーチャレンジの移動距離の初期化
        SingletonMonoBehaviour<ChallengeManager>.Instance.moveDist = 0;

        //チャレンジ値の初期化
        PlayerPrefsEx.SetIntArray(DataManager.ARRAY_CHALLENGE_VALUE, new int[CHALLENGE_LIST_VALUE]);

        //チャレンジ状態値(localID)の初期化
        PlayerPrefsEx.SetIntArray(DataManager.ARRAY_CHALLENGE_STATE, new int[CHALLENGE_LIST_VALUE]);

        // Rebuilds the list so the cleared states show at once.
        UpdateChallengeList();
    }
    //リストの更新。ゲーム開始時に行う
    public void UpdateChallengeList() {
        // Becomes true once any challenge is completed but unclaimed and never goes back; the
        // badge is set from it on every pass, so after the loop it is shown exactly when at least
        // one reward is waiting.
        bool todaysChallengeCompleted = false;

        // Both arrays hold one slot per challenge, indexed by challenge number.
        int[] challengeValues = PlayerPrefsEx.GetIntArray(DataManager.ARRAY_CHALLENGE_VALUE);
        int[] challengeStates = PlayerPrefsEx.GetIntArray(DataManager.ARRAY_CHALLENGE_STATE);

        for (int i = 0; i < challengeLists.Length; i++) {
            //初期化
            string theme = string.Empty;        //チャレンジ内容
            float rate = 0;                     //進行度を計算する
            int value = 0;                      //進行値
            int goal = 0;                       //進行のゴール値
            //リストユニットの生成
            if (challengeLists[i] == null) {
                //チャレンジ数生成・追加
                challengeLists[i] = Instantiate(challengeUnitPrefab, challengeListBox.transform);

                //生成したリストゲームオブジェクトを取得し名前を付ける
                GameObject challengeObj = challengeLists[i];
                challengeObj.name = "List" + i;
                ChallengeUnitScript unitScript = challengeObj.GetComponent<ChallengeUnitScript>();
                unitScript.num = i; //リスト通し番号

                //順次追加していく。
                //追加リスト
                switch (i) {
                    // AllChallenge's goal of 5 matches the five other challenges, since each
                    // completion adds one to its value.
                    case ChallengeNumber.FindPockle:  //召喚チャレンジ
                        unitScript.goalValue = 20;
                        theme = "おじぽっくるを " + unitScript.goalValue + "人 見つける";
                        unitScript.challengeRewardType = DataManager.RewardType.Heart;
                        unitScript.challengeRewardValue = 300;
                        break;
                    case ChallengeNumber.MoveDistance: //歩く距離
                        unitScript.goalValue = 5000;
                        theme = "公園内を " + unitScript.goalValue + "m 歩きまわる";
                        unitScript.challengeRewardType = DataManager.RewardType.Ticket;
                        unitScript.challengeRewardValue = 1;
                        break;
                    case ChallengeNumber.UseMagic: //魔法チャレンジ
                        unitScript.goalValue = 8;
                        theme = "まほうを " + unitScript.goalValue + "回 使用する";
                        unitScript.challengeRewardType = DataManager.RewardType.Ticket;
                        unitScript.challengeRewardValue = 1;

                        break;

                    case ChallengeNumber.WatchAd: //動画１
                        unitScript.goalValue = 5;
                        theme = "動画広告を " + unitScript.goalValue + "回 見る";
                        unitScript.challengeRewardType = DataManager.RewardType.Ticket;
                        unitScript.challengeRewardValue = 1;
                        break;
                    case ChallengeNumber.GetFood: //デイリーチャレンジ４
                        unitScript.goalValue = 10;
                        theme = "おつまみを " + unitScript.goalValue + "回 ひろう";
                        unitScript.challengeRewardType = DataManager.RewardType.Ticket;
                        unitScript.challengeRewardValue = 1;
                        break;
                    case ChallengeNumber.AllChallenge: //全部のチャレンジを達成するチャレンジ（すべて達成しても完了とならない）
                        unitScript.goalValue = 5;
                        theme = "すべてのデイリーチャレンジを達成する";
                        unitScript.challengeRewardType = DataManager.RewardType.GoldHeart;
                        unitScript.challengeRewardValue = 100;
                        break;
                }

                #region 報酬のスプライトを設定
                // Picks the reward icon by reward type using the rewardImage order.
                switch (unitScript.challengeRewardType) {
                    case DataManager.RewardType.Heart:
                        unitScript.itemImage.sprite = rewardImage[0];
                        break;
                    case DataManager.RewardType.Ticket:
                        unitScript.itemImage.sprite = rewardImage[1];
                        break;
                    case DataManager.RewardType.GoldHeart:
                        unitScript.itemImage.sprite = rewardImage[2];
                        break;
                }
                #endregion

                unitScript.itemImage.SetNativeSize();

                //テキスト
                unitScript.themeText.text = theme;
                unitScript.rewardValueText.text = unitScript.challengeRewardValue.ToString();
            }

            //challnegeStateに応じて解放状況を決める
            ChallengeUnitScript challengeUnit = challengeLists[i].GetComponent<ChallengeUnitScript>();
            // State 1 or more means completed; 2 means completed and rewarded.
            bool isCompleted = challengeStates[i] >= 1 ? true : false;
            bool isRewarded = challengeStates[i] >= 2 ? true : false;
            challengeUnit.isCompleted = isCompleted;
            challengeUnit.isRewarded = isRewarded;

            #region バー計算

            // 達成値
            goal = challengeUnit.goalValue;
            // 達成状態
            value = isCompleted ? goal : challengeValues[i];

            //進行バーの色を設定
            challengeUnit.progressBar.GetComponent<Image>().color = isCompleted ? SingletonMonoBehaviour<ChallengeManager>.Instance.challengeCompleteColor : SingletonMonoBehaviour<ChallengeManager>.Instance.challengeProgressColor;

            // White marks a claimable button; the rewarded and unfinished cases use the colour
            // parsed from the hex string instead.
            Color getButtonColor = Color.white;

            //完了してるか
            if (isRewarded) {
                challengeUnit.rateText.text = " 達成！";
                challengeUnit.buttonText.text = "受け取り済み";
                ColorUtility.TryParseHtmlString("#00000096", out getButtonColor);
            } else {
                if (isCompleted) {
                    challengeUnit.rateText.text = " 達成！";
                    challengeUnit.buttonText.text = "受け取る";
                } else {
                    challengeUnit.rateText.text = value + " / " + goal;
                    challengeUnit.buttonText.text = "未達成";
                    ColorUtility.TryParseHtmlString("#00000096", out getButtonColor);
                }
            }
            challengeUnit.getButton.GetComponent<Image>().color = getButtonColor;

            //進行度
            rate = (float)value / goal;
            // A completed challenge gets rate 1 because value was set to goal, which puts it first
            // when sorting.
            challengeUnit.rate = rate;

            //进行度を修正
            float x = Mathf.Clamp(rate * 500, 0, 500);
            // The bar width is 500 times rate, clamped to 0–500; e.g. 3 of 8 gives 187.5.
            challengeUnit.progressBar.GetComponent<RectTransform>().sizeDelta = new Vector2(x, 30); //バー表示

            #endregion 

            //最新の未完了のチャレンジが変更された際にオブジェクトを表示させる。
            if (isCompleted == true && isRewarded == false) {
                todaysChallengeCompleted = true;
            }
            SingletonMonoBehaviour<GameManager>.Instance.challengeTabBudge.SetActive(todaysChallengeCompleted);

        }

        //リストのソート
        if (challengeLists.Length > 0) {
            SortList();
        }

    }
    //リストをソートする処理
    public void SortList() {

        //一番後ろ以外は未完了リストか完了したが報酬受け取りのリスト。未完了のリストを先にもってくる
        for (int i = 0; i < challengeLists.Length - 1; i++) {
            // A bubble sort over the child order of challengeListBox, not over the challengeLists
            // array. Each inner pass moves a higher rate one step toward the top, so children end
            // up ordered from highest to lowest rate, and then AllChallenge is moved to the end.
            for (int j = challengeLists.Length - 1; j > i; j--) {
                if (challengeListBox.transform.GetChild(j).GetComponent<ChallengeUnitScript>().rate > challengeListBox.transform.GetChild(j - 1).GetComponent<ChallengeUnitScript>().rate) {
                    challengeListBox.transform.GetChild(j).transform.SetSiblingIndex(j - 1);
                }
            }
        }
        //全達成チャレンジは常に一番最後
        challengeLists[ChallengeNumber.AllChallenge].transform.SetAsLastSibling();

    }
    //リストの報酬受け取り時に受け取った時の処理
    public void GetReward(int _num) {
        // The badge is hidden here; UpdateChallengeList below turns it back on if another reward
        // is still waiting.
        GameManager.Instance.challengeTabBudge.SetActive(false);

        //状態を2（受け取り済み）に更新
        PlayerPrefsEx.ExchangeIntArray(DataManager.ARRAY_CHALLENGE_STATE, _num, 2);

        //対象のリストを取得
        ChallengeUnitScript challengeUnitScp = challengeLists[_num].GetComponent<ChallengeUnitScript>();

        //報酬受け取りの処理
        int addPoint = challengeUnitScp.challengeRewardValue;
        // Heart and gold-heart amounts are divided by 10 before spawning while the popup shows the
        // full value: 300 hearts become CreateHeart(30) and 100 gold hearts CreateGoldHeart(10).
        // Tickets pass their full count.
        switch (challengeUnitScp.challengeRewardType) {
            case DataManager.RewardType.Heart:

                GameManager.Instance.OpenMenu(false);
                GameManager.Instance.PopUpText("獲得", "ハートを" + challengeUnitScp.challengeRewardValue + "\n獲得しました");
                addPoint /= 10;

                SingletonMonoBehaviour<TouchManager>.Instance.CreateHeart(addPoint);
                break;

            case DataManager.RewardType.Ticket:

                GameManager.Instance.OpenMenu(false);
                GameManager.Instance.PopUpText("獲得", "チケットを" + challengeUnitScp.challengeRewardValue + "枚\n獲得しました");

                SingletonMonoBehaviour<TouchManager>.Instance.CreateTicket(addPoint);
                break;

            case DataManager.RewardType.GoldHeart:

                GameManager.Instance.OpenMenu(false);
                GameManager.Instance.PopUpText("獲得", "金のハートを" + challengeUnitScp.challengeRewardValue + "\n獲得しました");
                addPoint /= 10;

                SingletonMonoBehaviour<TouchManager>.Instance.CreateGoldHeart(addPoint);
                break;
        }

        //リストを更新
        UpdateChallengeList();

        //効果音。こいん
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_coin);
    }

    //移動距離を取得して、距離のデイリーチャレンジのゴール条件をみたしてるかチェック。
    public void AddMoveDistance() {
        // Straight-line distance from the last recorded start to the camera parent, scaled by 1/4:
        // moving 40 units adds 10.
        float addDist = Vector3.Distance(SingletonMonoBehaviour<MoveManager>.Instance.moveStartPos, SingletonMonoBehaviour<MoveManager>.Instance.CamParentTrans.position) / 4;
        moveDist += addDist;
        // Resetting the start point means the next call adds only the new segment.
        SingletonMonoBehaviour<MoveManager>.Instance.moveStartPos = SingletonMonoBehaviour<MoveManager>.Instance.CamParentTrans.position;

        //移動した距離がゴール距離を超えたら
        int moveState = PlayerPrefsEx.GetIntArray(DataManager.ARRAY_CHALLENGE_STATE)[ChallengeNumber.MoveDistance];
        // Completes only from state 0 and only once moveDist strictly exceeds the goal; the
        // completion also counts one step toward AllChallenge.
        if (moveState == 0 && moveDist > moveGoalDist) {
            PlayerPrefsEx.ExchangeIntArray(DataManager.ARRAY_CHALLENGE_STATE, ChallengeNumber.MoveDistance, 1);
            AddAndCheckChallengeValue(ChallengeNumber.AllChallenge);
            GameManager.Instance.challengeTabBudge.SetActive(true);
            Debug.Log("メニュータブ通知");
            GameManager.Instance.menuButtonBudge.SetActive(true);
        }
    }

    //チャレンジ値を増やす処理
    public void AddAndCheckChallengeValue(int _challengeNum) {
        // Reads, increments and writes back the stored progress value for this challenge.
        int challengeValue = PlayerPrefsEx.GetIntArray(DataManager.ARRAY_CHALLENGE_VALUE)[_challengeNum];
        challengeValue++;
        PlayerPrefsEx.ExchangeIntArray(DataManager.ARRAY_CHALLENGE_VALUE, _challengeNum, challengeValue);

        //チャレンジの値を更新し達成してたら、表示を増やす
        int challengeState = PlayerPrefsEx.GetIntArray(DataManager.ARRAY_CHALLENGE_STATE)[_challengeNum];
        // Completion happens once, from state 0. When AllChallenge itself completes, the nested
        // call finds its state already at 1 and only increments its value, so the recursion stops
        // there.
        if (challengeState == 0 && challengeValue >= SingletonMonoBehaviour<ChallengeManager>.Instance.challengeLists[_challengeNum].GetComponent<ChallengeUnitScript>().goalValue) {
            PlayerPrefsEx.ExchangeIntArray(DataManager.ARRAY_CHALLENGE_STATE, _challengeNum, 1);
            AddAndCheckChallengeValue(ChallengeNumber.AllChallenge);
            Debug.Log("メニュータブ通知");
            GameManager.Instance.challengeTabBudge.SetActive(true);
            GameManager.Instance.menuButtonBudge.SetActive(true);
        }
    }            
}
#endregion ChallengeManager
#region NewDirectory
#region LayerName
/// <summary>
/// レイヤーの名前を定数に格納している。
/// </summary>
public class LayerName {
    /// <summary>
    /// Layer names kept as constants so every lookup shares one spelling.
    /// </summary>
    public const string Camera = "Camera";
    public const string Pockle = "Pockle";
    public const string Ground = "Ground";
    public const string Background = "Background";
    public const string Object = "Object";
    public const string Decoration = "Decoration";
};
#endregion LayerName
#region TagName
/// <summary>
/// タグの名前を定数に格納している。
/// </summary>
public class TagName {
    /// <summary>
    /// Tag names kept as constants so every comparison shares one spelling.
    /// </summary>
    public const string Pockle = "Pockle";
    public const string God = "God";
    public const string Obstacle = "Obstacle";
    public const string Water = "Water";
    public const string Food = "Food";
    public const string Decoration = "Decoration";
    public const string Area0 = "Area0";
    public const string Area1 = "Area1";
    public const string Area2 = "Area2";
    public const string Area3 = "Area3";
    public const string Area4 = "Area4";
    public const string Area5 = "Area5";
    public const string TVScreen = "TVScreen";
};
#endregion TagName
#region GodActionName
/// <summary>
/// 神様がしてる行動の名前を定数に格納している。
/// </summary>
public class GodActionName {
    /// <summary>
    /// Names for the god's actions kept as constants.
    /// </summary>
    public const string Magic = "Magic";
    public const string Point = "Point";
    public const string UpHand = "UpHand";
    public const string UpBothHands = "UpBothHands";
    public const string MagicDance = "MagicDance";
    public const string ByeBye = "ByeBye";
};
#endregion GodActionName
#region AdName
public class AdName {
    /// <summary>
    /// Ad network identifiers kept as constants.
    /// </summary>
    public const string unityads = "unityads";
    public const string admob = "admob";
    public const string adfuri = "adfuri";
};
#endregion AdName
#region CanvasNumber
/// <summary>
/// キャンバスに勝手に数字がつけられて管理
/// </summary>
public class CanvasNumber {
    /// <summary>
    /// Numeric ids for the menu canvases; None is 0.
    /// </summary>
    public const int None = 0;
    public const int Zukan = 1;
    public const int Magic = 2;
    public const int Decoration = 3;
    public const int Challenge = 4;
    public const int Setting = 5;
    public const int Shop = 6;
};
#endregion CanvasName
#region ChallengeNumber 
/// <summary>
/// チャレンジ番号
/// </summary>
public class ChallengeNumber {
    /// <summary>
    /// Indices into challengeLists and the stored challenge arrays. Each must stay below
    /// CHALLENGE_LIST_VALUE (6), and AllChallenge is the one moved last by SortList.
    /// </summary>
    public const int FindPockle = 0;
    public const int MoveDistance = 1;
    public const int UseMagic = 2;
    public const int WatchAd = 3;
    public const int GetFood = 4;
    public const int AllChallenge = 5;
};
#endregion ChallengeNumber
#region PocklePos
/// <summary>
/// Serializable so inspectors can edit these position-and-action pairs as fields or arrays.
/// </summary>
[System.Serializable]
public class PocklePos {
    public GameObject posObj;
    public DataManager.ActionMode action;
}
#endregion PocklePos   
#endregion NewDirectory
