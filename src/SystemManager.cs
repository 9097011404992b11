/*
 * Groups scene and quit calls, UI hit testing, rotation helpers, fade coroutines for images,
 * canvas groups, text, camera blur and time scale, localized string choice, weighted random picks
 * and DOTween scale pops. The static coroutines only touch what is passed in, Camera.main's Blur,
 * or the SoundManager BGM source, and a MonoBehaviour must start them. Each fade interpolates with
 * time / fadeTime and then sets the end value explicitly, because the last frame before the loop
 * exits rarely lands exactly on 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;

/// <summary>
/// Shared helpers. The fade coroutines use unscaled time, so they still run while timeScale is 0,
/// but their WaitForSeconds delay is scaled, except FadeTimeScale's, which waits in real time.
/// </summary>
public class SystemManager : SingletonMonoBehaviour<SystemManager>
{
    // アプリ終了
    public void QuitApp()
    {
        Application.Quit();
    }

    // 次シーン
    public void ChangeScene(string _scene)
    {
        SceneManager.LoadScene(_scene);
    }

    // UIにRayが当たっているかどうか
    public static bool IsHitUI()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        List<RaycastResult> results = new List<RaycastResult>();
        // Every raycaster in the scene is queried at the current mouse position, so any
        // raycast-blocking UI element counts, whatever canvas it is on.
        EventSystem.current.RaycastAll(eventData, results);

        return results.Count > 0;
    }

    // 自然な動きで指定地点に向く
    public static void SmoothLookAt(GameObject self, Vector3 targetPos, float smooth)
    {
        var targetRotation = Quaternion.LookRotation(targetPos - self.transform.position);
        // The slerp fraction each frame is deltaTime × smooth. For example, smooth 5 at 60 fps
        // turns about 8% of the remaining angle per frame, so the turn eases in and never exactly
        // arrives. When deltaTime × smooth is 1 or more, it snaps straight to the target.
        self.transform.rotation = Quaternion.Slerp(self.transform.rotation, targetRotation, Time.deltaTime * smooth);
    }

    // 自然な動きで指定地点に向く unscaledDeltaTime
    public static void SmoothLookAtUnscale(Transform target, Transform self, float smooth)
    {
        var targetRotation = Quaternion.LookRotation(target.position - self.position);
        self.rotation = Quaternion.Slerp(self.rotation, targetRotation, Time.unscaledDeltaTime * smooth);
    }

    // 現在地から指定角度まで指定時間で向かせる
    public static IEnumerator SmoothRotate(float _time, Transform _selfTrans, Vector3 _toAngle)
    {
        // タイマー
        float _timer = 0;

        // 現在地のオイラー角
        Vector3 _fromAngle = _selfTrans.eulerAngles;

        // 目的の方向
        Vector3 _angle = _fromAngle;

        // The last frame stops short of _rate 1, so the target angle is set after the loop. With
        // _time of 0 or less the loop never runs.
        while (_timer < _time)
        {
            // 補間値
            float _rate = _timer / _time;

            // 補間値を元にして回転
            _angle.x = Mathf.LerpAngle(_fromAngle.x, _toAngle.x, _rate);
            // LerpAngle takes the shorter way around; for example, from 350 to 10 degrees it
            // passes through 0 rather than turning 340 degrees.
            _angle.y = Mathf.LerpAngle(_fromAngle.y, _toAngle.y, _rate);
            _angle.z = Mathf.LerpAngle(_fromAngle.z, _toAngle.z, _rate);
            _selfTrans.eulerAngles = _angle;

            _timer += Time.unscaledDeltaTime;
            yield return null;
        }
        _selfTrans.eulerAngles = _toAngle;
    }

    // ImageのFade
    public static IEnumerator FadeImage(Image _image, Color _fromColor, Color _toColor, float fadeTime)
    {
        float time = 0;

        // The object is activated first so the fade is visible even if it starts hidden, and it is
        // left active at the end.
        _image.gameObject.SetActive(true);
        while (time <= fadeTime)
        {
            _image.color = Color.Lerp(_fromColor, _toColor, time / fadeTime);
            time += Time.unscaledDeltaTime;
            yield return null;
        }

        _image.color = _toColor;
    }

    // CanvasGrounpのFade
    public static IEnumerator FadeCanvasGrounp(CanvasGroup _canvasGroup, float waitTime, float fadeTime, bool display)
    {
        yield return new WaitForSeconds(waitTime);
        float time = 0;

        _canvasGroup.alpha = (display) ? 0 : 1;
        _canvasGroup.gameObject.SetActive(true);
        while (time <= fadeTime)
        {
            _canvasGroup.alpha = Mathf.Lerp((display) ? 0 : 1, (display) ? 1 : 0, time / fadeTime);
            time += Time.unscaledDeltaTime;
            yield return null;
        }

        _canvasGroup.gameObject.SetActive(display);
        // After a fade-out the group is inactive and its alpha returns to 1, so simply
        // reactivating it elsewhere shows it fully.
        _canvasGroup.alpha = 1;
    }

    // カメラBlurのFade
    // 0-5, 0-1.0

    public static IEnumerator FadeBlur(int _fromValue, int _toValue, float _waitTime, float _fadeTime, bool display)
    {
        yield return new WaitForSeconds(_waitTime);
        float time = 0;
        Camera.main.GetComponent<Blur>().enabled = true;

        while (time <= _fadeTime)
        {
            // The cast truncates, so a fade from 0 to 5 gives 2.5 and therefore 2 iterations at
            // the halfway point. The exact _toValue is only reached by the assignment after the
            // loop.
            Camera.main.GetComponent<Blur>().iterations = (int)Mathf.Lerp(_fromValue, _toValue, time / _fadeTime);
            Camera.main.GetComponent<Blur>().blurSpread = Mathf.Lerp((display) ? 0.0f : 0.5f, (display) ? 0.5f : 0.0f, time / _fadeTime);
            time += Time.unscaledDeltaTime;
            yield return null;
        }

        Camera.main.GetComponent<Blur>().iterations = _toValue;
        // The spread ends where the fade reached, 0.5 when shown as in SetBlur.
        Camera.main.GetComponent<Blur>().blurSpread = (display) ? 0.5f :0.0f ;
        if (!display)
        {
            // Blur is switched off only after a fade-out, once its spread is 0, so a hidden blur
            // is not left running on the camera.
            Camera.main.GetComponent<Blur>().enabled = false;
        }
    }

    // カメラBlurの設定
    public void SetBlur(bool display)
    {
        if (SystemInfo.supportsImageEffects)
        {
            // Unlike FadeBlur, this jumps straight to full strength, 5 iterations and 0.5 spread,
            // and does nothing on hardware without image effect support.
            Camera.main.GetComponent<Blur>().enabled = display;
            Camera.main.GetComponent<Blur>().iterations = 5;
            Camera.main.GetComponent<Blur>().blurSpread = 0.5f;
        }
    }

    // Textのの不透明度を変更
    public static IEnumerator FadeText(TextMeshProUGUI _text, float waitTime, float fadeTime, bool display)
    {
        yield return new WaitForSeconds(waitTime);
        float time = 0;

        _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, (display) ? 0 : 1);
        _text.gameObject.SetActive(true);
        while (time <= fadeTime)
        {
            _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, Mathf.Lerp((display) ? 0 : 1, (display) ? 1 : 0, time / fadeTime));
            time += Time.unscaledDeltaTime;
            yield return null;
        }

        if (display)
        {
            _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, 1);
        }
        else
        {
            _text.gameObject.SetActive(false);
            _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, 1);
        }
    }

    // TimeScaleとBGMのピッチを変更
    public static IEnumerator FadeTimeScale(float _fromValue, float _toValue, float _waitTime, float _fadeTime)
    {
        yield return new WaitForSecondsRealtime(_waitTime);
        float time = 0;

        while (time <= _fadeTime)
        {
            Time.timeScale = Mathf.Lerp(_fromValue, _toValue, time / _fadeTime);
            // Pitch follows timeScale so the music slows with the game. For example, a fade from 1
            // to 0.2 over 2 s gives 0.6 for both after 1 s. The loop uses unscaled time, so it
            // keeps advancing as timeScale approaches 0.
            SoundManager.Instance.audioBGM.pitch = Mathf.Lerp(_fromValue, _toValue, time / _fadeTime);
            time += Time.unscaledDeltaTime;
            yield return null;
        }

        Time.timeScale = _toValue;
        SoundManager.Instance.audioBGM.pitch = _toValue;
    }

    public string StringTranslationText(string jp, string en, string tw, string cn)
    {
        string languageText = en;

        // Codes 1 to 4 select jp, en, tw and cn. Any other value, including 0 when the key was
        // never saved, falls back to en.
        switch (PlayerPrefs.GetInt(DataManager.LANGUAGE))
        {
            case 1:
                languageText = jp;
                break;
            case 2:
                languageText = en;
                break;
            case 3:
                languageText = tw;
                break;
            case 4:
                languageText = cn;
                break;
        }

        return languageText;
    }

    // 確率抽選 何も引かない場合は"none"を返す！
    public string GetRandomProbability(string[] _nameArray, int[] perArray)
    {
        int total = 0;

        // 合計を求める
        for (int i = 0; i < perArray.Length; i++)
        {
            total += perArray[i];
        }

        // 何も入ってないなら
        if (total == 0)
        {
            return "none";
        }

        // リストに格納
        List<int> _randomList = new List<int>();

        // Each index is added once per unit of its weight, so weights {3, 1} give the list [0, 0,
        // 0, 1] and the first name wins 3 times in 4. perArray must be at least as long as
        // _nameArray, and the list grows with the total weight.
        for (int i = 0, len = _nameArray.Length; i < len; i++)
        {
            // %の数だけ追加する
            for (int j = 0; j < perArray[i]; j++)
            {
                _randomList.Add(i);
            }
        }

        int rnd = Random.Range(0, _randomList.Count);
        return _nameArray[_randomList[rnd]];
    }
    
    // 縮小→元通りに戻る
    public void PopBoundAnimationMin(GameObject _obj, float _startScale = 0.8f)
    {
        _obj.transform.localScale = Vector3.one * _startScale;

        // OutBack overshoots past 1 before settling, which gives the bounce, and the completion
        // callback pins the scale to exactly one.
        _obj.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            _obj.transform.localScale = Vector3.one; // 最後に戻す
        });
    }

    // 拡大→元通りに戻る
    public void PopBoundAnimationMax(GameObject _obj, float _maxScale = 1.3f, float _time = 0.2f)
    {
        _obj.transform.localScale = Vector3.one;

        // Two yoyo loops grow to _maxScale and shrink back, so the whole pop takes 2 × _time, 0.4
        // s by default.
        _obj.transform.DOScale(Vector3.one * _maxScale, _time).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            _obj.transform.localScale = Vector3.one; // 最後に戻す
        });
    }
}
