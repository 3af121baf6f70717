// Stand-in for the Unity engine's value types, services and assets: time, random numbers, maths,
// vectors, colours, logging, application, prefs, JSON, file loading, attributes, sprites, sounds,
// animations, 2D ray casts, camera, input and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Each frame is a fixed 0.02 s step here, unlike Unity, where deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        internal static double now => Engine.frameCount * 0.02;
        /// <summary>
        /// This is the frame count times 0.02, so it moves on only as frames run and not with real
        /// elapsed time as it does in Unity.
        /// </summary>
        public static float time => (float)now;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)(rng.Next() / (double)(int.MaxValue - 1)) * (max - min);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error here instead of the Unity console.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>Set by the Player before anything reads it; setting it loads the prefs kept there.</summary>
        public static string persistentDataPath
        {
            get => dataPath;
            // The Player sets this path, and setting it reloads PlayerPrefs from it; in Unity the
            // property is read-only.
            set { dataPath = value; PlayerPrefs.Load(); }
        }

        public static void Quit() => Engine.quitRequested = true;
        public static void OpenURL(string url) => Console.Out.WriteLine("open URL: " + url);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Only integers are kept in this stub.
        /// </summary>
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var cut = line.LastIndexOf('=');
                if (cut > 0) values[line.Substring(0, cut)] = int.Parse(line.Substring(cut + 1));
            }
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            // The whole file is rewritten on every SetInt, so nothing waits for a save as it does
            // in Unity.
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft.Json does the work here, so public properties are written too, not only the
        /// fields Unity's JsonUtility serializes.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>Reads a file:// URL at once.</summary>
    public class WWW
    {
        /// <summary>
        /// Reading is synchronous and only understands file URLs, so the request is finished once
        /// the constructor returns.
        /// </summary>
        public bool isDone => true;
        public string error { get; }
        public string text { get; }

        public WWW(string url)
        {
            try
            {
                text = File.ReadAllText("/" + url.Substring("file:".Length).TrimStart('/'));
            }
            catch (Exception e)
            {
                error = e.Message;
                text = "";
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    /// <summary>A blank placeholder image with a name.</summary>
    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) => this.name = name;
    }

    /// <summary>A blank placeholder sound with a name and a length.</summary>
    public class AudioClip : Object
    {
        public float length;
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        double playingUntil;
        public bool isPlaying => Time.now < playingUntil;
        /// <summary>
        /// No sound is made and the volume is ignored; only the time the clip would end is kept, so
        /// isPlaying stays true for that long.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => playingUntil = Math.Max(playingUntil, Time.now + clip.length);
        public void Stop() => playingUntil = 0;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>A blank but timed clip: its length, its events and the objects it turns on.</summary>
    public class AnimationClip : Object
    {
        public float length;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        // What the clip switches on or off as it starts, and on as it ends.
        public List<GameObject> shows = new List<GameObject>(), hides = new List<GameObject>(), showsAtEnd = new List<GameObject>();
    }

    /// <summary>Plays one clip at a time; an event calls its method on the components of this object.</summary>
    public class Animation : Behaviour, IAnimated
    {
        public AnimationClip clip;
        public List<AnimationClip> clips = new List<AnimationClip>();
        internal AnimationClip playing;
        float t;

        public bool isPlaying => playing != null && gameObject.activeInHierarchy;

        public bool Play() => Play(clip?.name);

        public bool Play(string name)
        {
            var c = clips.FirstOrDefault(x => x.name == name);
            if (c == null || !gameObject.activeInHierarchy) return false;
            playing = c;
            t = 0;
            c.shows.ForEach(o => o.SetActive(true));
            c.hides.ForEach(o => o.SetActive(false));
            return true;
        }

        public void Stop() => playing = null;

        void IAnimated.Advance(float dt)
        {
            if (playing == null) return;
            var c = playing;
            var before = t;
            t += dt;
            if (t >= c.length) { playing = null; c.showsAtEnd.ForEach(o => o.SetActive(true)); }
            foreach (var e in c.events.Where(e => e.time > before && (e.time <= t || playing == null)))
                foreach (var b in gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    var m = Engine.FindMethod(b.GetType(), e.functionName);
                    if (m == null) continue;
                    try { m.Invoke(b, null); }
                    catch (Exception ex) { Engine.LogException(ex); }
                }
        }
    }

    /// <summary>When enabled it plays its one clip, with its events.</summary>
    public class Animator : Animation
    {
        /// <summary>
        /// Unlike Unity's Animator, which runs controllers and is no kind of Animation, this plays
        /// its single clip each time it is enabled.
        /// </summary>
        internal override void OnEnabledChanged()
        {
            if (enabled && clip != null) { clips = new List<AnimationClip> { clip }; Play(); }
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(100, 100);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>The first active box (centred on its object) that the ray from origin meets.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            BoxCollider2D best = null;
            var bestT = float.MaxValue;
            foreach (var box in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider2D>()))
            {
                if (!box.enabled) continue;
                Vector2 c = box.transform.position;
                float tMin = 0, tMax = float.MaxValue;
                if (!Slab(origin.x, direction.x, c.x, box.size.x / 2, ref tMin, ref tMax)
                    || !Slab(origin.y, direction.y, c.y, box.size.y / 2, ref tMin, ref tMax)) continue;
                if (tMin < bestT) { bestT = tMin; best = box; }
            }
            return new RaycastHit2D { collider = best };
        }

        static bool Slab(float o, float d, float c, float half, ref float tMin, ref float tMax)
        {
            if (d == 0) return o >= c - half && o <= c + half;
            var t1 = (c - half - o) / d;
            var t2 = (c + half - o) / d;
            tMin = Math.Max(tMin, Math.Min(t1, t2));
            tMax = Math.Min(tMax, Math.Max(t1, t2));
            return tMin <= tMax;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity picks the camera tagged MainCamera; this takes the first living camera whatever
        /// its tag.
        /// </summary>
        public static Camera main => Engine.objects.SelectMany(o => o.components.OfType<Camera>()).FirstOrDefault(c => c.Alive);
        /// <summary>Screen and world map one to one.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Input
    {
        /// <summary>
        /// Settable here so the Player can feed it, unlike Unity, where it is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame the old scene goes and the named one is built.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }
}
