// Stand-in for the Unity engine's objects, hierarchy, components, lifecycle and loop: not Unity.
// Plain C# that keeps what the plug-in calls, so its code runs outside the game (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public class Object
    {
        string objectName = "";
        internal bool destroyed;
        public virtual string name { get => objectName; set => objectName = value; }
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (!a || !b) ? (!a && !b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Returns the bare name, while Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);

        // Copies a hierarchy with its components' serialized fields; references into the copied
        // hierarchy point at the copy, as Unity does. The copy is a scene object unless asPrefab.
        internal static Object Clone(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null, bool asPrefab = false)
        {
            if (original is Material m) return new Material(m);
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = (Object)memberwiseClone.Invoke(original, null);
                copy.destroyed = false;
                return copy;
            }
            var map = new Dictionary<object, object>(new ReferenceComparer());
            GameObject.building = true;
            GameObject root = CopyTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
            GameObject.building = false;
            root.name = asPrefab ? source.name : source.name + "(Clone)";
            root.isPrefab = asPrefab;
            if (position.HasValue) root.transform.localPosition = position.Value;
            if (rotation.HasValue) root.transform.localRotation = rotation.Value;
            if (parent) root.transform.SetParent(parent, false);
            GameObject.Refresh(root);
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nc).enabledSelf = b.enabledSelf;
                copy.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
                    if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(to, MapValue(f.GetValue(from), map));
                }
        }

        static object MapValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string) return v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (v is Object) return map.TryGetValue(v, out object mapped) ? mapped : v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(MapValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object x in list) nl.Add(MapValue(x, map));
                return nl;
            }
            if (!t.IsValueType && !t.IsSerializable) return v;
            object copy = t.IsValueType ? v : memberwiseClone.Invoke(v, null);
            if (!t.IsValueType) map[v] = copy;
            CopyFields(v, copy, t, map);
            return copy;
        }

        /// <summary>
        /// Takes effect at once, sending OnDisable and OnDestroy before returning, whereas Unity
        /// delays Destroy until the end of the current frame and only DestroyImmediate acts at
        /// once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }
        public static void DestroyImmediate(Object obj) => Destroy(obj);

        class ReferenceComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Sends no Awake or OnEnable to the new object, unlike Unity's CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        /// <summary>
        /// A writable field in this stub, so assigning it directly skips the OnEnable and OnDisable
        /// messages that SetActive sends; Unity's activeSelf is read-only.
        /// </summary>
        public bool activeSelf = true;
        public int layer;
        public Transform transform { get; }

        internal static bool building;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            all.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent ? transform.parent.gameObject.activeInHierarchy : !isPrefab);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            Refresh(this, false);
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && c);
        public T[] GetComponents<T>() => components.Where(c => c is T && c).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(includeInactive, found);
            return found.ToArray();
        }
        void Collect<T>(bool includeInactive, List<T> found)
        {
            if (!includeInactive && !activeSelf) return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children) child.gameObject.Collect(includeInactive, found);
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject go in child.gameObject.Tree()) yield return go;
        }

        // Sends Awake, OnEnable and OnDisable to the behaviours whose active state changed, as
        // Unity does when objects are added, activated, reparented or instantiated.
        internal static void Refresh(GameObject root, bool children = true)
        {
            if (building) return;
            foreach (GameObject go in children ? root.Tree() : new[] { root })
            {
                bool active = go.activeInHierarchy;
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!mb) continue;
                    if (active && !mb.awoken) { mb.awoken = true; Engine.Send(mb, "Awake"); }
                    mb.Refresh();
                }
            }
        }

        internal void DestroyTree()
        {
            foreach (GameObject go in Tree().Reverse())
            {
                foreach (Component c in go.components.ToList()) c.DestroyComponent();
                go.destroyed = true;
                all.Remove(go);
            }
            transform.SetParent(null, false);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal void DestroyComponent()
        {
            if (this is MonoBehaviour mb)
            {
                bool wasOn = mb.isOn;
                mb.isOn = false;
                if (wasOn) Engine.Send(mb, "OnDisable");
                if (mb.awoken) Engine.Send(mb, "OnDestroy");
            }
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;
        public bool enabled
        {
            get => enabledSelf;
            set { enabledSelf = value; (this as MonoBehaviour)?.Refresh(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, isOn, started;
        internal void Refresh()
        {
            bool on = awoken && enabledSelf && !destroyed && gameObject.activeInHierarchy;
            if (on == isOn) return;
            isOn = on;
            Engine.Send(this, on ? "OnEnable" : "OnDisable");
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (gameObject != null && !gameObject.destroyed) GameObject.Refresh(gameObject);
        }
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches only direct children by exact name, while Unity's Find also accepts
        /// slash-separated paths into deeper levels.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

        public Vector3 position
        {
            get => parentTransform ? parentTransform.TransformPoint(localPosition) : localPosition;
            set => localPosition = parentTransform ? parentTransform.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => parentTransform ? parentTransform.rotation * localRotation : localRotation;
            set => localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value;
        }
        public Vector3 forward => rotation * Vector3.forward;
        /// <summary>
        /// Applies only this transform's own localScale and not its parents' scales, so under a
        /// scaled parent the result differs from Unity's.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(localScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / localScale.x, l.y / localScale.y, l.z / localScale.z);
        }
    }

    public static class Time
    {
        internal static bool inFixedStep;
        internal static float frameDeltaTime = 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedTime { get; internal set; }
        /// <summary>
        /// Defaults to 1/60 s, where Unity's default fixed timestep is 0.02 s.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;
    }

    /// <summary>
    /// The stand-in's player loop. Step runs one frame: Start for new behaviours, one fixed step
    /// (FixedUpdate) of Time.fixedDeltaTime, then Update, as the game's host would.
    /// </summary>
    public static class Engine
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Calls the most derived method of that name, whatever its access, as Unity's messages do.
        internal static void Send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            try { method?.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static List<MonoBehaviour> Running() => GameObject.all.Where(go => go.activeInHierarchy)
            .SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(mb => mb.isOn).ToList();

        /// <summary>
        /// Runs exactly one fixed step per frame, whereas Unity runs as many fixed steps as the
        /// elapsed time calls for, possibly none.
        /// </summary>
        public static void Step()
        {
            foreach (MonoBehaviour mb in Running())
                if (mb.isOn && !mb.started) { mb.started = true; Send(mb, "Start"); }
            Time.inFixedStep = true;
            Time.fixedTime += Time.fixedDeltaTime;
            foreach (MonoBehaviour mb in Running()) if (mb.isOn && mb.started) Send(mb, "FixedUpdate");
            Time.inFixedStep = false;
            Time.time += Time.frameDeltaTime;
            Time.frameCount++;
            foreach (MonoBehaviour mb in Running()) if (mb.isOn && mb.started) Send(mb, "Update");
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += Time.frameDeltaTime) Step();
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to the process console streams, with Error: and Exception: prefixes on the error
        /// forms, rather than to Unity's log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }
}
