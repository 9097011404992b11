// A running game: the scene built, the player loop stepped frame by frame, and the player's typed
// lines turned into the engine's input (see Execute).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Holds one game run. Start resets process-wide state and builds the scene, and Frame advances
    /// the engine by one frame. Every input helper queues mouse, pointer or gesture events and then
    /// steps frames so that the game's update code sees them.
    /// </summary>
    public class Session
    {
        /// <summary>Seconds per frame (1 / the game's target frame rate).</summary>
        public float FrameTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
        /// <summary>Paced in real time (the console) or as fast as possible (the tests).</summary>
        public bool RealTime;
        /// <summary>
        /// Close sets this once and nothing clears it; Frames stops early as soon as it is true.
        /// </summary>
        public bool Quit { get; private set; }

        /// <summary>Starts the game as a new process would: a clean engine, the prefs file read, the scene built.</summary>
        public static Session Start(bool realTime = false)
        {
            // The engine is reset first. Then every static non-public field declared in the game's
            // assembly is set to its type's default. Constants, readonly fields, strings and
            // compiler-generated names containing "<" are skipped.
            EngineLoop.Reset();
            // the game's private state starts empty in a new process (DataManager.created, the store's controller); its string constants stay
            foreach (var type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral && !f.IsInitOnly && f.FieldType != typeof(string) && !f.Name.Contains("<")))
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            // The two gesture events are cleared by name, whether public or not; the
            // null-conditional call skips a name that does not exist.
            foreach (var e in new[] { "onDraggingE", "onPinchE" })
                typeof(IT_Gesture).GetField(e, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)?.SetValue(null, null);
            // Tap fills this list, so it starts empty here to keep targets from a previous run out
            // of the new one.
            EventSystem.pointerTargets.Clear();
            GoogleMobileAds.Api.MobileAds.Reset();
            // Resets any time scale left behind by an earlier run.
            Time.timeScale = 1;
            Screen.SetResolution(750, 1334, true);           // the device's own size at launch
            // With -1, FrameTime falls back to 30 fps, about 33.3 ms, until the game sets a
            // positive rate.
            Application.targetFrameRate = -1;
            // Prefs are loaded before the scene is built, so the scene's startup code sees the
            // saved values.
            PlayerPrefs.Load();
            SceneBuilder.Build();
            return new Session { RealTime = realTime };
        }

        public void Frame()
        {
            // Real-time pacing measures how long the step itself took.
            var started = DateTime.UtcNow;
            EngineLoop.Step(FrameTime);
            // If the engine asks to quit during a step, the session closes, and pending Frames
            // loops stop.
            if (EngineLoop.quitRequested && !Quit) Close();
            if (RealTime)
            {
                // This sleeps only for what is left of the frame. At 30 fps, a step that takes 10
                // ms sleeps about 23 ms, and an overlong step does not sleep.
                var rest = TimeSpan.FromSeconds(FrameTime) - (DateTime.UtcNow - started);
                if (rest > TimeSpan.Zero) Thread.Sleep(rest);
            }
        }

        public void Frames(int n) { for (int i = 0; i < n && !Quit; i++) Frame(); }
        /// <summary>
        /// Seconds are rounded to whole frames, with a minimum of one. At 30 fps, 1 s gives 30
        /// frames, and 0.01 s rounds to 0 and becomes 1.
        /// </summary>
        public void Wait(float seconds) => Frames(Math.Max(1, (int)Math.Round(seconds / FrameTime)));

        public void Close()
        {
            // Calling this twice does nothing, so the engine's Quit runs only once.
            if (Quit) return;
            Quit = true;
            EngineLoop.Quit();
        }

        // ---- the scene's objects, by name ----
        public static GameObject Find(string name)
        {
            // Active objects are preferred over inactive ones with the same name. A name that
            // matches no object directly can still match a full hierarchy path such as
            // "Canvas/Panel/Button" or any tail of one.
            var all = EngineLoop.AllSceneObjects().ToArray();
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy)
                ?? all.FirstOrDefault(g => g.name == name)
                ?? all.FirstOrDefault(g => Path(g) == name || Path(g).EndsWith("/" + name));
        }
        /// <summary>
        /// Builds the path by recursing up to the root, joining names with "/".
        /// </summary>
        static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;

        public static Component Component(string typeName)
        {
            // The type is found by its simple name in the game's assembly or the engine's. The
            // first type deriving from Component wins, and the first instance in scene order is
            // returned.
            var type = typeof(GameManager).Assembly.GetTypes().Concat(typeof(Camera).Assembly.GetTypes()).FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
            if (type == null) throw new ArgumentException("no component type " + typeName);
            return EngineLoop.AllSceneObjects().SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => type.IsInstanceOfType(c))
                ?? throw new ArgumentException("no " + typeName + " in the scene");
        }

        /// <summary>Runs one typed line; returns what it prints (or null).</summary>
        public string Execute(string line)
        {
            // The split keeps at most four parts, so for "call" the fourth part keeps any spaces
            // inside the argument.
            var parts = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with "#" are treated as comments.
            if (parts.Length == 0 || parts[0].StartsWith("#")) return null;
            switch (parts[0])
            {
                case "call": return Call(parts[1], parts[2], parts.Length > 3 ? line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries)[3] : null);
                // Object names may contain spaces because the parts after the command are joined
                // again with single spaces. The error message shows only the first word.
                case "click": Click(Find(string.Join(" ", parts.Skip(1))) ?? throw new ArgumentException("no object " + parts[1])); Frame(); return null;
                case "tap": Tap(Find(string.Join(" ", parts.Skip(1))) ?? throw new ArgumentException("no object " + parts[1])); return null;
                case "drag": Drag(Float(parts[1]), Float(parts[2]), parts.Length > 3 ? Find(parts[3]) : null); return null;
                case "slide": (Find(parts[1]) ?? throw new ArgumentException("no object " + parts[1])).GetComponent<Slider>().value = Float(parts[2]); Frame(); return null;
                case "pinch": IT_Gesture.SendPinch(new PinchInfo { magnitude = Float(parts[1]) }); Frame(); return null;
                // Only "escape" is handled; any other key name is ignored and returns nothing.
                case "key": if (parts[1] == "escape") { Input.QueueKey(KeyCode.Escape); Frame(); } return null;
                case "wait": Wait(Float(parts[1])); return null;
                // Pausing does not step a frame, but resuming steps one so the change takes
                // effect.
                case "pause": EngineLoop.Pause(true); return null;
                case "resume": EngineLoop.Pause(false); Frame(); return null;
                case "print": return Print(parts[1]);
                case "quit": Close(); return null;
                default: throw new ArgumentException("unknown command " + parts[0]);
            }
        }

        static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// The target is the first component of the named type. The method chosen is the first one,
        /// public or private, whose name matches and that takes no parameters, or one parameter
        /// when an argument is given.
        /// </summary>
        string Call(string typeName, string methodName, string arg)
        {
            var target = Component(typeName);
            var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1)).ToArray();
            if (methods.Length == 0) throw new ArgumentException("no " + typeName + "." + methodName + (arg == null ? "()" : "(arg)"));
            var method = methods[0];
            var args = arg == null ? null : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
            var result = method.Invoke(target, args);
            // A coroutine result is started on its MonoBehaviour instead of being printed, and the
            // frame that follows runs its first step.
            if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            Frame();
            return result == null || result is System.Collections.IEnumerator ? null : Show(result);
        }

        /// <summary>
        /// Strings pass through unchanged, and bools and enums are parsed by name. Numbers are
        /// parsed as doubles and then converted, so "2.5" for an int becomes 2 under
        /// System.Convert's banker's rounding. Any other type is resolved as a scene object, or as
        /// a component on that object.
        /// </summary>
        static object Convert(string arg, Type type)
        {
            if (type == typeof(string)) return arg;
            if (type == typeof(bool)) return bool.Parse(arg);
            if (type.IsEnum) return Enum.Parse(type, arg);
            if (type.IsPrimitive) return System.Convert.ChangeType(double.Parse(arg, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            var go = Find(arg) ?? throw new ArgumentException("no object " + arg);
            if (type == typeof(GameObject)) return go;
            return go.GetComponent(type) ?? throw new ArgumentException(arg + " has no " + type.Name);
        }

        /// <summary>A click on a UI button: what its onClick would do (a toggle flips).</summary>
        public static void Click(GameObject go)
        {
            // Only the click handler runs, at position zero, and no frame is stepped here; the
            // "click" command steps one afterwards.
            var data = new PointerEventData(EventSystem.current) { position = Vector2.zero };
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>A touch on the object's screen point: pointer events to a UI object's handlers,
        /// or mouse down and up through the camera and physics for a world object.</summary>
        public void Tap(GameObject go)
        {
            // UI branch: the pointer targets are narrowed to this object, and the press is placed
            // at the screen centre. Enter and down are sent, a frame passes, then up and click are
            // sent and another frame passes. This way handlers that check held state see the
            // button pressed for one frame.
            if (go.transform is RectTransform)
            {
                EventSystem.pointerTargets.Clear();
                EventSystem.pointerTargets.Add(go);
                var data = new PointerEventData(EventSystem.current) { position = new Vector2(Screen.width / 2f, Screen.height / 2f) };
                Input.QueueMouseDown(data.position);
                Input.QueueMouseUp(data.position);
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerEnterHandler);
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
                Frame();
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
                Frame();
                EventSystem.pointerTargets.Clear();
                return;
            }
            var col = go.GetComponent<Collider>();
            // The tap aims at the collider's bounds centre when there is a collider, otherwise at
            // the object's position.
            var world = col != null ? col.bounds.center : go.transform.position;
            var cam = Camera.main;
            var point = cam.WorldToScreenPoint(world);
            // A z of zero or less means the point is behind the camera. Either that or a point
            // outside the screen rectangle turns the view.
            if (point.z <= 0 || point.x < 0 || point.y < 0 || point.x > Screen.width || point.y > Screen.height)
            {
                // off the screen: the player first turns to look at it
                (cam.transform.parent ?? cam.transform).LookAt(world);
                point = cam.WorldToScreenPoint(world);
            }
            Input.QueueMouseDown(point);
            Input.QueueMouseUp(point);
            // Two frames let the queued down and up be read on separate frames.
            Frames(2);
        }

        /// <summary>A finger drawn across the screen by (dx, dy) pixels and held a moment: the mouse held and
        /// moved, the gesture's drag, and pointer down and up to the object it starts on, if one is named.</summary>
        public void Drag(float dx, float dy, GameObject on = null)
        {
            // The drag starts at the screen centre. On a 750×1334 screen, "drag 100 0" goes from
            // (375, 667) to (475, 667).
            var from = new Vector3(Screen.width / 2f, Screen.height / 2f);
            var to = from + new Vector3(dx, dy);
            var data = new PointerEventData(EventSystem.current) { position = from };
            Input.QueueMouseDown(from);
            Frame();
            if (on != null) ExecuteEvents.ExecuteHierarchy(on, data, ExecuteEvents.pointerDownHandler);
            Input.QueueMouseMove(to);
            // The gesture receives the whole delta at once, then five frames pass while the mouse
            // is held at the end point.
            IT_Gesture.SendDragging(new DragInfo { delta = new Vector2(dx, dy) });
            Frames(5);
            Input.QueueMouseUp(to);
            Frame();
            if (on != null) ExecuteEvents.ExecuteHierarchy(on, data, ExecuteEvents.pointerUpHandler);
        }

        /// <summary>A component's member, or a path of members: print GameManager.heart, GameManager.canvasUI.activeSelf.</summary>
        public static string Print(string path)
        {
            // The first name is a component type. Each later name is looked up as a field first,
            // then as a property, static or instance.
            var names = path.Split('.');
            object value = Component(names[0]);
            foreach (var name in names.Skip(1))
            {
                // A null partway along the path prints "null" instead of failing on the next name.
                if (value == null) return "null";
                var type = value.GetType();
                var f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                var p = f == null ? type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static) : null;
                if (f == null && p == null) throw new ArgumentException(type.Name + " has no " + name);
                value = f != null ? f.GetValue(value) : p.GetValue(value);
            }
            return Show(value);
        }

        static string Show(object value)
        {
            switch (value)
            {
                case null: return "null";
                // Destroyed engine objects compare equal to null, so they print as "null" too.
                case Object o when o == null: return "null";
                case float f: return f.ToString(CultureInfo.InvariantCulture);
                // Strings and dictionaries are matched before the general IEnumerable case, since
                // both are enumerable and would otherwise print as lists.
                case string s: return s;
                case System.Collections.IDictionary d: return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ": " + Show(d[k]))) + "}";
                case System.Collections.IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]";
                default: return value.ToString();
            }
        }
    }
}
