/*
 * Turns mouse or touch input into game actions. A press that does not start on UI and drags less
 * than 20 pixels before release counts as a tap. Each tap is raycast into the scene, and the tag
 * of the collider it hits decides what happens: camera movement, touching a creature or the god,
 * collecting food, removing a decoration or opening a web page. Update tracks the press position
 * and drag offset, and LateUpdate clears the per-touch flags once that frame's Update has used
 * them. Rewards go through CreateHeart, CreateGoldHeart and CreateTicket, which add to PlayerPrefs
 * counters and spawn a capped number of UI icons. The god bonus runs across several calls:
 * TouchGod computes godHeartValue, ShowGetWaitingBonusPopUp displays it, and GetGodHeart pays it
 * through CreateGodHeart or CreateDoubleGodHeart, both of which reset it to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using DG.Tweening;

/// <summary>
/// Singleton component, so other managers reach its reward and particle methods through
/// SingletonMonoBehaviour&lt;TouchManager&gt;.Instance.
/// </summary>
public class TouchManager : SingletonMonoBehaviour<TouchManager>
{
    // パーティクルプレファブ
    [Header("パーティクルプレファブ")]
    public GameObject Particle_shock;
    /// <summary>
    /// Particle_spray and Particle_sprayTwinkle are spawned on the first four repeat touches of a
    /// creature. Particle_smokePockle is spawned when the creature is removed, and
    /// Particle_smokeTouch marks ground taps.
    /// </summary>
    public GameObject Particle_spray;
    public GameObject Particle_sprayTwinkle;
    public GameObject Particle_smokeTouch;
    public GameObject Particle_smokePockle;

    // UIプレファブ
    [Header("UIプレファブ")]
    public GameObject heartPrefab;
    /// <summary>
    /// Icons spawned by CreateHeart and CreateGoldHeart. Each copy is parented under heartBox or
    /// goldHeartBox.
    /// </summary>
    public GameObject goldHeartPrefab;
    public GameObject ticketPrefab;

    [Header("BOOL")]
    [ReadOnly]
    public bool canSwipeHeart;  // ハートがスワイプできるか
    /// <summary>
    /// Set on every press from SystemManager.IsHitUI and copied to IT_Gesture. It stays set until
    /// LateUpdate clears it, so the release frame's Update can still skip the raycast for presses
    /// that began on UI.
    /// </summary>
    [ReadOnly]
    public bool isTouchDownUI;

    // カメラ親
    [Header("カメラ親")]
    public GameObject CamParentObj; // カメラ親
    /// <summary>
    /// Cached from CamParentObj in Start.
    /// </summary>
    [ReadOnly]
    public Transform CamParentTransform;

    // ゲームオブジェクト
    [Header("ゲームオブジェクト")]
    public GameObject pin;  // ピン
    public GameObject heartBox;    // ハートの親オブジェクト
    public GameObject goldHeartBox;    // ハートの親オブジェクト
    public GameObject ticketBox;    // 免許皆伝の親オブジェクト
    public GameObject heartGoal;   // ハートのゴール 
    public GameObject goldHeartGoal;   // ハートのゴール 
    public GameObject ticketGoal;   // 免許皆伝のゴール 

    // 色
    [Header("色")]
    public Color enablePinColor;     // ピンの有効な色
    /// <summary>
    /// Tint given to the pin's projector material when a tap lands on an obstacle or on ground that
    /// CheckGroundTag rejects.
    /// </summary>
    public Color disablePinColor;    // ピンの無効な色

    // レイヤー
    [Header("レイヤー")]
    public LayerMask cameraLayer;
    public LayerMask pockleLayer;
    public LayerMask groundLayer;
    public LayerMask objectLayer;
    /// <summary>
    /// decorationLayer joins the tap raycast mask only while decoration editing is on and no build
    /// object is selected.
    /// </summary>
    public LayerMask decorationLayer;

    // レイキャストの情報
    private RaycastHit hit; // レイの情報
    /// <summary>
    /// Reused by the fallback ground search, which takes only this ray's direction, not its origin.
    /// </summary>
    private Ray ray;// レイ

    // タッチの動作
    private Vector3 touchDownPos;   // タッチダウンした位置
    /// <summary>
    /// Screen-pixel offset of the current pointer from the press point. It is updated every held
    /// frame and read on release to tell a tap from a swipe.
    /// </summary>
    public Vector3 touchPos;    // タッチダウンした位置からの差

    // 神ハート
    public int godHeartValue;   // 神ハートのハートの数

    private static Dictionary<string, int> gk;

    // 動ける距離
    float maxMoveDist = 100;

    /// <summary>
    /// Prepares the physics layers and the starting camera position before the first tap.
    /// </summary>
    private void Start()
    {
        CamParentTransform = CamParentObj.transform;

        // レイヤー(クライメラとポックルは当たらないように設定)
        int camLayerNum = LayerMask.NameToLayer(LayerName.Camera);
        // LayerMask.NameToLayer returns -1 for a layer name that does not exist, so these names
        // must match the project's layer settings.
        int pockleLayerNum = LayerMask.NameToLayer(LayerName.Pockle);
        int groundLayerNum = LayerMask.NameToLayer(LayerName.Ground);

        // レイヤー同士が衝突しないようにする
        Physics.IgnoreLayerCollision(camLayerNum, pockleLayerNum);
        // The camera rig's collider passes through creatures and terrain instead of being stopped
        // by them.
        Physics.IgnoreLayerCollision(camLayerNum, groundLayerNum);

        // Seeds moveStartPos with the current camera parent position. SetMovePosition measures
        // travel distance from moveStartPos, which this class sets only here.
        SingletonMonoBehaviour<MoveManager>.Instance.moveStartPos = SingletonMonoBehaviour<MoveManager>.Instance.CamParentTrans.position;
    }

    /// <summary>
    /// Handles the press, the held frames and the release in that order. All three can happen in
    /// one frame for a very quick click.
    /// </summary>
    private void Update()
    {
        // In NoTouch mode, press tracking is skipped as well, so touchDownPos and isTouchDownUI
        // keep their values from the last touch.
        if (SingletonMonoBehaviour<MoveManager>.Instance.cameraMode == DataManager.CameraMode.NoTouch)
        {
            return;
        }

        // 最初にタッチした時
        if (Input.GetMouseButtonDown(0))
        {
            // UIの方を押したかどうか
            isTouchDownUI = SystemManager.IsHitUI();
            // Mirrors the flag into IT_Gesture, so gesture code ignores gestures that began on UI.
            IT_Gesture.isTouchDownUI = isTouchDownUI;
            // タッチした位置を取得
            touchDownPos = Input.mousePosition;
            // The pin is hidden at each press and only shown again when a tap is blocked.
            pin.SetActive(false);
        }

        // 押している時
        if (Input.GetMouseButton(0))
        {
            // 今押している位置とタッチした真際の位置の差
            touchPos = Input.mousePosition - touchDownPos;

            // スワイプ判定チェック
            SingletonMonoBehaviour<TutorialManager>.Instance.CheckSwipe();
        }

        // タッチ終了
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing during tutorial step 1 empties the gesture progress image.
            if (SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum == 1)
            {
                SingletonMonoBehaviour<TutorialManager>.Instance.gestureRateImage.fillAmount = 0;
            }

            // マウスダウンの位置とアップの位置の差を取る
            float dist = Vector3.Distance(Vector2.zero, touchPos) ;

            // touchPos holds the offset from the last held frame. For example, a drag of (12,15)
            // gives 19.2 and counts as a tap, while (15,15) gives about 21.2 and is treated as a
            // swipe.
            if (dist < 20 && !isTouchDownUI)
            {
                // タッチしている位置から正面に向かってレイ（光線）を飛ばす
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                // Decorations are left out of the mask by default, so normal taps pass through
                // them to the ground behind.
                LayerMask layer = groundLayer | pockleLayer | objectLayer;

                // Only when editing with nothing being built can decorations be hit, which lets
                // the Decoration case remove them.
                if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.isEdit && SingletonSerializedMonoBehaviour<DecorationManager>.Instance.buildObj == null)
                {
                    layer = groundLayer | pockleLayer | objectLayer | decorationLayer;
                }

                // rayが当たったオブジェクト情報を格納
                if (Physics.Raycast(ray, out hit, maxMoveDist, layer))
                {
                    // Dispatches on the hit collider's tag. A tag not listed here does nothing.
                    // The edit-mode returns leave Update, which has no work after the switch.
                    switch (hit.collider.tag)
                    {
                        // Ground areas move the camera only if GameManager.CheckGroundTag accepts
                        // the hit object. Otherwise the disabled-coloured pin marks the spot 2
                        // units above the hit.
                        case TagName.Area0:
                        case TagName.Area1:
                        case TagName.Area2:
                        case TagName.Area3:
                        case TagName.Area4:
                        case TagName.Area5:
                            if (SingletonMonoBehaviour<GameManager>.Instance.CheckGroundTag(hit.collider.gameObject))
                            {
                                // On an accepted ground tap, SetMovePosition starts the move and a
                                // smoke effect appears 0.5 units above the touched point.
                                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_touch);
                                SetMovePosition(hit.point);
                                GameObject particle_smoke = Instantiate(Particle_smokeTouch);
                                particle_smoke.transform.position = hit.point + Vector3.up * 0.5f;
                            }
                            else {
                                pin.transform.position = hit.point + Vector3.up * 2;
                                pin.GetComponent<Projector>().material.color = disablePinColor;
                                pin.SetActive(true);
                            }
                            break;

                        // Water starts a move without the CheckGroundTag test that the area tags
                        // use.
                        case TagName.Water:
                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_touch);
                            SetMovePosition(hit.point);
                            GameObject particle = Instantiate(Particle_smokeTouch);
                            particle.transform.position = hit.point + Vector3.up * 0.5f;
                            break;

                        // Touching a creature is ignored while editing decorations.
                        case TagName.Pockle:
                            if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.isEdit)
                            {
                                return;
                            }
                            SingletonMonoBehaviour<MoveManager>.Instance.cameraMode = DataManager.CameraMode.Watch;
                            // watchObject must be set before TouchPockle runs, because TouchPockle
                            // finds the creature through watchObject's parent.
                            SingletonMonoBehaviour<MoveManager>.Instance.watchObject = hit.collider.gameObject;
                            pin.SetActive(false);
                            TouchPockle();
                            break;

                        // The god is also ignored while editing. Otherwise TouchGod decides
                        // between the tutorial path and the idle bonus.
                        case TagName.God:
                            if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.isEdit)
                            {
                                return;
                            }
                            pin.SetActive(false);
                            TouchGod();
                            break;

                        // Obstacles never start a move. They only show the pin in the disabled
                        // colour 2 units above the hit point.
                        case TagName.Obstacle:
                            pin.transform.position = hit.point + Vector3.up * 2;
                            pin.GetComponent<Projector>().material.color = disablePinColor;
                            pin.SetActive(true);
                            break;

                        // Collecting food lowers the stored food count by one, pays the food's
                        // heartValue through CreateHeart and destroys the food object.
                        case TagName.Food:
                            if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.isEdit)
                            {
                                return;
                            }

                            // 残りの餌の数を減らす
                            PlayerPrefs.SetInt(DataManager.REST_FOOD_VALUE, PlayerPrefs.GetInt(DataManager.REST_FOOD_VALUE) - 1);

                            //　ハートを作る
                            FoodScript food = hit.collider.gameObject.GetComponent<FoodScript>();
                            // Reads FoodScript from the same collider object, so each food's
                            // reward comes from its own component.
                            int foodValue = food.heartValue;
                            CreateHeart(foodValue);
                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_coin);

                            // 餌を削除
                            Destroy(hit.collider.gameObject);

                            // 餌が満腹になる時間を変更
                            long time_full_food = PlayerPrefsEx.GetLong(DataManager.TIME_FULL_FOOD);
                            // The full-food deadline is pushed forward only once it has passed.
                            // For example, with currentTime 1000 and a stored 900, it becomes
                            // 1600; a second food at 1200 leaves 1600 unchanged.
                            if (SingletonMonoBehaviour<GameManager>.Instance.currentTime > time_full_food)
                            {
                                time_full_food = SingletonMonoBehaviour<GameManager>.Instance.currentTime + 600;
                                PlayerPrefsEx.SetLong(DataManager.TIME_FULL_FOOD, time_full_food);
                            }

                            // チャレンジチェック
                            SingletonMonoBehaviour<ChallengeManager>.Instance.AddAndCheckChallengeValue(ChallengeNumber.GetFood);

                            // 餌の説明
                            if (!PlayerPrefsEx.GetBool(DataManager.IS_FINISHED_FOOD_EXPLAIN))
                            {
                                // The flag is saved before the message is shown, so the
                                // explanation appears only for the first food ever collected.
                                PlayerPrefsEx.SetBool(DataManager.IS_FINISHED_FOOD_EXPLAIN, true);
                                SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Camera);
                                SingletonMonoBehaviour<MessageManager>.Instance.DisplayMessageNumber(60);
                            }
                            break;

                        case TagName.Decoration:
                            // Decorations are removed only in edit mode with no build object
                            // selected. In every other mode, a decoration tap does nothing.
                            if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.isEdit && SingletonSerializedMonoBehaviour<DecorationManager>.Instance.buildObj == null)
                            {
                                // Every collider on the object is disabled first, so later
                                // raycasts no longer hit it while RemoveDecoration handles it.
                                Collider[] colliders = hit.collider.gameObject.GetComponents<Collider>();
                                foreach (Collider col in colliders)
                                {
                                    col.enabled = false;
                                }
                                SingletonSerializedMonoBehaviour<DecorationManager>.Instance.RemoveDecoration(hit.collider.gameObject);
                                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_spon);
                            }
                            break;

                        case TagName.TVScreen:
                            // The URL comes from the hit screen's TVScreenTexture. An empty URL
                            // opens nothing.
                            if (hit.collider.GetComponent<TVScreenTexture>().URL != string.Empty)
                            {
                                SingletonMonoBehaviour<WebViewManager>.Instance.OpenWebView(hit.collider.GetComponent<TVScreenTexture>().URL, "CM");
                            }
                            break;
                    }
                } else {
                    // 地面で移動できるように
                    Vector3 rayOrigin = SingletonMonoBehaviour<MoveManager>.Instance.CamParentTrans.position + ray.direction * maxMoveDist;
                    // When the ray hits nothing within maxMoveDist, a point maxMoveDist along the
                    // ray direction from the camera parent is placed at height 20. A downward cast
                    // of 30 units then finds ground between y 20 and -10, so taps toward the
                    // horizon still move the camera.
                    rayOrigin.y = 20;
                    // This search checks only groundLayer, and still requires CheckGroundTag
                    // before moving.
                    if (Physics.Raycast(rayOrigin, Vector3.down, out hit, 30, groundLayer))
                    {
                        // 地面のタグかどうか
                        if (SingletonMonoBehaviour<GameManager>.Instance.CheckGroundTag(hit.collider.gameObject))
                        {
                            SetMovePosition(hit.point);
                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_touch);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after every Update in the frame. The release frame's tap check therefore sees the
    /// press-time isTouchDownUI before it is reset here.
    /// </summary>
    private void LateUpdate()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // canSwipeHeart and both UI flags are reset on every release, whether or not a tap was
            // handled.
            canSwipeHeart = false;
            isTouchDownUI = false;
            IT_Gesture.isTouchDownUI = isTouchDownUI;
        }
    }

    /// <summary>
    /// 歩く位置を設定
    /// </summary>
    /// <param name="_hitPoint"></param>
    public void SetMovePosition(Vector3 _hitPoint)
    {
        // The watch target is dropped on a move, except while editing decorations or during
        // tutorial step 0.
        if (!SingletonSerializedMonoBehaviour<DecorationManager>.Instance.isEdit && SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum != 0)
        {
            SingletonMonoBehaviour<MoveManager>.Instance.RemoveWatchTarget(false);
        }

        SingletonMonoBehaviour<MoveManager>.Instance.enableZoom = false;

        // Switches to Move mode, then sets the target at the tapped point raised by viewHeight.
        // The travel time comes from MathX.ConvertRate applied to the distance from moveStartPos,
        // with 10, maxMoveDist, 2 and 3 as its other arguments.
        SingletonMonoBehaviour<MoveManager>.Instance.cameraMode = DataManager.CameraMode.Move;
        SingletonMonoBehaviour<ChallengeManager>.Instance.AddMoveDistance();

        // 移動する位置
        SingletonMonoBehaviour<MoveManager>.Instance.moveEndPos = _hitPoint;

        // カメラをY軸分上にずらす
        SingletonMonoBehaviour<MoveManager>.Instance.moveEndPos.y = _hitPoint.y + SingletonMonoBehaviour<MoveManager>.Instance.viewHeight;

        // カメラと地面のレイの距離
        float dist = Vector3.Distance(SingletonMonoBehaviour<MoveManager>.Instance.moveStartPos, SingletonMonoBehaviour<MoveManager>.Instance.moveEndPos);

        // レイの距離を時間に変容
        float sec = MathX.ConvertRate(dist, 10, maxMoveDist, 2, 3);

        // レイの距離→秒
        SingletonMonoBehaviour<MoveManager>.Instance.moveSec = sec;

        // 移動開始
        SingletonMonoBehaviour<MoveManager>.Instance.moveTimer = sec;

        // CheckTap runs only after all move fields are set, so the tutorial sees the move already
        // in progress.
        SingletonMonoBehaviour<TutorialManager>.Instance.CheckTap();
    }

    /// <summary>
    /// ポックルを触った時の処理
    /// </summary>
    public void TouchPockle()
    {
        // The tapped collider belongs to a child object. The parent holds PockleScript and is the
        // object that gets the effects and is later deleted.
        GameObject pockleObj = SingletonMonoBehaviour<MoveManager>.Instance.watchObject.transform.parent.gameObject;
        PockleScript ps = pockleObj.GetComponent<PockleScript>();

        SingletonMonoBehaviour<GameManager>.Instance.ChangeCanvas(SingletonMonoBehaviour<GameManager>.Instance.canvasWatch);

        SingletonMonoBehaviour<GameManager>.Instance.followText.GetComponent<FollowTextScript>().followObj = pockleObj;

        SingletonMonoBehaviour<GameManager>.Instance.followText.GetComponent<FollowTextScript>().ChangePos();

        int pockleNo = pockleObj.GetComponent<PockleScript>().pockleNo;
        // The found count is looked up by the English name, with 0 if missing. The label shows the
        // Japanese name and the next ordinal: a count of 2 produces "(3人目)".
        int foundCount = SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictFoundCount.GetValueEx(SingletonMonoBehaviour<MessageManager>.Instance.pockleData.nameEn[pockleNo], 0);
        SingletonMonoBehaviour<GameManager>.Instance.followText.text = SingletonMonoBehaviour<MessageManager>.Instance.pockleData.nameJa[pockleNo] + " (" + (foundCount + 1) + "人目)";
        // 発見した最初のポックルのみ（捕まえたカウントが0の時のみ表示する）
        SingletonMonoBehaviour<GameManager>.Instance.followText.GetComponent<FollowTextScript>().newImage.SetActive(foundCount == 0);

        SingletonMonoBehaviour<GameManager>.Instance.followText.gameObject.SetActive(true);

        // Through tutorial step 5, the watch canvas is hidden again right after ChangeCanvas shows
        // it.
        if (SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum <= 5)
        {
            SingletonMonoBehaviour<GameManager>.Instance.canvasWatch.SetActive(false);
        }

        // まだ触っていない場合
        if (!ps.isTouching)
        {
            // The first touch plays a random duck sound and marks the creature as touched. It also
            // shows the shock effect and shrinks the core SphereCollider radius to 0.2.
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_ducks[Random.Range(0, SingletonMonoBehaviour<SoundManager>.Instance.SE_ducks.Length)]);
            ps.isTouching = true;
            CreateParticle(Particle_shock, pockleObj, 1);
            pockleObj.GetComponent<PockleScript>().core.GetComponent<SphereCollider>().radius = 0.2f;

            // ハラマキの説明
            SingletonMonoBehaviour<TutorialManager>.Instance.ExplainHaramaki(pockleObj);
        }
        else {
            // Each later touch increments touchCount. Touches 1 to 4 fade the creature, and the
            // fifth touch pays out and removes it.
            ps.touchCount++;

            // 回数が5未満
            if (ps.touchCount < 5)
            {
                CreateParticle(Particle_spray, pockleObj, 0.5f);
                CreateParticle(Particle_sprayTwinkle, pockleObj, 0.5f);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_spray);
                // Opacity drops linearly: touch 1 gives 0.8, 2 gives 0.6, 3 gives 0.4 and 4 gives
                // 0.2.
                float alpha = (5 - ps.touchCount) / 5f;
                SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetPockleOpacity(pockleObj, alpha);
                ps.animator.SetTrigger("Spray");
            }
            // 回数が5以上
            else {
                CreateParticle(Particle_sprayTwinkle, pockleObj, 1);
                CreateParticle(Particle_smokePockle, pockleObj, 1);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_ducks[Random.Range(0, SingletonMonoBehaviour<SoundManager>.Instance.SE_ducks.Length)]);

                // The base reward is parsed from pockleData text. int.Parse throws a
                // FormatException on an entry that is not an integer.
                int heartValue = int.Parse(SingletonMonoBehaviour<MessageManager>.Instance.pockleData.heart[pockleNo]);
                int rankValue = 0;
                string pockleName = ps.pockleName;

                // A rank bonus is added only when dictPockleRank has this creature's name;
                // otherwise the bonus is 0.
                if (SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictPockleRank.ContainsKey(pockleName))
                {
                    rankValue = SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictPockleRank[pockleName];
                }

                heartValue = heartValue + rankValue;

                int goldHeartValue = int.Parse(SingletonMonoBehaviour<MessageManager>.Instance.pockleData.goldHeart[pockleNo]);

                // The double-coin window counts as active up to and including timeEndDoubleCoin.
                // It doubles only regular hearts, rank bonus included. For example, base 3 plus
                // rank 2, doubled, gives CreateHeart(10), which adds 100 to HEART. Gold hearts are
                // never doubled.
                bool isDoubleCoinEffect = SingletonMonoBehaviour<DataManager>.Instance.timeEndDoubleCoin >= SingletonMonoBehaviour<GameManager>.Instance.currentTime;
                if (isDoubleCoinEffect)
                {
                    heartValue *= 2;
                    Debug.Log("ダブルハート効果発動！");
                }

                Debug.Log("ハートの生成" + heartValue);
                CreateHeart(heartValue);
                CreateGoldHeart(goldHeartValue);

                // Logged before DeletePockle so the name and scale are still available.
                Debug.Log(pockleObj.name + "を削除" + pockleObj.transform.localScale);

                // ポックルを削除
                SingletonSerializedMonoBehaviour<PockleManager>.Instance.DeletePockle(pockleObj);

                // ブロップブロップブロップ...の演出
                SingletonMonoBehaviour<MessageManager>.Instance.CloseNarration();

                // チュートリアルの時のみ
                SingletonMonoBehaviour<TutorialManager>.Instance.DeleteHaramaki();
            }
        }
    }

    /// <summary>
    /// 神ポックルを触った時の処理
    /// </summary>
    public void TouchGod()
    {
        // チュートリアルの場合
        if (SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum == 2)
        {
            // During tutorial step 2, touching the god only starts the first-contact sequence.
            // Outside it, the idle bonus is offered only in Park mode.
            SingletonMonoBehaviour<TutorialManager>.Instance.FirstContactToGod();
        }
        // 神モードがパークの場合、放置時間からハートの値を算出
        else if (SingletonSerializedMonoBehaviour<PockleManager>.Instance.god.GetComponent<GodScript>().godMode == DataManager.GodMode.Park)
        {
            // Time since the last bonus was collected, in the same units as currentTime.
            long waitTime = SingletonMonoBehaviour<GameManager>.Instance.currentTime - PlayerPrefsEx.GetLong(DataManager.TIME_LAST_GET_WAIT_BONUS);
            godHeartValue = ValueConvertWaitingTime(waitTime);
            // If the idle time converts to 0 hearts, the touch has no effect. Otherwise the god
            // changes mode and the message's callback opens the bonus popup.
            if (godHeartValue > 0)
            {
                SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Camera);
                SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodAction(GodActionName.UpHand);
                SingletonMonoBehaviour<MessageManager>.Instance.DisplayMessageDirect("お前さんがいない間に\nわしもハートを集めておいたぞい", ShowGetWaitingBonusPopUp);
            }
        }
    }

    /// <summary>
    /// 待機放置報酬移動報酬表示
    /// </summary>
    void ShowGetWaitingBonusPopUp()
    {
        // Shows ten times the unit count, the same scaling CreateHeart uses when storing.
        SingletonMonoBehaviour<GameManager>.Instance.getWaitingBonusText.text = (godHeartValue * 10) + "";

        SingletonMonoBehaviour<GameManager>.Instance.PopUpWindow(SingletonMonoBehaviour<GameManager>.Instance.popupGetWaitingBonus);
        // The popup opens with its close button hidden.
        SingletonMonoBehaviour<GameManager>.Instance.popupCloseButton.SetActive(false);
    }

    /// <summary>
    /// 動画を見てハート２倍を押した時の処理
    /// </summary>
    public void WatchVideoForDoubleGodHeart()
    {
        // Closes the bonus popup and its canvas before starting a rewarded video with the
        // DoubleGodHeart reward type.
        SingletonMonoBehaviour<GameManager>.Instance.popupGetWaitingBonus.SetActive(false);
        SingletonMonoBehaviour<GameManager>.Instance.canvasPopUp.SetActive(false);
        SingletonSerializedMonoBehaviour<AdManager>.Instance.WatchVideoAd(DataManager.RewardType.DoubleGodHeart);
    }

    /// <summary>
    /// ハートを獲得
    /// </summary>
    /// <param name="isDouble"></param>
    public void GetGodHeart(bool isDouble)
    {
        // Closes every popup, then shows a message whose callback pays either the normal or the
        // doubled bonus.
        SingletonMonoBehaviour<GameManager>.Instance.CloseAllPopUp();

        if (isDouble)
        {
            SingletonMonoBehaviour<MessageManager>.Instance.DisplayMessageDirect("そいや！そいや！",CreateDoubleGodHeart);
        }else{
            SingletonMonoBehaviour<MessageManager>.Instance.DisplayMessageDirect("そいや！", CreateGodHeart);
        }
        // InvokeNextMessage runs 1.6 seconds later. It advances the message and sets the god's
        // mode to Return.
        Invoke(nameof(InvokeNextMessage), 1.6f);

        SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodAction(GodActionName.Point);

        // In debug mode, the analytics event name gets a DEBUG_ prefix so debug sessions are
        // recorded under a separate event.
        string guestLogName = (SingletonMonoBehaviour<DebugManager>.Instance.isDebug ? "DEBUG_" : string.Empty) + "神ぽっくるハート選択";
        var parameters = new Dictionary<string, object>
            {
                { "2倍を選択したか" , isDouble},
            };
        Analytics.CustomEvent(guestLogName,parameters);

    }

    void InvokeNextMessage()
    {
        SingletonMonoBehaviour<MessageManager>.Instance.NextMessage();
        SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Return);
    }

    /// <summary>
    /// 神ポックルのハート生成
    /// </summary>
    void CreateGodHeart()
    {
        // Pays godHeartValue hearts and 1 gold heart, then zeroes the value so a repeat callback
        // pays no more regular hearts. Saving the current time restarts the idle interval used by
        // TouchGod.
        CreateHeart(godHeartValue);
        CreateGoldHeart(1);
        godHeartValue = 0;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_coin);
        SingletonMonoBehaviour<GameManager>.Instance.ChangeCanvas(SingletonMonoBehaviour<GameManager>.Instance.canvasUI);

        // 最後にハートを獲得した時間を更新
        PlayerPrefsEx.SetLong(DataManager.TIME_LAST_GET_WAIT_BONUS,SingletonMonoBehaviour<GameManager>.Instance.currentTime);
    }

    /// <summary>
    /// 神ポックルのハート生成（２倍）
    /// </summary>
    void CreateDoubleGodHeart()
    {
        // Same as CreateGodHeart but with twice the hearts and 2 gold hearts. It also zeroes the
        // value and restarts the idle interval.
        CreateHeart(godHeartValue * 2);
        CreateGoldHeart(2);
        godHeartValue = 0;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_coin);
        SingletonMonoBehaviour<GameManager>.Instance.ChangeCanvas(SingletonMonoBehaviour<GameManager>.Instance.canvasUI);

        // 最後にハートを獲得した時間を更新
        PlayerPrefsEx.SetLong(DataManager.TIME_LAST_GET_WAIT_BONUS, SingletonMonoBehaviour<GameManager>.Instance.currentTime);
    }

    /// <summary>
    /// 待機放置時間をボーナスの値に変更する
    /// </summary>
    /// <param name="_waitTime"></param>
    /// <returns></returns>
    public int ValueConvertWaitingTime(long _waitTime)
    {
        // Converts idle time into heart units in tiers. Under 3600, the result is 0, and negative
        // times also give 0. From 3600, it gives 5, then 1 more per further 3600 (up to 5), then 1
        // per 10800 (up to 6), then 1 per 86400 (up to 14), for a maximum of 30.
        int heartValue = 0;

        int minAmount = 60;

        //　１時間以上
        if (_waitTime >= minAmount * 60)
        {
            heartValue += 5;
            _waitTime -= minAmount * 60;

            int unitCount;
            int unitTime = minAmount * 60;
            // Each tier uses only the time left over after the earlier tiers. For example, 30000
            // gives 5, leaving 26400, which is 7 units clamped to 5; that gives 10 and leaves
            // 8400, which is too short for the next tier, so the result is 10.
            if (_waitTime >= unitTime)
            {
                unitCount = Mathf.Clamp((int)(_waitTime / unitTime), 0, 5);
                heartValue += unitCount;
                _waitTime -= unitTime * unitCount;
            }
            unitTime = minAmount * 60 * 3;
            if (_waitTime >= unitTime)
            {
                unitCount = Mathf.Clamp((int)(_waitTime / unitTime), 0, 6);
                heartValue += unitCount;
                _waitTime -= unitTime * unitCount;
            }
            // Continuing with 200000: 5, then 5 (leaving 178400), then 6 (leaving 113600), then 1
            // day, for a total of 17.
            unitTime = minAmount * 60 * 24;
            if (_waitTime >= unitTime)
            {
                unitCount = Mathf.Clamp((int)(_waitTime / unitTime), 0, 14);
                heartValue += unitCount;
                _waitTime -= unitTime * unitCount;
            }
        }
        return heartValue;
    }

    /// <summary>
    /// パーティクルを生成
    /// </summary>
    /// <param name="particle_obj"></param>
    /// <param name="parent_obj"></param>
    /// <param name="duration"></param>
    public void CreateParticle(GameObject particle_obj, GameObject parent_obj, float duration)
    {
        // The effect is not parented, so it stays in place after the parent object is deleted. It
        // starts 0.1 units above the parent's position.
        GameObject particle = Instantiate(particle_obj);
        particle.transform.position = parent_obj.transform.position + Vector3.up * 0.1f;
        ParticleSystem particlePC = particle.GetComponent<ParticleSystem>();
        // The system must be stopped before main.duration can be set, because Unity does not allow
        // changing the duration while the system is playing. Simulate(0) resets it to its start
        // before Play.
        particlePC.Stop();
        particle.GetComponent<ParticleSystem>().Simulate(0.0f);
        var main = particlePC.main;
        main.duration = duration;
        particlePC.Play();
    }

    /// <summary>
    /// ハートを生成
    /// </summary>
    /// <param name="value"></param>
	public void CreateHeart(int value)
    {
        // Adds value*10 to both the HEART total and the level points, while spawning only value
        // icons. For example, a value of 3 adds 30 to each and spawns 3 hearts.
        PlayerPrefs.SetInt(DataManager.HEART, PlayerPrefs.GetInt(DataManager.HEART) + value * 10);

        // レベル計算用ポイント
        PlayerPrefs.SetInt(DataManager.LEVEL_POINT, PlayerPrefs.GetInt(DataManager.LEVEL_POINT) + value *10);

        int rateCanvas = 640;
        // Converts screen pixels to a 640-high space. On 1920x1080, rate is about 0.593, so width
        // is about 938 and height is 440.
        float rate = (float)rateCanvas / Screen.height; // 画面サイズの倍率

        // 画面の横幅と高さをCanvas基準にする
        float width = Screen.width * rate - 200;
        // With those numbers, icons land at x within about ±750 (4/5 of width) and y within ±220
        // (half of height).
        float height = Screen.height * rate - 200;

        // A value of 0 or less spawns no icons, but the stored totals are still changed by
        // value*10.
        for (int i = 1; i <= value; i++)
        {
            GameObject heart = Instantiate(heartPrefab);
            heart.transform.SetParent(heartBox.transform, false);

            // 位置をランダムにしていく
            float x = Random.Range(-width / 5f * 4, width / 5f * 4);
            float y = Random.Range(-height / 2, height / 2);

            heart.GetComponent<HeartScript>().pos = new Vector2(x, y);
        }
        // 最大数を超えた分削除
        if (heartBox.transform.childCount > GameManager.max_heart_value)
        {
            // Oldest icons go first: the lowest child indices are deleted with a 0.05 s stagger.
            // For example, with a cap of 50 and 53 children, children 0 to 2 delete after 0, 0.05
            // and 0.10 s.
            int overCount  = heartBox.transform.childCount - GameManager.max_heart_value;

            float delay = 0f;
            for (int i = 0; i < overCount; i++)
            {
                // Indices stay valid through the loop because deletion only happens inside the
                // coroutines, which run on this manager.
                StartCoroutine(heartBox.transform.GetChild(i).GetComponent<HeartScript>().DeleteSelfCoroutine(delay));
                delay += 0.05f;
            }
        }
    }

    /// <summary>
    /// ゴールドハートを生成
    /// </summary>
    /// <param name="value"></param>
	public void CreateGoldHeart(int value)
    {
        // Same as CreateHeart, but it adds value*10 to GOLD_HEART only, with no level points, and
        // the icons go under goldHeartBox.
        PlayerPrefs.SetInt(DataManager.GOLD_HEART, PlayerPrefs.GetInt(DataManager.GOLD_HEART) + value * 10);

        int rateCanvas = 640;
        float rate = (float)rateCanvas / Screen.height; // 画面サイズの倍率

        // 画面の横幅と高さをCanvas基準にする
        float width = Screen.width * rate - 200;
        float height = Screen.height * rate - 200;

        for (int i = 1; i <= value; i++)
        {
            GameObject heart = Instantiate(goldHeartPrefab);
            heart.transform.SetParent(goldHeartBox.transform, false);

            // 位置をランダムにしていく
            float x = Random.Range(-width / 5f * 4, width / 5f * 4);
            float y = Random.Range(-height / 2, height / 2);

            heart.GetComponent<HeartScript>().pos = new Vector2(x, y);
        }
        // 最大数を超えた分削除
        if (goldHeartBox.transform.childCount > GameManager.max_heart_value)
        {
            int overCount = goldHeartBox.transform.childCount - GameManager.max_heart_value;

            float delay = 0f;
            for (int i = 0; i < overCount; i++)
            {
                StartCoroutine(goldHeartBox.transform.GetChild(i).GetComponent<HeartScript>().DeleteSelfCoroutine(delay));
                delay += 0.05f;
            }
        }
    }

    /// <summary>
    /// 免許皆伝を生成
    /// </summary>
    /// <param name="value"></param>
	public void CreateTicket(int value)
    {
        // Unlike hearts, the ticket counter grows by exactly value, not value*10. Ticket icons
        // also use HeartScript and share GameManager.max_heart_value as their cap.
        PlayerPrefs.SetInt(DataManager.TICKET, PlayerPrefs.GetInt(DataManager.TICKET) + value);

        int rateCanvas = 640;
        float rate = (float)rateCanvas / Screen.height; // 画面サイズの倍率

        // 画面の横幅と高さをCanvas基準にする
        float width = Screen.width * rate - 200;
        float height = Screen.height * rate - 200;

        for (int i = 1; i <= value; i++)
        {
            GameObject ticket = Instantiate(ticketPrefab);
            ticket.transform.SetParent(ticketBox.transform, false);

            // 位置をランダムにしていく
            float x = Random.Range(-width / 5f * 4, width / 5f * 4);
            float y = Random.Range(-height / 2, height / 2);

            ticket.GetComponent<HeartScript>().pos = new Vector2(x, y);
        }
        // 最大数を超えた分削除
        if (ticketBox.transform.childCount > GameManager.max_heart_value)
        {
            // Excess tickets beyond the cap are removed oldest first, with the same 0.05 s stagger
            // as hearts.
            int overCount = ticketBox.transform.childCount - GameManager.max_heart_value;

            float delay = 0f;
            for (int i = 0; i < overCount; i++)
            {
                StartCoroutine(ticketBox.transform.GetChild(i).GetComponent<HeartScript>().DeleteSelfCoroutine(delay));
                delay += 0.05f;
            }
        }
    }

}
