/*
 * Starts the scene with the pockle time 600 seconds ahead and checks one component per test. The
 * components are the log and fps readouts, button press feedback, frame-driven animations,
 * safe-area anchors, the follow label, ruby text, scrolling materials and moving props, the
 * tutorial spotlight shader, particle cleanup, spray picks and decoration material swaps. Most
 * tests sample a state, advance with Frame or Wait, and compare. The last test needs no scene and
 * covers the static helpers for child lists, rate mapping, HSV colours and capture paths.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The small components, each in the running scene, checked before and after some frames.</summary>
    public class ComponentTests
    {
        /// <summary>
        /// Common start for most tests here: it seeds the save, enters, and returns the session
        /// used to advance time.
        /// </summary>
        static Host.Session Scene()
        {
            Play.FinishedSave(("TIME_FULL_POCKLE", (Play.Now + 600).ToString()));
            return Play.Enter();
        }

        static GameObject Find(string name) => Host.Session.Find(name);

        [Fact]
        public void LogDisplayShowsTheLastLinesAndFpsItsReadout()
        {
            var s = Scene();
            // Debug mode and the Unity logger are both switched on before anything is logged, and
            // the log text is read straight after, with no frame between.
            Play.Get<DebugManager>().isDebug = true;
            Debug.unityLogger.logEnabled = true;
            for (int i = 0; i < 25; i++) Debug.Log("line" + i);
            Debug.LogError("broken");
            var text = Find("LogDisplay").GetComponent<Text>().text;
            // The 25 info lines plus one error make 26. Keeping the last 21 leaves line5 through
            // line24 plus the error, and each kept line ends with a newline.
            Assert.Equal(21, text.Split('\n').Length - 1);                            // the last 21 lines
            Assert.StartsWith("【Log】 line5", text);
            Assert.Contains("<color=red>【Error】 broken</color>", text);
            s.Wait(1);
            Assert.Matches(@"^\d+ fps$", Find("FPS").GetComponent<Text>().text);
        }

        [Fact]
        public void AButtonBouncesOnPressAndBuzzesOnRelease()
        {
            var s = Scene();
            var button = Find("MenuButton");
            // The haptic count is taken before the press, so the later check is relative to it.
            var haptics = iOSHapticFeedback.triggered.Count;
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            // Pointer events go straight to MenuButton through ExecuteEvents, without any raycast.
            UnityEngine.EventSystems.ExecuteEvents.Execute(button, data, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
            s.Wait(0.2f);
            // After 0.2 seconds pressed, the scale is 1.1. After release it is back to 1, one
            // haptic has been added, and SE_btnOff is the last one-shot played.
            Assert.Equal(1.1f, button.transform.localScale.x, 3);
            UnityEngine.EventSystems.ExecuteEvents.Execute(button, data, UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
            s.Wait(0.2f);
            Assert.Equal(1f, button.transform.localScale.x, 3);
            Assert.Equal(haptics + 1, iOSHapticFeedback.triggered.Count);
            Assert.Same(Play.Get<SoundManager>().SE_btnOff, Play.Get<SoundManager>().audioSE.oneShots.Last());
        }

        [Fact]
        public void BlinkRainbowShopFrameAndLoadingChangeOverFrames()
        {
            var s = Scene();
            var blink = Find("TouchIcon").GetComponent<Image>();
            var rainbow = Find("RainbowFrame").GetComponent<Image>();
            var frame = (RectTransform)Find("ShopFrame").transform;
            var loading = Find("LoadingIcon").transform;
            // Each canvas or panel is switched on so the parts under it run, and one Frame settles
            // a starting state before it is sampled.
            Play.Get<GameManager>().canvasLevelUp.SetActive(true);
            Play.Get<GameManager>().canvasShop.SetActive(true);
            Play.Get<AdManager>().loadAdPanel.SetActive(true);
            Play.Get<GameManager>().canvasTitle.SetActive(true);
            s.Frame();
            var before = (blink.enabled, rainbow.color, frame.sizeDelta.x, loading.eulerAngles.z);
            s.Wait(1.1f);
            Assert.NotEqual(before.Item1, blink.enabled);                            // blinks every second
            Assert.NotEqual(before.Item2, rainbow.color);
            // The shop frame width must change but stay inside a 30-wide band, from 286 to 316.
            Assert.InRange(frame.sizeDelta.x, 286, 316);
            Assert.NotEqual(before.Item3, frame.sizeDelta.x);
            Assert.NotEqual(before.Item4, loading.eulerAngles.z);
            // Hiding and then showing the load panel, with no frame between, must put the loading
            // icon's z angle back at 0.
            Play.Get<AdManager>().loadAdPanel.SetActive(false);
            Play.Get<AdManager>().loadAdPanel.SetActive(true);
            Assert.Equal(0, loading.eulerAngles.z);                                   // a new start each time it shows
        }

        [Fact]
        public void SafeAreaBoundsKeepsTheUiInsideANotch()
        {
            Play.FinishedSave(("TIME_FULL_POCKLE", (Play.Now + 600).ToString()));
            UnityEngine.Random.InitState(7);
            var s = Host.Session.Start();
            // The expected anchors match a 750-wide screen: 75 / 750 = 0.1 and (75 + 600) / 750 =
            // 0.9.
            Screen.safeArea = new Rect(75, 0, 600, 1334);                              // a notch on either side
            // The canvas is switched off and its anchors are reset to full screen, so the Awake
            // sent by hand is what sets them.
            Play.Get<GameManager>().canvasUI.SetActive(false);
            var ui = (RectTransform)Play.Get<GameManager>().canvasUI.transform;
            ui.anchorMin = new Vector2(0, 0); ui.anchorMax = new Vector2(1, 1);
            Play.Get<GameManager>().canvasUI.GetComponent<SafeAreaBounds>().SendMessage("Awake");
            Assert.Equal(0.1f, ui.anchorMin.x, 3);
            Assert.Equal(0.9f, ui.anchorMax.x, 3);
        }

        [Fact]
        public void TheFollowLabelStaysOverItsObjectAndFadesWhenClose()
        {
            var s = Scene();
            var label = Play.Get<GameManager>().followText.GetComponent<FollowTextScript>();
            Play.Get<GameManager>().canvasWatch.SetActive(true);
            label.gameObject.SetActive(true);
            var target = new GameObject("Target");
            // The target is placed 10 ahead of the camera and 2 to its right, so the label starts
            // right of centre.
            target.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 10 + Vector3.right * 2;
            label.followObj = target;
            s.Frame();
            var right = label.transform.localPosition.x;
            target.transform.position -= Vector3.right * 4;
            s.Frame();
            Assert.True(label.transform.localPosition.x < right);                     // it moved with the object
            Assert.Equal(0f, label.GetComponent<CanvasGroup>().alpha);                // far: 10 away
            target.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 2.5f;
            s.Frame();
            Assert.Equal(0.5f, label.GetComponent<CanvasGroup>().alpha, 2);
        }

        [Fact]
        public void RubyTextIsCutAndItsRubySitsOverItsCharacters()
        {
            var s = Scene();
            var ruby = Find("RubyText").GetComponent<RubyScript>();
            // ResetRuby runs first, so rubyData and rubyPrefabs hold only what this test adds.
            ruby.ResetRuby();
            // CutRuby keeps the base text bc and drops the reading. rubyData[0] records 1 and 2,
            // the indexes of b and c in the cut text, with the reading x.
            Assert.Equal("abcd", ruby.CutRuby("a[bc:x]d"));
            Assert.Equal((1, 2, "x"), (ruby.rubyData[0].num1, ruby.rubyData[0].num2, ruby.rubyData[0].txt));
            var text = ruby.GetComponent<Text>();
            Play.Get<MessageManager>().messagePanel.SetActive(true);
            // GetExceptRubyText takes the angle-bracket form, returns the text without the
            // reading, and creates a ruby mark in the given colour.
            text.text = ruby.GetExceptRubyText("き<漢字:かんじ>です", Color.red);
            Assert.Equal("き漢字です", text.text);
            var mark = ruby.rubyPrefabs[0];
            Assert.Equal(("かんじ", Color.red), (mark.GetComponent<Text>().text, mark.GetComponent<Text>().color));
            // A new mark is parked at y = -200 when it is created.
            Assert.Equal(-200, mark.transform.localPosition.y);
            s.Frame();
            Assert.True(mark.transform.localPosition.y > -200);                       // over its characters once the text is laid out
            ruby.ResetRuby();
            s.Frame();
            // After ResetRuby and one frame, Unity reports the mark destroyed, and rubyValue is
            // back to 0.
            Assert.False(mark);
            Assert.Equal(0, ruby.rubyValue);
            Assert.Equal("時:強敵", ruby.CutRuby("時:[強敵:きょうてき]"));              // an ordinary colon before the marker
            // "12:00 " is 6 characters and 120 more follow, so the ruby base starts at index 126.
            text.text = ruby.GetExceptRubyText("12:00 " + new string('あ', 120) + "<漢字:かんじ>", Color.red);
            Assert.Equal(126, ruby.rubyData[0].num1);
            s.Frame();
            Assert.True(ruby.rubyPrefabs[0].transform.localPosition.y > -200);        // over characters past the hundredth
        }

        [Fact]
        public void ScrollingTexturesShadowsWindmillAndBalloonMove()
        {
            var s = Scene();
            var ocean = Find("Ocean").GetComponent<Renderer>().sharedMaterial;
            var glass = Find("FountainGlass").GetComponent<Renderer>().sharedMaterial;
            var shadow = Find("Shadow0").transform;
            var mill = Find("Windmill").transform;
            // Four values are sampled: the ocean _MainTex offset, the glass _NormalTex offset, a
            // shadow position and the windmill's z angle. All four are compared again after one
            // second.
            var before = (ocean.GetTextureOffset("_MainTex"), glass.GetTextureOffset("_NormalTex"), shadow.position, mill.eulerAngles.z);
            s.Wait(1);
            Assert.NotEqual(before.Item1, ocean.GetTextureOffset("_MainTex"));
            Assert.NotEqual(before.Item2, glass.GetTextureOffset("_NormalTex"));
            Assert.NotEqual(before.Item3, shadow.position);
            // 0.71 is just over √(0.5² + 0.5²) ≈ 0.707, so x and z may each drift by 0.5 from (20,
            // 0, 20).
            Assert.True(Vector3.Distance(shadow.position, new Vector3(20, 0, 20)) <= 0.71f);   // within half a unit each way
            Assert.NotEqual(before.Item4, mill.eulerAngles.z);
            // A bare balloonModel from the pockle prefab is spawned, and after 1.5 seconds its x
            // scale must lie between 1.2 and 2.
            var balloon = Object.Instantiate(Play.Get<PockleManager>().pocklePrefab.GetComponent<PockleScript>().balloonModel);
            s.Wait(1.5f);
            Assert.InRange(balloon.transform.localScale.x, 1.2f, 2f);                 // swelling toward double
        }

        [Fact]
        public void TheSpotlightFollowsItsTargetIntoTheShader()
        {
            var s = Scene();
            var tutorial = Play.Get<TutorialManager>();
            tutorial.spotLightGoalObj = Find("MenuButton");
            tutorial.spotLightWall.SetActive(true);
            s.Wait(1);
            var material = tutorial.spotLightWall.GetComponent<Image>().material;
            // After a second aimed at the menu button, the wall material holds _Radius 0.15 and
            // _ScreenW equal to Screen.width.
            Assert.Equal(0.15f, material.GetFloat("_Radius"), 3);
            Assert.Equal(Screen.width, material.GetFloat("_ScreenW"));
            var x = material.GetFloat("_HoleX");
            // Moving the goal 3 units right must change _HoleX, so the hole keeps following over
            // frames.
            tutorial.spotLightGoalObj.transform.position += Vector3.right * 3;
            s.Wait(1);
            Assert.NotEqual(x, material.GetFloat("_HoleX"));
        }

        [Fact]
        public void ParticlesGoWhenDoneAndSprayPicksOneToFour()
        {
            var s = Scene();
            var smoke = Object.Instantiate(Play.Get<TouchManager>().Particle_smokeTouch);
            // The smoke still exists after 1 second and is gone after 11.
            s.Wait(1);
            Assert.True(smoke);
            s.Wait(10);
            Assert.False(smoke);                                                      // destroyed when its system stopped
            var animator = Object.Instantiate(Play.Get<PockleManager>().pocklePrefab).GetComponent<Animator>();
            var picks = new HashSet<int>();
            // SprayNum is read after each of 200 Spray triggers, and the values 1 to 4 must all
            // appear with no other value.
            for (int i = 0; i < 200; i++) { animator.SetTrigger("Spray"); picks.Add(animator.GetInteger("SprayNum")); }
            Assert.Equal(new[] { 1, 2, 3, 4 }, picks.OrderBy(p => p));
        }

        [Fact]
        public void ADecorationSwapsToTheExceptionMaterialAndBack()
        {
            var s = Scene();
            // The bench is loaded from Resources, and one frame passes before its Model renderer
            // is read.
            var deco = Object.Instantiate((GameObject)Resources.Load("Prefab/Decoration/bench"));
            s.Frame();
            var model = deco.transform.Find("Model").GetComponent<Renderer>();
            var own = model.sharedMaterials[0];
            deco.GetComponent<DecoObjInfo>().SetAllMaterial(deco, true);
            Assert.Same(Play.Get<DecorationManager>().exceptionMat, model.sharedMaterials[0]);
            deco.GetComponent<DecoObjInfo>().SetAllMaterial(deco, false);
            // Assert.Same requires the very material object read before the swap, not an equal
            // one.
            Assert.Same(own, model.sharedMaterials[0]);
        }

        [Fact]
        public void ChildrenRatesColoursAndPaths()
        {
            var root = new GameObject("Root");
            var a = new GameObject("A"); a.transform.SetParent(root.transform);
            var b = new GameObject("B"); b.transform.SetParent(a.transform);
            var c = new GameObject("C"); c.transform.SetParent(root.transform);
            // GetAll lists descendants depth first without the root: A, then its child B, then C.
            Assert.Equal(new[] { a, b, c }, root.GetAll());

            // The mapping runs linearly from 10 → 1.2 to 100 → 0.1. For 55 it gives (55 − 10) / 90
            // = 0.5, so 1.2 − 0.5 × 1.1 = 0.65; 0 lies below 10 and clamps to 1.2.
            Assert.Equal(0.1f, MathX.ConvertRate(500, 100, 10, 0.1f, 1.2f), 3);          // clamped at the far end
            Assert.Equal(0.65f, MathX.ConvertRate(55, 100, 10, 0.1f, 1.2f), 3);
            Assert.Equal(1.2f, MathX.ConvertRate(0, 100, 10, 0.1f, 1.2f), 3);

            var cyan = ColorHSV.FromHsv(540, 255, 255);                                 // 540 wraps to 180
            Assert.Equal(new Color(0, 1, 1), cyan);
            Assert.Equal((180, 255, 255), (cyan.h(), cyan.s(), cyan.v()));
            // Adding 60 to the hue takes 180 to 240, which is pure blue.
            Assert.Equal(new Color(0, 0, 1), cyan.Offset(60, 0, 0));
            // Saturation −500 clamps to 0 and value 500 clamps to 255, so white stays white.
            Assert.Equal(Color.white, Color.white.Offset(0, -500, 500));              // clamped

            Assert.Equal(Application.dataPath + "/MyGame/Cubemap/", Beltemex.SkyboxCapture.PathSetup.SaveFolder);
            // The PNG name is a timestamp: a four-digit year, then month, day, hour, minute and
            // second in two digits each.
            Assert.Matches(@"/MyGame/Cubemap/\d{4}-\d\d-\d\d-\d\d-\d\d-\d\d\.png$", Beltemex.SkyboxCapture.PathSetup.PngFilePath);
        }
    }
}
