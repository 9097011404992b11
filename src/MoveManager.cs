/*
 * Drives a camera rig made of a pivot (CamParentTrans) and a child camera (CamTrans) that sits on
 * the pivot's local z axis. Drag, pinch and scroll input set orbit and zoom speeds, which Update
 * applies with clamping and then decays every frame. LateUpdate then moves the pivot according to
 * cameraMode and pulls the camera in front of obstacles. WarpPocklePos clears the watch target,
 * picks a far pockle and runs JumpMoveCoroutine, which arcs the pivot to it and ends in Watch mode
 * on that pockle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static DataManager;
using DG.Tweening;

/// <summary>
/// カメラ・移動に関するScript
/// </summary>
public class MoveManager : SingletonMonoBehaviour<MoveManager>
{
    [Header("状態")]
    [ReadOnly]
    public CameraMode cameraMode;
    [ReadOnly]
    public bool enableZoom;
    public Transform CamTrans;
    public Transform CamParentTrans;

    [Header("移動に関する情報")]

    public AnimationCurve moveAnimCurve;
    public AnimationCurve jumpHeightCurve;
    public AnimationCurve jumpAngleCurve;
    public AnimationCurve effectLineAngleCurve;

    [ReadOnly]
    public float moveSec;
    [ReadOnly]
    public float moveTimer;
    [ReadOnly]
    public Vector3 moveStartPos;
    [ReadOnly]
    public Vector3 moveEndPos;
    [ReadOnly]
    public float viewHeight;

    [ReadOnly]
    public GameObject watchObject;

    [Header("RTSCam")]
    [ReadOnly]
    public float camDist;
    /// <summary>
    /// Per-frame pitch and yaw offsets in degrees, set by OnDragging, added in Update and decayed
    /// toward zero there.
    /// </summary>
    private float orbitSpeedX;
    private float orbitSpeedY;
    /// <summary>
    /// Built up by the scroll wheel and by pinch, then applied in Update scaled by deltaTime *
    /// 0.01.
    /// </summary>
    private float zoomSpeed;
    private float rotXSpeedModifier = -0.05f;
    private float rotYSpeedModifier = -0.05f;
    private float zoomSpeedModifier = 1;
    /// <summary>
    /// Pitch limits in degrees, applied after Update maps the pivot's x angle into -180..180.
    /// </summary>
    private float minRotX = -70.0f;	// 最小回転
	private float maxRotX = 70.0f;    // 最大回転
	/// <summary>
	/// The camera sits on negative local z, so Update clamps camDist to [-maxZoom, -minZoom], which
	/// is [-3, -0.5].
	/// </summary>
	private float minZoom = 0.5f;	// ズームインの限界の距離
	private float maxZoom = 3.0f;	// ズームアウトの限界の距離

    /// <summary>
    /// 設定に応じてスピードを変更する
    /// </summary>
    public void ChangeSpeedModifier()
    {
        // When the setting is false the modifier is -0.1, so the same drag rotates twice as far as
        // when it is true.
        if (PlayerPrefsEx.GetBool(DataManager.SETTING_RESOLUTION))
        {
            rotXSpeedModifier = -0.05f;
            rotYSpeedModifier = -0.05f;
        }
        else
        {
            rotXSpeedModifier = -0.1f;
            rotYSpeedModifier = -0.1f;
        }
    }

    private void Start()
    {
        // CameraのPositionの座標取得
        camDist = CamTrans.localPosition.z;
        // Stop leaves the pivot where it is until another mode is set.
        cameraMode = CameraMode.Stop;
        viewHeight = 5;
    }

    private void Update()
    {
        // 回転を取得
        var rotX = CamParentTrans.rotation.eulerAngles.x;
        var rotY = CamParentTrans.rotation.eulerAngles.y;
        
        // eulerAngles gives 0..360, so 350 becomes -10 here. Without this, 350 would clamp to 70
        // and the camera would snap.
        if (rotX > 180)
        {
            rotX -= 360;
        }

        // 回転を制限
        var rotRestrictX = Quaternion.Euler(Mathf.Clamp(rotX + orbitSpeedX, minRotX, maxRotX), 0, 0);
        
        // Y 軸回転
        var rotAroundY = Quaternion.Euler(0, rotY, 0) * Quaternion.Euler(0, orbitSpeedY, 0);

        // 回転 + Y 軸回転
        CamParentTrans.rotation = rotAroundY * rotRestrictX;

        // ズーム
        camDist += Time.deltaTime * zoomSpeed * 0.01f;
        // Example: a zoom that pushes camDist to -3.2 is held at -3.
        camDist = Mathf.Clamp(camDist, -maxZoom, -minZoom);
        CamTrans.localPosition = new Vector3(0, 0, camDist);

        // 減速
        orbitSpeedX *= (1.0f - Time.deltaTime * 12.0f);	// 大きいほど減速が早い
        // These multipliers apply once per frame. At 60 fps pitch keeps 0.8 of its speed, yaw 0.95
        // and zoom about 0.93, so pitch settles fastest.
        orbitSpeedY *= (1.0f - Time.deltaTime * 3.0f);	// 大きいほど減速が早い
        zoomSpeed *= (1.0f - Time.deltaTime * 4.0f);	   // 大きいほど減速が早い

        // Scroll zooms only in Watch mode. Setting enableZoom turns off the automatic camDist
        // easing in LateUpdate, and nothing in this class turns it back on.
        if (Input.GetAxis("Mouse ScrollWheel") != 0 && cameraMode == CameraMode.Watch)
        {
            enableZoom = true;
            zoomSpeed += Input.GetAxis("Mouse ScrollWheel") * 500 * zoomSpeedModifier;
        }
    }

    private void OnEnable()
    {
        // Handlers are added here and removed in OnDisable, so gestures reach this object only
        // while it is enabled.
        IT_Gesture.onDraggingE += OnDragging;
        IT_Gesture.onPinchE += OnPinch;

        // Clears any leftover momentum so that re-enabling does not resume an old spin or zoom.
        orbitSpeedX = 0;
        orbitSpeedY = 0;
        zoomSpeed = 0;
    }

    private void OnDisable()
    {
        IT_Gesture.onDraggingE -= OnDragging;
        IT_Gesture.onPinchE -= OnPinch;
    }

    private void OnDragging(DragInfo dragInfo)
    {
        // Dragging during an eased Move ends the travel where the pivot currently is.
        if (cameraMode == CameraMode.Move)
        {
            cameraMode = CameraMode.Stop;
        }

        // Divides by the DPI factor so that the same physical drag gives a similar rotation on
        // screens of different density.
        dragInfo.delta = dragInfo.delta / IT_Gesture.GetDPIFactor();

        // Watch inverts both axes. Example: delta.y 10 with modifier -0.05 gives orbitSpeedX -0.5
        // in Watch and +0.5 otherwise.
        if (cameraMode == CameraMode.Watch)
        {
            orbitSpeedX = dragInfo.delta.y * rotXSpeedModifier;
            orbitSpeedY = -dragInfo.delta.x * rotYSpeedModifier;
        }
        else
        {
            orbitSpeedX = -dragInfo.delta.y * rotXSpeedModifier;
            orbitSpeedY = dragInfo.delta.x * rotYSpeedModifier;
        }
    }

    private void OnPinch(PinchInfo pinfo)
    {
        // Pinch zooms only in Watch mode. A positive magnitude lowers zoomSpeed.
        if (cameraMode == CameraMode.Watch)
        {
            enableZoom = true;
            zoomSpeed -= (pinfo.magnitude * zoomSpeedModifier / IT_Gesture.GetDPIFactor());
        }
    }

    private void LateUpdate()
    {
        switch (cameraMode)
        {
            case CameraMode.Move:
                // The fraction 1 - moveTimer/moveSec rises from 0 to 1 and is eased by
                // moveAnimCurve. With moveSec 2 and moveTimer 0.5, the curve is read at 0.75.
                if (moveTimer > 0)
                {
                    moveTimer -= Time.deltaTime;
                    CamParentTrans.position = Vector3.Lerp(moveStartPos, moveEndPos, moveAnimCurve.Evaluate(1f - (moveTimer / moveSec)));
                }

                // Keeps pitch and eases yaw toward the direction from the camera to moveEndPos and
                // roll toward 0. This continues while the mode stays Move, even after the timer
                // runs out.
                var camX = CamParentTrans.eulerAngles.x;
                var camY = Mathf.LerpAngle(CamParentTrans.eulerAngles.y, Quaternion.LookRotation(moveEndPos - CamTrans.position).eulerAngles.y, Time.deltaTime);
                var camZ = Mathf.LerpAngle(CamParentTrans.eulerAngles.z, 0, Time.deltaTime);
                CamParentTrans.eulerAngles = new Vector3(camX, camY, camZ);
                break;
            case CameraMode.Stop:

                break;
            case CameraMode.Watch:
                if (watchObject != null)
                {
                    // Follows the target at a rate of 3 * deltaTime, so the pivot trails a moving
                    // target.
                    CamParentTrans.position = Vector3.Lerp(CamParentTrans.position, watchObject.transform.position, Time.deltaTime * 3);
                }
                break;
            case CameraMode.NoTouch:
                break;
        }

        // The linecast runs from pivot to camera and skips the pockle and decoration layers. On a
        // hit, the camera goes 90% of the way to the hit point. Update resets its local position
        // next frame, so this check repeats every frame.
        RaycastHit hit;
        // カメラとの間に障害物があった時に
        if (Physics.Linecast(CamParentTrans.position, CamTrans.position, out hit, ~(SingletonMonoBehaviour<TouchManager>.Instance.pockleLayer | SingletonMonoBehaviour<TouchManager>.Instance.decorationLayer)))
        {
            CamTrans.position = Vector3.Lerp(CamParentTrans.position, hit.point, 0.9f);
        }

        // Until the user zooms, camDist eases toward -1 in Watch and -0.5 in other modes.
        if (!enableZoom)
        {
            camDist = Mathf.Lerp(camDist, cameraMode == CameraMode.Watch ? -1f : -0.5f, Time.deltaTime * 3);
        }
    }

    /// <summary>
    /// Switches to Stop so that Move and Watch do not override the new height. The height is stored
    /// in moveEndPos as well.
    /// </summary>
    public void ChangeHeightSlider(Slider _slider)
    {
        cameraMode = CameraMode.Stop;
        viewHeight = _slider.value;
        var _vec = CamParentTrans.position;
        _vec.y = viewHeight;
        moveEndPos = _vec;
        CamParentTrans.position = moveEndPos;
    }

    /// <summary>
    /// When isDestroy is true, the watched object's parent is left untouched and only the
    /// references and UI are cleared.
    /// </summary>
    public void RemoveWatchTarget(bool isDestroy)
    {
        if (!isDestroy)
        {
            // Only a Pockle-tagged target gets its parent's touch state reset and its opacity set
            // back to 1.
            if (watchObject != null && watchObject.tag == TagName.Pockle)
            {
                Debug.Log("半透明状態を初期化する");
                PockleScript _pockleScript = SingletonMonoBehaviour<MoveManager>.Instance.watchObject.transform.parent.gameObject.GetComponent<PockleScript>();
                _pockleScript.isTouching = false;
                _pockleScript.touchCount = 0;
                SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetPockleOpacity(SingletonMonoBehaviour<MoveManager>.Instance.watchObject.transform.parent.gameObject, 1);
            }
        }

        watchObject = null;
        SingletonMonoBehaviour<GameManager>.Instance.followText.text = string.Empty;
        SingletonMonoBehaviour<GameManager>.Instance.followText.gameObject.SetActive(false);
        SingletonMonoBehaviour<GameManager>.Instance.followText.gameObject.GetComponent<FollowTextScript>().followObj = null;
        // Returns to the main UI canvas only once tutorialNum reaches 5 and the level-up canvas is
        // hidden.
        if (SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum >= 5 &&
            !SingletonMonoBehaviour<GameManager>.Instance.canvasLevelUp.activeSelf)
        {
            SingletonMonoBehaviour<GameManager>.Instance.ChangeCanvas(SingletonMonoBehaviour<GameManager>.Instance.canvasUI);
        }
    }

    public void WarpPocklePos()
    {
        // Clears the current target first, so its opacity is restored before the camera leaves.
        RemoveWatchTarget(false);
        // 神より遠い場所から探す
        SingletonSerializedMonoBehaviour<PockleManager>.Instance.SearchFarPockle();
        // SearchFarPockle fills GameManager.farPockle, which is read right after it.
        var targetObj = SingletonMonoBehaviour<GameManager>.Instance.farPockle;
        targetObj.GetComponent<PockleScript>().speed= 0;
        // Passes nearPockleDist with the ranges 0..150 and 50..100 to get the arc's peak height.
        float _height = MathX.ConvertRate(SingletonMonoBehaviour<GameManager>.Instance.nearPockleDist, 0, 150, 50, 100);
        StartCoroutine(JumpMoveCoroutine(targetObj, _height));
        SingletonMonoBehaviour<WeatherManager>.Instance.ChangeWeaterBasedOnTime(true, SingletonMonoBehaviour<WeatherManager>.Instance.time);
    }


    public IEnumerator JumpMoveCoroutine(GameObject _targetObj, float _maxHeight)
    {
        // NoTouch keeps LateUpdate from moving the pivot while this coroutine drives it.
        cameraMode = CameraMode.NoTouch;
        IT_Gesture.isJumpping = true;
        SingletonMonoBehaviour<GameManager>.Instance.canvasUI.SetActive(false);
        var _time = 0f;
        // Turns toward the target for 2.5 seconds before the jump begins.
        while(_time < 2.5f)
        {
            _time += Time.deltaTime;
            SystemManager.SmoothLookAt(CamParentTrans.gameObject, _targetObj.transform.position, 1.5f);
            yield return null;
        }

        float _jumpTime = 2.5f;
        _time = 0f;
        var _startPos = CamParentTrans.position;
        // The target position is read once, after the turn, so the arc ends where the target was
        // at that moment.
        var _endPos = _targetObj.transform.position;
        var _angle = CamParentTrans.eulerAngles;
        var _effectLineAngle = Vector3.zero;
        var _effectLine = Instantiate(SingletonMonoBehaviour<GameManager>.Instance.partcleEffectLine, CamParentTrans);
        _effectLine.transform.position = CamParentTrans.position;

        SingletonMonoBehaviour<SoundManager>.Instance.PlayStoppableSE(SingletonMonoBehaviour<SoundManager>.Instance.SE_magic, false);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_jump);

        SingletonSerializedMonoBehaviour<PockleManager>.Instance.god.GetComponent<GodScript>().wandParticle.SetActive(false);

        // Position moves linearly in time, with curve-driven height added on top. Pitch goes over
        // 0..70 and the effect line over 90..190. Example: at 1.25 s every curve is read at 0.5.
        while (_time < _jumpTime)
        {
            _time += Time.deltaTime;

            // Breaks before the fraction passes 1, and the line after the loop snaps the pivot
            // exactly onto _endPos.
            if (_time > _jumpTime)
            {
                break;
            }

            var _pos = Vector3.Lerp(_startPos, _endPos, _time / _jumpTime);
            _pos.y += Mathf.Lerp(0f, _maxHeight, jumpHeightCurve.Evaluate(_time / _jumpTime));
            CamParentTrans.position = _pos;

            _angle.x = Mathf.Lerp(0f, 70f, jumpAngleCurve.Evaluate(_time / _jumpTime));
            CamParentTrans.eulerAngles = _angle;

            _effectLineAngle.x = Mathf.Lerp(90f, 190f, effectLineAngleCurve.Evaluate(_time / _jumpTime));
            _effectLine.transform.localEulerAngles = _effectLineAngle;

            yield return null;
        }

        CamParentTrans.position = _endPos;
        IT_Gesture.isJumpping = false;
        // Ending in Watch on the target's core makes LateUpdate follow it and enables pinch and
        // scroll zoom.
        SingletonMonoBehaviour<MoveManager>.Instance.cameraMode = CameraMode.Watch;
        SingletonMonoBehaviour<MoveManager>.Instance.watchObject = _targetObj.GetComponent<PockleScript>().core;
        SingletonMonoBehaviour<TouchManager>.Instance.TouchPockle();
        // A time from 360 up to but not including 1080 picks the noon BGM, and any other time
        // picks the night BGM.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<WeatherManager>.Instance.time >= 360 && SingletonMonoBehaviour<WeatherManager>.Instance.time < 1080 ? SingletonMonoBehaviour<SoundManager>.Instance.BGM_noon : SingletonMonoBehaviour<SoundManager>.Instance.BGM_night);
    }
}
