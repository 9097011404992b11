/*
 * Provides in-game and editor debug controls that read and change the shared manager singletons
 * (game, sound, weather, pockle, message, decoration) and PlayerPrefs. Start builds one toggle
 * button per child of the park model, then shows or hides the debug objects by isDebug. Most
 * public methods are UI callbacks that take a Slider or Toggle, apply its value and write the
 * value back into a "currentText" label. The Odin buttons run in the inspector: weather data is
 * flattened into weatherDataString by ImportWeatherData and parsed back into debugWeatherData by
 * ExportWeatherData, so the two share one text format.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class DebugManager : SingletonMonoBehaviour<DebugManager> {
    /// <summary>
    /// Read once in Start; it sets the active state of every debubActiveObjs entry and whether
    /// SRDebug is initialised, and changing it later has no effect.
    /// </summary>
    public bool isDebug;
    public GameObject[] debubActiveObjs;
    public GameObject activeBtnPrefab;
    /// <summary>
    /// Parent that receives the generated toggle buttons; each direct child of parkModel gets one
    /// button here.
    /// </summary>
    public GameObject Contentbox;
    public GameObject parkModel;

    [Header("天気情報")]
    public WeatherData[] debugWeatherData;
    [Multiline(5)]
    public string weatherDataString;

    /// <summary>
    /// Index into the decoration data used by the decoration position test.
    /// </summary>
    public int decoNum;
    /// <summary>
    /// Current index into SoundManager.sampleBGMs; ChangeBGM wraps it at both ends.
    /// </summary>
    private int bgmNum;

    // Start is called before the first frame update
    private void Start() {
        // Buttons are created whether or not isDebug is set; only the listed objects are hidden.
        CreateActiveBtn();
        for (int i = 0; i < debubActiveObjs.Length; i++) {
            debubActiveObjs[i].SetActive(isDebug);
        }

        if (isDebug) {
            SRDebug.Init();
        }
    }

    /// <summary> CanvasUIの透明度変更(不透明と半透明) </summary>
    public void ChangeCanvasUIAlpha() {
        // Only an alpha of exactly 0 becomes 1; any other value, such as 0.5, becomes 0.
        SingletonMonoBehaviour<GameManager>.Instance.canvasUI.GetComponent<CanvasGroup>().alpha = SingletonMonoBehaviour<GameManager>.Instance.canvasUI.GetComponent<CanvasGroup>().alpha == 0 ? 1 : 0;
    }

    /// <summary> レベルアップ </summary>
    public void LevelUp() {
        // GetInt returns 0 for a missing key, so the first call stores 1; GameManager.level is
        // then re-read from the saved value so both stay equal.
        PlayerPrefs.SetInt(DataManager.LEVEL, PlayerPrefs.GetInt(DataManager.LEVEL) + 1);
        SingletonMonoBehaviour<GameManager>.Instance.level = PlayerPrefs.GetInt(DataManager.LEVEL);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_levelUp);
    }

    /// <summary> 指定したタグを検索 </summary>
    private void FindTags(string _name) {
        // Only logs the name of each tagged object and changes nothing.
        GameObject[] objs = GameObject.FindGameObjectsWithTag(_name);
        foreach (GameObject obj in objs) {
            Debug.Log("タグ" + _name + "/" + obj.name);
        }
    }

    /// <summary> 飾り出現位置テスト※プレイ中のみ実行可能 </summary>
    [Button("デコ出現位置テスト※プレイ中だけ", ButtonSizes.Small)]
    private void TestDocerationPos() {
        // データを元に飾りオブジェクトを作成
        string name = SingletonMonoBehaviour<MessageManager>.Instance.decorationData.nameEn[decoNum].ToLower();
        string path = "Prefab/Decoration/" + name;
        // The lower-cased English name both builds the Resources path and names the instance, and
        // the switch below compares against that same lower-case name.
        GameObject obj = Instantiate(Resources.Load(path), SingletonSerializedMonoBehaviour<DecorationManager>.Instance.decorationBox.transform) as GameObject;
        obj.name = name;

        // テスト用に画面外に飾りを出現させる
        obj.transform.position = new Vector3(0, 0, -155f);

        // 作成した飾りの「Shake」関数を取得
        DecoObjInfo info = obj.GetComponent<DecoObjInfo>();

        // Each pocklePos slot gets its own pockle; belongPockle is overwritten each pass, so it
        // ends as the pockle from the last slot.
        for (int i = 0; i < info.pocklePos.Length; i++) {
            // 全パターンを見るためにランダムポケのパスを取得
            int r = UnityEngine.Random.Range(1, SingletonMonoBehaviour<MessageManager>.Instance.pockleData.nameEn.Length);
            GameObject pockle = SingletonSerializedMonoBehaviour<PockleManager>.Instance.CreatePockle(r, SingletonMonoBehaviour<GameManager>.Instance.pockleBox.transform);
            GameObject pos = info.pocklePos[i].posObj;

            // ポケの親子付け
            info.belongPockle = pockle;
            pockle.transform.SetParent(pos.transform);
            // ポケの位置を飾りの子オブジェクトの位置と回転に移動させる
            pockle.transform.SetPositionAndRotation(pos.transform.position, pos.transform.rotation);

            // シェイク
            switch (name) {
                // The shake coroutine starts once per slot, so a decoration with three slots runs
                // it three times. The coroutine is owned by this manager, and names not listed
                // here get no shake.
                case "balloonred":
                case "balloonblue":
                case "balloonyellow":
                case "balloongreen":
                case "balloonpink":
                    StartCoroutine(info.Balloon());
                    break;
                case "blanco":
                    StartCoroutine(info.Blanco());
                    break;
                case "seesaw":
                    StartCoroutine(info.Seesaw());
                    break;
                case "manhole":
                    StartCoroutine(info.Manhole());
                    break;
                case "balloonship":
                    StartCoroutine(info.BalloonShip());
                    break;
            }

            // 子オブジェクトに設定したポケの行動パターンを代入
            DataManager.ActionMode action = info.pocklePos[i].action;
            // The pose comes from the slot, while movement and the CharacterController are turned
            // off so the pockle stays where it was placed.
            pockle.GetComponent<PockleScript>().SetAction(action);
            // ポケは動かさない
            pockle.GetComponent<PockleScript>().isMove = false;
            pockle.GetComponent<CharacterController>().enabled = false;
        }
    }

    /// <summary> 天気情報インポート </summary>
    [Button("天気情報インポート", ButtonSizes.Small)]
    private void ImportWeatherData() {
        // Builds records split by "/" and fields split by ",": the name, then nine colours as
        // 8-digit RGBA hex without "#". With two entries the text is
        // "name,c1,...,c9/name,c1,...,c9". A name that contains "," or "/" would shift the fields
        // when read back.
        string text = string.Empty;

        for (int i = 0; i < SingletonMonoBehaviour<WeatherManager>.Instance.weatherData.Length; i++) {
            text += SingletonMonoBehaviour<WeatherManager>.Instance.weatherData[i].name;
            text += ",";
            text += ColorUtility.ToHtmlStringRGBA(SingletonMonoBehaviour<WeatherManager>.Instance.weatherData[i].ambientColor);
            text += ",";
            text += ColorUtility.ToHtmlStringRGBA(SingletonMonoBehaviour<WeatherManager>.Instance.weatherData[i].sunColor);
            text += ",";
            text += ColorUtility.ToHtmlStringRGBA(SingletonMonoBehaviour<WeatherManager>.Instance.weatherData[i].topSkyColor);
            text += ",";
            text += ColorUtility.ToHtmlStringRGBA(SingletonMonoBehaviour<WeatherManager>.Instance.weatherData[i].horizonSkyColor);
            text += ",";
            text += ColorUtility.ToHtmlStringRGBA(SingletonMonoBehaviour<WeatherManager>.Instance.weatherData[i].bottomSkyColor);
            text += ",";
            text += ColorUtility.ToHtmlStringRGBA(SingletonMonoBehaviour<WeatherManager>.Instance.weatherData[i].oceanColor);
            text += ",";
            text += ColorUtility.ToHtmlStringRGBA(SingletonMonoBehaviour<WeatherManager>.Instance.weatherData[i].buildingColor);
            text += ",";
            text += ColorUtility.ToHtmlStringRGBA(SingletonMonoBehaviour<WeatherManager>.Instance.weatherData[i].plantFresnelColor);
            text += ",";
            text += ColorUtility.ToHtmlStringRGBA(SingletonMonoBehaviour<WeatherManager>.Instance.weatherData[i].cloudColor);
            // The separator goes only between records, so there is no trailing "/".
            if (i < SingletonMonoBehaviour<WeatherManager>.Instance.weatherData.Length - 1) {
                text += "/";
            }
        }

        weatherDataString = text;
    }

    /// <summary> 天気情報エクスポート </summary>
    [Button("天気情報エクスポート", ButtonSizes.Small)]
    private void ExportWeatherData() {
        // Reads the format written by ImportWeatherData; each record must have at least ten
        // comma-separated fields, in the same order.
        string[] entries = weatherDataString.Split(char.Parse("/"));

        // An empty string is rejected, and the array is cleared instead of keeping the previous
        // data; a single entry with no "/" is read.
        if (string.IsNullOrEmpty(weatherDataString)) {
            Debug.LogError("データが入力されていません");
            debugWeatherData = new WeatherData[0];
            return;
        }

        // The array is rebuilt with one element per record, and each element's fields are filled
        // in place.
        debugWeatherData = new WeatherData[entries.Length];

        for(int i = 0; i < entries.Length; i++) {
            string[] fields = entries[i].Split(char.Parse(","));
            debugWeatherData[i].name = fields[0];
            // ToHtmlStringRGBA leaves out the "#", so it is added back before parsing.
            ColorUtility.TryParseHtmlString("#" + fields[1], out debugWeatherData[i].ambientColor);
            ColorUtility.TryParseHtmlString("#" + fields[2], out debugWeatherData[i].sunColor);
            ColorUtility.TryParseHtmlString("#" + fields[3], out debugWeatherData[i].topSkyColor);
            ColorUtility.TryParseHtmlString("#" + fields[4], out debugWeatherData[i].horizonSkyColor);
            ColorUtility.TryParseHtmlString("#" + fields[5], out debugWeatherData[i].bottomSkyColor);
            ColorUtility.TryParseHtmlString("#" + fields[6], out debugWeatherData[i].oceanColor);
            ColorUtility.TryParseHtmlString("#" + fields[7], out debugWeatherData[i].buildingColor);
            ColorUtility.TryParseHtmlString("#" + fields[8], out debugWeatherData[i].plantFresnelColor);
            ColorUtility.TryParseHtmlString("#" + fields[9], out debugWeatherData[i].cloudColor);
        }

        entries = new string[0];
        // Once parsing finishes, the input text is cleared.
        weatherDataString = string.Empty;
    }

    /// <summary> BGM変更 </summary>
    public void ChangeBGM(bool _next) {
        // Wraps in both directions: with three sample BGMs, next from index 2 gives 0 and previous
        // from 0 gives 2.
        if (_next) {
            bgmNum++;
            if (bgmNum >= SingletonMonoBehaviour<SoundManager>.Instance.sampleBGMs.Length) {
                bgmNum = 0;
            }
        } else {
            bgmNum--;
            if (bgmNum < 0) {
                bgmNum = SingletonMonoBehaviour<SoundManager>.Instance.sampleBGMs.Length - 1;
            }
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<SoundManager>.Instance.sampleBGMs[bgmNum]);
    }

    /// <summary> ポケ変更(スライダー用) </summary>
    public void SelectPockle(Slider _slider) {
        // The range is reset on every call, so the slider follows the current data length.
        // Whole-number steps are needed for the cast to index cleanly.
        _slider.maxValue = SingletonMonoBehaviour<MessageManager>.Instance.pockleData.nameJa.Length - 1;
        _slider.transform.Find("currentText").gameObject.GetComponent<Text>().text = SingletonMonoBehaviour<MessageManager>.Instance.pockleData.nameJa[(int)_slider.value];
    }

    /// <summary> 指定したポケを生成 </summary>
    public void CreateSelectedPockle(Slider _slider) {
        // The slider value is used directly as the pockle index.
        GameObject obj = SingletonSerializedMonoBehaviour<PockleManager>.Instance.CreatePockle((int)_slider.value, SingletonMonoBehaviour<GameManager>.Instance.pockleBox.transform);
        bool isMove = true;
        if (obj != null) {
            obj.GetComponent<PockleScript>().isMove = isMove;
             obj.GetComponent<CharacterController>().enabled = isMove;
            SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetRandomPosition(obj);
        }
        // The count is refreshed even when no pockle was created.
        SingletonMonoBehaviour<GameManager>.Instance.UpdatePockleValue();
    }
    /// <summary> すべてのポケを見つけた状態にする </summary>
    public void FindAllPockle() {
        // Starts at index 1, so entry 0 is not marked as found.
        for (int i = 1; i < SingletonMonoBehaviour<MessageManager>.Instance.pockleData.nameJa.Length; i++) {
            // 見つけた判定(さわれるポケを見つけた)
            PlayerPrefsEx.ExchangeIntArray(DataManager.ARRAY_FOUND_COUNT, i, 1);
        }

        // 見つけた数を更新
        foreach (KeyValuePair<string, int> pair in SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictPockleNum) {
            // Missing keys start at 0, so each key in dictPockleNum gains exactly one find per
            // call. Calling it twice adds two.
            if (!SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictFoundCount.ContainsKey(pair.Key)) {
                SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictFoundCount[pair.Key] = 0;
            }
            SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictFoundCount[pair.Key]++;
        }
        // The updated dictionary is saved so the counts persist.
        PlayerPrefsEx.SetDictionary(DataManager.DICT_FOUND_COUNT, SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictFoundCount);
    }

    /// <summary> カメラの稼働状態を変更 </summary>
    public void ChangeCameraActive() {
        Camera.main.GetComponent<Camera>().enabled = !Camera.main.GetComponent<Camera>().enabled;
    }

    /// <summary> Fx Proのオン/オフ </summary>
    public void ChangeFxPro(Toggle _toggle) {
        // Follows the toggle's state directly instead of flipping it, so the effect and the
        // checkbox cannot drift apart.
        Camera.main.gameObject.GetComponent<FxPro>().enabled = _toggle.isOn;
    }

    /// <summary> ポイントを任意の値分増やす </summary>
    public void AddPoint(int _point) {
        // There is no clamp: a negative _point lowers the total and can take it below zero. The
        // new total is saved right away.
        SingletonMonoBehaviour<GameManager>.Instance.heart += _point;
        PlayerPrefs.SetInt(DataManager.HEART, SingletonMonoBehaviour<GameManager>.Instance.heart);
    }

    /// <summary> データを全削除 </summary>
    public void DeleteAllData() {
        // Every PlayerPrefs key is removed, not only this game's counters. Application.Quit has no
        // effect in the editor.
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }

    /// <summary> 物体のアクティブ状態の切り替え </summary>
    public void ChangeActive(GameObject _obj) {
        _obj.SetActive(!_obj.activeSelf);
    }

    /// <summary> Transform内の物体のアクティブ状態の切り替えを行うボタンを生成 </summary>
    public void CreateActiveBtn() {
        // Each button's label and name copy the child's name.
        foreach (Transform child in parkModel.transform) {
            string objName = child.gameObject.name;
            GameObject obj = Instantiate(activeBtnPrefab, Contentbox.transform);
            obj.name = objName;
            // The toggle's new value is ignored; each change flips the child's current active
            // state. The lambda captures this iteration's child, so each button controls its own
            // object.
            obj.GetComponentInChildren<Toggle>().onValueChanged.AddListener((bool x) => { ChangeActive(child.gameObject); });
            obj.transform.Find("Toggle/Background/Text").gameObject.GetComponent<Text>().text = objName;
        }
    }

    /// <summary> 再読み込み </summary>
    public void Reload() {
        // Reloads by scene name, so a scene called "Main" must be in the build settings.
        SceneManager.LoadScene("Main");
    }

    /// <summary> カメラの視野角(ズーム)の値を任意の値に設定 </summary>
    public void ChangeFov(Slider _slider) {
        Camera.main.fieldOfView = _slider.value;
        // The label shows the raw float, for example "60".
        _slider.transform.Find("currentText").gameObject.GetComponent<Text>().text = _slider.value + "";
    }

    /// <summary> ハートを全て貰う </summary>
    public void GetAllHeart() {
        float delayTime = 0f;
        foreach (Transform child in TouchManager.Instance.heartBox.transform) {
            // Deletions are staggered by 0.05 s: with four hearts they start at 0, 0.05, 0.10 and
            // 0.15 s.
            StartCoroutine(child.GetComponent<HeartScript>().DeleteSelfCoroutine(delayTime));
            delayTime += 0.05f;
        }
    }

    /// <summary> 天気を変更 </summary>
    public void ChangeWether(Slider _slider) {
        // The slider value is cast to an int and passed with true to the weather manager.
        SingletonMonoBehaviour<WeatherManager>.Instance.ChangeWeaterBasedOnTime(true, (int)_slider.value);
    }

    /// <summary> FPSを変更 </summary>
    public void ChangeFPS(Slider _slider) {
        // Maps slider steps to frame rates: 0 gives 10 fps, 4 gives 30 and 10 gives 60. The
        // fractional part of value*5 is dropped.
        int fps = (int)(_slider.value * 5) + 10;
        Application.targetFrameRate = fps;
        _slider.transform.Find("currentText").gameObject.GetComponent<Text>().text = fps + "";
    }

    /// <summary> 時刻を変更 </summary>
    public void ChangeTime(Slider _slider) {
        int _time = (int)_slider.value;
        // The time is stored and the clock updated before the weather is recomputed for that same
        // hour.
        SingletonMonoBehaviour<WeatherManager>.Instance.time = _time;
        SingletonMonoBehaviour<WeatherManager>.Instance.UpdateClock(_time);
        SingletonMonoBehaviour<WeatherManager>.Instance.ChangeWeaterBasedOnTime(true, _time);
    }

    /// <summary> カメラの描画距離を変更 </summary>
    public void ChangeCameraFar(Slider _slider) {
        // Objects beyond this distance are not drawn; the label shows the raw value.
        Camera.main.farClipPlane = _slider.value;
        _slider.transform.Find("currentText").gameObject.GetComponent<Text>().text = _slider.value + "";
    }
}
