// Builds the scene "Main" as the engine would load it: one object per manager, the camera rig,
// the park's ground areas, the prefabs and Resources assets, and blank placeholders for every
// inspector field the scripts dereference. Art is blank; only the shapes the code needs are built.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Holds one piece of shared state, the assets root, which BuildMain creates first and the
    /// prefab and resource steps fill. Build is the entry point: it names the layers, hooks itself
    /// up as the scene builder, and runs BuildMain between the begin and end scene-load calls.
    /// Within BuildMain the order matters, because later steps read objects and fields that earlier
    /// steps assign.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// Build writes these names into layer slots 8 upward in this order, giving Camera 8,
        /// Pockle 9, Ground 10, Background 11, Object 12 and Decoration 13. Reordering or inserting
        /// a name shifts every layer and every mask built from them.
        /// </summary>
        public static readonly string[] Layers = { "Camera", "Pockle", "Ground", "Background", "Object", "Decoration" };
        /// <summary>
        /// The parent of every prefab-like object made through Asset. BuildMain sets it before
        /// anything calls Asset, and a later Build replaces it. Calling Asset before BuildMain has
        /// run would dereference a null field.
        /// </summary>
        static GameObject assets;

        /// <summary>
        /// Only gives the intended index after Build has written the names into the layer table, so
        /// every call here belongs inside Build.
        /// </summary>
        static int Layer(string name) => LayerMask.NameToLayer(name);

        /// <summary>Builds the scene (as the engine's scene load: Awake and OnEnable once all is in place).</summary>
        public static void Build(string sceneName = "Main")
        {
            // Slot 8 + i takes Layers[i]. For example, i = 2 puts "Ground" at layer 10, and
            // BuildPark then turns that into the mask 1 << 10 = 1024.
            for (int i = 0; i < Layers.Length; i++) LayerMask.names[8 + i] = Layers[i];
            // Any later scene load by name calls Build again. BuildMain takes no scene name, so
            // every name produces the same layout.
            UnityEngine.SceneManagement.SceneManager.sceneBuilder = name => Build(name);
            // The try/finally means EndSceneLoad always runs, even when BuildMain throws.
            // DataAssets.Load, for example, throws InvalidDataException when a header names an
            // unknown field.
            EngineLoop.BeginSceneLoad();
            try { BuildMain(); }
            finally { EngineLoop.EndSceneLoad(); }
        }

        /// <summary>
        /// Makes a bare GameObject with one component of type T. A null parent leaves the object at
        /// the scene root.
        /// </summary>
        static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            // worldPositionStays false keeps the new object's local transform at its defaults
            // under the parent.
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Every UI object gets a RectTransform and a CanvasGroup before the requested components.
        /// This is why the later casts of a UI object's transform to RectTransform succeed. With no
        /// extra types it makes a plain rect container.
        /// </summary>
        internal static GameObject UI(string name, Transform parent, params Type[] components)
        {
            // The fixed pair comes first in the list, so the extra components are added after both
            // exist.
            var go = new GameObject(name, new[] { typeof(RectTransform), typeof(CanvasGroup) }.Concat(components).ToArray());
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Moves a finished object under the assets root and returns it, so calls can be wrapped
        /// inline as Asset(new GameObject(...)).
        /// </summary>
        static GameObject Asset(GameObject go)
        {
            go.transform.SetParent(assets.transform, false);
            return go;
        }

        /// <summary>
        /// Runs in a fixed order: managers and data, then the camera, park, UI and prefabs, then
        /// button wiring, inspector data and placeholders, then resources. Each step reads objects
        /// made by the steps before it.
        /// </summary>
        static void BuildMain()
        {
            // A new root on every build, so prefabs from an earlier build are not reused.
            assets = new GameObject("Assets");

            // ---- managers (the game's code finds each by Instance) ----
            var data = Add<DataManager>("DataManager");
            // The MessageManager gets its data straight away. RegisterResources, at the end of
            // BuildMain, reads the pockle and decoration name columns from it.
            var messages = Add<MessageManager>("MessageManager");
            // Reads the four TSV files. A missing file or an unknown header throws here, before
            // the camera, park or UI exist.
            DataAssets.LoadInto(messages);
            // Each manager sits on its own GameObject, named after its type.
            var game = Add<GameManager>("GameManager");
            var system = Add<SystemManager>("SystemManager");
            var sound = Add<SoundManager>("SoundManager");
            var pockles = Add<PockleManager>("PockleManager");
            var move = Add<MoveManager>("MoveManager");
            var touch = Add<TouchManager>("TouchManager");
            var decorations = Add<DecorationManager>("DecorationManager");
            var zukan = Add<ZukanManager>("ZukanManager");
            var magic = Add<MagicManager>("MagicManager");
            var weather = Add<WeatherManager>("WeatherManager");
            var tutorial = Add<TutorialManager>("TutorialManager");
            var debug = Add<DebugManager>("DebugManager");
            var screenshot = Add<ScreenShotManager>("ScreenShotManager");
            var web = Add<WebViewManager>("WebViewManager");
            var challenge = Add<ChallengeManager>("ChallengeManager");
            var checker = Add<LevelDisignChecker>("LevelDisignChecker");
            var iap = Add<InAppPurchase>("InAppPurchase");
            // The AdManager object also carries the three ad-network components added below.
            // BuildUI later fetches the Adfuri component from this same object with GetComponent.
            var ads = Add<AdManager>("AdManager");
            // These components share one object with AdManager, so each can be reached through
            // ads.GetComponent.
            ads.gameObject.AddComponent<AdMob>();
            ads.gameObject.AddComponent<UnityAds>();
            ads.gameObject.AddComponent<Adfuri>();
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // ---- camera rig ----
            var rig = new GameObject("CameraParent");
            // The rig and the camera share the Camera layer, which the touch code's camera mask
            // selects.
            rig.layer = Layer("Camera");
            // With the camera's local offset of (0, 0, -0.5) and an unrotated, unscaled rig, the
            // camera ends up at world (0, 5, -60.5).
            rig.transform.position = new Vector3(0, 5, -60);
            // The camera carries the image-effect components Blur and FxPro, and the scene's only
            // AudioListener.
            var camGo = new GameObject("Main Camera", typeof(Camera), typeof(Blur), typeof(FxPro), typeof(AudioListener));
            camGo.tag = "MainCamera";
            camGo.layer = Layer("Camera");
            camGo.transform.SetParent(rig.transform, false);
            camGo.transform.localPosition = new Vector3(0, 0, -0.5f);
            // Blur starts turned off. FxPro stays enabled.
            camGo.GetComponent<Blur>().enabled = false;
            // MoveManager moves the rig, not the camera itself. The camera and godPosCamera ride
            // along as its children.
            move.CamParentTrans = rig.transform;
            move.CamTrans = camGo.transform;
            // A straight line from (0, 0) to (1, 1), so the curve's output equals its input.
            move.moveAnimCurve = AnimationCurve.Linear(0, 0, 1, 1);
            // A single arc: 0 at the start, peaking at 1 when t = 0.5, and back to 0 at the end.
            move.jumpHeightCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            move.jumpAngleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            // Same identity mapping as moveAnimCurve.
            move.effectLineAngleCurve = AnimationCurve.Linear(0, 0, 1, 1);
            touch.CamParentObj = rig;
            // A child of the rig, so this point follows every camera move at a fixed offset.
            pockles.godPosCamera = new GameObject("GodPosCamera");
            pockles.godPosCamera.transform.SetParent(rig.transform, false);
            pockles.godPosCamera.transform.localPosition = new Vector3(-0.5f, -0.2f, 0.7f);
            // the UI's camera: orthographic, one unit a pixel, in front of the canvases at z 0
            game.UICamera = new GameObject("UICamera", typeof(Camera)).GetComponent<Camera>();
            // Orthographic projection, so UI depth does not change on-screen size.
            game.UICamera.orthographic = true;
            // orthographicSize is half the visible height. With a 1136-pixel-high screen it
            // becomes 568, so the view spans 1136 units top to bottom.
            game.UICamera.orthographicSize = Screen.height / 2f;
            game.UICamera.transform.position = new Vector3(0, 0, -100);

            // ---- the park ----
            BuildPark(game, touch, pockles, tutorial, weather);

            // ---- the UI shapes the code needs ----
            BuildUI(game, messages, tutorial, decorations, zukan, magic, challenge, sound, iap, screenshot, web, debug, ads);

            // ---- prefabs ----
            BuildPrefabs(game, touch, pockles, decorations, zukan, challenge, messages, ads);

            // Must come after BuildUI and BuildPrefabs. It reads their fields, such as
            // decoUnitPrefab and the challenge unit's getButton, and finds several buttons by
            // name.
            WireButtons(game, messages, decorations, magic, zukan);

            // ---- data kept in the inspector ----
            weather.weatherData = WeatherColours();
            // The tutorial points the god's gaze at the camera rig.
            tutorial.godLookPos = rig;
            messages.tutrial = tutorial.gameObject;
            // Six empty slots. Placeholders.Fill only replaces null arrays, so these elements stay
            // null.
            challenge.challengeLists = new GameObject[6];
            // An empty array, so the checker starts with no touch counts rather than a null.
            checker.levelTouchCounts = new int[0];

            // everything the inspector would still fill gets a blank placeholder
            Placeholders.FillScene();
            // Runs after FillScene has returned, so the decoration prefabs built here are not
            // touched by that pass.
            RegisterResources(messages);
            // Comes last, after RegisterResources has parented the wing and decoration objects
            // under the assets root. The whole root is handed over in one call.
            EngineLoop.MakeAsset(assets);
        }

        /// <summary>
        /// Sets the touch masks, the ground areas and the park's fixed objects, and gives the other
        /// managers their park references. The ground sizes come from scaling BoxColliders of unit
        /// size.
        /// </summary>
        static void BuildPark(GameManager game, TouchManager touch, PockleManager pockles, TutorialManager tutorial, WeatherManager weather)
        {
            // Each mask has a single bit set. Camera at layer 8 gives 256, and Pockle at 9 gives
            // 512.
            touch.cameraLayer = 1 << Layer("Camera");
            touch.pockleLayer = 1 << Layer("Pockle");
            touch.groundLayer = 1 << Layer("Ground");
            touch.objectLayer = 1 << Layer("Object");
            touch.decorationLayer = 1 << Layer("Decoration");

            // The root that the areas, tower and fences hang from. BuildUI later finds it by name
            // for the debug panel.
            var park = new GameObject("Park");
            // Area0 is the middle; the others lie around it and open by rank.
            var areas = new (string tag, Vector3 center, Vector3 size)[]
            {
                ("Area0", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200)),
                ("Area1", new Vector3(160, -0.5f, 0), new Vector3(120, 1, 440)),
                ("Area2", new Vector3(-160, -0.5f, 0), new Vector3(120, 1, 440)),
                ("Area3", new Vector3(-50, -0.5f, 160), new Vector3(100, 1, 120)),
                ("Area4", new Vector3(0, -0.5f, -160), new Vector3(200, 1, 120)),
                ("Area5", new Vector3(50, -0.5f, 160), new Vector3(100, 1, 120)),
            };
            // Each area's name and tag are the same string. A unit BoxCollider scaled by size
            // makes the ground box. Area0, for example, spans x and z from -100 to 100, with its
            // top face at y 0.
            foreach (var (tag, center, size) in areas)
            {
                // Area1, centred at x 160 and 120 wide, covers x 100 to 220, so it meets Area0's
                // edge at x 100. Area4 covers z -220 to -100.
                var ground = new GameObject(tag, typeof(BoxCollider));
                ground.tag = tag;
                ground.layer = Layer("Ground");
                ground.transform.SetParent(park.transform, false);
                ground.transform.localPosition = center;
                ground.transform.localScale = size;
            }
            // Tagged Obstacle on the Object layer, so the objectLayer mask picks it up.
            var tower = new GameObject("ClockTower", typeof(BoxCollider));
            tower.tag = "Obstacle";
            tower.layer = Layer("Object");
            tower.transform.SetParent(park.transform, false);
            // With a centre at y 5 and a height of 10, the tower spans y 0 to 10 and stands on the
            // ground's top face.
            tower.transform.localPosition = new Vector3(40, 5, 40);
            tower.transform.localScale = new Vector3(6, 10, 6);

            // keep-out fences of areas 1 to 5 (index 0 unused) and their signs
            game.closeObjs = new GameObject[6];
            game.closeTexts = new GameObject[6];
            // Fence and sign are plain GameObjects under the park. They have no colliders or
            // renderers.
            for (int i = 1; i < 6; i++)
            {
                game.closeObjs[i] = new GameObject("KeepOut" + i);
                game.closeObjs[i].transform.SetParent(park.transform, false);
                game.closeTexts[i] = new GameObject("KeepOutText" + i);
                game.closeTexts[i].transform.SetParent(park.transform, false);
            }

            // fixed anchors in the air for pockles that float, one per area
            game.posAngleFixed = new GameObject("PosAngleFixed");
            // Six anchors: Anchor i takes tag Area i and follows the order of the areas table, so
            // areas[i] is that area's own centre.
            for (int i = 0; i < 6; i++)
            {
                var anchor = new GameObject("Anchor" + i);
                anchor.tag = "Area" + i;
                anchor.transform.SetParent(game.posAngleFixed.transform, false);
                // This sets the world position. Area1, for example, gets (160, -0.5, 0) + (10, 8,
                // 10) = (170, 7.5, 10).
                anchor.transform.position = areas[i].center + new Vector3(10, 8, 10);
            }

            // Empty containers at the scene root. The game's code puts the spawned pockles, food,
            // trees, bushes and cars in them.
            game.pockleBox = new GameObject("PockleBox");
            game.foodBox = new GameObject("FoodBox");
            game.treeBox = new GameObject("TreeBox");
            game.bushBox = new GameObject("BushBox");
            game.carBox = new GameObject("CarBox");
            // One car, pre-placed under CarBox, with a renderer for its colour texture.
            var car = new GameObject("Car", typeof(MeshRenderer), typeof(CarScript));
            car.transform.SetParent(game.carBox.transform, false);
            // A single blank texture, so any colour index must be 0.
            game.carColor = new Texture[] { Blank("car") };
            pockles.godPosPark = new GameObject("GodPosPark");
            pockles.godPosPark.transform.position = new Vector3(0, 2, -30);
            game.fountainDavid = new GameObject("FountainDavid");
            game.fountainGod = new GameObject("FountainGod");
            tutorial.fountainObj = new GameObject("Fountain");
            // The fountain water is tagged Water but sits on the Ground layer, so any ray cast
            // with groundLayer can hit it as well as the areas.
            tutorial.fountainWaterCol = new GameObject("FountainWater", typeof(BoxCollider));
            tutorial.fountainWaterCol.tag = "Water";
            tutorial.fountainWaterCol.layer = Layer("Ground");
            tutorial.fountainWaterCol.transform.localScale = new Vector3(10, 1, 10);

            // Both lights are bare Light objects with default settings. The weather presets
            // provide the colours.
            weather.sunLight = new GameObject("SunLight", typeof(Light));
            weather.nightLight = new GameObject("NightLight", typeof(Light));
            // Each sky object gets a material, so its renderer's sharedMaterial is not null.
            weather.cloud = new GameObject("Cloud", typeof(MeshRenderer), typeof(CloudScript));
            weather.cloud.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            weather.star = new GameObject("Star", typeof(MeshRenderer));
            weather.star.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            weather.sun = new GameObject("Sun", typeof(MeshRenderer));
            weather.sun.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            // Snow is a particle system with default settings.
            weather.snow = new GameObject("Snow", typeof(ParticleSystem));

            // The material names Ocean and Refraction are the only thing that tells these two
            // materials apart.
            var water = new GameObject("Ocean", typeof(MeshRenderer), typeof(UVScroll));
            water.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Ocean" };
            var glass = new GameObject("FountainGlass", typeof(MeshRenderer), typeof(ScrollTextureRefraction));
            glass.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Refraction" };
            // A rotation vector of (0, 0, 1), about the z axis.
            new GameObject("Windmill", typeof(RotateObj)).GetComponent<RotateObj>()._rotation = new Vector3(0, 0, 1);
            var shadows = new GameObject("CloudShadows", typeof(ShadowMoving)).GetComponent<ShadowMoving>();
            // Five parallel arrays of length 2. Index i in startPos, rand, xValue and zValue all
            // refer to Shadow i, so their lengths must stay equal.
            shadows.shadows = Enumerable.Range(0, 2).Select(i => new GameObject("Shadow" + i)).ToArray();
            shadows.startPos = new[] { new Vector3(20, 0, 20), new Vector3(-20, 0, 40) };
            shadows.rand = new[] { 0.3f, 7.1f };
            // Zero-filled working arrays, one float per shadow.
            shadows.xValue = new float[2];
            shadows.zValue = new float[2];

            // The pin marker projects its material, and TouchManager gets the whole object.
            var pin = new GameObject("Pin", typeof(Projector));
            pin.GetComponent<Projector>().material = new Material((Shader)null);
            touch.pin = pin;

            // On the Object layer with the TVScreen tag, so the objectLayer mask can hit it.
            var tv = new GameObject("TVScreen", typeof(BoxCollider), typeof(TVScreenTexture));
            tv.tag = "TVScreen";
            tv.layer = Layer("Object");
            tv.transform.position = new Vector3(-40, 6, 60);
            tv.transform.localScale = new Vector3(12, 8, 1);
            var tvScript = tv.GetComponent<TVScreenTexture>();
            // The camera spot is 15 units in front of the screen along -z, at (-40, 6, 45). The
            // pockle spot, at (-40, 0.5, 55), lies between them near the ground.
            tvScript.cameraPosObj = new GameObject("TVCameraPos");
            tvScript.cameraPosObj.transform.position = new Vector3(-40, 6, 45);
            tvScript.pocklePosObj = new GameObject("TVPocklePos");
            tvScript.pocklePosObj.transform.position = new Vector3(-40, 0.5f, 55);
        }

        /// <summary>
        /// Builds the canvases, popups and manager-specific widgets. Each widget holds only the
        /// components the code reads. Names used later by Session.Find and GameObject.Find must
        /// stay the same.
        /// </summary>
        static void BuildUI(GameManager game, MessageManager messages, TutorialManager tutorial, DecorationManager decorations,
            ZukanManager zukan, MagicManager magic, ChallengeManager challenge, SoundManager sound, InAppPurchase iap,
            ScreenShotManager screenshot, WebViewManager web, DebugManager debug, AdManager ads)
        {
            // The root canvas sits at the scene root. Every other canvas and many panels hang
            // under it.
            var canvas = UI("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
            canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(640, 1136);
            var root = canvas.transform;

            // canvases (each a CanvasGroup and an Image, as the code reads)
            GameObject Canvas(string name) => UI(name, root, typeof(Image), typeof(CanvasScaler));
            // Each canvas gets a RectTransform, CanvasGroup, Image and CanvasScaler.
            game.canvasUI = Canvas("CanvasUI");
            game.canvasLevelUp = Canvas("CanvasLevelUp");
            game.canvasWatch = Canvas("CanvasWatch");
            game.canvasScreenShot = Canvas("CanvasScreenShot");
            game.canvasMenu = Canvas("CanvasMenu");
            game.canvasDecoration = Canvas("CanvasDecoration");
            game.canvasMagic = Canvas("CanvasMagic");
            game.canvasZukan = Canvas("CanvasZukan");
            game.canvasChallenge = Canvas("CanvasChallenge");
            game.canvasShop = Canvas("CanvasShop");
            game.canvasSetting = Canvas("CanvasSetting");
            game.canvasWebView = Canvas("CanvasWebView");
            game.canvasTitle = Canvas("CanvasTitle");
            game.canvasAd = Canvas("CanvasAd");
            // canvasAd is the only sub-canvas given the root's reference resolution. The others
            // keep their scaler's default.
            game.canvasAd.GetComponent<CanvasScaler>().referenceResolution = new Vector2(640, 1136);
            game.canvasPopUp = Canvas("CanvasPopUp");
            // WebView and ScreenShot start inactive. Every other canvas starts active.
            game.canvasWebView.SetActive(false);
            game.canvasScreenShot.SetActive(false);

            // the popups are the children of the popup layer (the back key walks them)
            var popups = game.canvasPopUp.transform;
            // Popups become children of the popup layer in the order they are created, because
            // SetParent appends each new child last.
            GameObject Popup(string name) => UI(name, popups, typeof(Image));
            game.popupCloseButton = Popup("PopupCloseButton");
            game.popupMessage = Popup("PopupMessage");
            game.popupDetailPockle = Popup("PopupDetailPockle");
            game.popupReleasePockleCondition = Popup("PopupReleasePockleCondition");
            game.popupDecorationShop = Popup("PopupDecorationShop");
            game.popupMagicShop = Popup("PopupMagicShop");
            game.popupGetWaitingBonus = Popup("PopupGetWaitingBonus");
            // These two buttons are not stored in a field. WireButtons finds them by these names,
            // so renaming either breaks their wiring.
            UI("GodHeartBtn", game.popupGetWaitingBonus.transform, typeof(Image), typeof(Button));
            UI("DoubleGodHeartBtn", game.popupGetWaitingBonus.transform, typeof(Image), typeof(Button));
            game.popUpAddVideoPockle = Popup("PopUpAddVideoPockle");
            game.popupNotificationSetting = Popup("PopupNotificationSetting");
            game.popupPerformanceSetting = Popup("PopupPerformanceSetting");
            game.popupQuitApp = Popup("PopupQuitApp");
            game.popupChoice = Popup("PopupChoice");
            // Yes and No are stored as Button components. WireButtons does not wire either of
            // them.
            game.choiceYesButton = UI("ChoiceYes", game.popupChoice.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            game.choiceNoButton = UI("ChoiceNo", game.popupChoice.transform, typeof(Image), typeof(Button)).GetComponent<Button>();

            // Two bars, plus seven bar colours matching the seven menu tabs.
            game.menuBars = new[] { UI("MenuTopBar", game.canvasMenu.transform, typeof(Image)), UI("MenuBottomBar", game.canvasMenu.transform, typeof(Image)) };
            game.menuBarColor = Enumerable.Repeat(Color.white, 7).ToArray();
            // Tabs 0 to 5 are wired to OpenCanvas(i) and tab 6 to OpenShop, so the count of 7 must
            // match those loops.
            game.menuTabs = Enumerable.Range(0, 7).Select(i => UI("MenuTab" + i, game.canvasMenu.transform, typeof(Image), typeof(Button)).GetComponent<Image>()).ToArray();
            // Five card objects, LevelUpCard0 to LevelUpCard4.
            game.levelUpCards = Enumerable.Range(0, 5).Select(i => UI("LevelUpCard" + i, game.canvasLevelUp.transform, typeof(Image))).ToArray();
            game.levelUpTitleTextBox = UI("LevelUpTitle", game.canvasLevelUp.transform);
            // One text child per character gives seven children, L, E, V, E, L, U and P. Two of
            // the names repeat, so these cannot be found by name.
            foreach (var letter in "LEVELUP") UI(letter.ToString(), game.levelUpTitleTextBox.transform, typeof(TextMeshProUGUI));
            game.levelCloseBtn = UI("LevelCloseBtn", game.canvasLevelUp.transform, typeof(Image), typeof(Button));

            // the follow label over a watched pockle
            var follow = UI("FollowText", game.canvasWatch.transform, typeof(TextMeshProUGUI), typeof(FollowTextScript));
            // game.followText and FollowTextScript sit on the same object.
            game.followText = follow.GetComponent<TextMeshProUGUI>();
            // The cast holds because UI always adds a RectTransform.
            follow.GetComponent<FollowTextScript>().parentRectTrans = (RectTransform)game.canvasWatch.transform;
            follow.GetComponent<FollowTextScript>().offset = new Vector3(0, 1, 0);

            // hearts fly into these boxes
            var touch = Object.FindObjectOfType<TouchManager>();
            touch.heartBox = UI("HeartBox", game.canvasUI.transform);
            touch.goldHeartBox = UI("GoldHeartBox", game.canvasUI.transform);
            touch.ticketBox = UI("TicketBox", game.canvasUI.transform);

            // message window: the text fades through its CanvasGroup
            messages.messagePanel = UI("MessagePanel", root, typeof(Image), typeof(Button));
            messages.messagePanel.SetActive(false);
            // The message text, its arrow and the ruby text are all children of the panel, so they
            // hide with it.
            messages.messageText_uGUI = UI("MessageText", messages.messagePanel.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            messages.messageArrow = UI("MessageArrow", messages.messagePanel.transform, typeof(Image));
            messages.narrationPanel = UI("NarrationPanel", root, typeof(Image));
            messages.narrationPanel.SetActive(false);

            // tutorial
            tutorial.highlightObjs = new[] { UI("MenuButton", game.canvasUI.transform, typeof(Image), typeof(Button)), UI("DecorationTab", game.canvasMenu.transform, typeof(Image), typeof(Button)), UI("MagicTab", game.canvasMenu.transform, typeof(Image), typeof(Button)) };
            tutorial.tutorialImages = Enumerable.Range(0, 3).Select(i => UI("TutorialImage" + i, root, typeof(Image))).ToArray();
            // An empty array rather than null.
            tutorial.nonTutorialBtns = new Button[0];
            // The spotlight wall and the tutorial panel both start inactive.
            tutorial.spotLightWall = UI("SpotLightWall", root, typeof(Image), typeof(SpotLightMask));
            tutorial.spotLightWall.SetActive(false);
            tutorial.tutorialPanel = UI("TutorialPanel", root, typeof(Image));
            tutorial.tutorialPanel.SetActive(false);
            // Found by name in WireButtons and wired to OpenTutorialPanel(false).
            UI("TutorialPanelClose", tutorial.tutorialPanel.transform, typeof(Image), typeof(Button));

            // decoration shop: three payment tabs and lists (0 video, 1 hearts, 2 gold hearts)
            decorations.tabs = Enumerable.Range(0, 3).Select(i => UI("DecoTab" + i, game.canvasDecoration.transform, typeof(Image), typeof(Button))).ToArray();
            decorations.listScrollViews = Enumerable.Range(0, 3).Select(i => UI("DecoList" + i, game.canvasDecoration.transform, typeof(ScrollRect))).ToArray();
            // The index argument of Select names the boxes DecoUnits0 to DecoUnits2, each inside
            // the scroll view with the same index.
            decorations.unitBoxes = decorations.listScrollViews.Select((v, i) => UI("DecoUnits" + i, v.transform)).ToArray();
            decorations.deleteScrollView = UI("DeleteScrollView", game.canvasDecoration.transform, typeof(ScrollRect));
            decorations.deleteUnitBox = UI("DeleteUnits", decorations.deleteScrollView.transform);
            // A single-element array.
            decorations.placedValueTexts = new[] { UI("PlacedValue", game.canvasDecoration.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>() };
            // The stored text is the child of PurchaseBtn. WireButtons reaches the button through
            // transform.parent, so this nesting must stay.
            decorations.popupPurchaseBtnText = UI("Text", UI("PurchaseBtn", game.popupDecorationShop.transform, typeof(Image), typeof(Button)).transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            // A plain GameObject at the scene root, outside every canvas.
            decorations.decorationBox = new GameObject("DecorationBox");
            decorations.exceptionMat = new Material((Shader)null) { name = "Exception" };
            decorations.removeAnim = AnimationCurve.Linear(0, 0, 1, 1);
            decorations.listView = UI("ListView", game.canvasDecoration.transform, typeof(Image));
            decorations.deleteView = UI("DeleteView", game.canvasDecoration.transform, typeof(Image));
            decorations.editView = UI("EditView", game.canvasDecoration.transform, typeof(Image));
            // The list view starts visible. The delete and edit views start hidden.
            decorations.deleteView.SetActive(false);
            decorations.editView.SetActive(false);
            decorations.btnComplete = UI("BtnComplete", decorations.editView.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            // Not stored in a field. WireButtons finds it by this name and wires it to
            // OpenDeleteView.
            UI("DeleteModeBtn", decorations.listView.transform, typeof(Image), typeof(Button));

            // picture book
            zukan.conditionImages = Enumerable.Range(0, 3).Select(i => UI("ConditionImage" + i, game.popupReleasePockleCondition.transform, typeof(Image)).GetComponent<Image>()).ToArray();
            zukan.conditionNameTexts = Enumerable.Range(0, 3).Select(i => UI("ConditionName" + i, game.popupReleasePockleCondition.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()).ToArray();
            // zukanUnitPrefab instances are meant for contentBox, a container inside the scroll
            // view.
            zukan.listScrollView = UI("ZukanList", game.canvasZukan.transform, typeof(ScrollRect));
            zukan.contentBox = UI("ZukanContent", zukan.listScrollView.transform);
            zukan.detailNextBtn = UI("DetailNext", game.popupDetailPockle.transform, typeof(Image), typeof(Button));
            zukan.detailPreviousBtn = UI("DetailPrevious", game.popupDetailPockle.transform, typeof(Image), typeof(Button));
            zukan.btnReleaseConditionByVideo = UI("ReleaseByVideo", game.popupReleasePockleCondition.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            // Rank-up and the button that opens the release popup sit in the detail popup. The
            // video-release button sits in the release popup.
            zukan.btnRankUp = UI("RankUp", game.popupDetailPockle.transform, typeof(Image), typeof(Button));
            zukan.btnShowReleaseConditionPopup = UI("OpenReleasePockleConditionPopUp", game.popupDetailPockle.transform, typeof(Image), typeof(Button));
            // Found by name for ReleaseConditionByTicket.
            UI("ReleaseConditionByTicket", game.popupReleasePockleCondition.transform, typeof(Image), typeof(Button));
            zukan.blackMat = new Material((Shader)null) { name = "Black" };

            // magic shop: five items
            magic.tabs = Enumerable.Range(0, 6).Select(i => UI("MagicTab" + i, game.canvasMagic.transform, typeof(Image), typeof(Button))).ToArray();
            magic.listBoxes = Enumerable.Range(0, 6).Select(i => UI("MagicItem" + i, game.canvasMagic.transform, typeof(Image))).ToArray();
            magic.shopScrollView = UI("MagicScrollView", game.canvasMagic.transform, typeof(ScrollRect));
            magic.itemImageSprites = Enumerable.Range(0, 6).Select(i => BlankSprite("Magic" + i)).ToArray();
            // Same nesting as the decoration purchase text: WireButtons uses its parent as the
            // purchase button.
            magic.popupPurchaseBtnText = UI("Text", UI("MagicPurchaseBtn", game.popupMagicShop.transform, typeof(Image), typeof(Button)).transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            // The ticket button calls SetShopInfo(1). Together with MagicItemBtn2 to
            // MagicItemBtn5, this covers SetShopInfo(1) through SetShopInfo(5).
            magic.magicTicketBtn = UI("MagicTicketBtn", game.canvasMagic.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            // These names must match the Session.Find calls in WireButtons.
            for (int i = 2; i < 6; i++) UI("MagicItemBtn" + i, game.canvasMagic.transform, typeof(Image), typeof(Button));
            magic.godMat = new Material((Shader)null) { name = "God" };

            // daily challenges
            challenge.challengeScrollView = UI("ChallengeScrollView", game.canvasChallenge.transform, typeof(ScrollRect));
            challenge.challengeListBox = UI("ChallengeListBox", challenge.challengeScrollView.transform);
            // Three blank reward sprites.
            challenge.rewardImage = Enumerable.Range(0, 3).Select(i => BlankSprite("Reward" + i)).ToArray();

            // settings and sound
            game.notificationSettingToggle = UI("NotificationToggle", game.popupNotificationSetting.transform, typeof(Toggle)).GetComponent<Toggle>();
            game.fpsToggle = UI("FpsToggle", game.popupPerformanceSetting.transform, typeof(Toggle));
            game.resolutionToggle = UI("ResolutionToggle", game.popupPerformanceSetting.transform, typeof(Toggle));
            game.shopScrollView = UI("ShopScrollView", game.canvasShop.transform, typeof(ScrollRect));
            // The BGM source sits on the SoundManager's own object. The SE source is on a child,
            // so the two are separate AudioSources.
            sound.audioBGM = sound.gameObject.AddComponent<AudioSource>();
            sound.audioSE = new GameObject("SE", typeof(AudioSource)).GetComponent<AudioSource>();
            sound.audioSE.transform.SetParent(sound.transform, false);
            // Four duck clips and three sample BGM clips, all blank.
            sound.SE_ducks = Enumerable.Range(0, 4).Select(i => Clip("SE_duck" + i)).ToArray();
            sound.sampleBGMs = Enumerable.Range(0, 3).Select(i => Clip("BGM_sample" + i)).ToArray();
            // Both sliders run from 0 to 10. WireButtons passes each slider to its volume method.
            sound.bgmSlider = UI("BGMSlider", game.canvasSetting.transform, typeof(Slider)).GetComponent<Slider>();
            sound.seSlider = UI("SESlider", game.canvasSetting.transform, typeof(Slider)).GetComponent<Slider>();
            foreach (var slider in new[] { sound.bgmSlider, sound.seSlider }) { slider.minValue = 0; slider.maxValue = 10; }

            // in-app shop: thirteen products
            iap.purchaseBtns = Enumerable.Range(0, 13).Select(i => UI("Product" + i, game.shopScrollView.transform, typeof(Image), typeof(Button)).GetComponent<Button>()).ToArray();
            // Price i is a child of purchase button i.
            iap.priceTexts = iap.purchaseBtns.Select(b => UI("Price", b.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()).ToArray();

            // Two blank screenshot buttons under the inactive screenshot canvas.
            screenshot.Buttons = Enumerable.Range(0, 2).Select(i => UI("ShotButton" + i, game.canvasScreenShot.transform, typeof(Image), typeof(Button))).ToArray();
            // The cast holds because UI always adds a RectTransform.
            web.referenceRect = (RectTransform)UI("WebViewRect", game.canvasWebView.transform).transform;
            // the debug panel: sliders (each with its currentText), a toggle, and a switch per part of the park
            var panel = UI("DebugPanel", root, typeof(Image));
            // The panel is the only object in the toggled list.
            debug.debubActiveObjs = new[] { panel };
            // Each slider starts at its minimum. PockleSlider's range is 1 to 1, so it stays at 1,
            // while FarSlider runs from 100 to 3000.
            foreach (var (name, min, max, method) in new[] { ("FovSlider", 20f, 100f, "ChangeFov"), ("FpsSlider", 0f, 10f, "ChangeFPS"), ("TimeSlider", 0f, 1439f, "ChangeTime"),
                ("WeatherSlider", 0f, 1439f, "ChangeWether"), ("FarSlider", 100f, 3000f, "ChangeCameraFar"), ("PockleSlider", 1f, 1f, "SelectPockle") })
            {
                // Each slider gets a Text child named currentText, as the debug code reads.
                var slider = UI(name, panel.transform, typeof(Slider)).GetComponent<Slider>();
                UI("currentText", slider.transform, typeof(Text));
                slider.minValue = min; slider.maxValue = max; slider.value = min;
                // The slider itself is registered as the call's argument, so the named method
                // receives the slider that changed.
                slider.onValueChanged.AddPersistentCall(debug, method, slider);
            }
            var fx = UI("FxProToggle", panel.transform, typeof(Toggle)).GetComponent<Toggle>();
            // Same pattern: ChangeFxPro receives the toggle.
            fx.onValueChanged.AddPersistentCall(debug, nameof(DebugManager.ChangeFxPro), fx);
            debug.Contentbox = UI("DebugContent", panel.transform);
            // Finds the Park object, which exists only because BuildMain ran BuildPark before
            // BuildUI.
            debug.parkModel = GameObject.Find("Park");

            // the title's news banner
            var banner = UI("TitleNews", game.canvasTitle.transform, typeof(RawImage), typeof(WebImageTexture), typeof(Button));
            // The banner's script is pointed at the RawImage on its own object. WireButtons finds
            // this object by its WebImageTexture and wires it to MoveURL.
            banner.GetComponent<WebImageTexture>()._rawImage = banner.GetComponent<RawImage>();

            // ads: the networks' components
            var adfuri = ads.GetComponent<Adfuri>();
            // The two ad prefabs are scene-root GameObjects, not parented under assets.
            adfuri.movieRewardPrefab = new GameObject("AdfurikunReward", typeof(AdfurikunMovieRewardUtility));
            adfuri.movieNativePrefab = new GameObject("AdfurikunNative", typeof(AdfurikunMovieNativeAdViewUtility));
            // The native ad rect sits under canvasAd.
            adfuri.NativeRectObject = UI("NativeRect", game.canvasAd.transform);
            // Starts inactive, and with it the loading icon added below.
            ads.loadAdPanel = UI("LoadAdPanel", root, typeof(Image));
            ads.loadAdPanel.SetActive(false);

            // the scene's small components
            tutorial.highlightObjs[0].AddComponent<ButtonOffset>();
            // Small scripts that need only their host object, placed on the canvases they
            // decorate.
            UI("TouchIcon", game.canvasTitle.transform, typeof(Image), typeof(BlinkImage));
            UI("RainbowFrame", game.canvasLevelUp.transform, typeof(Image), typeof(RainbowColor));
            // Added to the existing CanvasUI object rather than to a new child.
            game.canvasUI.AddComponent<SafeAreaBounds>();
            UI("ShopFrame", game.canvasShop.transform, typeof(Image), typeof(ShopFrameScript));
            UI("LoadingIcon", ads.loadAdPanel.transform, typeof(Image), typeof(RatateLoading));
            // Ruby text sits in the message panel with a font size of 30.
            var ruby = UI("RubyText", messages.messagePanel.transform, typeof(Text), typeof(RubyScript));
            ruby.GetComponent<Text>().fontSize = 30;

            // the log and frame-rate readouts
            var log = UI("LogDisplay", root, typeof(Text), typeof(LogDisplay));
            // Each readout is pointed at the Text on its own object.
            log.GetComponent<LogDisplay>().logText = log.GetComponent<Text>();
            var fps = UI("FPS", root, typeof(Text), typeof(FPS));
            fps.GetComponent<FPS>().fpsText = fps.GetComponent<Text>();
        }

        /// <summary>
        /// Builds the prefabs under the assets root and fills in the scripts that WireButtons reads
        /// later. Some scripts are filled here by Placeholders.Fill, because their fields are
        /// needed before FillScene runs.
        /// </summary>
        static void BuildPrefabs(GameManager game, TouchManager touch, PockleManager pockles, DecorationManager decorations,
            ZukanManager zukan, ChallengeManager challenge, MessageManager messages, AdManager ads)
        {
            // The pockle prefab has a PockleScript, so Pockle sets its core, nose and animator.
            pockles.pocklePrefab = Asset(Pockle("Pockle", typeof(PockleScript)));
            var balloon = Asset(new GameObject("Balloon", typeof(MeshRenderer), typeof(BalloonSize)));
            // The balloon model is its own asset, linked from the prefab's script.
            pockles.pocklePrefab.GetComponent<PockleScript>().balloonModel = balloon;
            // This prefab has no PockleScript, so Pockle leaves core, nose and animator unset for
            // it.
            pockles.zukanPocklePrefab = Asset(Pockle("ZukanPockle", typeof(ZukanPockleScript), typeof(DragRotatePockle)));
            // The detail pockle is a live scene object under the detail popup, not an asset.
            zukan.detailPockle = Pockle("DetailPockle", typeof(ZukanPockleScript), typeof(DragRotatePockle));
            zukan.detailPockle.transform.SetParent(game.popupDetailPockle.transform, false);

            // the god: GodScript, Animator, a core to touch and the wand's glow
            var god = Asset(new GameObject("God", typeof(GodScript), typeof(Animator)));
            // The god's core is on the Pockle layer with tag God, so the pockleLayer mask hits it.
            // Its radius is 1.
            var godScript = god.GetComponent<GodScript>();
            godScript.core = new GameObject("Core", typeof(SphereCollider));
            godScript.core.tag = "God";
            godScript.core.layer = Layer("Pockle");
            godScript.core.GetComponent<SphereCollider>().radius = 1f;
            godScript.core.transform.SetParent(god.transform, false);
            // The wand glow is a child particle system with default settings.
            godScript.wandParticle = new GameObject("Wand", typeof(ParticleSystem));
            godScript.wandParticle.transform.SetParent(god.transform, false);
            // The god object is both an asset and the PockleManager's prefab.
            pockles.godPrefab = god;

            // hearts, gold hearts and tickets: UI pickups
            GameObject Pickup(string name, HeartScript.RewardType type)
            {
                // Pickups are UI objects with no parent until Asset moves them under the assets
                // root.
                var go = Asset(UI(name, null, typeof(Image), typeof(HeartScript)));
                // raycastTarget false keeps flying pickups from catching UI clicks.
                go.GetComponent<Image>().raycastTarget = false;
                // rewardType is a private field set through reflection. If it is renamed, GetField
                // returns null and SetValue throws.
                typeof(HeartScript).GetField("rewardType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go.GetComponent<HeartScript>(), type);
                return go;
            }
            touch.heartPrefab = Pickup("Heart", HeartScript.RewardType.Heart);
            touch.goldHeartPrefab = Pickup("GoldHeart", HeartScript.RewardType.GoldHeart);
            touch.ticketPrefab = Pickup("Ticket", HeartScript.RewardType.Ticket);

            // particles destroy themselves when done
            GameObject Particle(string name) { var go = Asset(new GameObject(name, typeof(ParticleSystem), typeof(DeleteParticle))); var main = go.GetComponent<ParticleSystem>().main; main.loop = false; return go; }
            // Each particle prefab has loop turned off. The main module is a struct, but its
            // setters write through to the ParticleSystem, so setting loop on the copy takes
            // effect.
            touch.Particle_shock = Particle("Particle_shock");
            touch.Particle_spray = Particle("Particle_spray");
            touch.Particle_sprayTwinkle = Particle("Particle_sprayTwinkle");
            touch.Particle_smokeTouch = Particle("Particle_smokeTouch");
            touch.Particle_smokePockle = Particle("Particle_smokePockle");
            decorations.partcleDecorationSmoke = Particle("Particle_decorationSmoke");
            zukan.Particle_smokes = Particle("Particle_smokes");
            game.partcleEffectLine = Particle("Particle_effectLine");

            // food: five tiers, each a touchable collider with its hearts
            game.foodPrefab = Enumerable.Range(0, 5).Select(i =>
            {
                // Five tiers, Food0 to Food4, tagged Food on the Object layer.
                var food = Asset(new GameObject("Food" + i, typeof(SphereCollider), typeof(FoodScript)));
                food.tag = "Food";
                food.layer = Layer("Object");
                // heartValue is (i + 1) * 2: 2, 4, 6, 8 and 10 for Food0 to Food4.
                food.GetComponent<FoodScript>().heartValue = (i + 1) * 2;
                return food;
            }).ToArray();
            // A single tree prefab in the array and a single bush prefab, both empty.
            game.treePrefab = new[] { Asset(new GameObject("Tree")) };
            game.bushPrefab = Asset(new GameObject("Bush"));

            // list units
            var box = Asset(UI("ZukanUnit", null, typeof(Image), typeof(Button), typeof(BoxScript)));
            // The name text, "new" image and badge are children of the unit.
            var boxScript = box.GetComponent<BoxScript>();
            boxScript.nameText = UI("Name", box.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            boxScript.newImage = UI("New", box.transform, typeof(Image));
            boxScript.budge = UI("Budge", box.transform, typeof(Image));
            // Wired to OpenDetailView in WireButtons.
            zukan.zukanUnitPrefab = box;

            var unit = Asset(UI("ChallengeUnit", null, typeof(Image), typeof(ChallengeUnitScript)));
            var unitScript = unit.GetComponent<ChallengeUnitScript>();
            // Filled here rather than by FillScene, because WireButtons reads this script's
            // getButton before FillScene runs.
            Placeholders.Fill(unitScript, unit.transform);
            challenge.challengeUnitPrefab = unit;

            var deco = Asset(UI("DecoUnit", null, typeof(Image), typeof(Button), typeof(DecoBtnInfo)));
            var decoInfo = deco.GetComponent<DecoBtnInfo>();
            // Fills valueText first, so the next line has an object to reparent. The value text
            // then ends up inside a ValueBox child.
            Placeholders.Fill(decoInfo, deco.transform);
            decoInfo.valueText.transform.SetParent(UI("ValueBox", deco.transform).transform, false);
            decorations.decoUnitPrefab = deco;

            var delete = Asset(UI("DeleteUnit", null, typeof(Image), typeof(Button), typeof(DeleteBtnInfo)));
            // Wired to MoveObjPos in WireButtons. Its script's fields are not filled here.
            decorations.deleteUnitPrefab = delete;

            var debugBtn = Asset(UI("DebugActiveBtn", null, typeof(Image)));
            // Nesting is Toggle, then Background (an Image), then Text, all inside the
            // DebugActiveBtn root.
            UI("Text", UI("Background", UI("Toggle", debugBtn.transform, typeof(Toggle)).transform, typeof(Image)).transform, typeof(Text));
            // Finds the DebugManager added in BuildMain, since it is not a parameter here.
            Object.FindObjectOfType<DebugManager>().activeBtnPrefab = debugBtn;
            var ruby = Asset(UI("Ruby", null, typeof(Text)));
            messages.rubyPrefab = ruby;
        }

        /// <summary>The onClick calls the inspector would wire, for the buttons the player clicks.</summary>
        static void WireButtons(GameManager game, MessageManager messages, DecorationManager decorations, MagicManager magic, ZukanManager zukan)
        {
            void Wire(GameObject button, Object target, string method, object arg = null)
            {
                // Keeps an existing Button and adds one only when there is none. A GameObject
                // placeholder made by Placeholders has an Image but no Button.
                var b = button.GetComponent<Button>() ?? button.AddComponent<Button>();
                // A null argument chooses the no-argument call, so null can never be passed as an
                // argument. Boxed false or 0 is not null, so OpenLevelUpCanvas(false) takes the
                // argument branch.
                if (arg == null) b.onClick.AddPersistentCall(target, method); else b.onClick.AddPersistentCall(target, method, arg);
            }
            // Prefab buttons are wired on the prefab, so every instance made from them carries the
            // call.
            var decoUnit = decorations.decoUnitPrefab;
            Wire(decoUnit, decoUnit.GetComponent<DecoBtnInfo>(), nameof(DecoBtnInfo.ThisButtonEvent));
            Wire(zukan.zukanUnitPrefab, zukan.zukanUnitPrefab.GetComponent<BoxScript>(), nameof(BoxScript.OpenDetailView));
            Wire(decorations.deleteUnitPrefab, decorations.deleteUnitPrefab.GetComponent<DeleteBtnInfo>(), nameof(DeleteBtnInfo.MoveObjPos));
            // getButton was filled by the Placeholders.Fill call in BuildPrefabs.
            var unit = Object.FindObjectOfType<ChallengeManager>().challengeUnitPrefab.GetComponent<ChallengeUnitScript>();
            Wire(unit.getButton, unit, nameof(ChallengeUnitScript.GetRewardMyReward));
            // Clicking the message panel calls NextMessage.
            Wire(messages.messagePanel, messages, nameof(MessageManager.NextMessage));
            Wire(game.levelCloseBtn, game, nameof(GameManager.OpenLevelUpCanvas), false);
            Wire(game.popupCloseButton, game, nameof(GameManager.CloseAllPopUp));
            var tutorial = Object.FindObjectOfType<TutorialManager>();
            // The order of highlightObjs decides these targets: menu button, decoration tab, magic
            // tab.
            Wire(tutorial.highlightObjs[0], game, nameof(GameManager.OpenMenu), true);
            Wire(tutorial.highlightObjs[1], game, nameof(GameManager.OpenCanvas), 3);
            Wire(tutorial.highlightObjs[2], game, nameof(GameManager.OpenCanvas), 2);
            // Tabs 0 to 5 open canvas i. Tab 6 opens the shop.
            for (int i = 0; i < 6; i++) Wire(game.menuTabs[i].gameObject, game, nameof(GameManager.OpenCanvas), i);
            Wire(game.menuTabs[6].gameObject, game, nameof(GameManager.OpenShop));
            Wire(decorations.btnComplete.gameObject, decorations, nameof(DecorationManager.SetComplete));
            // The button is the parent of the stored purchase text.
            Wire(decorations.popupPurchaseBtnText.transform.parent.gameObject, decorations, nameof(DecorationManager.PurchaseItem));
            Wire(magic.popupPurchaseBtnText.transform.parent.gameObject, magic, nameof(MagicManager.PurchaseItem));
            for (int i = 0; i < magic.tabs.Length; i++) Wire(magic.tabs[i], magic, nameof(MagicManager.ChangeTab), i);
            Wire(magic.magicTicketBtn.gameObject, magic, nameof(MagicManager.SetShopInfo), 1);
            // Finds each button by name. A name with no match gives Wire nothing to attach to.
            for (int i = 2; i < 6; i++) Wire(Session.Find("MagicItemBtn" + i), magic, nameof(MagicManager.SetShopInfo), i);
            Wire(zukan.detailNextBtn, zukan, nameof(ZukanManager.ChangeNextPockle), true);
            Wire(zukan.detailPreviousBtn, zukan, nameof(ZukanManager.ChangeNextPockle), false);
            Wire(zukan.btnRankUp, zukan, nameof(ZukanManager.RankUp));
            Wire(zukan.btnShowReleaseConditionPopup, zukan, nameof(ZukanManager.OpenReleasePockleConditionPopUp));
            Wire(zukan.btnReleaseConditionByVideo.gameObject, zukan, nameof(ZukanManager.ReleaseConditionByVideo));
            Wire(Session.Find("ReleaseConditionByTicket"), zukan, nameof(ZukanManager.ReleaseConditionByTicket));
            Wire(Session.Find("DeleteModeBtn"), decorations, nameof(DecorationManager.OpenDeleteView));
            var iap = Object.FindObjectOfType<InAppPurchase>();
            Wire(iap.purchaseBtns[0].gameObject, iap, nameof(InAppPurchase.PurchaseOjiwarp));
            Wire(iap.purchaseBtns[1].gameObject, iap, nameof(InAppPurchase.PurchaseRemoveAds));
            Wire(iap.purchaseBtns[2].gameObject, iap, nameof(InAppPurchase.PurchaseRemoveVideoAds));
            // For i = 1, button 3 buys one ticket and button 8 one gold heart. For i = 5, buttons
            // 7 and 12.
            for (int i = 1; i <= 5; i++)
            {
                Wire(iap.purchaseBtns[2 + i].gameObject, iap, nameof(InAppPurchase.PurchaseTicket), i);
                Wire(iap.purchaseBtns[7 + i].gameObject, iap, nameof(InAppPurchase.PurchaseGoldHeart), i);
            }
            var banner = Object.FindObjectOfType<WebImageTexture>();
            Wire(banner.gameObject, banner, nameof(WebImageTexture.MoveURL));
            // Closing the tutorial panel calls OpenTutorialPanel(false).
            Wire(Session.Find("TutorialPanelClose"), tutorial, nameof(TutorialManager.OpenTutorialPanel), false);
            var touch = Object.FindObjectOfType<TouchManager>();
            // A single heart for GetGodHeart(false). The other button asks for a video to double
            // it.
            Wire(Session.Find("GodHeartBtn"), touch, nameof(TouchManager.GetGodHeart), false);
            Wire(Session.Find("DoubleGodHeartBtn"), touch, nameof(TouchManager.WatchVideoForDoubleGodHeart));
            // Registered with no argument.
            game.fpsToggle.GetComponent<Toggle>().onValueChanged.AddPersistentCall(game, nameof(GameManager.ChangeFPS));
            game.resolutionToggle.GetComponent<Toggle>().onValueChanged.AddPersistentCall(game, nameof(GameManager.ChangeResolution));
            var sound = Object.FindObjectOfType<SoundManager>();
            sound.bgmSlider.onValueChanged.AddPersistentCall(sound, nameof(SoundManager.ChangeVolumeBGM), sound.bgmSlider);
            sound.seSlider.onValueChanged.AddPersistentCall(sound, nameof(SoundManager.ChangeVolumeSE), sound.seSlider);
            // The notification toggle passes itself as the argument, as the sliders do.
            game.notificationSettingToggle.onValueChanged.AddPersistentCall(game, nameof(GameManager.ChangeNotificationSetting), game.notificationSettingToggle);
        }

        /// <summary>A creature model: PockleScript (or the book's script), CharacterController, Animator,
        /// BODY and BODY_LOW, the bones the parts hang on, and a core collider to touch.</summary>
        static GameObject Pockle(string name, params Type[] scripts)
        {
            // The root holds CharacterController, Animator and the given scripts. A pockle is 5
            // units tall in local space, scaled by 0.2 to 1 world unit.
            var root = new GameObject(name, new[] { typeof(CharacterController), typeof(Animator) }.Concat(scripts).ToArray());
            root.transform.localScale = Vector3.one * 0.2f;
            // Centre y 2.5 and height 5 make the controller span local y 0 to 5, world 0 to 1
            // after scaling. Radius 1.5 is 0.3 world units.
            root.GetComponent<CharacterController>().center = new Vector3(0, 2.5f, 0);
            root.GetComponent<CharacterController>().height = 5;
            root.GetComponent<CharacterController>().radius = 1.5f;
            // BODY and BODY_LOW are two skinned renderers, each with its own material.
            foreach (var part in new[] { "BODY", "BODY_LOW" })
            {
                var body = new GameObject(part, typeof(SkinnedMeshRenderer));
                body.GetComponent<SkinnedMeshRenderer>().sharedMaterial = new Material((Shader)null);
                body.transform.SetParent(root.transform, false);
            }
            Transform Bone(Transform parent, string bone) { var t = new GameObject(bone).transform; t.SetParent(parent, false); return t; }
            // The bone chain is metarig, hips, spine, then neck and head, plus shoulder.R,
            // upper_arm.R and forearm.R off the spine.
            var hips = Bone(Bone(root.transform, "metarig"), "hips");
            var spine = Bone(hips, "spine");
            Bone(Bone(spine, "neck"), "head");
            Bone(Bone(Bone(spine, "shoulder.R"), "upper_arm.R"), "forearm.R");
            // The core sphere has radius 2.5 at y 2.5, covering the same local 0 to 5 as the
            // controller. It is tagged Pockle on the Pockle layer.
            var core = new GameObject("Core", typeof(SphereCollider));
            core.tag = "Pockle";
            core.layer = Layer("Pockle");
            core.transform.SetParent(root.transform, false);
            core.transform.localPosition = new Vector3(0, 2.5f, 0);
            core.GetComponent<SphereCollider>().radius = 2.5f;
            var nose = new GameObject("Nose");
            nose.transform.SetParent(root.transform, false);
            // The nose sits at local (0, 3, 1), ahead of the body's centre.
            nose.transform.localPosition = new Vector3(0, 3, 1);
            var ps = root.GetComponent<PockleScript>();
            // Only objects built with PockleScript get these links.
            if (ps != null) { ps.core = core; ps.nose = nose; ps.animator = root.GetComponent<Animator>(); }
            // Each call creates its own SprayStateMachineBehaviour under the key Spray, so no two
            // pockle objects share one.
            var spray = ScriptableObject.CreateInstance<SprayStateMachineBehaviour>();
            root.GetComponent<Animator>().stateMachines["Spray"] = new List<StateMachineBehaviour> { spray };
            return root;
        }

        /// <summary>A decoration: a trigger box on the Decoration layer, a model with MyMatInfo, and
        /// two seats (Seat/PosN, with the ride's moving part Rid beside them).</summary>
        static GameObject Decoration(string name)
        {
            // Decorations are tagged Decoration on the Decoration layer, with a kinematic
            // Rigidbody so the trigger box reports overlaps while physics leaves the object where
            // it is placed.
            var root = new GameObject(name, typeof(BoxCollider), typeof(Rigidbody), typeof(DecoObjInfo), typeof(LODGroup));
            root.tag = "Decoration";
            root.layer = Layer("Decoration");
            var box = root.GetComponent<BoxCollider>();
            box.isTrigger = true;
            // Centre (0, 1, 0) with size (3, 2, 3) spans x and z from -1.5 to 1.5 and y from 0 to
            // 2.
            box.center = new Vector3(0, 1, 0);
            box.size = new Vector3(3, 2, 3);
            root.GetComponent<Rigidbody>().isKinematic = true;
            var model = new GameObject("Model", typeof(MeshRenderer), typeof(MyMatInfo));
            // One material, named after the decoration, on the model's renderer.
            model.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material((Shader)null) { name = name } };
            model.transform.SetParent(root.transform, false);
            // Seat holds Rid and the two seat positions, so all of them move together.
            var seat = new GameObject("Seat");
            seat.transform.SetParent(root.transform, false);
            new GameObject("Rid").transform.SetParent(seat.transform, false);
            var info = root.GetComponent<DecoObjInfo>();
            info.pocklePos = Enumerable.Range(0, 2).Select(i =>
            {
                // Pos0 sits at local x -0.5 and Pos1 at x 0.5, both at y 1. Each is a Sit spot.
                var pos = new GameObject("Pos" + i, typeof(MeshRenderer));
                pos.transform.SetParent(seat.transform, false);
                pos.transform.localPosition = new Vector3(i - 0.5f, 1, 0);
                return new PocklePos { posObj = pos, action = DataManager.ActionMode.Sit };
            }).ToArray();
            // A particle size of one on every axis.
            info.particleSize = Vector3.one;
            return root;
        }

        /// <summary>
        /// Registers materials, textures and prefabs under the paths the game loads by name. The
        /// paths come from the English name columns.
        /// </summary>
        static void RegisterResources(MessageManager messages)
        {
            // Clears the registry first, so what follows is the set registered by this build.
            Resources.Clear();
            // Skip(1) drops entry 0, the dummy row. A pockle named Abc is registered as
            // Prefab/Pockle/Abc/AbcMat.
            foreach (var name in messages.pockleData.nameEn.Skip(1))
                Resources.Register("Prefab/Pockle/" + name + "/" + name + "Mat", new Material((Shader)null) { name = name + "Mat" });
            // One wing prefab under assets, with a single renderer child.
            var wing = Asset(new GameObject("wing"));
            var wingPart = new GameObject("Wing", typeof(MeshRenderer));
            wingPart.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            wingPart.transform.SetParent(wing.transform, false);
            Resources.Register("Prefab/Pockle/wing", wing);
            // The butterfly has separate day and night textures.
            Resources.Register("Prefab/Pockle/Butterfly/ButterflyTex", Blank("ButterflyTex"));
            Resources.Register("Prefab/Pockle/Butterfly/ButterflyTexNight", Blank("ButterflyTexNight"));
            // Decoration names are lower-cased, so Abc gives Prefab/Decoration/abc and
            // Image/Decoration/abc. Each gets a new prefab and sprite.
            foreach (var name in messages.decorationData.nameEn.Skip(1).Select(n => n.ToLower()))
            {
                Resources.Register("Prefab/Decoration/" + name, Asset(Decoration(name)));
                Resources.Register("Image/Decoration/" + name, BlankSprite(name));
            }
        }

        /// <summary>
        /// A 4×4 texture.
        /// </summary>
        internal static Texture2D Blank(string name) => new Texture2D(4, 4) { name = name };
        /// <summary>
        /// The sprite covers the whole 4×4 texture, with its pivot at the bottom-left corner.
        /// </summary>
        internal static Sprite BlankSprite(string name) => Sprite.Create(Blank(name), new Rect(0, 0, 4, 4), Vector2.zero);
        internal static AudioClip Clip(string name) => AudioClip.Create(name, 1);

        /// <summary>The ten weather presets WeatherManager indexes (early morning ... deep night, snow, snow night).</summary>
        static WeatherData[] WeatherColours()
        {
            // Builds one preset from a sky colour and a sun colour. Every other colour is derived
            // from these two or fixed at white.
            WeatherData W(string name, string sky, string sun) {
                ColorUtility.TryParseHtmlString(sky, out var s);
                ColorUtility.TryParseHtmlString(sun, out var l);
                // The horizon is halfway from the sky colour to white, so a channel of 0.4 becomes
                // 0.7. The ocean is the sky times 0.8, which scales alpha too, so that channel
                // becomes 0.32 and alpha 0.8.
                return new WeatherData { name = name, ambientColor = s, sunColor = l, topSkyColor = s, horizonSkyColor = Color.Lerp(s, Color.white, 0.5f), bottomSkyColor = Color.white, oceanColor = s * 0.8f, buildingColor = Color.white, plantFresnelColor = l, cloudColor = Color.white };
            }
            // Array position is the preset's index: Noon is 2, Night 5, Snow 8 and SnowNight 9.
            // Inserting or reordering a preset changes which one an index selects.
            return new[] { W("EarlyMorning", "#A8B8D8", "#FFD0B0"), W("Morning", "#F7C59F", "#FFE0B0"), W("Noon", "#87CEEB", "#FFFFFF"),
                W("Evening", "#FFB070", "#FFC890"), W("Sunset", "#FF8C5A", "#FF9050"), W("Night", "#2B3A69", "#6070B0"),
                W("Midnight", "#1B2A49", "#5060A0"), W("DeepNight", "#101830", "#404880"), W("Snow", "#D0D8E0", "#E8EEF4"), W("SnowNight", "#505870", "#8090B0") };
        }
    }
}
