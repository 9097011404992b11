/*
 * Downloads a randomly chosen TV advert at start. It first fetches a count and picks an advert
 * number from one to that count. It then puts that advert's image on the TV screen material and
 * stores the matching link text in URL. A count of zero or a failed count download leaves the
 * screen as it is.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TVScreenTexture : SingletonMonoBehaviour<TVScreenTexture>
{

    //テレビスポーン地点
    public GameObject cameraPosObj;

    //カメラがポッケル見る時の場所
    public GameObject pocklePosObj;

    //テレビ画面のマテリアル
    public Material TVScreenMat;

    //パス名
    [ReadOnlyAttribute]
    public string img_path;

    //パス名
    [ReadOnlyAttribute]
    public string url_path;

    //ダウンロード用www
    WWW www_value;

    //ダウンロード用www
    WWW www_img;

    //ダウンロード用www
    WWW www_url;

    //TVのURL
    [ReadOnlyAttribute]
    public string URL;

    [ReadOnlyAttribute]
    public int adNo;


    string MivanixServerPath = "https://content-server.example/ojipockledx/";

    // Use this for initialization
    IEnumerator Start()
    {
        Debug.Log("読み込みスタート");
        int value = 0;
        using (www_value = new WWW(MivanixServerPath + "TVscreen/value.txt"))
        {
            yield return www_value;

            if (!string.IsNullOrEmpty(www_value.error))
            {
                Debug.Log("エラー" + www_value.error);
                yield break;
            }
            // int.Parse throws on text that is not an integer, which ends the coroutine.
            value = int.Parse(www_value.text);
            Debug.Log("valueは" + value);
        }
        //広告が０の場合は空白のままにしておく
        if (value == 0)
            yield break;

        // The upper bound is exclusive for integers, so a count of 3 yields 1, 2 or 3.
        adNo = Random.Range(1, value + 1);

        img_path = MivanixServerPath + "TVscreen/img" + adNo + ".jpg";
        url_path = MivanixServerPath + "TVscreen/url" + adNo + ".txt";

        using (www_img = new WWW(img_path))
        {
            yield return www_img;

            // Each read of texture makes a new one, so it is read once for the check and the screen.
            var texture = www_img.texture;
            //error?
            if (texture.isBogus())
            {
                Debug.Log("画像をダウンロードできませんでした");
                Destroy(texture);
            }
            else
            {
                TVScreenMat.mainTexture = texture;
                TVScreenMat.color = Color.white;
                // Per the note above, this read makes a separate copy, so the texture now on the
                // material stays alive.
                Destroy(www_img.texture);
            }
        }



        using (www_url = new WWW(url_path))
        {
            yield return www_url;

            URL = www_url.text;
        }
    }
}
