// The inspector's part: every serialized field of the scene's scripts that the scene builder left
// empty gets a blank placeholder of its type (a UI object with its component, a material, a sprite,
// a clip, an empty array, an empty string), as a scene file would have filled it.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Placeholders
    {
        static readonly Assembly game = typeof(GameManager).Assembly;

        /// <summary>Fills every game script in the scene (and the ones its placeholders bring) until none is left empty.</summary>
        public static void FillScene()
        {
            var done = new System.Collections.Generic.HashSet<MonoBehaviour>();
            while (true)
            {
                var todo = EngineLoop.AllSceneObjects().SelectMany(g => g.GetComponents<MonoBehaviour>())
                    .Where(m => m.GetType().Assembly == game && !done.Contains(m)).ToArray();
                if (todo.Length == 0) break;
                foreach (var m in todo) { done.Add(m); Fill(m, m.transform); }
            }
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute));

        /// <summary>Fills the empty fields of one script with placeholders made under parent.</summary>
        public static void Fill(MonoBehaviour script, Transform parent)
        {
            for (var t = script.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    var value = f.GetValue(script);
                    if (f.FieldType.IsArray)
                    {
                        if (value == null) f.SetValue(script, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                        continue;
                    }
                    if (typeof(IList).IsAssignableFrom(f.FieldType) && f.FieldType.IsGenericType)
                    {
                        if (value == null) f.SetValue(script, Activator.CreateInstance(f.FieldType));
                        continue;
                    }
                    if (f.FieldType == typeof(string))
                    {
                        if (value == null) f.SetValue(script, "");          // the engine never serializes a null string
                        continue;
                    }
                    if (f.FieldType == typeof(AnimationCurve))
                    {
                        if (value == null) f.SetValue(script, AnimationCurve.Linear(0, 0, 1, 1));
                        continue;
                    }
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) || (Object)value != null) continue;
                    if (ReadOnly(f)) continue;
                    var made = Make(f.FieldType, f.Name, parent);
                    if (made != null) f.SetValue(script, made);
                }
        }

        // Fields the scripts fill themselves at run time ([ReadOnly] in the inspector) stay empty.
        static bool ReadOnly(FieldInfo f) => f.GetCustomAttributes().Any(a => a.GetType().Name == "ReadOnlyAttribute");

        static Object Make(Type type, string name, Transform parent)
        {
            if (type == typeof(GameObject)) return SceneBuilder.UI(name, parent, typeof(Image));
            if (type == typeof(Transform) || type == typeof(RectTransform)) return SceneBuilder.UI(name, parent).transform;
            if (type == typeof(Material)) return new Material((Shader)null) { name = name };
            if (type == typeof(Sprite)) return SceneBuilder.BlankSprite(name);
            if (type == typeof(Texture) || type == typeof(Texture2D)) return SceneBuilder.Blank(name);
            if (type == typeof(AudioClip)) return SceneBuilder.Clip(name);
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                bool ui = type.Namespace == "UnityEngine.UI" || type.Namespace == "TMPro";
                var go = ui ? SceneBuilder.UI(name, parent, type) : new GameObject(name, type);
                if (!ui) go.transform.SetParent(parent, false);
                return go.GetComponent(type);
            }
            return null;
        }
    }
}
