/*
 * Turns an Image's hue backwards around the color wheel at 90 degrees a second, one full turn
 * every four seconds, with saturation 125 and value 255.
 */
using UnityEngine;
using UnityEngine.UI;

public class RainbowColor : MonoBehaviour {

    private float hue = 0;
    private Image _image;
    private Color _color;

    void Start () {
        _image = GetComponent<Image>();
	}
	
	void Update () {
        ChangeColor();
	}

    private void ChangeColor()
    {
        int speed = 4;//回す速度
        hue -= Time.deltaTime * (360 / speed);
        if (hue <= 0) hue += 360;
        _color = ColorHSV.FromHsv((int)(hue), 125, 255);
        _image.color = _color;
    }
}
