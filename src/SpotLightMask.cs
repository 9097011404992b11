/*
 * Eases a spotlight marker toward the tutorial manager's current goal object each frame. It then
 * passes the marker's screen position to the spotlight wall's material as a hole centre:
 * LateUpdate does the easing and SetHoleMask converts and uploads the values.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// ポッケルのタップする説明の時の枠を制御する
/// </summary>
public class SpotLightMask : MonoBehaviour
{
    //どのポッケルを中央に表示するか
    public GameObject spotLightPosObj;

    void LateUpdate()
    {
        // With no goal set, the marker stays put and the material is not updated.
        if(SingletonMonoBehaviour<TutorialManager>.Instance.spotLightGoalObj!=null)
        {
            //ライトスポットのポジションの引数をマテリアルに入れる
            spotLightPosObj.transform.position =
            Vector3.Lerp(spotLightPosObj.transform.position, SingletonMonoBehaviour<TutorialManager>.Instance.spotLightGoalObj.transform.position, Time.deltaTime * 4);
            SetHoleMask ();
        }
    }

	public void SetHoleMask () {

        Vector2 holePos = Vector2.zero;

        holePos = SingletonMonoBehaviour<GameManager>.Instance.UICamera.WorldToViewportPoint(spotLightPosObj.transform.position);

        float ratio = (float)Screen.width / Screen.height;

        // Scales x by the aspect ratio so both axes use screen-height units; at 1920x1080 a
        // centred 0.5 becomes about 0.89.
        holePos.x *= ratio;

        Image image = SingletonMonoBehaviour<TutorialManager>.Instance.spotLightWall.GetComponent<Image>();

        image.material.SetFloat("_HoleX", holePos.x);
        image.material.SetFloat("_HoleY", holePos.y);
        image.material.SetFloat("_Radius", 1.5f * 0.1f);

        image.material.SetFloat("_ScreenW", Screen.width);
        image.material.SetFloat("_ScreenH", Screen.height);
    }
}
