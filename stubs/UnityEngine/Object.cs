// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour with coroutines, as the game's scripts and the Player use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() => id;

        internal virtual bool Alive => !destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || !a.Alive, bNull = ReferenceEquals(b, null) || !b.Alive;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;
        public override int GetHashCode() => id;
        public override string ToString() => name;

        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays) =>
            Copier.Copy(original, parent, worldPositionStays);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null)) Engine.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // The whole root is kept even when the target is a child, unlike Unity, which only
            // honours root objects.
            if (go != null) go.transform.root.gameObject.keep = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform to
            // objects outside the UI.
            transform = new RectTransform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Activating runs Awake for the tree but sends no OnEnable, and deactivating sends no
        /// OnDisable as Unity would.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.AwakeTree(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            if (activeInHierarchy) Engine.AwakeTree(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            !includeInactive && !activeInHierarchy ? new T[0]
                : GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// An undefined tag gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Alive => !destroyed && gameObject != null && gameObject.Alive;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        public Vector3 localPosition;

        public Transform parent { get => parentT; set => SetParent(value); }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            // Only positions add up; parents' rotation and scale are not applied as they are in
            // Unity.
            get => parentT == null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT == null ? value : value - parentT.position;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void Translate(Vector3 translation) => localPosition += translation;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(.5f, .5f), anchorMax = new Vector2(.5f, .5f);

        public Vector2 anchoredPosition
        {
            // This is simply localPosition, whereas in Unity it is measured from the anchors and
            // pivot.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set { m_Enabled = value; OnEnabledChanged(); } }
        internal virtual void OnEnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                c.done = true;
                return c;
            }
            c.Step();
            if (!c.done) Engine.coroutines.Add(c);
            return c;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal double resumeAt;
        internal bool done;

        internal bool Ready()
        {
            switch (waitingOn)
            {
                case WaitForSeconds w: return Time.now >= resumeAt - 1e-6;
                // Game time is used here, so this waits exactly like WaitForSeconds, unlike
                // Unity's unscaled real time.
                case WaitForSecondsRealtime w: return Time.now >= resumeAt - 1e-6;
                case WaitWhile w: return !w.predicate();
                case Coroutine c: return c.done;
                // Anything else, WaitForFixedUpdate included, resumes on the next frame, whereas
                // in Unity WaitForFixedUpdate resumes after the next fixed update.
                default: return true;
            }
        }

        /// <summary>Runs the routine up to its next yield; a yielded IEnumerator runs nested.</summary>
        internal void Step()
        {
            try
            {
                while (stack.Count > 0)
                {
                    var top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    waitingOn = top.Current;
                    if (waitingOn is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    if (waitingOn is WaitForSeconds s) resumeAt = Time.now + s.seconds;
                    if (waitingOn is WaitForSecondsRealtime r) resumeAt = Time.now + r.seconds;
                    if (waitingOn is WaitWhile ww && !ww.predicate()) continue;
                    return;
                }
            }
            catch (Exception e)
            {
                Engine.LogException(e);
            }
            done = true;
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
    }

    public class WaitForFixedUpdate : YieldInstruction { }

    public class WaitWhile : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
    }

    /// <summary>Instantiate's deep copy: serialized fields copied, references inside the tree aimed at the copy.</summary>
    static class Copier
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && !f.Name.Contains("<"))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        internal static GameObject Copy(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            // The clone is always made active here, while Unity's Instantiate keeps the original's
            // active state.
            copy.active = true;
            var world = original.transform.position;
            copy.transform.SetParent(parent, false);
            if (worldPositionStays) copy.transform.position = world;
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform))
                    foreach (var f in SerializedFields(src.GetType()))
                        f.SetValue(pair.Value, Value(f.GetValue(src), f.FieldType, map));
            if (copy.activeInHierarchy) Engine.AwakeTree(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, active = src.active };
            map[src] = go;
            var t = (RectTransform)go.transform;
            var st = (RectTransform)src.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.sizeDelta = st.sizeDelta;
            t.anchorMin = st.anchorMin;
            t.anchorMax = st.anchorMax;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        static object Value(object v, Type type, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (v is Events.UnityEventBase ev) return ev.CopyFor(map);
            if (type.IsArray)
            {
                if (v == null) return Array.CreateInstance(type.GetElementType(), 0);
                var src = (Array)v;
                var arr = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(Value(src.GetValue(i), type.GetElementType(), map), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                if (v != null)
                    foreach (var item in (IList)v) list.Add(Value(item, type.GetGenericArguments()[0], map));
                return list;
            }
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(type))
            {
                var n = Activator.CreateInstance(type, true);
                if (v != null)
                    foreach (var f in SerializedFields(type)) f.SetValue(n, Value(f.GetValue(v), f.FieldType, map));
                return n;
            }
            return v;
        }
    }
}
