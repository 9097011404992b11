/*
 * Makes a shop frame pulse: its square size grows from 286 to 316 and back, one round trip per
 * second.
 */
using UnityEngine;

public class ShopFrameScript : MonoBehaviour {

	private RectTransform rect;     // 座標を制御するため
    private float size;             // サイズを制御するため

    void Start () {
        rect = GetComponent<RectTransform>();   // 座標を取得
	}
	
	void Update () {
        ChangeFrameScale();
	}

    // フレームのサイズを変更する関数
    public void ChangeFrameScale()
    {
        size = Mathf.PingPong(Time.time * 2.0f, 1.0f) * 30;
        rect.sizeDelta = new Vector2(286 + size , 286 + size);

    } 
}
