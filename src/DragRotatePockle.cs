/*
 * Lets the player spin the detail-page model by pressing on this object and dragging sideways,
 * then eases it back toward facing 180 degrees after release. The pointer handlers set startPosX
 * and isDrag, and Update reads them every frame. Update does nothing while ZukanManager has no
 * detailPockle or the shown entry's found count is 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragRotatePockle : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    private float startPosX;
    public bool isDrag;

    void Update()
    {

        // ぽっくるがない場合は処理をしない
        if (ZukanManager.Instance.detailPockle == null) return;

        // 見つけたたことがないぽっくるの場合は処理をしない
        if (PockleManager.Instance.dictFoundCount.GetValueEx(
            MessageManager.Instance.pockleData.nameEn[ZukanManager.Instance.detailPockleNum], 0) == 0)
        {
            return;
        }

        if (isDrag)
        {
            if (Input.GetMouseButton(0))
            {

                // startPosX stays fixed for the whole drag, so the turn per frame grows with
                // distance from the press point: a pointer 200 pixels left of it turns the model
                // +2 degrees every frame.
                ZukanManager.Instance.detailPockle.transform.Rotate(0, (startPosX - Input.mousePosition.x) / 100, 0);

            }
        }
        else
        {

            // Each 3-degree step lands inside the 4-degree band from 178 to 182 before it can
            // cross the band, so the model settles instead of swinging back and forth; 184 goes to
            // 181 and stops.
            if (ZukanManager.Instance.detailPockle.transform.eulerAngles.y > 182) {
                ZukanManager.Instance.detailPockle.transform.Rotate(0, -3f, 0);
            }
            else if (ZukanManager.Instance.detailPockle.transform.eulerAngles.y < 178)
            {
                ZukanManager.Instance.detailPockle.transform.Rotate(0, 3f, 0);
            }
        }

    }

    public void OnPointerDown(PointerEventData data)
    {

        startPosX = Input.mousePosition.x;

        isDrag = true;

    }

    public void OnPointerUp(PointerEventData data)
    {

        startPosX = 0;

        isDrag = false;

    }

}
