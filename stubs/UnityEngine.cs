// Stand-in for the Unity engine (UnityEngine): plain objects and scenes that a host builds in code,
// frames run one fixed step at a time. No rendering, physics or sound: what would be drawn or played
// is kept as plain values, sounds and opened URLs are printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: scenes, prefabs, keys and frames.</summary>
    public static class Engine
    {
        internal static List<GameObject> all = new();
        internal static List<Object> doomed = new();
        internal static List<(int frame, MonoBehaviour owner, IEnumerator it)> routines = new();
        internal static List<(int frame, Action act)> later = new();
        internal static HashSet<KeyCode> held = new(), down = new();
        internal static int frame, pending = -1;

        public static void Reset()
        {
            all.Clear(); doomed.Clear(); routines.Clear(); later.Clear(); held.Clear(); down.Clear();
            SceneManager.scenes.Clear(); Resources.cache.Clear();
            frame = 0; pending = -1; Application.loadedLevel = 0;
        }

        public static void Scene(string path, Action build) => SceneManager.scenes.Add((path, build));

        /// <summary>Keeps a GameObject out of the scene as an asset; with a path, Resources.Load finds it.</summary>
        public static void Prefab(string path, GameObject g)
        {
            g.asset = true;
            if (path != null) Resources.cache["GameObject:" + path] = g;
        }

        public static void Hold(KeyCode k)
        {
            if (held.Add(k)) down.Add(k);
        }
        public static void Release(KeyCode k) => held.Remove(k);

        /// <summary>Runs an action in a later frame, on the main thread.</summary>
        public static void Later(Action a) => later.Add((frame, a));

        public static IEnumerable<GameObject> Roots() => Live().Where(g => g.transform.parent == null);

        internal static IEnumerable<GameObject> Live() =>
            all.Where(g => !g.destroyed && !g.transform.root.gameObject.asset && g.activeInHierarchy);

        public static void Frame()
        {
            frame++;
            var behaviours = Live().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
            foreach (var b in behaviours)
                if (Runs(b) && !b.started && b.born < frame)
                {
                    b.started = true;
                    // A Start that yields runs on as a coroutine.
                    if (Call(b, "Start") is IEnumerator start) Step(b, start);
                }
            // Only Start, FixedUpdate and Update are called, and FixedUpdate runs exactly once per
            // frame, just before Update. Unity runs FixedUpdate at its own fixed rate, zero or
            // more times a frame, and also calls Awake, OnEnable, LateUpdate and OnDestroy, which
            // never run here.
            foreach (var name in new[] { "FixedUpdate", "Update" })
                foreach (var b in behaviours)
                    if (Runs(b) && b.started) Call(b, name);
            foreach (var a in later.Where(l => l.frame < frame).ToList())
            {
                later.Remove(a);
                Guard(a.act);
            }
            foreach (var r in routines.Where(r => r.frame <= frame).ToList())
            {
                routines.Remove(r);
                Step(r.owner, r.it);
            }
            foreach (var o in doomed.ToList()) Kill(o);
            doomed.Clear();
            down.Clear();
            if (pending >= 0) Load();
        }

        static void Load()
        {
            int index = pending;
            pending = -1;
            foreach (var g in all.Where(g => !g.asset && !g.kept && g.transform.parent == null).ToList()) Kill(g);
            Application.loadedLevel = index;
            Guard(SceneManager.scenes[index].build);
        }

        internal static void Step(MonoBehaviour owner, IEnumerator it)
        {
            if (owner.destroyed) return;
            bool more = false;
            Guard(() => more = it.MoveNext());
            if (!more) return;
            int wait = it.Current is WaitForSeconds w ? Math.Max(1, (int)Math.Ceiling(w.seconds / Time.deltaTime - 1e-4)) : 1;
            routines.Add((frame + wait, owner, it));
        }

        internal static void Kill(Object o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            if (o is GameObject g)
            {
                foreach (var c in g.transform.children.ToList()) Kill(c.gameObject);
                foreach (var c in g.components) c.destroyed = true;
                g.transform.parent?.children.Remove(g.transform);
                all.Remove(g);
            }
            else if (o is Component c)
            {
                c.gameObject.components.Remove(c);
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        internal static object Call(object target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            object result = null;
            if (m != null) Guard(() => result = m.Invoke(target, null));
            return result;
        }

        /// <summary>An exception from a script is logged and the frame goes on, as the engine does.</summary>
        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException { InnerException: not null }) e = e.InnerException;
                Debug.LogError(e.GetType().Name + ": " + e.Message);
            }
        }

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            object Map(object v) => v switch
            {
                Object o => map.TryGetValue(o, out var n) ? n : o,
                UnityEventBase e => e.Copy(x => (Object)Map(x)),
                Array a => MapList(a, Array.CreateInstance(a.GetType().GetElementType(), a.Length)),
                IList l when l.GetType().IsGenericType => MapList(l, (IList)Activator.CreateInstance(l.GetType())),
                _ => v
            };
            object MapList(IList from, IList to)
            {
                for (int i = 0; i < from.Count; i++)
                    if (to is Array) to[i] = Map(from[i]); else to.Add(Map(from[i]));
                return to;
            }
            foreach (var (from, to) in map)
                for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized) f.SetValue(to, Map(f.GetValue(from)));
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1))
                map[c] = copy.AddComponent(c.GetType());
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent);
        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object o)
        {
            if (o) Engine.doomed.Add(o);
        }

        public static void DestroyImmediate(Object o)
        {
            if (o) Engine.Kill(o);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Live().SelectMany(g => g.components).OfType<T>().Where(c => c).ToArray();

        public static void DontDestroyOnLoad(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.kept = true;
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new();
        [NonSerialized] internal bool active = true, kept, asset;
        public string tag = "Untagged";

        /// <summary>
        /// With no name given, the object is called GameObject here, while Unity calls it New Game
        /// Object.
        /// </summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every object gets a RectTransform here. Unity gives a new GameObject a plain
            // Transform, and a RectTransform only to UI objects.
            components.Add(new RectTransform { owner = this });
            Engine.all.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>The object itself first, then its children depth first; active objects only.</summary>
        public T[] GetComponentsInChildren<T>() => Tree(this).SelectMany(g => g.components.OfType<T>()).ToArray();

        static IEnumerable<GameObject> Tree(GameObject g) =>
            g.activeInHierarchy ? new[] { g }.Concat(g.transform.children.SelectMany(c => Tree(c.gameObject))) : Enumerable.Empty<GameObject>();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(r.type.IsInstanceOfType)) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            return c;
        }

        /// <summary>By name, or by a path from a root object ("Canvas/设置/MT"); active objects only.</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            var found = Engine.Live().Where(g => g.name == parts[0] && (parts.Length == 1 || g.transform.parent == null));
            foreach (var part in parts.Skip(1))
                found = found.SelectMany(g => g.transform.children).Select(t => t.gameObject).Where(g => g.name == part && g.activeInHierarchy);
            return found.FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        [NonSerialized] internal int born = Engine.frame;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        /// <summary>Runs at once up to the first yield; WaitForSeconds counts game time, null waits a frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.Step(this, routine);
            return new Coroutine();
        }

        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            // A method name that no parameterless method matches is skipped without a word here,
            // while Unity logs an error that the method couldn't be called.
            Engine.Call(this, methodName);
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        /// <summary>
        /// Here position is a plain field with no local or world space, so reparenting or moving a
        /// parent leaves a child's position unchanged. In Unity, position is world space, worked
        /// out through the parent chain.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new();

        public Transform parent => parentTransform;
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Coroutine
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class SerializeField : Attribute
    {
    }

    public class UnityException : Exception
    {
    }

    /// <summary>
    /// Only the letters A to Z exist here, numbered from 0. Unity's KeyCode has many more keys and
    /// gives A the value 97.
    /// </summary>
    public enum KeyCode
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Engine.held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
    }

    public static class Time
    {
        /// <summary>
        /// This is a fixed 0.02 seconds here. In Unity, deltaTime is the measured length of the
        /// last frame, so it varies.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Random
    {
        static readonly System.Random random = new();

        /// <summary>max is excluded; min comes back when both are equal.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }

    public static class Screen
    {
        /// <summary>
        /// The size is a fixed 1080 by 1920 here, while Unity reports the size of the actual screen
        /// or window.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        /// <summary>
        /// These are plain writable fields here. In Unity, version, companyName and productName are
        /// read-only properties taken from the Player Settings.
        /// </summary>
        public static string version = "1.0";
        public static string companyName = "DefaultCompany";
        public static string productName = "LightPuzzle";
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName => SceneManager.scenes[loadedLevel].path.Split('/').Last();

        /// <summary>As a Linux player: $XDG_CONFIG_HOME (default ~/.config)/unity3d/company/product.</summary>
        public static string persistentDataPath
        {
            get
            {
                var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                if (string.IsNullOrEmpty(config)) config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
                return Path.Combine(config, "unity3d", companyName, productName);
            }
        }

        public static void LoadLevel(int index) => SceneManager.LoadScene(index);

        /// <summary>There is no browser here: the URL is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    /// <summary>
    /// Every SetInt, SetString and DeleteAll writes the whole store to prefs.json at once, and
    /// there is no Save method and no float values. Unity keeps changes in memory until
    /// PlayerPrefs.Save or quit, and stores floats too.
    /// </summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new();
            public Dictionary<string, string> Strings { get; set; } = new();
        }

        static Store store;
        static string loadedFrom;

        static Store Data
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "prefs.json");
                if (loadedFrom != file)
                {
                    loadedFrom = file;
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return store;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(Data, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Data.Ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Data.Strings[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Data.Ints.Clear();
            Data.Strings.Clear();
            Save();
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> cache = new();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>Prefabs the host registered; sprites (.png) and clips (.wav) from the Resources folder beside the program.</summary>
        public static Object Load(string path, Type type)
        {
            if (!cache.TryGetValue(type.Name + ":" + path, out var found) && type != typeof(GameObject))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + (type == typeof(AudioClip) ? ".wav" : ".png"));
                // A sprite loaded here carries only a name, with no texture and an empty rect.
                // Unity fills both from the image.
                found = !File.Exists(file) ? null : type == typeof(AudioClip) ? new AudioClip { name = path } : new Sprite { name = path };
                cache[type.Name + ":" + path] = found;
            }
            return found;
        }

        /// <summary>
        /// This does nothing and returns nothing here. In Unity, it frees unreferenced assets and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        /// <summary>
        /// The pivot argument is ignored and every sprite made here is named Screenshot, while
        /// Unity keeps the pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = "Screenshot" };
    }

    public class AudioClip : Object
    {
    }

    public class Font : Object
    {
    }

    public class Texture2D : Object
    {
        public readonly int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>Nothing is played: the volume and pause state are kept, and each sound is printed.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1;
        [NonSerialized] bool paused;

        public void Pause()
        {
            if (!paused) Console.WriteLine("Music paused");
            paused = true;
        }

        public void UnPause()
        {
            if (paused) Console.WriteLine("Music playing");
            paused = false;
        }

        public void PlayOneShot(AudioClip clip) => Console.WriteLine("Sound: " + clip?.name);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>Degrees; turns about z, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double h = Math.PI / 360, cx = Math.Cos(x * h), sx = Math.Sin(x * h), cy = Math.Cos(y * h), sy = Math.Sin(y * h), cz = Math.Cos(z * h), sz = Math.Sin(z * h);
            return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
        }

        /// <summary>The rotation whose forward (z) axis points along forward, with y kept up.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            double Len(double a, double b, double c) => Math.Sqrt(a * a + b * b + c * c);
            double n = Len(forward.x, forward.y, forward.z);
            if (n < 1e-6) return identity;
            double fx = forward.x / n, fy = forward.y / n, fz = forward.z / n;
            double rx = fz, rz = -fx, rn = Len(rx, 0, rz);
            if (rn < 1e-6) { rx = 1; rz = 0; rn = 1; }
            rx /= rn; rz /= rn;
            double ux = fy * rz, uy = fz * rx - fx * rz, uz = -fy * rx;
            double m00 = rx, m01 = ux, m02 = fx, m10 = 0, m11 = uy, m12 = fy, m20 = rz, m21 = uz, m22 = fz, trace = m00 + m11 + m22, s;
            if (trace > 0)
            {
                s = Math.Sqrt(trace + 1) * 2;
                return new Quaternion((float)((m21 - m12) / s), (float)((m02 - m20) / s), (float)((m10 - m01) / s), (float)(s / 4));
            }
            if (m00 > m11 && m00 > m22)
            {
                s = Math.Sqrt(1 + m00 - m11 - m22) * 2;
                return new Quaternion((float)(s / 4), (float)((m01 + m10) / s), (float)((m02 + m20) / s), (float)((m21 - m12) / s));
            }
            if (m11 > m22)
            {
                s = Math.Sqrt(1 + m11 - m00 - m22) * 2;
                return new Quaternion((float)((m01 + m10) / s), (float)(s / 4), (float)((m12 + m21) / s), (float)((m02 - m20) / s));
            }
            s = Math.Sqrt(1 + m22 - m00 - m11) * 2;
            return new Quaternion((float)((m02 + m20) / s), (float)((m12 + m21) / s), (float)(s / 4), (float)((m10 - m01) / s));
        }

        /// <summary>Normalized linear blend, t clamped to [0, 1], along the shorter way.</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
            var q = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static List<(string path, Action build)> scenes = new();

        public static int sceneCountInBuildSettings => scenes.Count;

        /// <summary>Loads at the end of the frame, destroying all but kept objects.</summary>
        public static void LoadScene(int index) => Engine.pending = index;

        public static void LoadScene(string path)
        {
            int index = scenes.FindIndex(s => s.path == path || s.path.EndsWith("/" + path));
            if (index < 0) Debug.LogError("Scene '" + path + "' couldn't be loaded: it is not in the build settings");
            else LoadScene(index);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        [NonSerialized] protected List<Delegate> listeners = new();
        List<(Object target, string method, object[] args)> calls = new();

        /// <summary>A call saved with the scene, as the editor wires it: copied with the object, kept by RemoveAllListeners.</summary>
        public void AddPersistent(Object target, string method, params object[] args) => calls.Add((target, method, args));

        public void RemoveAllListeners() => listeners.Clear();

        internal UnityEventBase Copy(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new();
            copy.calls = calls.Select(c => (map(c.target), c.method, c.args)).ToList();
            return copy;
        }

        protected void InvokePersistent(params object[] dynamicArgs)
        {
            foreach (var (target, method, saved) in calls.ToList())
            {
                if (!target) continue;
                var args = saved.Length > 0 ? saved : dynamicArgs;
                var type = target.GetType();
                var m = type.GetMethod(method, args.Select(a => a.GetType()).ToArray());
                if (m == null) { m = type.GetMethod(method, Type.EmptyTypes); args = null; }
                try { m.Invoke(target, args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            // Here the listeners added in code run before the saved persistent calls. Unity runs
            // the persistent, editor-wired calls first.
            foreach (UnityAction call in listeners.ToList()) call();
            InvokePersistent();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList()) call(arg0);
            InvokePersistent(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new();
        public Image image => GetComponent<Image>();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Toggle : MonoBehaviour
    {
        [SerializeField] bool on;
        public ToggleEvent onValueChanged = new();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }

    public class Slider : MonoBehaviour
    {
        public float minValue, maxValue = 1;
        [SerializeField] float current;
        public SliderEvent onValueChanged = new();

        public float value
        {
            get => current;
            set
            {
                value = Math.Clamp(value, minValue, maxValue);
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }

        public class SliderEvent : UnityEvent<float>
        {
        }
    }

    public class InputField : MonoBehaviour
    {
        public Text textComponent;
        [SerializeField] string current = "";

        public bool isFocused { get; private set; }
        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() => isFocused = false;

        public string text
        {
            get => current;
            set
            {
                current = value;
                if (textComponent) textComponent.text = value;
            }
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize;
    }
}
