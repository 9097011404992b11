/*
 * Keeps a UI label over a world object every frame. The object's position plus offset is projected
 * to screen space, mapped into parentRectTrans through the UI camera, and the label's alpha is set
 * from the object's distance to the camera.
 */
using UnityEngine;

public class FollowTextScript : MonoBehaviour {

    [ReadOnlyAttribute]
    public GameObject followObj;
    public GameObject newImage;
    public RectTransform parentRectTrans;
    public Vector3 offset;

    void Update()
    {
        ChangePos();
    }
    public void ChangePos()
    {
        if (followObj != null)  //followObjが空じゃない場合だけ処理を実行
        {
            //　その色のワールド座標からスクリーン座標に変換
            Vector3 pos = Camera.main.WorldToScreenPoint(followObj.transform.position + offset);
            //　変数objであるRectTransformの値がscreenPosiitonの位置にあったら、anchoredPositionに代入
            Vector2 localPos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTrans , pos , GameManager.Instance.UICamera , out localPos);
            transform.localPosition = localPos;

            // The fade uses the distance between the followed object and the main camera,
            // converted with the bounds 3 and 2 into the alpha range 0 to 1.
            float fadeDistance = Vector3.Distance(followObj.transform.position, Camera.main.transform.position);
            float alpha = MathX.ConvertRate(fadeDistance, 3f, 2f, 0f, 1f);
            GetComponent<CanvasGroup>().alpha = alpha;
        }
    }
}
