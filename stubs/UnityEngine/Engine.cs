// Stand-in for the Unity player loop: the running objects, fixed-step frames, the life-cycle calls
// found by reflection, deferred destruction and scene loading. The Player drives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        static string pendingScene;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Builds the scene of that name; set by the Player.</summary>
        public static Action<string> sceneBuilder;
        public static bool quitRequested;
        static bool building;
        public static int frameCount;

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.Error.WriteLine(e);
        }

        internal static MethodInfo FindMethod(Type type, string name, params Type[] args)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            return methods[(type, name)] = m;
        }

        static void Call(MonoBehaviour b, string name, params object[] args)
        {
            var m = FindMethod(b.GetType(), name, args.Length == 0 ? Type.EmptyTypes : Array.ConvertAll(args, a => a.GetType()));
            if (m != null) Invoke(b, m, args);
        }

        static IEnumerable<T> All<T>() where T : Component =>
            objects.ToList().SelectMany(o => o.components.OfType<T>().ToList());

        static void Invoke(MonoBehaviour b, MethodInfo m, object[] args = null)
        {
            try
            {
                var result = m.Invoke(b, args);
                if (result is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        /// <summary>Awake for every component below go that is active and not yet awake.</summary>
        internal static void AwakeTree(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            foreach (var child in go.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        /// <summary>Destroys every object (all of them, or those not kept across loads) and builds the scene.</summary>
        public static void LoadScene(string name, bool everything = false)
        {
            foreach (var o in objects.Where(o => everything || !o.transform.root.gameObject.keep).ToList()) Kill(o);
            coroutines.RemoveAll(c => !c.owner.Alive);
            building = true;
            try { sceneBuilder(name); }
            finally { building = false; }
            foreach (var o in objects.Where(o => o.transform.parent == null).ToList()) AwakeTree(o);
            // What Awake destroyed goes before any Start, and the scene starts before any input.
            DestroyPending();
            foreach (var b in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList()) StartIfDue(b);
        }

        static void StartIfDue(MonoBehaviour b)
        {
            if (b.started || !b.awoken || !Running(b)) return;
            b.started = true;
            Call(b, "Start");
        }

        static void DestroyPending()
        {
            foreach (var o in toDestroy.ToList())
            {
                if (o is GameObject go) Kill(go);
                else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
                else o.destroyed = true;
            }
            toDestroy.Clear();
        }

        internal static void RequestScene(string name) => pendingScene = name;

        public static IEnumerable<GameObject> Roots() => objects.Where(o => o.transform.parent == null);

        static void Kill(GameObject o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            objects.Remove(o);
            foreach (var child in o.transform.children.ToList()) Kill(child.gameObject);
            o.transform.SetParent(null, false);
        }

        static readonly Dictionary<Type, (MethodInfo update, MethodInfo late)> hooks = new Dictionary<Type, (MethodInfo, MethodInfo)>();

        static (MethodInfo update, MethodInfo late) Hooks(Type t)
        {
            if (!hooks.TryGetValue(t, out var h))
                hooks[t] = h = (FindMethod(t, "Update", Type.EmptyTypes), FindMethod(t, "LateUpdate", Type.EmptyTypes));
            return h;
        }

        static bool Running(MonoBehaviour b) => b.Alive && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>One frame: starts, updates, coroutines, animations, late updates, layout, destructions, scene load.</summary>
        public static void Frame()
        {
            var running = new List<MonoBehaviour>();
            var animated = new List<IAnimated>();
            var grids = new List<UI.GridLayoutGroup>();
            void Walk(GameObject o)
            {
                if (!o.active) return;
                foreach (var c in o.components)
                {
                    if (c is MonoBehaviour b && b.enabled) running.Add(b);
                    if (c is IAnimated a) animated.Add(a);
                    if (c is UI.GridLayoutGroup g && g.enabled) grids.Add(g);
                }
                foreach (var child in o.transform.children) Walk(child.gameObject);
            }
            foreach (var root in Roots().ToList()) Walk(root);
            foreach (var b in running) StartIfDue(b);
            foreach (var b in running)
                if (b.started && Hooks(b.GetType()).update is MethodInfo update && Running(b)) Invoke(b, update);
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (!c.owner.Alive || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.Ready()) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var a in animated) a.Advance(Time.deltaTime);
            foreach (var b in running)
                if (b.started && Hooks(b.GetType()).late is MethodInfo late && Running(b)) Invoke(b, late);
            foreach (var g in grids)
                if (g.enabled && g.gameObject.activeInHierarchy) g.Layout();
            DestroyPending();
            // Time advances by the same 0.02 seconds every frame, unlike Unity, where frames take
            // real time.
            frameCount++;
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        public static void Quit()
        {
            foreach (var b in All<MonoBehaviour>().Where(b => b.Alive)) Call(b, "OnApplicationQuit");
        }

        public static void Pause(bool pause)
        {
            foreach (var b in All<MonoBehaviour>().Where(b => b.Alive)) Call(b, "OnApplicationPause", pause);
        }
    }

    /// <summary>A component that moves on with game time each frame (animations, fades, sounds).</summary>
    internal interface IAnimated
    {
        void Advance(float dt);
    }
}
