// Stand-in for Unity's runtime services and plain components: Debug, Application, PlayerPrefs (saved to a
// file), Resources (the output's Assets/Resources/ folder), Camera, Screen, Input, and the art, sound and text
// components as blank placeholders that keep their values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogError(object message) { Engine.Errors.Add(message?.ToString()); Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) => Engine.LogException(e);
    }

    public static partial class Application
    {
        static string persistent;
        /// <summary>
        /// Unity's persistentDataPath is read-only; here it comes from GAME_DATA_PATH or a folder
        /// under local application data, and assigning it makes PlayerPrefs reload from the new
        /// folder.
        /// </summary>
        public static string persistentDataPath
        {
            get => persistent ??= Environment.GetEnvironmentVariable("GAME_DATA_PATH")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PuzzleGame");
            set { persistent = value; PlayerPrefs.Reload(); }
        }
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        public static readonly List<string> OpenedURLs = new List<string>();
        public static void Quit() { Debug.Log("Application.Quit"); PlayerPrefs.Save(); Engine.QuitRequested = true; }
        /// <summary>
        /// The URL is only recorded and logged, whereas Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
    }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static bool dirty;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values != null) return values;
                values = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        internal static void Reload() { values = null; dirty = false; }
        static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); dirty = true; }

        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : def;
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def;
        public static void SetInt(string key, int v) => Set(key, v);
        public static void SetString(string key, string v) => Set(key, v);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) dirty = true; }
        public static void DeleteAll() { Values.Clear(); dirty = true; }
        public static void Save() { dirty = true; Flush(); }
        internal static void Flush()
        {
            if (!dirty || values == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            dirty = false;
        }
    }

    public partial class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static partial class Resources
    {
        static string Root => Path.Combine(Application.dataPath, "Resources");
        /// <summary>
        /// Only text files are searched when no type is given, while Unity returns whatever asset
        /// is at the path.
        /// </summary>
        public static Object Load(string path) => LoadText(path);
        public static Object Load(string path, Type type) => typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object) ? LoadText(path) : Placeholder(path, type);
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        static TextAsset LoadText(string path)
        {
            foreach (string ext in new[] { "", ".txt", ".json", ".bytes" })
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
            }
            return null;
        }
        /// <summary>
        /// Unity returns null when nothing is at the path, but here these types always get a blank
        /// object, and a GameObject is made inactive in the scene instead of being returned as an
        /// asset.
        /// </summary>
        static Object Placeholder(string path, Type type)
        {
            string n = Path.GetFileName(path);
            if (type == typeof(Sprite)) return new Sprite(n, 100, 100);
            if (type == typeof(Texture2D)) return new Texture2D(100, 100) { name = n };
            if (type == typeof(AudioClip)) return new AudioClip { name = n };
            if (type == typeof(GameObject)) { GameObject g = new GameObject(n); g.SetActive(false); return g; }
            return null;
        }
    }

    public partial class Texture2D : Object
    {
        public int width;
        /// <summary>
        /// The height is dropped here, whereas Unity's Texture2D keeps it.
        /// </summary>
        public Texture2D(int width, int height) { this.width = width; }
    }

    /// <summary>Blank art: a name and a size in pixels (100 pixels a unit).</summary>
    public partial class Sprite : Object
    {
        public Rect rect;
        public float pixelsPerUnit = 100;
        public Sprite(string name, float width, float height)
        {
            this.name = name; rect = new Rect(0, 0, width, height);
        }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
    }

    public partial class Material : Object
    {
        public Material() { }
        public Material(Material m) { name = m.name; }
        public void SetFloat(string n, float v) { }
    }

    public enum FontStyle { Normal }
    public partial class Font : Object
    {
        public readonly HashSet<char> cached = new HashSet<char>();
        public void RequestCharactersInTexture(string chars, int size = 0, FontStyle style = FontStyle.Normal) { foreach (char c in chars) cached.Add(c); }
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        Material mat, shared;
        public Material sharedMaterial => shared ??= new Material();
        public Material material { get => mat ??= new Material(sharedMaterial); set => mat = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public enum SpriteDrawMode { Simple, Tiled }
    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteDrawMode drawMode;
        public Vector2 size;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = sprite == null ? Vector3.zero : drawMode == SpriteDrawMode.Simple ? sprite.bounds.size : new Vector3(size.x, size.y, 0);
                Vector3 l = transform.lossyScale;
                // Rotation is ignored here, whereas Unity's bounds enclose the rotated sprite.
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x * l.x), Math.Abs(s.y * l.y), 0));
            }
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public Font font = new Font();
        public int fontSize;
        public FontStyle fontStyle;
    }

    public partial class ParticleSystem : Component
    {
        public void Play(bool withChildren) { }
        public void Stop(bool withChildren) { }
        public void Clear() { }
    }

    public partial class TrailRenderer : Renderer { public void Clear() { } }

    public partial class AudioClip : Object { }

    /// <summary>No sound device: records what it was asked to play.</summary>
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop;
        public readonly List<string> Played = new List<string>();
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying never goes back to false here, while in Unity it does once a clip that does
        /// not loop ends.
        /// </summary>
        public void Play() { if (clip != null) { if (!mute) Played.Add(clip.name); isPlaying = true; } }
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null && !mute) Played.Add(c.name); }
    }

    public static partial class Screen
    {
        /// <summary>
        /// These sizes are fixed and can be assigned, whereas Unity reads them from the display.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    /// <summary>Orthographic camera over a 1080x1920 screen.</summary>
    public partial class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera tagged MainCamera; one is made in the scene when none exists.</summary>
        public static Camera main
        {
            get
            {
                // Unity returns null when no such camera exists, instead of making one.
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.tag == "MainCamera" && c.enabled) return c;
                GameObject g = new GameObject("Main Camera") { tag = "MainCamera" };
                g.transform.position = new Vector3(0, 0, -10);
                return g.AddComponent<Camera>();
            }
        }
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (w.y - c.y) / (2 * orthographicSize) + 0.5f, w.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        public Vector3 WorldToScreenPoint(Vector3 w) { Vector3 v = WorldToViewportPoint(w); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
    }

    /// <summary>Pointer state set by the host; the down and up flags hold for one frame.</summary>
    public static partial class Input
    {
        static Vector3 position, next;
        static bool pressed, wasPressed, nextPressed;
        public static Vector3 mousePosition => position;
        /// <summary>
        /// Only button 0 can ever be pressed here, whereas Unity also reports the other buttons.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && pressed;
        public static bool GetMouseButtonDown(int b) => b == 0 && pressed && !wasPressed;
        public static bool GetMouseButtonUp(int b) => b == 0 && !pressed && wasPressed;

        /// <summary>Host API: the pointer's screen position and button for the next frame.</summary>
        public static void Set(Vector3 screenPosition, bool down) { next = screenPosition; nextPressed = down; }
        internal static void Release() { pressed = wasPressed = nextPressed = false; }
        internal static void BeginFrame() { position = next; pressed = nextPressed; }
        internal static void EndFrame() => wasPressed = pressed;
    }
}
