/*
 * Four tests cover the game's web-facing parts. The first opens the privacy page in the UniWebView
 * canvas, checks that the background music pauses and resumes around it, and waits for the TV
 * screen to get a link from the content server that a tap then opens. The second launches three
 * times and records the title banner's link. The third points the content host at a local
 * HttpListener that serves unusable answers and expects nothing to be shown or opened. The fourth
 * takes, previews, shares and closes screenshots in a temporary data folder, including a refused
 * storage permission.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class WebTests
    {
        /// <summary>
        /// Play.Now plus 600, written as text into the TIME_FULL_POCKLE save key by the tests that
        /// pass it.
        /// </summary>
        static string Future => (Play.Now + 600).ToString();

        [Fact]
        public void WebPagesOpenInTheWebViewAndTheTvLinksToItsPage()
        {
            Play.FinishedSave(("TIME_FULL_POCKLE", Future));
            var s = Play.Enter();
            var game = Play.Get<GameManager>();
            var sound = Play.Get<SoundManager>();
            s.Execute("call WebViewManager OpenPrivacyPolicy");
            var view = UnityEngine.Object.FindObjectOfType<UniWebView>();
            Assert.True(game.canvasWebView.activeSelf);
            // The URL and the shown flag are compared as one tuple, so a failure reports both.
            Assert.Equal(("https://maker.example/info/privacy", true), (view.url, view.isShown));
            Assert.True(sound.audioBGM.isPaused);
            s.Execute("key escape");                                                      // the back key closes it
            Assert.False(game.canvasWebView.activeSelf);
            Assert.False(view.isShown);
            // Closing must resume the music that opening paused.
            Assert.True(sound.audioBGM.isPlaying);

            var tv = Play.Get<TVScreenTexture>();
            // Polls up to 300 frames with a 5 ms sleep each, stopping as soon as the fetched link
            // is set.
            for (int j = 0; j < 300 && string.IsNullOrEmpty(tv.URL); j++) { s.Frame(); Thread.Sleep(5); }
            Assert.StartsWith("https://www.example.com/cm", tv.URL);                   // from the content server
            Assert.Equal(16, tv.TVScreenMat.mainTexture.width);
            // Up to five taps with waits of 3 are allowed, and the loop stops once the web view
            // has the TV link.
            for (int i = 0; i < 5 && view.url != tv.URL; i++) { s.Execute("tap TVScreen"); s.Wait(3); }   // walking up to it
            Assert.Equal(tv.URL, view.url);
            Assert.Equal("CM", Play.Get<WebViewManager>().webViewTitle.text);
        }

        [Fact]
        public void TheTitleBannerShowsTheNextNewsEachLaunchAndLinksToIt()
        {
            Play.FinishedSave();
            var urls = new string[3];
            for (int i = 0; i < 3; i++)
            {
                var s = Play.Start();
                // The same bounded polling as for the TV, here for the banner's link on each
                // launch.
                for (int j = 0; j < 300 && string.IsNullOrEmpty(Play.Get<WebImageTexture>().URL); j++) { s.Frame(); Thread.Sleep(5); }
                urls[i] = Play.Get<WebImageTexture>().URL;
                if (i == 0)
                {
                    Assert.Equal(16, Play.Get<WebImageTexture>()._rawImage.texture.width);
                    s.Execute("click TitleNews");
                    // Clicking the banner must pass its link to Application.openedURLs instead of
                    // the in-game web view.
                    Assert.Equal(urls[0], Application.openedURLs.Last());
                }
                s.Execute("quit");
            }
            // The third launch comes back to the first link, so the banner alternates between two
            // items.
            Assert.Equal(new[] { "https://www.example.com/news1", "https://www.example.com/news2", "https://www.example.com/news1" }, urls);
        }

        [Fact]
        public void NothingShowsForNoNewsAndABadImageIsRefused()
        {
            var listener = new HttpListener();
            // The port is picked at random from 20000 to 29999, since Next excludes its upper
            // bound.
            var port = new System.Random().Next(20000, 30000);
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var serving = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    // GetContext throws HttpListenerException once the listener is stopped, which
                    // ends this thread.
                    try { c = listener.GetContext(); } catch (HttpListenerException) { return; }
                    var path = c.Request.Url.AbsolutePath;
                    // The two value.txt paths get "0" and "1", any other .txt gets a link, and
                    // every other path gets text that is not an image.
                    var body = path.EndsWith("TitleBtn/value.txt") ? "0" : path.EndsWith("TVscreen/value.txt") ? "1" : path.EndsWith(".txt") ? "https://www.example.com/other" : "not an image";
                    var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true };
            serving.Start();
            Play.FinishedSave(("TIME_FULL_POCKLE", Future));
            // The old map is saved so the finally block can restore it.
            var map = Environment.GetEnvironmentVariable("WWW_HOST_MAP");
            try
            {
                // The first map entry is kept and the content host is sent to the local listener.
                Environment.SetEnvironmentVariable("WWW_HOST_MAP", map.Split(';')[0] + $";content-server.example=http://127.0.0.1:{port}");
                var s = Play.Start();
                var tv = Play.Get<TVScreenTexture>();
                for (int j = 0; j < 300 && string.IsNullOrEmpty(tv.URL); j++) { s.Frame(); Thread.Sleep(5); }
                Assert.Equal("https://www.example.com/other", tv.URL);
                Assert.Null(tv.TVScreenMat.mainTexture);                                  // the body was no image
                // Loading the non-image body through WWW yields a placeholder texture that isBogus
                // reports.
                Assert.True(new WWW("http://content-server.example/x.jpg").texture.isBogus());
                Assert.Null(Play.Get<WebImageTexture>()._rawImage.texture);               // no news today
                var opened = Application.openedURLs.Count;
                s.Execute("click TitleNews");                                             // opens nothing
                Assert.Equal(opened, Application.openedURLs.Count);
                // With no news, no news number is stored either.
                Assert.False(PlayerPrefs.HasKey("TITLE_NEWS_NO"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WWW_HOST_MAP", map);
                listener.Stop();
            }
        }

        [Fact]
        public void APictureIsTakenSavedShownAndShared()
        {
            // A unique folder per run, with the Guid in "N" form (32 hex digits, no dashes), keeps
            // files from earlier runs from making File.Exists pass.
            var dir = Path.Combine(Path.GetTempPath(), "parkgame-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
            try
            {
                Play.FinishedSave(("TIME_FULL_POCKLE", Future));
                var s = Play.Enter();
                var shot = Play.Get<ScreenShotManager>();
                s.Execute("call ScreenShotManager TakePicture");
                s.Wait(0.5f);
                var file = Path.Combine(dir, "screenshot", "image.png");
                Assert.True(File.Exists(file));
                // The preview has the screen's width, so it comes from the saved image.
                Assert.Equal(Screen.width, shot.ScreenShotImage.sprite.texture.width);    // the preview is the saved file
                // Time stops while the preview is open; the second press sets it back to 1.
                Assert.Equal(0, Time.timeScale);
                s.Execute("call ScreenShotManager Share");
                // The shared path is expected with forward slashes, joined to dir as plain text.
                Assert.Equal(dir + "/screenshot/image.png", SocialConnector.SocialConnector.lastShare.imagePath);
                s.Execute("call ScreenShotManager TakePicture");                         // a second press closes it
                Assert.Equal(1, Time.timeScale);
                Assert.False(Play.Get<GameManager>().canvasScreenShot.activeSelf);
                var first = shot.ScreenShotImage.sprite;
                var firstTexture = first.texture;
                s.Execute("call ScreenShotManager TakePicture");                         // the next picture releases the last preview
                s.Wait(0.5f);
                // Unity's == treats destroyed objects as null, so this proves that the old sprite
                // and texture were destroyed.
                Assert.True(first == null && firstTexture == null);
                // This press closes the preview opened above, so the next press tries a new
                // picture.
                s.Execute("call ScreenShotManager TakePicture");

                UniAndroidPermission.granted = false;                                   // storage refused: no picture
                // The file is deleted first, so its absence afterwards means nothing was written.
                File.Delete(file);
                s.Execute("call ScreenShotManager TakePicture");
                s.Wait(0.5f);
                Assert.False(File.Exists(file));
            }
            finally { UniAndroidPermission.granted = true; Environment.SetEnvironmentVariable("GAME_DATA_PATH", null); }
        }
    }
}
