/*
 * Plays BGM and sound effects through two AudioSources and keeps their volume settings in
 * PlayerPrefs. Volumes are stored as the raw slider value and applied as value × 0.1, so a stored
 * 0 means muted. Each play method checks the stored value before starting anything. Start fills
 * the sliders from PlayerPrefs, and the Change methods write them back. The Delay and Fade methods
 * are coroutines, so callers must start them with StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    public AudioSource audioBGM;
    public AudioSource audioSE;


    [Header("BGM")]
    public AudioClip[] sampleBGMs;
    public AudioClip BGM_title;
    public AudioClip BGM_noon;          // 昼のステージBGM
    public AudioClip BGM_night;         // 夜のステージBGM
    public AudioClip BGM_god;           // 神のステージBGM

    [Header("SE")]
    public AudioClip SE_camera;         // シャッター音SE
    public AudioClip SE_btnOn;          // ボタンON
    public AudioClip SE_btnOff;         // ボタンOFF
    public AudioClip SE_touch;          // おじぽヘッドタッチ
    /// <summary>
    /// ChangeVolumeSE plays element 3 as a preview, so this array needs at least four clips.
    /// </summary>
    public AudioClip[] SE_ducks;       // アヒルボイス

    public AudioClip SE_spray;          // 徐々にCurveを増やす
    public AudioClip SE_levelUpChime;   // LvUP時のSE
    public AudioClip SE_levelUp;        // LvUPボタンタップ時のSE
    public AudioClip SE_sendMessage;    // パス画面にてメッセージ送信した際のSE

    public AudioClip SE_clean;          // クリーナー使用時のSE
    public AudioClip SE_click;          // 変身時のSE
    public AudioClip SE_coin;           // フィーバーターンからの時間経過SE    
    public AudioClip SE_ripple;         // 怒ってるときのSE
    public AudioClip SE_spon;           // おじぽ徘徊時のSE(ブロキャン投げた時のSE）
    public AudioClip SE_magic;
    public AudioClip SE_jump;
    public AudioClip SE_fanfare;
    public AudioClip SE_punyu;
    public AudioClip SE_error;

    [Header("BGM音量調整")]
    public Slider bgmSlider;
    public TextMeshProUGUI bgmVolumeText;
    [Header("SE音量調整")]
    public Slider seSlider;
    public TextMeshProUGUI seVolumeText;

    void Start()
    {
        //SEのスライダーを設定

        bgmSlider.value = PlayerPrefs.GetFloat(DataManager.SETTING_BGM_VOLUME);
        seSlider.value = PlayerPrefs.GetFloat(DataManager.SETTING_SE_VOLUME);
    }

    // BGM再生
    public void PlayBGM(AudioClip _clip)
    {
        // At BGM volume 0 the clip is not even assigned, so the source keeps whatever clip it had
        // before.
        if (PlayerPrefs.GetFloat(DataManager.SETTING_BGM_VOLUME) > 0)
        {
            audioBGM.clip = _clip;
            audioBGM.Play();
        }
    }

    // 停止
    public void StopBGM()
    {
        if (audioBGM.isPlaying)
        {
            audioBGM.Stop();
        }
    }

    // BGM一時停止
    public void PauseBGM(bool _isPause)
    {
        if (_isPause)
        {
            audioBGM.Pause();
        }
        else
        {
            // 一時停止から戻るときのみ、0のとき再生しない
            if (PlayerPrefs.GetFloat(DataManager.SETTING_BGM_VOLUME) > 0)
            {
                audioBGM.Play();
            }
        }
    }

    // SE 再生
    public void PlaySE(AudioClip _clip)
    {
        if (PlayerPrefs.GetFloat(DataManager.SETTING_SE_VOLUME) > 0)
        {
            // The second argument scales the source volume; for example, a stored 4 plays at 0.4.
            audioSE.PlayOneShot(_clip, PlayerPrefs.GetFloat(DataManager.SETTING_SE_VOLUME) * 0.1f);
        }
    }

    // SE ディレイ指定時間後に再生
    public IEnumerator DelayPlaySE(AudioClip _clip, float _time)
    {
        yield return new WaitForSeconds(_time);
        PlaySE(_clip);
    }

    // 継続SE
    public void PlayStoppableSE(AudioClip _clip, bool _play)
    {
        // At SE volume 0 nothing starts, but a looping SE that started before muting still stops.
        if (PlayerPrefs.GetFloat(DataManager.SETTING_SE_VOLUME) > 0 || !_play)
        {

            // This plays through the same source as PlaySE but by setting its clip, so only one
            // stoppable SE can play at a time and a new one replaces the last.
            if (_play)
            {
                audioSE.clip = _clip;
                audioSE.Play();
            }
            else
            {
                audioSE.Stop();
                audioSE.clip = null;
            }
        }
    }

    // SE ディレイ指定時間後に再生
    public IEnumerator DelayPlayStoppableSE(AudioClip _clip, bool _play, float _time)
    {
        yield return new WaitForSeconds(_time);
        PlayStoppableSE(_clip, _play);
    }

    // スライダーを使ってBGM音量を変更する
    public void ChangeVolumeBGM(Slider _slider)
    {
        PlayerPrefs.SetFloat(DataManager.SETTING_BGM_VOLUME, _slider.value);
        SoundManager.Instance.audioBGM.volume = _slider.value * 0.1f;
        // The cast applies before the multiply, so a slider value of 7.5 shows "70%" while the
        // stored volume is 0.75.
        bgmVolumeText.text = (int)_slider.value * 10 + "%";
    }

    // スライダーを使ってSE音量を変更する
    public void ChangeVolumeSE(Slider _slider)
    {
        PlayerPrefs.SetFloat(DataManager.SETTING_SE_VOLUME, _slider.value);
        seVolumeText.text = (int)_slider.value * 10 + "%";
        SoundManager.Instance.PlaySE(SoundManager.Instance.SE_ducks[3]);
    }

    // 徐々に音量を下げてBGM切り替え 再生時間を指定 
    public IEnumerator FadeOutChangeBGM(AudioClip _nextClip, float _time)
    {
        // Volume drops by deltaTime / _time each frame, so a full 1.0 reaches 0 in _time seconds
        // and 0.6 reaches 0 in 0.6 × _time. The fade uses scaled time and stalls while timeScale
        // is 0.
        while (audioBGM.volume > 0)
        {
            audioBGM.volume -= Time.deltaTime / _time;
            if (audioBGM.volume <= 0)
            {
                // 次のBGM開始
                audioBGM.Stop();
                PlayBGM(_nextClip);
                // Volume is reset from the stored setting because the fade left it at 0 or below.
                audioBGM.volume = PlayerPrefs.GetFloat(DataManager.SETTING_BGM_VOLUME) * 0.1f;
                yield break;
            }
            yield return null;
        }
    }
}
