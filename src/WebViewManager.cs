/*
 * Shows pages in one in-app web view under a title bar. Opening hides the banner in the Main scene
 * and pauses BGM, and closing reverses both. The view is created on first open and reused after
 * that, so its frame is set only once.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class WebViewManager : SingletonMonoBehaviour<WebViewManager>
{
	UniWebView webView;
	public TextMeshProUGUI webViewTitle;
	public RectTransform referenceRect;

	public void OpenMivanixSite()
	{
		OpenWebView("http://www.maker.example/", "Mivanix");
	}

	public void OpenPrivacyPolicy()
	{
		OpenWebView("https://maker.example/info/privacy", SystemManager.Instance.StringTranslationText("プライバシーポリシー", "PRIVACY POLICY","PRIVACY POLICY","PRIVACY POLICY"));
	}

	public void OpenTrade()
	{
		OpenWebView("https://maker.example/info/trade", "特定商取引法に基づく表示");
	}

	public void OpenWebView(string _url, string _title)
	{
		// Only the Main scene shows a banner, so only there is it hidden.
		if(SceneManager.GetActiveScene().name == "Main")
		{
			AdManager.Instance.HideBanner();
		}
		webViewTitle.text = _title;
		GameManager.Instance.canvasWebView.SetActive(true);
		if (webView == null) {
			GameObject webViewObject = new GameObject("UniWebView");
			webView = webViewObject.AddComponent<UniWebView>();
			// With the resolution setting on, the frame uses screen pixels below a 120-pixel top
			// bar. With it off, every size is doubled.
			if(PlayerPrefsEx.GetBool(DataManager.SETTING_RESOLUTION))
			{
				webView.Frame = new Rect(0, 120, Screen.width, Screen.height - 120);
			}
			else
			{
				webView.Frame = new Rect(0, 120 * 2, Screen.width * 2, Screen.height*2 - 120 * 2); 
			}
		}
		webView.Load(_url);
		webView.Show();
		SoundManager.Instance.PauseBGM(true);
	}

	public void CloseWebView()
	{
		Debug.Log("close");
		GameManager.Instance.canvasWebView.SetActive(false);
		// Needs an earlier OpenWebView call, since webView is created there.
		webView.Hide();
		SoundManager.Instance.PauseBGM(false);
		// The banner hidden on open comes back where the park shows it: menu closed, park empty.
		if(SceneManager.GetActiveScene().name == "Main" && !GameManager.Instance.canvasMenu.activeSelf && SingletonSerializedMonoBehaviour<PockleManager>.Instance.pockleList.Count == 0)
		{
			AdManager.Instance.ShowBanner();
		}
	}

	public void MoveURL(string _url)
	{
		// Opens the URL outside the app and leaves the web view alone.
		Application.OpenURL(_url);
	}

	/// <summary>
	/// Hides the canvas every time, but lets the view close only when it is the one this manager
	/// owns.
	/// </summary>
	bool OnWebViewShouldClose(UniWebView _webView)
	{
		GameManager.Instance.canvasWebView.SetActive(false);
		if (webView == _webView) {
			_webView = null;
			return true;
		}
		return false;
	}
}
