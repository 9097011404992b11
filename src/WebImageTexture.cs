/*
 * Loads the title-screen banner at start and cycles through the banners one per launch. It fetches
 * the banner count and advances a number kept in PlayerPrefs. It then downloads that banner's
 * image into the RawImage and its link text into URL, which MoveURL opens. Any download error
 * stops the remaining steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//タイトルシーンでリンク貼ってあるバナーをダウンロードする
public class WebImageTexture : SingletonMonoBehaviour<WebImageTexture>
{
    //ダウンロード用www
    WWW www_value;

    //ダウンロード用www
    WWW www_png;

    //ダウンロード用www
    WWW www_html;

    //ニュース番号
    [ReadOnlyAttribute]
    public int no;

    //URL
    [ReadOnlyAttribute]
    public string URL;

    public RawImage _rawImage;


    string MivanixServerPath = "https://content-server.example/ojipockledx/";

    // Use this for initialization
    IEnumerator Start()
    {
        int value = 0;
        using (www_value = new WWW(MivanixServerPath + "TitleBtn/value.txt"))
        {
            yield return www_value;

            if (!string.IsNullOrEmpty(www_value.error))
            {
                yield break;
            }
            value = int.Parse(www_value.text);
        }
        //広告が０の場合は空白のままにしておく
        if (value == 0)
            yield break;


        if (PlayerPrefs.HasKey(DataManager.TITLE_NEWS_NO))
        {
            no = PlayerPrefs.GetInt(DataManager.TITLE_NEWS_NO);
        }
        // With no saved number, no starts at 0 and becomes 1; a saved 3 with a count of 3 wraps
        // back to 1.
        no += 1;
        if (no > value)
        {
            no = 1;
        }

        // Saved before downloading, so the next launch moves on even if this banner fails.
        PlayerPrefs.SetInt(DataManager.TITLE_NEWS_NO, no);


        using (www_png = new WWW(MivanixServerPath + "TitleBtn/img" + no + ".png"))
        {
            yield return www_png;

            if (!string.IsNullOrEmpty(www_png.error))
            {
                yield break;
            }

            _rawImage.texture = www_png.textureNonReadable;
            _rawImage.SetNativeSize();
            // SetNativeSize sizes the image to the texture's pixels, and it is then shown at 1.4
            // times that.
            _rawImage.transform.localScale = Vector3.one * 1.4f;
            Destroy(www_png.textureNonReadable); //今回必要ないのでDestroy
            Destroy(www_png.texture);
        }



        using (www_html = new WWW(MivanixServerPath + "TitleBtn/url" + no + ".txt"))
        {
            yield return www_html;

            if (!string.IsNullOrEmpty(www_html.error))
            {
                yield break;
            }

            URL = www_html.text;
        }

    }


    public void MoveURL()
    {
        if (URL != string.Empty)
        {
            Application.OpenURL(URL);
        }
    }
}
