/*
 * Mirrors Unity log messages into a UI Text. It subscribes on Awake and unsubscribes on OnDestroy.
 * Each message gets a type prefix, with rich-text colour for non-Log types, and goes into a
 * rolling list. The whole text is then rebuilt from that list on every message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LogDisplay : MonoBehaviour {
	// ログ表示用テキスト
	public Text logText;
	string _text;

	// ログを表示しておく数。
	List<string> logList = new List<string>();
 
	void Awake() {
		Application.logMessageReceived += HandleLog;
	}
 
	void OnDestroy() {
		Application.logMessageReceived -= HandleLog;
	}
 
	void HandleLog(string _logText, string _stackTrace, LogType _logType) {
		// 最後のログを表示するためリセット
		_text = string.Empty;

		// ログをいくつまで表示しておくか
		if (logList.Count >= 21) {
			logList.RemoveAt(0);
		}

		switch (_logType) {
			case LogType.Log:
				_logText = "【Log】 " + _logText;
				break;
			case LogType.Error:
				_logText = "<color=red>【Error】 " + _logText + "</color>";
				break;
			case LogType.Warning:
				_logText = "<color=yellow>【Warning】 " + _logText + "</color>";
				break;
			case LogType.Exception:
				_logText = "<color=orange>【Exception】 " + _logText + "</color>";
				break;
			case LogType.Assert:
				_logText = "<color=lightblue>【Assert】 " + _logText + "</color>";
				break;
		}
		
		// リストに保管
		logList.Add(_logText + "\n");

		// 保管しているリスト分ループ
		for (int i = 0; i < logList.Count; i++) {
			_text += logList[i];
		}

		logText.text = _text;
	}
}
