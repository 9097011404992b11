/*
 * Moves the god character in LateUpdate according to godMode. In Camera and Return it glides
 * toward the camera anchor with a slow Perlin bob, looks at godLookPos, keeps at least 0.3 above
 * any ground or decoration hit within 1 unit below, and then adds verticalValue. In Park it glides
 * to the park anchor with a larger bob and no ground check. Out, and any mode without a case,
 * leaves it where it is.
 */
using UnityEngine;
using DG.Tweening;

public class GodScript : MonoBehaviour
{

    public GameObject core;
    [ReadOnly] public GameObject godLookPos; // いるショップと公園で分ける

    public GameObject wandParticle;

    [ReadOnly] public DataManager.GodMode godMode = DataManager.GodMode.Out;

    private Transform _Transform;

    private RaycastHit hit;

    [ReadOnly] public float verticalValue;

    void Start()
    {
        _Transform = GetComponent<Transform>();
    }

    void LateUpdate()
    {

        switch (godMode)
        {
            case DataManager.GodMode.Camera:
            case DataManager.GodMode.Return:

                // At 60 fps, deltaTime times 5 is about 0.083, so each frame closes roughly 8% of
                // the remaining gap and the god eases in rather than snapping.
                float _lerpValue = Time.deltaTime * 5;

                // 神様の行く場所
                Vector3 goalPos = PockleManager.Instance.godPosCamera.transform.position;
                // PerlinNoise gives roughly 0 to 1, so subtracting 0.5 and dividing by 5 makes a
                // drift of about ±0.1; Park divides by 2.5 instead, for about ±0.2.
                goalPos.y += (Mathf.PerlinNoise(0, Time.time / 2) - 0.5f) / 5;

                // 現在の神様の位置
                Vector3 currentPos = Vector3.Lerp(_Transform.position, goalPos, _lerpValue);

                // 動かす
                _Transform.position = currentPos;

                // ぽっくるに目線を送る
                SystemManager.SmoothLookAt(gameObject, godLookPos.transform.position, 5);

                // 舞ってるだけ
                currentPos = _Transform.position;

                // 地面よりも下には行かないようにする(地面への当たり判定をなくす)
                if (Physics.Raycast(_Transform.position, Vector3.down, out hit, 1, TouchManager.Instance.groundLayer | TouchManager.Instance.decorationLayer))
                {
                    currentPos.y = Mathf.Clamp(currentPos.y, hit.point.y + 0.3f, Mathf.Infinity);
                }

                currentPos.y += verticalValue;

                _Transform.position = currentPos;
                break;
            case DataManager.GodMode.Park:
                Vector3 parkGoalPos = PockleManager.Instance.godPosPark.transform.position;
                parkGoalPos.y += (Mathf.PerlinNoise(0, Time.time / 2) - 0.5f) / 2.5f;
                _Transform.position = Vector3.Lerp(_Transform.position, parkGoalPos, Time.deltaTime * 5);
               
                SystemManager.SmoothLookAt(gameObject, godLookPos.transform.position, 5);
                break;
        }
    }

}
