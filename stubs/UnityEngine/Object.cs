// Stand-in for the engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject): the null rule for destroyed objects, Instantiate as a deep copy
// of an object tree, deferred Destroy, FindObjectOfType and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine objects are plain C# instances, and a destroyed flag makes them compare equal to
    /// null. Instantiate copies a game object tree through the reflection-based Cloner, which
    /// records each original against its copy in a shared map. FixReferences then uses that map to
    /// point references inside the clone at the copies, and the clone is registered with
    /// EngineLoop. Destruction, activation, enabling, added components, coroutines and Invoke are
    /// all passed on to EngineLoop.
    /// </summary>
    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] readonly int instanceId = ++nextId;
        string objectName = "";
        public HideFlags hideFlags;

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)CloneObject(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)CloneObject(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = (T)CloneObject(original, parent, false, true, position, rotation);
            return copy;
        }
        public static Object Instantiate(Object original) => CloneObject(original, null, false);

        static Object CloneObject(Object original, Transform parent, bool worldStays, bool placed = false, Vector3 pos = default, Quaternion rot = default)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                var map0 = new Dictionary<object, object>();
                var copy0 = (Object)Cloner.ShallowCopy(original, map0);
                copy0.name = original.name + "(Clone)";
                return copy0;
            }
            var map = new Dictionary<object, object>();
            var cloneGo = Cloner.CloneTree(go, map);
            cloneGo.name = go.name + "(Clone)";
            var t = cloneGo.transform;
            if (placed)
            {
                t.SetParent(parent, false);
                t.position = pos;
                t.rotation = rot;
            }
            else if (parent != null)
            {
                if (worldStays) { var p = go.transform.position; var r = go.transform.rotation; t.SetParent(parent, false); t.position = p; t.rotation = r; }
                else t.SetParent(parent, false);
            }
            Cloner.FixReferences(map);
            EngineLoop.Register(cloneGo);
            return original is GameObject ? cloneGo : (Object)map[original];
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // This stub marks the hierarchy's root as persistent even when a child or one of its
            // components is passed in. Unity keeps only root game objects, or components on them,
            // and warns for any other object.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                // A query for Object itself also matches GameObject here, so this branch returns
                // game objects and no components. Unity would also return the components.
                if (type.IsAssignableFrom(typeof(GameObject))) { result.Add(go); continue; }
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) result.Add(c);
            }
            return result.ToArray();
        }
    }

    /// <summary>Field-by-field deep copy used by Instantiate.</summary>
    static class Cloner
    {
        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer; go.activeSelfField = src.activeSelf;
            foreach (var c in src.components)
            {
                Component copy;
                if (c is Transform)
                {
                    if (c.GetType() != go.transform.GetType()) go.ReplaceTransform((Transform)Activator.CreateInstance(c.GetType(), true));
                    copy = go.transform;
                    var st = (Transform)c;
                    go.transform.localPositionField = st.localPositionField;
                    go.transform.localRotationField = st.localRotationField;
                    go.transform.localScaleField = st.localScaleField;
                    if (c is RectTransform srt) ((RectTransform)copy).CopyFrom(srt);
                }
                else
                {
                    copy = (Component)CreateInstance(c.GetType());
                    go.AttachComponent(copy);
                    CopyFields(c, copy, map);
                }
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children.ToArray())
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentField = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        internal static object CreateInstance(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static object ShallowCopy(object src, Dictionary<object, object> map)
        {
            var copy = CreateInstance(src.GetType());
            CopyFields(src, copy, map);
            return copy;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool IsEngineType(Type t) => t.Assembly == typeof(Cloner).Assembly;

        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsLiteral || f.IsInitOnly && !IsEngineType(f.DeclaringType)) return false;
            if (f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component)) return false;
            if (IsEngineType(f.DeclaringType)) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
                if (Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is Object || v is string || v is Delegate) return v;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var e in list) copy.Add(CopyValue(e, map));
                return copy;
            }
            if (t.IsValueType) return v;
            if (t.IsSerializable || IsEngineType(t))
            {
                if (map.TryGetValue(v, out var done)) return done;
                var copy = CreateInstance(t);
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }

        /// <summary>Points references inside the copied tree at the copies.</summary>
        internal static void FixReferences(Dictionary<object, object> map)
        {
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var copy in map.Values.ToArray())
                if (!(copy is GameObject) && !(copy is Transform)) Fix(copy, map, seen);
        }

        static void Fix(object obj, Dictionary<object, object> map, HashSet<object> seen)
        {
            if (!seen.Add(obj)) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (f.IsInitOnly || f.IsLiteral || f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component)) continue;
                var v = f.GetValue(obj);
                if (v == null) continue;
                if (v is Object o) { if (map.TryGetValue(o, out var c)) f.SetValue(obj, c); }
                else if (v is Array a)
                {
                    if (!a.GetType().GetElementType().IsValueType || a.GetType().GetElementType().IsSerializable)
                        for (int i = 0; i < a.Length; i++)
                        {
                            var e = a.GetValue(i);
                            if (e is Object eo) { if (map.TryGetValue(eo, out var c)) a.SetValue(c, i); }
                            else if (e != null && map.ContainsValue(e)) Fix(e, map, seen);
                        }
                }
                else if (v is IList list && v.GetType().IsGenericType)
                {
                    for (int i = 0; i < list.Count; i++)
                        if (list[i] is Object lo && map.TryGetValue(lo, out var c)) list[i] = c;
                }
                else if (!v.GetType().IsValueType && map.ContainsValue(v)) Fix(v, map, seen);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        Transform transformField;
        /// <summary>
        /// Any string is accepted as a tag in this stub. Unity throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        internal GameObject(string name, bool bare)
        {
            this.name = name;
            transformField = new Transform();
            AttachComponent(transformField);
        }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { EngineLoop.Register(this); }
        public GameObject(string name, params Type[] types) : this(name, true)
        {
            foreach (var t in types)
            {
                if (typeof(Transform).IsAssignableFrom(t)) ReplaceTransform((Transform)Cloner.CreateInstance(t));
                else AttachComponent((Component)Cloner.CreateInstance(t));
            }
            EngineLoop.Register(this);
        }

        internal void ReplaceTransform(Transform t)
        {
            components.Remove(transformField);
            transformField = t;
            t.gameObject = this;
            components.Insert(0, t);
        }

        internal void AttachComponent(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public Transform transform => transformField;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transformField.parentField == null || transformField.parentField.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }
        /// <summary>
        /// This stub always gives the active scene, even for objects marked by DontDestroyOnLoad.
        /// Unity gives the scene the object actually belongs to.
        /// </summary>
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            EngineLoop.ActiveChanged(this, before);
        }

        /// <summary>
        /// A plain string comparison, so a tag that is not defined is simply false in this stub.
        /// Unity reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Cloner.CreateInstance(type);
            AttachComponent(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != methodName) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) { m.Invoke(c, null); found = true; break; }
                    if (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) { m.Invoke(c, new[] { value }); found = true; break; }
                }
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (var go in EngineLoop.SceneObjects())
                if (go.activeInHierarchy && (go.name == name || PathMatches(go, name))) return go;
            return null;
        }
        static bool PathMatches(GameObject go, string path)
        {
            var parts = path.Trim('/').Split('/');
            var t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return !path.StartsWith("/") || t == null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineLoop.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;
        public GameObject gameObject { get => gameObjectField; internal set => gameObjectField = value; }
        public Transform transform => gameObjectField?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObjectField != null ? gameObjectField.name : base.name; set { if (gameObjectField != null) gameObjectField.name = value; else base.name = value; } }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                EngineLoop.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => enabledField && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First(x => x.Name == methodName);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(this, routine);
        public void StopCoroutine(string methodName) => EngineLoop.StopCoroutine(this, methodName);
        public void StopAllCoroutines() => EngineLoop.StopAllCoroutines(this);

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);
        public bool IsInvoking() => EngineLoop.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => EngineLoop.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Cloner.CreateInstance(type);
            // This stub names the new instance after its type. Unity leaves the name of an object
            // made by CreateInstance empty.
            so.name = type.Name;
            return so;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }
}
