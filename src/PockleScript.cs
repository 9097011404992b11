/*
 * Drives one wandering character. While isMove is set, Update counts unscaled seconds and then
 * feeds speed and direction to the Animator through Move every frame. Once per second, unless held
 * by isDebugDontMove, it picks actions and random speed and heading through OneSecAction and
 * SelectAction. SetAction stores lasting modes in actionMode; Sit and Sleep end only through a
 * per-second random roll. A character below y = -10 is handed to PockleManager for repositioning.
 * Destruction outside app quit removes it from PockleManager's list and updates counts, saved
 * values and the meter UI.
 */
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// まずRequireComponentは、このComponentが必要であることを要求する
/// これにより、UnityEditor上でComponentが存在しなかった場合には、自動で作ってくれる。
/// RequireComponentがない場合は、NullExceptionになるので、MonoBehaviourにRequireComponentを付けましょう。
/// 今回はAnimator 他にもAudioSourceなど
/// <see cref="http://docs.unity3d.com/jp/current/ScriptReference/RequireComponent.html"/>
/// </summary>
[RequireComponent(typeof(Animator))]
public class PockleScript : MonoBehaviour {
  /// <summary>
  /// 動くスピード
  /// </summary>
  public float speed = 3.0f;///変数の名前はキャメル記法で

  /// <summary>
  /// SpeedDampTime
  /// </summary>
  public float SpeedDampTime = 0.1f;///大文字の場合はパスカル記法

  /// <summary>
  /// 角度の変化速度
  /// </summary>
  public float AnguarSpeedDampTime = 0.25f;

  /// <summary>
  /// Divisor that turns a direction into AngularSpeed in Move; for example, direction 90 with 0.2
  /// gives 450.
  /// </summary>
  public float DirectionResponseTime = 0.2f;

	[HeaderAttribute("状態")]
	public bool isDebugDontMove = false;
	[ReadOnly]
	public bool isVideoPockle = false;
	[ReadOnly]
	public bool isMove = false;
	[ReadOnly]
	public DataManager.ActionMode actionMode = DataManager.ActionMode.Walk;
	public GameObject core;
	public GameObject nose;

	[HeaderAttribute("情報")]
	[ReadOnly]
	public int pockleNo = 0;
	[ReadOnly]
	public string pockleName;
	[ReadOnly]
	public Vector3 mapPosGap = Vector3.zero;

	[HeaderAttribute("所持品")]
	[ReadOnly]
	public GameObject bodyModel;
	[ReadOnly]
	public GameObject headModel;
	[ReadOnly]
	public GameObject handModel;
	[ReadOnly]
	public GameObject wingModel;
	[ReadOnly]
	public GameObject balloon;
	public GameObject balloonModel;

  /// <summary>
  /// 自身のアニメーターへの参照, Animatorクラスにはアニメーターの状態を動かすためのメソッドが用意されています
  /// </summary>
  public Animator animator;

  /// <summary>
  /// 自身のTransformへの参照
  /// </summary>
  public Transform myTransform;

	/// <summary>
	/// Refreshed on each Move call and read only there to test state names on layer 0.
	/// </summary>
	private AnimatorStateInfo state;// アニメーターの現在の状態への参照。アニメーターのステートを参照できるAnimatorStateInfoの変数を用意してください
  public float direction = 0f;
	public int touchCount = 0;
	/// <summary>
	/// Whole seconds counted while isMove is true. It drives the 10- and 12-second cycles and the
	/// more-than-ten-second wait before leaving Sit or Sleep.
	/// </summary>
	public int totalTime = 0;
	/// <summary>
	/// Carries fractional seconds toward the next tick. Subtracting 1 rather than zeroing keeps the
	/// leftover time.
	/// </summary>
	private float timer = 0;
	public bool isTouching = false;
	[ReadOnly]
	public bool isQuit = false;

	private void Start() {
    //unity5より新しいバージョンでAnimatorを使う場合はAnimator animator;のようにAnimatorという型で宣言しないといけない
    animator = GetComponent<Animator>();

    //[-180～179]のランダムint
    direction = Random.Range(-180, 180);

    //ゲームオブジェクトに付けられているTransformのリファレンスを取得
    myTransform = GetComponent<Transform>();

		actionMode = DataManager.ActionMode.Walk;
		isDebugDontMove = false;
	}

