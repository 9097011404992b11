/*
 * Captures the screen as a PNG and shows it as a preview, pausing the game while the preview is
 * open. TakePicture either starts a capture or, when timeScale is already 0, closes the preview
 * and resumes. A capture hides the watch canvas, buttons, frame and canvas background, then saves
 * the frame in a coroutine at end of frame. It loads the file back into ScreenShotImage, and
 * DisplayCanvas then restores the UI and sets timeScale to 0. ScreenShotImagePath is the state
 * shared between saving, previewing and Share.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Serialization;
using DG.Tweening;

public class ScreenShotManager : SingletonMonoBehaviour<ScreenShotManager>
{
    //シャッター撮影画面
    public Image ScreenShotFrame;
    public Image ScreenShotImage;
    public GameObject[] Buttons;
    public GameObject PictureLogo;
    /// <summary>
    /// Each capture writes this, and DisplayScreenshot and Share read it; it stays null until the
    /// first capture has been saved.
    /// </summary>
    private string ScreenShotImagePath;

    public void TakePicture()
    {
        // A timeScale of 0 means the preview from an earlier capture is open, because
        // DisplayCanvas sets it, so this branch chooses between shooting and closing.
        if (Time.timeScale != 0)
        {
            //AndroidPermissionの取得の場合↓
            if (UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE))
            {
                ClickShutter();
            }
            else
            {
                // If the request is denied, no capture happens and the game keeps running.
                UniAndroidPermission.RequestPermission(AndroidPermission.READ_EXTERNAL_STORAGE,
                    () => { ClickShutter(); },
                    () => { return; },
                    null);
            }
        }
        else
        {
            // Undoes DisplayCanvas: time runs again, the BGM resumes and the watch canvas replaces
            // the screenshot canvas.
            Time.timeScale = 1;
            SoundManager.Instance.PauseBGM(false);
            GameManager.Instance.canvasWatch.SetActive(true);
            GameManager.Instance.canvasScreenShot.SetActive(false);
            MessageManager.Instance.CloseNarration();
        }
    }

    private void ClickShutter()
    {
        SoundManager.Instance.PlaySE(SoundManager.Instance.SE_camera);
        GameManager.Instance.canvasWatch.SetActive(false);
        PictureLogo.SetActive(true);

        GameManager.Instance.canvasScreenShot.GetComponent<Image>().enabled = false;
        for (int a = 0; a < Buttons.Length; a++)
        {
            Buttons[a].SetActive(false);
        }
        ScreenShotFrame.gameObject.SetActive(false);

        // シャッター撮影時にUI表示されてしまうバグの表示対策+シェア画像用にUI非表示の為、少しの擬似待機処理
        GameManager.Instance.canvasScreenShot.SetActive(true);
        // The coroutine captures at the end of this frame, and DisplayCanvas runs no earlier than
        // a later frame. The picture is therefore taken with the buttons, frame and background
        // still hidden while the logo shows.
        GetScreenshot();
        Invoke("DisplayCanvas", 0.05f);

        // Ad
        SingletonSerializedMonoBehaviour<AdManager>.Instance.HideBanner();
    }

    private void DisplayCanvas()
    {
        PictureLogo.SetActive(false);
        GameManager.Instance.canvasScreenShot.GetComponent<Image>().enabled = true;
        for (int a = 0; a < Buttons.Length; a++)
        {
            Buttons[a].SetActive(true);
        }
        ScreenShotFrame.gameObject.SetActive(true);

        Time.timeScale = 0;
        SoundManager.Instance.PauseBGM(true);
    }

    private void GetScreenshot()
    {
        string path = "image.png";
        StartCoroutine(this.SaveScreenCaptureImage(path));
    }

    IEnumerator SaveScreenCaptureImage(string fileName)
    {
        var filePath = Application.persistentDataPath + "/screenshot/";

        if (!Directory.Exists(filePath))
        {
            Directory.CreateDirectory(filePath);
        }

        yield return new WaitForEndOfFrame();

        ScreenShotImagePath = filePath + fileName;
        // ReadPixels copies the back buffer, which is only complete after WaitForEndOfFrame. The
        // texture is destroyed after encoding because the garbage collector does not free Unity
        // textures.
        var screenShotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenShotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenShotTexture.Apply();

        var imageBytes = screenShotTexture.EncodeToPNG();
        File.WriteAllBytes(ScreenShotImagePath, imageBytes);

        Destroy(screenShotTexture);
        DisplayScreenshot();
    }

    private void DisplayScreenshot()
    {
        var bytes = File.ReadAllBytes(ScreenShotImagePath);
        var texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture.LoadImage(bytes);

        Image image = ScreenShotImage.GetComponent<Image>();
        Image frameImage = ScreenShotFrame.GetComponent<Image>();

        // 写ルサイズに合わせた画像の生成
        float Rratio = (float)Screen.width / Screen.height;
        int height = 600;
        // The preview is always 600 units tall and keeps the screen's aspect ratio. For example,
        // 1920x1080 gives a width of (int)(600 × 1.777…) = 1066, and the frame is 10 larger each
        // way, 1076x610.
        int width = (int)(height * Rratio);

        image.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        frameImage.GetComponent<RectTransform>().sizeDelta = new Vector2(width + 10, height + 10);

        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, Screen.width, Screen.height), Vector2.zero);
        // The previous preview's sprite and texture are released before this one replaces them.
        if (image.sprite != null)
        {
            Destroy(image.sprite.texture);
            Destroy(image.sprite);
        }
        image.sprite = sprite;
    }

    // Tweet画面へのシャッター表示
    public void Share()
    {
        SocialConnector.SocialConnector.Share("【iPhone/Androidアプリ】みつけておじぽっくるDX #おじぽDX", "https://app.example/share", ScreenShotImagePath);
    }
}
