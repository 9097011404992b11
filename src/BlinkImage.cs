/*
 * Toggles this object's Image on and off, flipping its visibility each time the accumulated frame
 * time passes span seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkImage : MonoBehaviour {

    private Image _image;
    public float span = 1;
    private float timer;

    // 表示切替フラグ
    private bool _isOn;

	void Start () {
        _image = GetComponent<Image>();

        _isOn = true;
        // A span of zero would flip the image on every frame, so the component logs an error and
        // disables itself instead.
        if(span == 0)
        {
            Debug.LogError("spanが0に設定されています");
            this.enabled = false;
        }
	}

	void Update () {
        timer += Time.deltaTime;
        if (timer > span)
        {
            timer = 0;
            _isOn = !_isOn;
            _image.enabled = _isOn;
        }
    }
}
