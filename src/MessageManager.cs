/*
 * Shows dialogue and narration panels. Text arrives either directly with an optional callback, or
 * by index into storyData, which can also send an action name to the tutorial object. Each text
 * has '/' turned into newlines and fades in over half a second. NextMessage then either finishes
 * the fade, steps to the next story entry, or closes the panel and runs the stored callback.
 * textNum, messageCoroutine and messageAction are the shared state among these methods.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;


//会話や文章データを管理
public class MessageManager : SingletonMonoBehaviour<MessageManager>
{
    [SerializeField, Header("プレファブ")]
    public GameObject rubyPrefab;

    #region 参照値
    [Header("テキストデータ")]
    public PockleData pockleData;
    public StoryData storyData;
    public LevelData levelData;
    public DecorationData decorationData;

    [Header("メッセージウィンドウ")]
    // メッセージウィンドウ管理
    public GameObject messagePanel;
    public GameObject messageArrow;
    public Text messageText;
    public TextMeshProUGUI messageText_uGUI;

    [Header("ナレーションウィンドウ")]

    //ナレーションウィンドウ
    public GameObject narrationPanel;
    public TextMeshProUGUI narrationText;

	[Header("チュートリアル")]
	//チュートリアル
	public GameObject tutrial;

    [Header("可変データ")]
    [ReadOnlyAttribute] public string currentMessage;//現在の全文章
    /// <summary>
    /// Doubles as an end marker: 0 makes NextMessage close the panel instead of advancing.
    /// </summary>
    [ReadOnlyAttribute] public int textNum;//現在の全文章から指標

	[Header("固定データ")]
    #endregion

    [Header("コルーチン")]
    Coroutine messageCoroutine;//メッセージ入力中判定用コルーチン
    /// <summary>
    /// Callback run once when the conversation closes, then cleared.
    /// </summary>
    Action messageAction;


    #region 会話全般


    #region ナレーション

    public void DispleyNarration(string _text)
    {
        narrationText.text = _text;
        narrationPanel.SetActive(true);
        SingletonMonoBehaviour<SystemManager>.Instance.PopBoundAnimationMin(narrationPanel, 0.5f);

    }


    public void CloseNarration()
    {
        narrationPanel.SetActive(false);
    }
	#endregion




	#region  チュートリアル用会話


    #region 文章表示
    //直接文章を表示する関数
    public void DisplayMessageDirect(string _text,Action _action)
    {
        SingletonMonoBehaviour<GameManager>.Instance.canvasUI.SetActive(false);

        // An empty text shows nothing and stores no callback, but the UI canvas stays hidden.
        if (_text!=string.Empty)
        {
            textNum = 0;
            _text = ConvertLineFeedText(_text);
            messageCoroutine = StartCoroutine(DisplayMessage(_text));
            // A null action leaves any earlier callback stored.
            if (_action != null)
            {
                messageAction = _action;
            }
        }

    }
    //指定した番号の文章を読み込んで表示する
    public void DisplayMessageNumber(int _num)
    {
        textNum = _num;
        string actionName=SingletonMonoBehaviour<MessageManager>.Instance.storyData.actionName[_num];


        if(!string.IsNullOrEmpty(actionName))
        {
            // SendMessage calls the method of that name on the tutorial object's components before
            // the text is shown.
            tutrial.SendMessage(actionName);
        }

            string newText = storyData.textJa[textNum];

        //「/」を改行\nに変更する
        newText = ConvertLineFeedText(newText);

        //空文字だったら消す
        if (string.IsNullOrEmpty(newText))
        {
             // An empty story entry ends the conversation; CloseText resets textNum to 0 without
             // running the callback.
             CloseText();
        }
        else
        {
            //指定したテキストを読んで表示する
            messagePanel.SetActive(true);
            //文章をキャンバスに入れ込む
            messageCoroutine = StartCoroutine(DisplayMessage(newText));
        }

	}

	//文章表示処理
	IEnumerator DisplayMessage(string _text)
	{
        messageArrow.SetActive(false);

        messageText_uGUI.text = _text;

        messagePanel.SetActive(true);
        // The text object needs a CanvasGroup for this fade.
        CanvasGroup _CanvasGroup = messageText_uGUI.GetComponent<CanvasGroup>();
		_CanvasGroup.alpha = 0;
		float _interval = 0.5f;
		float _timer = 0;
		while (_timer < _interval)
		{
			// Alpha rises linearly, e.g. 0.5 at 0.25 s.
			_CanvasGroup.alpha = _timer /_interval;
			_timer += Time.deltaTime;
			yield return null;
		}
		// Called from inside the coroutine itself, so CompleteMessage stops and clears this
		// coroutine, which tells NextMessage the fade is done.
		CompleteMessage();
	}
    //文章が全部読み終わったら
    private void CompleteMessage()
    {
        CanvasGroup _CanvasGroup = messageText_uGUI.GetComponent<CanvasGroup>();
        _CanvasGroup.alpha = 1;
        StopCoroutine(messageCoroutine);
        messageCoroutine = null;
        messageArrow.SetActive(true);
        RectTransform arrowRT = messageArrow.GetComponent<RectTransform>();
        arrowRT.anchoredPosition = new Vector2(-50, -75);
        // The arrow bounces between y -75 and -90 in 4 yoyo loops of 0.35 s each.
        arrowRT.DOAnchorPosY(-75 - 15, 0.35f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.OutQuad).Restart(true, -1);
    }

    //文章表示途中や表示後、次の文章移動の為にタップした時用
    public void NextMessage()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_sendMessage);

        //文章表示中だったら文章を全部表示させる
        if(messageCoroutine!=null)	CompleteMessage();
        
        else
		{
			//クリックされた時   最後の文章だったら
			if (textNum == 0)
			{
				//おしまい
                CloseText();
                if (messageAction != null)
                {
                    messageAction();
                    messageAction = null;
                }
            }
            else
			{
				//次の文章へ
				textNum++;
                // Story entries keep advancing one index per tap until an empty entry closes the
                // panel.
                DisplayMessageNumber(textNum);
			}

		}
    }
    #endregion

    //会話を閉じる
    private void CloseText()
    {
        textNum = 0;
        messagePanel.SetActive(false);
        currentMessage = string.Empty;
    }
    #endregion



    // 「/」を「\n」に変換
    public string ConvertLineFeedText(string _text)
    {
        // Splits on the '/' character and rejoins with newlines: "a/b" gives "a\nb", text without
        // '/' is unchanged, and a trailing '/' leaves a trailing newline.
        string[] splitText = _text.Split("/"[0]);
        _text = string.Empty;
        for (int i = 0; i < splitText.Length; i++)
        {
            _text += splitText[i];
            if (i < splitText.Length - 1)
            {
                _text += "\n";
            }
        }
        return _text;
    }
    #endregion


    void PlaySE()
    {
        // Uses SE_ducks[1], so that array needs at least two entries.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_ducks[1]);

    }

}