	/// <summary>
	/// Damping depends on the current state: Speed snaps in Idle, AngularSpeed is damped only in
	/// WalkRun or during a transition, and Direction barely moves while turning on the spot or
	/// transitioning.
	/// </summary>
	public void Move(float speed, float direction) {
		// アニメーターの現在の状態を取得
		state = animator.GetCurrentAnimatorStateInfo(0);
		// アニメーターが遷移状態かどうか
		bool animInTransition = animator.IsInTransition(0);

		// 各状態を取得
		bool isIdleState = state.IsName("Idle");
		bool isTurnOnSpot = state.IsName("TurnOnSpot") || state.IsName("PlantNTurnLeft") || state.IsName("PlantNTurnRight");
		bool isStrafeState = state.IsName("WalkRun");

		// 値
		var speedDampTime = isIdleState ? 0.0f : SpeedDampTime;
		var angularSpeedDampTime = isStrafeState || animInTransition ? AnguarSpeedDampTime : 0.0f;
		var directionDampTime = isTurnOnSpot || animInTransition ? 1000000 : 0; // isTurnOnSpotが真のとき、または遷移中ならdirectionDampTimeは1000000に

		// 角速度
		var angularSpeed = direction / DirectionResponseTime;

		// アニメーターのパラメータを更新
		animator.SetFloat("Speed", speed, speedDampTime, Time.deltaTime);
		animator.SetFloat("AngularSpeed", angularSpeed, angularSpeedDampTime, Time.deltaTime);
		animator.SetFloat("Direction", direction, directionDampTime, Time.deltaTime);
	}

  private void Update() {
		// Until isMove is set, nothing runs: no timing, no Move and no fall check.
		if(!isMove)return;

		// Uses unscaled time, so the one-second cycle ignores Time.timeScale, while Move damps
		// with scaled Time.deltaTime.
		timer += Time.unscaledDeltaTime;
		if (timer >= 1.0f) {
			timer -= 1.0f;
			totalTime++;
			// With isDebugDontMove set, totalTime still counts but speed and direction are left as
			// they were.
			if (!isDebugDontMove) {
				OneSecAction();
				// This runs after OneSecAction, so on a second divisible by both 10 and 12, such as
				// 60, the values picked here replace the ones SelectAction chose; on its other
				// 12-second ticks SelectAction's heading is kept.
				if(totalTime%10 == 0){
					speed = Random.Range(0, 7);
					direction = Random.Range(-180, 180);
				}else if(totalTime%12 != 0){
					direction = 0f;
				}
			}
		}
		// Called every frame while isMove is set, so the Animator parameters keep damping toward
		// the current values between ticks.
		Move(speed, direction);

		// The fall is logged as an error and PockleManager.SetRandomPosition is given this object.
		if (myTransform.position.y <= -10){
			Debug.LogError("おじぽっくるが落下！！" + gameObject.name + gameObject.transform.position);
			SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetRandomPosition(gameObject);
		}
  }

	/// <summary>
	/// In Walk, this may pick a new action. In Sit or Sleep, once totalTime exceeds 10, each second
	/// has a 1-in-50 chance (Random.Range(0, 50) gives 0..49) to return to Walk, clearing the
	/// animator bool and, for Sleep, hiding the balloon. Other modes are left unchanged here.
	/// </summary>
	void OneSecAction() {
		switch (actionMode) {
			case DataManager.ActionMode.Walk:
				SelectAction();
				break;
			case DataManager.ActionMode.Sit:
				if(totalTime > 10 && Random.Range(0, 50) == 0){
					actionMode = DataManager.ActionMode.Walk;
					animator.SetBool("Sit", false);
				}
				break;
			case DataManager.ActionMode.Sleep:
				if(totalTime > 10 && Random.Range(0, 50) == 0){
					actionMode = DataManager.ActionMode.Walk;
					animator.SetBool("Sleep", false);
					balloon.SetActive(false);
				}
				break;
		}
	}

	/// <summary>
	/// Every 12th second, draws 0..49: 1-3 Jump, 4-6 Dive, 7-8 Sit, 9-10 Sleep, 11 BreakDance. The
	/// other 39 values (0 and 12..49) pick a random speed 0..6 and heading -180..179. Jump, Dive
	/// and BreakDance leave actionMode at Walk.
	/// </summary>
	void SelectAction() {
		if(totalTime % 12 == 0){//12秒周期
			int ran = Random.Range(0, 50);
			switch(ran) {
				case 1: case 2: case 3:
					SetAction(DataManager.ActionMode.Jump);
					break;
				case 4: case 5: case 6:
					SetAction(DataManager.ActionMode.Dive);
					break;
				case 7: case 8:
					SetAction(DataManager.ActionMode.Sit);
					break;
				case 9: case 10:
					SetAction(DataManager.ActionMode.Sleep);
					break;
				case 11:
					animator.SetTrigger("BreakDance");
					break;
				default:
					speed = Random.Range(0, 7);
					direction = Random.Range(-180, 180);
					break;

			}
		}else{
			direction = 0f;
		}
	}

