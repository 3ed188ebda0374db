// Stand-in for the Unity player loop: messages, coroutines, invokes, destroy, scene loading and the
// host API that example/ and the tests use in Unity's place (register scenes, run frames, pointer, click, dump).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime;
        public static float timeScale = 1f;
        public static int frameCount;
    }

    public partial class YieldInstruction { }
    public sealed partial class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }
    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int readyFrame;
        internal bool done;
    }

    /// <summary>The player loop and the host API.</summary>
    public static partial class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<Component> wakeQueue = new List<Component>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static bool loading;
        static string pendingScene;
        internal static string activeScene = "";

        /// <summary>Errors and exceptions logged while running (Unity logs them and goes on).</summary>
        public static readonly List<string> Errors = new List<string>();
        public static bool QuitRequested { get; set; }

        static Engine() => SetCulture();

        /// <summary>The invariant culture, so number and date formats read the same on every machine.</summary>
        static void SetCulture()
        {
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        }

        internal class Invocation { public MonoBehaviour owner; public string method; public float at; }

        public static void RegisterScene(string name, Action setup) => scenes[name] = setup;

        /// <summary>Destroys every object, DontDestroyOnLoad ones included; the clock goes on, as in one run of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) if (g.transform.parent is null) DestroyNow(g);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); wakeQueue.Clear(); Errors.Clear();
            while (mainThread.TryDequeue(out _)) { }
            pendingScene = null; activeScene = ""; QuitRequested = false;
            Time.timeScale = 1;
            Input.Release();
            SetCulture();
        }

        /// <summary>Loads a registered scene at once: destroys the roots not kept on load, builds the scene, wakes it.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action setup)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered"); return; }
            foreach (GameObject g in objects.ToArray()) if (Object.Alive(g) && g.transform.parent is null && !g.dontDestroy) DestroyNow(g);
            activeScene = name;
            loading = true;
            try { setup(); }
            finally { loading = false; }
            foreach (Component c in wakeQueue.ToArray()) if (Object.Alive(c) && c.gameObject.activeInHierarchy) Wake(c);
            wakeQueue.Clear();
            SceneManagement.SceneManager.RaiseLoaded(name);
        }
        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered"); return; }
            pendingScene = name;
        }

        /// <summary>Runs an action on the main thread at the start of the next frame (for answers of other threads).</summary>
        public static void Post(Action a) => mainThread.Enqueue(a);

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void RunSeconds(float seconds) { float end = Time.unscaledTime + seconds; while (Time.unscaledTime < end - 1e-4f) Frame(); }

        /// <summary>Host option: frames keep to real time (60 a second), as a device runs them.</summary>
        public static bool RealTime;
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double nextFrameAt;

        public static void Frame()
        {
            if (RealTime)
            {
                double now = clock.Elapsed.TotalSeconds;
                if (nextFrameAt > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(nextFrameAt - now));
                nextFrameAt = Math.Max(nextFrameAt, now) + 1.0 / 60;
            }
            Time.frameCount++;
            // Every frame counts as exactly 1/60 of a second, scaled by timeScale for deltaTime,
            // whatever real time passed. Unity measures the real frame time instead, so timed code
            // here behaves as on a steady 60 frames a second.
            Time.unscaledDeltaTime = 1f / 60f; Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime; Time.unscaledTime += Time.unscaledDeltaTime;
            Input.BeginFrame();
            while (mainThread.TryDequeue(out Action a)) Guard(a);
            RunStarts();
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.time < inv.at) continue;
                invokes.Remove(inv);
                Call(inv.owner, FindMethod(inv.owner.GetType(), inv.method, 0), null);
            }
            foreach (MonoBehaviour b in Behaviours()) if (b.started && b.onEnabled) Message(b, "Update");
            StepCoroutines(false);
            RunStarts();
            foreach (MonoBehaviour b in Behaviours()) if (b.started && b.onEnabled) Message(b, "LateUpdate");
            StepCoroutines(true);
            foreach (var d in destroyQueue.ToArray()) if (d.at <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
            PlayerPrefs.Flush();
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
        }

        static MonoBehaviour[] Behaviours() =>
            objects.Where(g => Object.Alive(g) && g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started || !b.onEnabled || !Object.Alive(b)) continue;
                b.started = true;
                MethodInfo m = FindMethod(b.GetType(), "Start", 0);
                if (m != null && Call(b, m, null) is IEnumerator e) b.StartCoroutine(e);
            }
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            if (methodCache.TryGetValue((t, name, args), out MethodInfo m)) return m;
            for (Type x = t; x != null && x != typeof(MonoBehaviour) && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethod);
            return methodCache[(t, name, args)] = m;
        }

        internal static void Message(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m != null) Call(b, m, null);
        }

        static object Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return null;
        }
        static void Guard(Action a) { try { a(); } catch (Exception e) { LogException(e); } }
        internal static void LogException(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        internal static void SendMessage(GameObject g, string name, object value, bool hasArg)
        {
            bool found = false;
            // Every MonoBehaviour on the object gets the call even when the object is inactive,
            // whereas Unity sends no messages to inactive objects.
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = FindMethod(b.GetType(), name, hasArg ? 1 : 0);
                if (m == null) continue;
                found = true;
                Call(b, m, hasArg ? new[] { value } : null);
            }
            if (!found) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- activation ----

        internal static void Wake(Component c)
        {
            if (loading) { wakeQueue.Add(c); return; }
            if (c is not MonoBehaviour b) return;
            if (!b.awoken) { b.awoken = true; Message(b, "Awake"); }
            if (b.enabled && !b.onEnabled && Object.Alive(b) && b.gameObject.activeInHierarchy) { b.onEnabled = true; Message(b, "OnEnable"); }
        }

        internal static void ActivationChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (now && !was) Activate(g.transform);
            if (was && !now) Deactivate(g.transform);
        }
        static void Activate(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components.ToArray()) if (Object.Alive(c)) Wake(c);
            foreach (Transform ch in t.children.ToArray()) if (ch.gameObject.activeSelf) Activate(ch);
        }
        static void Deactivate(Transform t)
        {
            foreach (Component c in t.gameObject.components.ToArray())
                if (c is MonoBehaviour b)
                {
                    StopCoroutines(b);
                    invokes.RemoveAll(i => i.owner == b);
                    if (b.onEnabled) { b.onEnabled = false; Message(b, "OnDisable"); }
                }
            foreach (Transform ch in t.children.ToArray()) if (ch.gameObject.activeSelf) Deactivate(ch);
        }
        internal static void EnabledChanged(Behaviour bh)
        {
            if (bh is not MonoBehaviour b || !b.awoken || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.onEnabled) { b.onEnabled = true; Message(b, "OnEnable"); }
            else if (!b.enabled && b.onEnabled) { b.onEnabled = false; Message(b, "OnDisable"); }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object o, float t) => destroyQueue.Add((o, Time.time + t));

        /// <summary>
        /// A Transform passed here is only marked destroyed, with no error logged and its object
        /// left in place, whereas Unity refuses to destroy a Transform and logs an error.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g.transform);
                DestroyTree(g.transform);
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b)
                {
                    StopCoroutines(b); invokes.RemoveAll(i => i.owner == b);
                    if (b.onEnabled) { b.onEnabled = false; Message(b, "OnDisable"); }
                    if (b.awoken) Message(b, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }
        static void DestroyTree(Transform t)
        {
            foreach (Transform ch in t.children.ToArray()) DestroyTree(ch);
            foreach (Component c in t.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour b) { StopCoroutines(b); invokes.RemoveAll(i => i.owner == b); if (b.awoken) Message(b, "OnDestroy"); }
                c.destroyed = true;
            }
            t.gameObject.destroyed = true;
            objects.Remove(t.gameObject);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour b) { foreach (Coroutine c in coroutines) if (c.owner == b) c.done = true; }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case Coroutine o: return o.done;
                case AsyncOperation a: return a.isDone;
                // WaitForFixedUpdate lands here and resumes on the next frame's Update pass; this
                // player loop runs no physics step or FixedUpdate, unlike Unity.
                default: return Time.frameCount >= c.readyFrame;
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (!c.done && Ready(c, endOfFrame)) Step(c);
            coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws) c.resumeAt = Time.time + ws.seconds;
                return;
            }
        }

        // ---- instantiate ----

        internal static void FillSerializedCollections(Component c)
        {
            if (c.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (Type x = t; x != null && x != typeof(Object); x = x.BaseType)
                foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
        /// <summary>
        /// Public readonly fields and fields of types Unity cannot serialize, such as a Dictionary,
        /// are included here, whereas Unity copies neither. A clone can therefore carry values that
        /// Unity would leave at their defaults.
        /// </summary>
        static IEnumerable<FieldInfo> SerializedFields(Type t) =>
            AllFields(t).Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.DeclaringType.Assembly == typeof(Engine).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField))));

        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(src, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var (from, to) in pairs)
                foreach (FieldInfo f in SerializedFields(from.GetType()))
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
            Transform rt = root.transform;
            if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
            if (pos.HasValue) rt.position = pos.Value;
            if (rot.HasValue) rt.rotation = rot.Value;
            if (root.activeInHierarchy) Activate(rt);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject g = new GameObject(src.name, src.transform is RectTransform) { tag = src.tag };
            g.SetActiveSilently(src.activeSelf);
            map[src] = g;
            map[src.transform] = g.transform;
            pairs.Add((src.transform, g.transform));
            foreach (Component c in src.components.Skip(1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform ch in src.transform.children)
            {
                GameObject cg = CloneTree(ch.gameObject, map, pairs);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                // A UnityEvent field comes out empty, so the clone loses the listeners set on the
                // original, whereas Unity's Instantiate copies the persistent listeners saved with
                // the object.
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    Array na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(na.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in l) nl.Add(CopyValue(x, map));
                    return nl;
                // Other values are shared: a field holding an instance of a serializable class
                // points at the same object in both, whereas Unity gives the clone its own copy.
                default: return v;
            }
        }

        // ---- host input and inspection ----

        /// <summary>Whether the object is named so, or its path ends so ("Item2/Button - ItemBack").</summary>
        static bool Named(GameObject g, string name)
        {
            string path = g.name;
            for (Transform t = g.transform.parent; t is not null && path.Length <= name.Length; t = t.parent) path = t.name + "/" + path;
            return g.name == name || path.EndsWith("/" + name) || path == name;
        }

        /// <summary>Invokes onClick of the active, interactable Button on an object of that name (or path end); false if there is none.</summary>
        public static bool Click(string name)
        {
            UI.Button b = Object.FindObjectsOfType<UI.Button>().FirstOrDefault(x => Named(x.gameObject, name) && x.enabled && x.interactable);
            if (b == null) return false;
            Guard(b.onClick.Invoke);
            return true;
        }

        public static GameObject FindActive(string name) => objects.FirstOrDefault(g => Object.Alive(g) && g.activeInHierarchy && Named(g, name));

        /// <summary>Presses, holds and releases the pointer over the world position of the named object.</summary>
        public static bool Tap(string name)
        {
            GameObject g = FindActive(name);
            if (g == null) return false;
            Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position);
            Input.Set(p, true); Frame(); Input.Set(p, false); Frame();
            return true;
        }

        /// <summary>Presses over one object, moves in steps to the other and releases there.</summary>
        public static bool Drag(string from, string to)
        {
            GameObject a = FindActive(from), b = FindActive(to);
            if (a == null || b == null) return false;
            Vector3 p = Camera.main.WorldToScreenPoint(a.transform.position), q = Camera.main.WorldToScreenPoint(b.transform.position);
            Input.Set(p, true); Frame();
            for (int i = 1; i <= 10; i++) { Input.Set(Vector3.Lerp(p, q, i / 10f), true); Frame(); }
            Input.Set(q, false); Frame();
            return true;
        }

        /// <summary>The active objects, one a line: path, then the text or sprite they show.</summary>
        public static string Dump()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject g in objects.ToArray())
                if (Object.Alive(g) && g.transform.parent is null && g.activeSelf) DumpTree(g.transform, "", sb);
            return sb.ToString();
        }
        static void DumpTree(Transform t, string prefix, StringBuilder sb)
        {
            string path = prefix + t.name;
            sb.Append(path);
            foreach (Component c in t.gameObject.components)
            {
                string shown = c switch
                {
                    UI.Text x => "text=\"" + x.text + "\"",
                    TextMesh x => "text=\"" + x.text + "\"",
                    UI.InputField x => "input=\"" + x.text + "\"",
                    UI.Image x => "image=" + (x.sprite == null ? "none" : x.sprite.name),
                    SpriteRenderer x => "sprite=" + (x.sprite == null ? "none" : x.sprite.name),
                    _ => null
                };
                if (shown != null) sb.Append("  ").Append(shown);
            }
            sb.AppendLine();
            foreach (Transform ch in t.children.ToArray()) if (ch.gameObject.activeSelf) DumpTree(ch, path + "/", sb);
        }
    }
}
