/*
 * Shows a smoothed frame rate every frame. When debug mode is on, it goes into the debug text,
 * coloured by band: 60+ cyan, 50+ green, 30+ yellow, otherwise red. While the performance-setting
 * popup is active, it also goes into the game manager's text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour {
	float deltaTime = 0.0f;
	public Text fpsText;
	Color _color;
	void Update(){
    // This is a moving average that moves the stored frame time 10% toward the latest one. For
    // example, 0.02 stored and 0.01 new gives 0.019, which displays as 53 fps.
    deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    float fps = 1.0f / deltaTime;
    string text = string.Format("{0:0.} fps", fps);
    if(SingletonMonoBehaviour<DebugManager>.Instance.isDebug){
      fpsText.text = text;
      if(fps >= 60)_color = Color.cyan;
      else if(fps >= 50)_color = Color.green;
      else if(fps >= 40)_color = Color.yellow;
      else if(fps >= 30)_color = Color.yellow;
      else if(fps >= 20)_color = Color.red;
      else _color = Color.red;
      fpsText.color = _color;
    }
    //デバイス外部設定の時のfps表示
    if(SingletonMonoBehaviour<GameManager>.Instance.popupPerformanceSetting.activeSelf){
      SingletonMonoBehaviour<GameManager>.Instance.fpsText.text = text;
    }
  }
}