	/// <summary>
	/// Walk and Stand do nothing, and Jump and Dive only fire triggers. Each remaining mode also
	/// stores itself in actionMode, which OneSecAction reads every second.
	/// </summary>
	public void SetAction(DataManager.ActionMode _actionMode) {
		switch (_actionMode) {
			case DataManager.ActionMode.Walk:
				break;
			case DataManager.ActionMode.Stand:
				break;
			case DataManager.ActionMode.Jump:
				animator.SetTrigger("Jump");
				break;
			case DataManager.ActionMode.Dive:
			  animator.SetTrigger("Dive");
				break;
			case DataManager.ActionMode.Sit:
			  actionMode = DataManager.ActionMode.Sit;
				animator.SetBool("Sit", true);
				break;
			case DataManager.ActionMode.Sleep:
			  actionMode = DataManager.ActionMode.Sleep;
				animator.SetBool("Sleep", true);
				// The balloon is created once from balloonModel and reused on later sleeps.
				if(balloon == null){
					balloon = Instantiate(balloonModel);
					// Parenting to the nose at its position, with zero local rotation and unit
					// local scale, makes the balloon move with the nose.
					balloon.transform.parent = nose.transform;
					balloon.transform.position = nose.transform.position;
					balloon.transform.localEulerAngles = Vector3.zero;
					balloon.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				balloon.SetActive(true);
				break;
			case DataManager.ActionMode.HoldRope:
			  actionMode = DataManager.ActionMode.HoldRope;
				animator.SetTrigger("HoldRope");
				break;
			case DataManager.ActionMode.LieDownSide:
			  actionMode = DataManager.ActionMode.LieDownSide;
				animator.SetTrigger("LieDownSide");
				break;
			case DataManager.ActionMode.Peep:
			  actionMode = DataManager.ActionMode.Peep;
				animator.SetTrigger("Peep");
				break;
			case DataManager.ActionMode.Stick:
			  actionMode = DataManager.ActionMode.Stick;
				animator.SetTrigger("Stick");
				break;
		}
	}

	/// <summary>
	/// OnDestroy also runs during shutdown, so this flag makes it skip its bookkeeping.
	/// </summary>
	private void OnApplicationQuit() {
		isQuit = true;
	}

	/// <summary>
	/// During play, removes this object from PockleManager's list and refreshes the counts and the
	/// nearby-pockle search. A non-video pockle also lowers the saved REST_POCKLE_VALUE by one.
	/// </summary>
	private void OnDestroy() {
		if(!isQuit){
			Debug.Log(name + "を破棄します");
			SingletonSerializedMonoBehaviour<PockleManager>.Instance.pockleList.Remove(this.gameObject);
			SingletonMonoBehaviour<GameManager>.Instance.UpdatePockleValue();
			SingletonSerializedMonoBehaviour<PockleManager>.Instance.SearchNearPockle();
			//今飛去ってるおじぽっくるがいくつあるか更新
			if(!isVideoPockle) PlayerPrefs.SetInt(DataManager.REST_POCKLE_VALUE, PlayerPrefs.GetInt(DataManager.REST_POCKLE_VALUE) - 1);
			SingletonMonoBehaviour<ZukanManager>.Instance.CheckExistRankUpPockle();
			// Once the last non-video pockle is gone, the full time becomes currentTime plus
			// time_interval times the level's max pockle value. For example, 100 + 60 × 5 gives
			// 400. The meter is then shown full and the next-time text is cleared.
			if(SingletonSerializedMonoBehaviour<PockleManager>.Instance.pockleList.Count == 0 && !isVideoPockle){
				//時計回りを最大値に戻す
				long time = SingletonMonoBehaviour<GameManager>.Instance.currentTime + GameManager.time_interval * SingletonMonoBehaviour<GameManager>.Instance.GetMaxPockleValue(SingletonMonoBehaviour<GameManager>.Instance.level);
				PlayerPrefsEx.SetLong(DataManager.TIME_FULL_POCKLE, time);
				SingletonMonoBehaviour<DataManager>.Instance.timeFullPockle = time;
				SingletonMonoBehaviour<GameManager>.Instance.meterCircle.gameObject.SetActive(true);
				SingletonMonoBehaviour<GameManager>.Instance.meterCircleFull.gameObject.SetActive(false);
				SingletonMonoBehaviour<GameManager>.Instance.meterCircle.fillAmount = 1f;
				SingletonMonoBehaviour<GameManager>.Instance.nextTimeText.text = string.Empty;
			}
		}
	}
}
