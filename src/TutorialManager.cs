/*
 * Runs a staged first-play tutorial, driven by the float tutorialNum that every stage handler
 * checks before acting and then moves forward. StartTutorial locks the listed buttons and measures
 * frame rate. A fast enough device gets a repeating tap hint. Five taps move to stage 1 and the
 * swipe hint, and a long enough swipe moves to stage 2, where the god drops into the park. Later
 * handlers such as FirstContactToGod, the cardboard steps, DeleteHaramaki, CompleteLevel2, closing
 * the tutorial panel and CompleteLevel3 each move the stage on, and FinishTutorial sets it to 100
 * and saves a finished flag. The tap and swipe hints share tapImage, tapText and the gauge, and
 * each spotlight step sets spotLightGoalObj just before turning on spotLightWall.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
    /// <summary>
    /// Stage values seen here are 0 through 9, then 100 when finished. It only ever holds whole
    /// numbers, so the == checks on this float match exactly.
    /// </summary>
    [ReadOnly] public float tutorialNum;//チュートリアル進行度
    public GameObject[] highlightObjs;//スポットライトを当てるオブジェクト
    public GameObject godLookPos;
    public GameObject spotLightWall;//スポットライトで照らすやつ
    /// <summary>
    /// Each highlight method assigns this just before activating spotLightWall; this class never
    /// reads it.
    /// </summary>
    [ReadOnly] public GameObject spotLightGoalObj;//何にスポットライト当てるか
    public GameObject tutorialPanel;//操作説明パネル
    public GameObject[] tutorialImages;//操作説明指ポンジ
    /// <summary>
    /// Rebuilt with length 3 each time the panel opens, and killed and nulled when it closes.
    /// </summary>
    Sequence[] tutorialImageSequence;//指ポンジ動かす
    public Image tapImage;//指ポンジ
    public TextMeshProUGUI tapText;//スワイプ説明
    public Image gestureRateImage;//達成度
    public GameObject checkMark;//達成度チェック

    public GameObject godImage;//神ぽができたら消えるやつ
    public GameObject fountainObj;//チュートリアル噴水
    public GameObject fountainWaterCol;//噴水の当たり判定

    public Button[] nonTutorialBtns;//選択できないようにするボタン

    /// <summary>
    /// Counts up toward 5 in CheckTap and is not reset here.
    /// </summary>
    int tapCount;//スワイプカウント
    /// <summary>
    /// Holds whichever hint loop was started last, the tap loop or the swipe loop.
    /// </summary>
    public Coroutine repeatTapCoroutine;//タップチュートリアルが始まっているか

    /// <summary>
    /// Starts true, so the first Swipe flips it to false and the hand travels from x -200 to x 200.
    /// </summary>
    bool _isSwipeLeft = true;

    public void StartTutorial()
    {
        StartCoroutine(SoundManager.Instance.FadeOutChangeBGM(SoundManager.Instance.BGM_god, 2));//BGM変更

        //誤操作を防ぐためにタップされないように
        for (int i = 0; i < nonTutorialBtns.Length; i++)
        {
            nonTutorialBtns[i].interactable = false;
        }

        godImage.SetActive(false);
        fountainObj.SetActive(false);
        fountainWaterCol.SetActive(false);
        GameManager.Instance.radarBase.SetActive(false);

        // Debug builds send the same event name with a DEBUG_ prefix, so they stay apart from real
        // players in analytics.
        Analytics.CustomEvent((DebugManager.Instance.isDebug ? "DEBUG_" : string.Empty) + "チュートリアル開始");

        WeatherManager.Instance.isAlwaysNoon = true;

        //操作できるようにする
        StartCoroutine(CheckDevicePerformance());
        GameManager.Instance.timeText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Samples 51 frames while a loading panel covers the screen, then picks the next step from the
    /// mean frame rate. deltaTime is a moving average that starts at 0 and closes 10% of the gap
    /// each frame, so early samples read high. At a steady 0.0167 s per frame, the first sample
    /// gives 1/0.00167 ≈ 600 fps.
    /// </summary>
    public IEnumerator CheckDevicePerformance()
    {
        AdManager.Instance.loadAdPanel.SetActive(true);

        int _count = 0;
        float _totalFPS = 0;
        float deltaTime = 0.0f;
        // <= 50 runs 51 iterations, so _count is 51 when it is used as the divisor.
        while (_count <= 50)
        {
            deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
            float fps = 1.0f / deltaTime;
            _totalFPS += fps;
            _count++;
            yield return null;
        }

        AdManager.Instance.loadAdPanel.SetActive(false);

        // Below a mean of 40 fps the resolution popup opens and the tap hint is not started from
        // here.
        if (_totalFPS / _count < 40)
        {
            GameManager.Instance.OepnPopUpChangeResolution();
        }
        else
        {
            repeatTapCoroutine = StartCoroutine(RepeatTap());
        }


        Debug.Log("パフォーマンスチェックおわり");
    }
    #region Gesture
    /// <summary>
    /// Counts taps only while the stage is 0, filling the gauge 0.2 per tap. The fifth tap sets
    /// stage 1, so RepeatTap's loop ends at its next check.
    /// </summary>
    public void CheckTap()
    {
        if (tutorialNum == 0)
        {
            tapCount++;
            gestureRateImage.fillAmount = tapCount / 5f;
            if (tapCount >= 5)
            {
                tutorialNum = 1;
                checkMark.SetActive(true);
                SoundManager.Instance.PlaySE(SoundManager.Instance.SE_levelUpChime);
                SystemManager.Instance.PopBoundAnimationMax(tapText.gameObject);
                // The swipe loop starts once the text has faded: 0.4 s delay plus 0.6 s fade,
                // about 1 s after the fifth tap.
                tapText.GetComponent<CanvasGroup>().DOFade(0, 0.6f).SetDelay(0.4f).OnComplete(delegate
                {
                    repeatTapCoroutine = StartCoroutine(RepeatSwipe());
                });
            }
        }

    }

    /// <summary>
    /// Treats TouchManager.touchPos as an offset from the origin and compares its length to 40% of
    /// screen width. On a 1080-pixel screen, 1080/10*4 = 432, so a 216-pixel drag fills half the
    /// gauge. The integer division truncates first: 1125 gives 112*4 = 448.
    /// </summary>
    public void CheckSwipe()
    {
        if (tutorialNum == 1)
        {
            float dis = Vector3.Distance(Vector2.zero, TouchManager.Instance.touchPos);
            int maxDis = (Screen.width / 10) * 4;
            // dis is truncated to an int before the division. Image clamps fillAmount into 0..1,
            // so overshoot shows as full.
            gestureRateImage.fillAmount = (int)dis / (float)maxDis;
            if (dis > maxDis)
            {
                checkMark.SetActive(true);
                SoundManager.Instance.PlaySE(SoundManager.Instance.SE_levelUpChime);
                tutorialNum = 2;
                SystemManager.Instance.PopBoundAnimationMax(tapText.gameObject);
                // After the fade, the god image is shown, the god falls in, and its core collider
                // is enabled so it can be touched.
                tapText.GetComponent<CanvasGroup>().DOFade(0, 0.6f).SetDelay(0.4f).OnComplete(delegate
                {
                    MessageManager.Instance.DispleyNarration("公園のどこかにいる\n神ぽっくるにタッチしよう");
                    godImage.SetActive(true);
                    PockleManager.Instance.SetGodMode(DataManager.GodMode.Park);//神ぽ落下
                    PockleManager.Instance.god.GetComponent<GodScript>().core.GetComponent<SphereCollider>().enabled = true;
                });
            }
        }
    }
    #endregion
    #region Tap
    /// <summary>
    /// Fades the instruction in over 2 s from zero alpha, clears the gauge, then replays the tap
    /// hint every 3 s. The stage is checked only after each wait, so the loop stops up to 3 s after
    /// stage 0 ends.
    /// </summary>
    public IEnumerator RepeatTap()
    {
        tapText.text = "じめんをタップして移動";
        tapText.GetComponent<CanvasGroup>().alpha = 0;
        tapText.GetComponent<CanvasGroup>().DOFade(1, 2);
        tapText.gameObject.SetActive(true);

        gestureRateImage.fillAmount = 0;
        checkMark.SetActive(false);

        yield return new WaitForSeconds(1);
        while (tutorialNum == 0)
        {
            Tap();
            yield return new WaitForSeconds(3);
        }
    }

    /// <summary>
    /// The colour is reset to opaque white first because the previous fade left alpha at 0.
    /// </summary>
    public void Tap()
    {
        tapImage.color = Color.white;
        tapImage.gameObject.SetActive(true);
        SystemManager.Instance.PopBoundAnimationMax(tapImage.gameObject, 0.7f, 0.4f);
        DOTween.ToAlpha(() => tapImage.color, delegate (Color color)
        {
            tapImage.color = color;
        }, 0, 0.4f).SetDelay(0.6f).OnComplete(delegate
        {
            tapImage.gameObject.SetActive(false);
        });
    }
    #endregion
    #region Swipe


    /// <summary>
    /// Repeats every 1.7 s while the stage is 1. Swipe's animation lasts 1.6 s (0.4 s shrink, then
    /// a 0.8 s delay and a 0.4 s fade), so each run ends before the next begins.
    /// </summary>
    public IEnumerator RepeatSwipe()
    {
        tapText.text = "スワイプして向きを変える";
        tapText.GetComponent<CanvasGroup>().alpha = 0;
        tapText.GetComponent<CanvasGroup>().DOFade(1, 1);
        tapText.gameObject.SetActive(true);

        gestureRateImage.fillAmount = 0;
        checkMark.SetActive(false);

        yield return new WaitForSeconds(1);
        while (tutorialNum == 1)
        {
            Swipe();
            yield return new WaitForSeconds(1.7f);
        }
    }

    public void Swipe()
    {
        // Flipping on each call makes successive hints alternate direction across x ±200 at y
        // -200.
        _isSwipeLeft = !_isSwipeLeft;
        tapImage.gameObject.SetActive(true);
        tapImage.gameObject.transform.localPosition = new Vector3(_isSwipeLeft ? 200 : -200, -200, 0);
        tapImage.gameObject.transform.DOLocalMoveX(_isSwipeLeft ? -200 : 200, 1.6f).SetEase(Ease.InOutQuad);
        tapImage.color = Color.white;
        tapImage.gameObject.transform.localScale = Vector3.one;
        tapImage.gameObject.transform.DOScale(Vector3.one * 0.7f, 0.4f).SetEase(Ease.OutQuad).OnComplete(delegate
        {
            tapImage.gameObject.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutQuad).SetDelay(0.4f);
            DOTween.ToAlpha(() => tapImage.color, delegate (Color color)
            {
                tapImage.color = color;
            }, 0, 0.4f).SetDelay(0.8f).OnComplete(delegate
            {
                tapImage.gameObject.SetActive(false);
                // Returns the hand to (0, -200), since Tap shows it without setting a position.
                tapImage.gameObject.transform.localPosition = new Vector3(0, -200, 0);
            });
        });
    }
    #endregion
    /// <summary>
    /// チュートリアルで初めて当たったとき
    /// </summary>
    public void FirstContactToGod()
    {
        // Acts once, at stage 2 only; later calls find stage 3 and do nothing.
        if (tutorialNum == 2)
        {
            tutorialNum = 3;
            SoundManager.Instance.PlaySE(SoundManager.Instance.SE_levelUpChime);
            PockleManager.Instance.SetGodMode(DataManager.GodMode.Camera);//上に移動やめて、正面みてかたまる

            // Delays the first message and gesture by 1 s, while the narration closes at once.
            Invoke(nameof(FirstMessage), 1);
            //メッセージウィンドウ一旦消す
            MessageManager.Instance.CloseNarration();
            godImage.SetActive(false);

            // Whole seconds since 1 January of year 1 UTC, because DateTime ticks count from that
            // point. CompleteLevel2 saves this value.
            GameManager.Instance.currentTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
        }
    }

    void FirstMessage()
    {
        MessageManager.Instance.DisplayMessageNumber(1);
        PockleManager.Instance.SetGodAction(GodActionName.UpHand);//左手あげ

    }

    #region タップ回数達成で噴水出して光る
    /// <summary>
    /// 噴水出現
    /// </summary>
    public void AppearFountain()
    {
        StartCoroutine(AppearFountainCoroutine());
    }

    /// <summary>
    /// Plays the fountain reveal: it fixes the camera, points the god at the fountain, starts the
    /// magic effects and sounds, and moves the camera in over 2.4 s. It then drops the fountain in,
    /// waits 1 s and restores the god's look target, the BGM and its pose.
    /// </summary>
    public IEnumerator AppearFountainCoroutine()
    {

        //手動で動かさないとくるくる回りだす。
        GodMove(new Vector3(-0.5f, -0.2f, 0.7f));
        // This coroutine does not restore the mode; EndinglByeBye later sets Watch.
        MoveManager.Instance.cameraMode = DataManager.CameraMode.NoTouch;//カメラ固定
        //注目
        PockleManager.Instance.god.GetComponent<GodScript>().godLookPos = fountainObj;

        SoundManager.Instance.StopBGM();//BGM一旦停止
        PockleManager.Instance.god.GetComponent<GodScript>().wandParticle.SetActive(true);//杖光る
        StartCoroutine(MagicManager.Instance.ShineGod());//光る
        PockleManager.Instance.SetGodAction(GodActionName.Magic);//手を上にのばす
        StartCoroutine(SoundManager.Instance.DelayPlayStoppableSE(SoundManager.Instance.SE_magic, true, 0.4f));//アニメーションたってからキラキラ音


        //カメラを近づける
        float _timer = 0;
        float interval = 2.4f;
        // Each frame lerps from the current position with a rising rate, so the camera closes in
        // faster than linearly. The final frame has a rate of at least 1, which puts it exactly on
        // (0, 1.5, -35).
        while (_timer < interval)
        {
            _timer += Time.deltaTime;
            float _rate = _timer / interval;
            MoveManager.Instance.CamParentTrans.position = Vector3.Lerp(MoveManager.Instance.CamParentTrans.position, new Vector3(0, 1.5f, -35), _rate);
            SystemManager.SmoothLookAt(MoveManager.Instance.CamParentTrans.gameObject, fountainObj.transform.position, _rate * 3f);
            yield return null;
        }

        fountainObj.SetActive(true);//噴水出現
        // From() makes the fountain fall from 2 units above to where it stands, with a bounce. Its
        // water collider turns on only after it lands.
        fountainObj.transform.DOMove(fountainObj.transform.position + Vector3.up * 2, 1).SetEase(Ease.OutBounce).From().OnComplete(delegate
        {
            fountainWaterCol.SetActive(true);//当たり判定
        });//噴水出現

        StartCoroutine(SoundManager.Instance.DelayPlayStoppableSE(SoundManager.Instance.SE_fanfare, true, 0.2f));//ファンファーレ

        yield return new WaitForSeconds(1);


        PockleManager.Instance.god.GetComponent<GodScript>().godLookPos = godLookPos;
        SoundManager.Instance.PlayBGM(SoundManager.Instance.BGM_god);
        PockleManager.Instance.god.GetComponent<GodScript>().wandParticle.SetActive(false);
        PockleManager.Instance.SetGodAction(GodActionName.UpHand);//左手あげ

        MessageManager.Instance.DisplayMessageNumber(11);
    }
    #endregion
    /// <summary>
    /// メニューボタンを光らせる
    /// </summary>
    public void HighlightMenu()
    {
        // The first of the stage-3 spotlight steps. It moves the god into the pockle box and fades
        // the main UI canvas to alpha 0 over 0.5 s.
        if (tutorialNum == 3)
        {
            spotLightGoalObj = highlightObjs[0];
            spotLightWall.SetActive(true);
            SystemManager.Instance.PopBoundAnimationMin(highlightObjs[0]);
            GodInsertPockleBox();//神ポケボトムに格納
            //canvasUIのアルファを0に
            StartCoroutine(SystemManager.FadeCanvasGrounp(GameManager.Instance.canvasUI.GetComponent<CanvasGroup>(), 0, 0.5f, true));
        }
    }
    /// <summary>
    /// ロボが出てくるまで説明する
    /// </summary>
    public void HighlightDecoration()
    {
        if (tutorialNum == 3)
        {
            spotLightGoalObj = highlightObjs[1];
            spotLightWall.SetActive(true);
            SystemManager.Instance.PopBoundAnimationMin(highlightObjs[1]);
        }
    }

    /// <summary>
    /// ふきだし説明の時間
    /// </summary>
    public void ExplainDecoration()
    {
        if (tutorialNum == 3)
        {
            // Dims the message panel to black at 120/255 ≈ 47% opacity; HighlightCardboard sets it
            // back to clear.
            MessageManager.Instance.messagePanel.GetComponent<Image>().color = new Color(0, 0, 0, 120f / 255);
            MessageManager.Instance.DisplayMessageNumber(16);
            spotLightWall.SetActive(false);
        }
    }

    /// <summary>
    /// ダンボールを光らせる
    /// </summary>
    public void HighlightCardboard()
    {
        if (tutorialNum == 3)
        {
            MessageManager.Instance.messagePanel.GetComponent<Image>().color = Color.clear;

            //ロボ購入済みに追加
            if (!DecorationManager.Instance.dictPurchasedValue.ContainsKey("cardboard"))
            {
                DecorationManager.Instance.AddDataToDictionary("cardboard");
                SoundManager.Instance.PlaySE(SoundManager.Instance.SE_coin);
                DecorationManager.Instance.UpdateList();
            }

            spotLightGoalObj = DecorationManager.Instance.decoBtnList[1];
            spotLightWall.SetActive(true);
            SystemManager.Instance.PopBoundAnimationMin(DecorationManager.Instance.decoBtnList[1]);
            // Scrolls the second list to its left end.
            DecorationManager.Instance.listScrollViews[1].GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;//最初にスクロールバー戻す
        }
    }

    /// <summary>
    /// ロボ出したら
    /// </summary>
    public void CreatedCardboard()
    {
        if (tutorialNum == 3)
        {
            Debug.Log("カメラ移動");
            // Sets a fixed camera position and a 10° downward tilt for viewing the placed
            // cardboard.
            MoveManager.Instance.CamParentTrans.position = new Vector3(0, 5, -100);//y=4で落ちる、xは回転させたときあたらない
            MoveManager.Instance.CamParentTrans.eulerAngles = new Vector3(10, 0, 0);//原点に向かっている
            spotLightWall.SetActive(false);
            MessageManager.Instance.DisplayMessageNumber(20);
            PockleManager.Instance.SetGodAction(GodActionName.UpBothHands);//指照らす挙動
            DecorationManager.Instance.editView.SetActive(false);
        }
    }

    /// <summary>
    /// ロボ設置済み
    /// </summary>
    public void CompleteSetCardboard()
    {
        if (tutorialNum == 3)
        {
            // Stage 4 enables ExplainHaramaki and DeleteHaramaki's first branch.
            tutorialNum = 4;
            MessageManager.Instance.DisplayMessageNumber(23);
            PockleManager.Instance.SetGodAction(GodActionName.Point);//神ぽ指挙動
            GameManager.Instance.canvasUI.SetActive(false);
            // Saves the remaining count as 0 while the UI canvas is hidden.
            PlayerPrefs.SetInt(DataManager.REST_POCKLE_VALUE, 0);//回復時が早いとキレる）
        }
    }

    /// <summary>
    /// ロボを見よう
    /// </summary>
    public void DispleyNarrationLookInCardboard()
    {
        MessageManager.Instance.DispleyNarration("ダンボールの中を\nのぞいてみよう！");
    }

    /// <summary>
    /// ハラマキ説明の時間
    /// </summary>
    public void ExplainHaramaki(GameObject _pockle)
    {
        // Turns the camera rig over 2 s to the pockle's yaw plus 180°, with x and z at 0. A pockle
        // at yaw 30 gives a target of 210.
        if (tutorialNum == 4)
        {
            MessageManager.Instance.CloseNarration();
            MessageManager.Instance.DisplayMessageNumber(28);
            PockleManager.Instance.SetGodAction(GodActionName.UpBothHands);//指照らす挙動
            Vector3 _targetAngle = Vector3.zero;
            _targetAngle.y = _pockle.transform.eulerAngles.y + 180;
            StartCoroutine(SystemManager.SmoothRotate(2, MoveManager.Instance.CamParentTrans, _targetAngle));
        }
    }

    /// <summary>
    /// ウォッチのタップアップキャンバス表示
    /// </summary>
    public void DisplayWatchCanvas()
    {
        GameManager.Instance.canvasWatch.SetActive(true);
        GameManager.Instance.cameraBtn.SetActive(false);
        MessageManager.Instance.DispleyNarration("はらまきぽっくるを\nタップ！タップ！タップ！");
    }

    /// <summary>
    /// ハラマキ消す
    /// </summary>
    public void DeleteHaramaki()
    {
        // The first clear at stage 4 moves to stage 5. A clear at stage 7 moves to stage 8, which
        // CompleteLevel3 needs. Other stages do nothing.
        if (tutorialNum == 4)
        {
            MessageManager.Instance.CloseNarration();
            tutorialNum = 5;
            MessageManager.Instance.DisplayMessageNumber(31);
            PockleManager.Instance.SetGodAction(GodActionName.UpHand);//神ぽ上向く
            GameManager.Instance.canvasUI.SetActive(true);

        }
        else if (tutorialNum == 7)//2人目のおとこ
        {
            MessageManager.Instance.DisplayMessageDirect("その調子じゃよ！\nあともうひとりいるはずじゃ", null);
            tutorialNum = 8;
        }
    }

    public void CompleteLevel2()
    {
        if (tutorialNum == 5)
        {
            // Stores the time captured at first contact, or any later value in currentTime, both
            // in prefs and in memory, before the radar shows and the count refreshes.
            PlayerPrefsEx.SetLong(DataManager.TIME_FULL_POCKLE, GameManager.Instance.currentTime);
            DataManager.Instance.timeFullPockle = GameManager.Instance.currentTime;
            GameManager.Instance.radarBase.SetActive(true);//タイマー
            GameManager.Instance.UpdatePockleValue();
            tutorialNum = 6;
            MessageManager.Instance.DisplayMessageNumber(35);
            PockleManager.Instance.SetGodAction(GodActionName.UpHand);//神ぽ上向く
            GameManager.Instance.canvasUI.SetActive(false);
        }
    }

    public void DisplayNarrationAboutSwipeHeart()
    {
        MessageManager.Instance.DispleyNarration("ハートをスワイプして\nあつめよう！");
    }

    public void ShowTutorialPanel()
    {
        // Calls through the singleton instance rather than this, to open the panel animation.
        TutorialManager.Instance.OpenTutorialPanel(true);
    }

    /// <summary>
    /// Unlike the menu and decoration highlights, this adds no pop animation and switches to the UI
    /// canvas.
    /// </summary>
    public void HighLightRadar()
    {
        spotLightGoalObj = GameManager.Instance.radarBase;
        spotLightWall.SetActive(true);

        GameManager.Instance.ChangeCanvas(GameManager.Instance.canvasUI);
    }

    public void DisplayNarrationAboutFindHaramaki()
    {
        HideSpotLight();
        MessageManager.Instance.DispleyNarration("おじぽっくるを２人\nみつけよう！");
    }

    public void HideSpotLight()
    {
        spotLightWall.SetActive(false);
    }

    /// <summary>
    /// Advances only from stage 8, which DeleteHaramaki's second branch sets.
    /// </summary>
    public void CompleteLevel3()//ホワイトボードのメッセージ達成
    {
        if (tutorialNum == 8)
        {
            tutorialNum = 9;
            MessageManager.Instance.DisplayMessageNumber(43);

            HighLightRadar();
        }
    }

    public void AskNotification()
    {
        // The flag is saved before the permission dialog runs.
        PlayerPrefsEx.SetBool(DataManager.IS_ASKED_NOTIFICATION, true);//通知許可のダイアログ出したとか記憶。２週目以降は出さない
        UniLocalNotification.Initialize();//通知許可のダイアログる
        DataManager.Instance.isInitializedLocalNotification = true;
    }

    /// <summary>
    /// Grants 5 tickets and reopens the UI, buttons and camera button, as FinishTutorial does for
    /// the buttons.
    /// </summary>
    void CreateTutorialTicket()
    {
        TouchManager.Instance.CreateTicket(5);
        SoundManager.Instance.PlaySE(SoundManager.Instance.SE_coin);

        GameManager.Instance.ChangeCanvas(GameManager.Instance.canvasUI);//カードキャンバス,てかパネルが出てる

        //操作できるようにする
        for (int i = 0; i < nonTutorialBtns.Length; i++)
        {
            nonTutorialBtns[i].interactable = true;
        }

        GameManager.Instance.cameraBtn.SetActive(true);
    }
    /// <summary>
    /// 進化タブ光らせる
    /// </summary>
    public void HighLightMagicTab()
    {
        // Uses the third highlight object, and opens the menu on the Magic canvas.
        spotLightGoalObj = highlightObjs[2];
        spotLightWall.SetActive(true);
        GameManager.Instance.OpenMenu(true);
        GameManager.Instance.OpenCanvas(CanvasNumber.Magic);
    }

    /// <summary>
    /// ポケ買うところ見えるようにメニュー消す
    /// </summary>
    public void CloseMenu()
    {
        spotLightWall.SetActive(false);
        GameManager.Instance.OpenMenu(false);
        Point();
    }

    /// <summary>
    /// 新しいぽけっとるゲットしてチュートリアル無くす
    /// </summary>
    public void TutorialByeBye()
    {
        PockleManager.Instance.SetGodMode(DataManager.GodMode.Return);
        FinishTutorial();
        MessageManager.Instance.DispleyNarration("新しいグッズを\n設置しよう！");
    }

    /// <summary>
    /// チュートリアル終わらせる
    /// </summary>
    public void FinishTutorial()
    {
        // The saved key makes this run only once, and later calls leave tutorialNum unchanged.
        if (!PlayerPrefs.HasKey(DataManager.IS_FINISHED_TUTORIAL))//２回目以降は読み込まない
        {
            PlayerPrefsEx.SetBool(DataManager.IS_FINISHED_TUTORIAL, true);
            // 100 is past every stage check, so no handler in this class acts afterwards.
            tutorialNum = 100;//チュートリアル完了

            //操作できるようにする
            for (int i = 0; i < nonTutorialBtns.Length; i++)
            {
                nonTutorialBtns[i].interactable = true;
            }

            GameManager.Instance.cameraBtn.SetActive(true);

            Analytics.CustomEvent((DebugManager.Instance.isDebug ? "DEBUG_" : string.Empty) + "チュートリアル完了");
            GameManager.Instance.timeText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 神ぽ配置移動
    /// </summary>
    /// <param name="_pos"></param>
    public void GodMove(Vector3 _pos)
    {
        // Skips the move when no god exists. The position is set on godPosCamera, not on the god
        // itself.
        if (PockleManager.Instance.god != null)
        {
            PockleManager.Instance.godPosCamera.transform.localPosition = _pos;
        }
    }
    /// <summary>
    /// 神ぽがトップに行く
    /// </summary>
    public void GodInsertPockleBox()
    {
        // Parents the god under pockleBox before setting its camera-relative spot.
        PockleManager.Instance.god.transform.SetParent(GameManager.Instance.pockleBox.transform);

        GodMove(new Vector3(-0.5f, -0.2f, 0.7f));//左指す
    }
    #region チュートリアルパネル
    /// <summary>
    /// 操作説明パネル
    /// </summary>
    /// <param name="_open"></param>
    public void OpenTutorialPanel(bool _open)
    {
        // Opening pulses each image from scale 1 to 1.1 and back over 1.2 s, staggered 0.8 s
        // apart, so they finish at 1.2, 2.0 and 2.8 s. The third completion calls this again,
        // which builds fresh sequences and loops until the panel closes. The array size of 3 and
        // the count of 3 expect exactly three images.
        if (_open)
        {
            tutorialPanel.SetActive(true);
            tutorialImageSequence = new Sequence[3];
            int _count = 0;
            for (int i = 0; i < tutorialImages.Length; i++)
            {
                tutorialImages[i].transform.localScale = Vector3.one;
                tutorialImageSequence[i] = DOTween.Sequence();
                tutorialImageSequence[i].Append(tutorialImages[i].GetComponent<RectTransform>().DOScale(1.1f, 0.6f).SetEase(Ease.InOutQuad).SetDelay(i * 0.8f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
                {
                    // _count is local to each open call, so the three callbacks of one round share
                    // it.
                    _count++;
                    if (_count >= 3)//3回くり返し
                    {
                        OpenTutorialPanel(true);
                    }
                }));
                tutorialImageSequence[i].Play();
            }
        }
        else
        {
            tutorialPanel.SetActive(false);
            //アニメーションマジ止める
            for (int i = 0; i < tutorialImageSequence.Length; i++)
            {
                tutorialImageSequence[i].Kill();
                tutorialImageSequence[i] = null;
            }

            // Closing the panel at stage 6 moves to stage 7.
            if (tutorialNum == 6)
            {
                MessageManager.Instance.DisplayMessageNumber(38);
                tutorialNum = 7;
            }
        }
    }
    #endregion

    public void SetActiveFalseUI()
    {
        GameManager.Instance.canvasWatch.SetActive(false);
        GameManager.Instance.canvasUI.SetActive(false);
    }

    /// <summary>
    /// 噴水じゃなくなる
    /// </summary>
    public void AppearGoldGodStatue()
    {
        StartCoroutine(AppearGoldGodStatueCoroutine());
    }

    /// <summary>
    /// Repeats AppearFountainCoroutine's sequence, but hides fountainDavid and drops fountainGod in
    /// without a collider step. The camera and god still aim at fountainObj's position.
    /// </summary>
    public IEnumerator AppearGoldGodStatueCoroutine()
    {

        GodMove(new Vector3(-0.5f, -0.2f, 0.7f));
        MoveManager.Instance.cameraMode = DataManager.CameraMode.NoTouch;//カメラ固定
        //注目
        PockleManager.Instance.god.GetComponent<GodScript>().godLookPos = fountainObj;

        SoundManager.Instance.StopBGM();//BGM一旦停止
        PockleManager.Instance.god.GetComponent<GodScript>().wandParticle.SetActive(true);//杖光る
        StartCoroutine(MagicManager.Instance.ShineGod());//光る
        PockleManager.Instance.SetGodAction(GodActionName.Magic);//手を上にのばす
        StartCoroutine(SoundManager.Instance.DelayPlayStoppableSE(SoundManager.Instance.SE_magic, true, 0.4f));//アニメーションたってからキラキラ音

        GameManager.Instance.fountainDavid.SetActive(false);

        //カメラを近づける
        float _timer = 0;
        float interval = 2.4f;
        while (_timer < interval)
        {
            _timer += Time.deltaTime;
            float _rate = _timer / interval;
            MoveManager.Instance.CamParentTrans.position = Vector3.Lerp(MoveManager.Instance.CamParentTrans.position, new Vector3(0, 1.5f, -35), _rate);
            SystemManager.SmoothLookAt(MoveManager.Instance.CamParentTrans.gameObject, fountainObj.transform.position, _rate * 3f);
            yield return null;
        }

        GameManager.Instance.fountainGod.SetActive(true);//噴水出現
        GameManager.Instance.fountainGod.transform.DOMove(GameManager.Instance.fountainGod.transform.position + Vector3.up * 2, 1).SetEase(Ease.OutBounce).From();//噴水出現

        StartCoroutine(SoundManager.Instance.DelayPlayStoppableSE(SoundManager.Instance.SE_fanfare, true, 0.2f));//ファンファーレ

        yield return new WaitForSeconds(1);


        PockleManager.Instance.god.GetComponent<GodScript>().godLookPos = godLookPos;
        SoundManager.Instance.PlayBGM(SoundManager.Instance.BGM_god);
        PockleManager.Instance.god.GetComponent<GodScript>().wandParticle.SetActive(false);
        PockleManager.Instance.SetGodAction(GodActionName.UpHand);//左手あげ

        MessageManager.Instance.DisplayMessageNumber(78);
    }

    /// <summary>
    /// エンディング終わったあと
    /// </summary>
    public void EndinglByeBye()
    {
        PockleManager.Instance.SetGodMode(DataManager.GodMode.Return);

        PlayerPrefsEx.SetBool(DataManager.IS_COMPLETED_ALL, true);
        MoveManager.Instance.cameraMode = DataManager.CameraMode.Watch;
        GameManager.Instance.canvasUI.SetActive(true);

        Analytics.CustomEvent((DebugManager.Instance.isDebug ? "DEBUG_" : string.Empty) + "エンディング完了");
    }

    /// <summary>
    /// These wrappers only set the named god action.
    /// </summary>
    public void UpHand()
    {
        PockleManager.Instance.SetGodAction(GodActionName.UpHand);
    }

    public void Point()
    {
        PockleManager.Instance.SetGodAction(GodActionName.Point);
    }

    public void UpBothHands()
    {
        PockleManager.Instance.SetGodAction(GodActionName.UpBothHands);
    }

    public void DisplayEditView()
    {
        DecorationManager.Instance.editView.SetActive(true);
    }
    /// <summary>
    /// Sends the god away without FinishTutorial, unlike TutorialByeBye.
    /// </summary>
    void GodByeBye()
    {
        PockleManager.Instance.SetGodMode(DataManager.GodMode.Return);
    }
}
