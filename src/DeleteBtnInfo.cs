/*
 * Jumps the camera rig to a viewpoint near the assigned object and passes that point to the touch
 * handler. It hides the jump behind a black cover that fades out over one second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DeleteBtnInfo : MonoBehaviour
{
    [ReadOnly]
    public GameObject obj;

    public void MoveObjPos()
    {
        if (obj == null)
        {
            Debug.Log("オブジェクトが存在しません");
            return;
        }
        MoveManager manager = SingletonMonoBehaviour<MoveManager>.Instance;
        manager.cameraMode = DataManager.CameraMode.Stop;

        // The object must carry a DecoObjInfo. The larger horizontal extent of its particleSize
        // serves as the radius.
        Vector3 radiusVec = obj.GetComponent<DecoObjInfo>().particleSize;
        float radius = Mathf.Max(radiusVec.x, radiusVec.z);
        Vector3 dir = -obj.transform.position.normalized;
        // The stop point lies radius/2 + 10 units from the object toward the world origin. For
        // example, an object at (20,0,0) with radius 6 gives (7,0,0), and the camera then starts
        // at (6.3,5,0). An object at the origin gives a zero direction, so movePos equals its
        // position.
        Vector3 movePos = obj.transform.position + dir * (radius / 2f) + dir * 10f;

        //カメラの開始点を上空寄りに設置し、オブジェクトの少し上を向かせる
        Vector3 camStartPos = Vector3.Lerp(new Vector3(0f, 50, 0f), movePos, 0.9f);
        manager.CamParentTrans.position = camStartPos;
        manager.CamParentTrans.LookAt(obj.transform.position + obj.transform.up * 3f);

        //移動待機 位置情報を移動後の地点に更新
        SingletonMonoBehaviour<TouchManager>.Instance.SetMovePosition(movePos);

        //画面を暗くしてから再び明るく
        SingletonSerializedMonoBehaviour<DecorationManager>.Instance.deleteViewCover.gameObject.SetActive(true);
        SingletonSerializedMonoBehaviour<DecorationManager>.Instance.deleteViewCover.GetComponent<Image>().color = Color.black;

        // The cover starts opaque black, its alpha tweens to 0 over 1 second, and the cover is
        // then deactivated.
        DOTween.ToAlpha(
        () => SingletonSerializedMonoBehaviour<DecorationManager>.Instance.deleteViewCover.color,
        color => SingletonSerializedMonoBehaviour<DecorationManager>.Instance.deleteViewCover.color = color,
        0f,
        1f)
         .OnComplete(() => SingletonSerializedMonoBehaviour<DecorationManager>.Instance.deleteViewCover.gameObject.SetActive(false));
    }
}
