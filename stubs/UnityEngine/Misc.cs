// Stand-in for UnityEngine's renderers, effects, audio, UI text, Application, PlayerPrefs, JsonUtility, Resources, Debug, attributes, Events, EventSystems and Networking: own code written from the game's callers; nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// Bounds here are a zero-size box at the transform position, whereas Unity's renderers
        /// compute bounds from the drawn geometry.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public override Bounds bounds => !sprite ? base.bounds : new Bounds(transform.position,
            new Vector3(sprite.rect.width * Mathf.Abs(transform.lossyScale.x), sprite.rect.height * Mathf.Abs(transform.lossyScale.y), 0) / sprite.pixelsPerUnit);
    }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount { get; set; }
        public void Clear() => positionCount = 0;
    }

    public class MeshRenderer : Renderer
    {
        public Material sharedMaterial = new Material();
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new();
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
    }

    public class ParticleSystem : Component
    {
        public MinMaxGradient startColor = new MinMaxGradient(Color.white);
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }
        public MainModule main => new MainModule(this);

        void Each(bool children, Action<ParticleSystem> act)
        {
            foreach (var p in children ? GetComponentsInChildren<ParticleSystem>().Append(this).Distinct() : new[] { this }) act(p);
        }

        public void Play(bool withChildren = true) => Each(withChildren, p => p.isPlaying = true);
        public void Stop(bool withChildren = true) => Each(withChildren, p => p.isPlaying = false);
        public void Clear(bool withChildren = true) => Each(withChildren, p => p.particleCount = 0);
        /// <summary>
        /// Only a counter is kept: particles never age or die here, so particleCount falls only
        /// through Clear, unlike Unity, where it drops as particles expire.
        /// </summary>
        public void Emit(int count) => particleCount += count;

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) => this.color = color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] public List<int> triggers = new();
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>
        /// Triggers are only appended to this list for inspection; no state machine runs, unlike
        /// Unity, where a trigger drives transitions and is consumed.
        /// </summary>
        public void SetTrigger(int id) => triggers.Add(id);

        public static int StringToHash(string name)
        {
            var h = 2166136261;
            foreach (var c in name) h = (h ^ (uint)c) * 16777619;
            return (int)h;
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() => isPlaying = true;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// Only width and height are taken from the decoded image and no pixels are stored, unlike
        /// Unity, which replaces the texture's contents with the image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            try { var img = ImageResult.FromMemory(data); (width, height) = (img.Width, img.Height); return true; }
            catch { return false; }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public float pixelsPerUnit = 100;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class AudioClip : Object
    {
        public int samples, channels, frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Nothing is played; the clip name is logged instead, unlike Unity, which plays the clip
        /// through this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Debug.Log("[Audio] " + (clip ? clip.name : "null"));
    }

    public enum RuntimePlatform { IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        public const string identifier = "com.norreren.colorsnake";
        /// <summary>
        /// Both values are fixed here: isEditor is always false and platform is always LinuxPlayer,
        /// unlike Unity, which reports where the game actually runs.
        /// </summary>
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', Path.DirectorySeparatorChar);

        /// <summary>
        /// The path comes from an environment variable or a folder under the system temp path, and
        /// it is created on each read, unlike Unity, which derives it from the player's settings.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                return Directory.CreateDirectory(string.IsNullOrEmpty(p) ? Path.Combine(Path.GetTempPath(), identifier) : p).FullName;
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string dir;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static string FilePath => Path.Combine(dir, "PlayerPrefs.json");

        static Dictionary<string, string> Prefs
        {
            get
            {
                var p = Application.persistentDataPath;
                if (prefs != null && p == dir) return prefs;
                dir = p;
                try { return prefs = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new(); }
                catch { return prefs = new(); }
            }
        }

        static string Get(string key) => Prefs.TryGetValue(key, out var v) ? v : null;
        /// <summary>
        /// Every set writes the whole file at once, whereas Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, string value) { Prefs[key] = value; Save(); }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        /// <summary>
        /// All values are stored as strings, so a key set with SetString("k", "5") reads back 5
        /// here, unlike Unity, which keeps the type and returns the default on a mismatch.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Get(key), Inv, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(Inv));
        public static float GetFloat(string key, float defaultValue = 0) => float.TryParse(Get(key), Inv, out var v) ? v : defaultValue;
        public static void SetFloat(string key, float value) => Set(key, value.ToString(Inv));
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        public static void Save()
        {
            var p = Prefs;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(p, JsonUtility.Options[1]));
        }
    }

    public static class JsonUtility
    {
        internal static readonly JsonSerializerOptions[] Options = { Make(false), Make(true) };

        static JsonSerializerOptions Make(bool pretty) => new()
        {
            WriteIndented = pretty, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        static Type ElementOf(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        static bool IsReference(Type t) => typeof(Object).IsAssignableFrom(ElementOf(t) ?? t);

        static JsonNode Write(object value, Type t)
        {
            if (IsLeaf(t)) return JsonSerializer.SerializeToNode(value ?? "", t, Options[0]);
            var e = ElementOf(t);
            if (e != null)
            {
                var a = new JsonArray();
                if (value != null) foreach (var x in (IEnumerable)value) a.Add(Write(x, e));
                return a;
            }
            return WriteObject(value, t);
        }

        static JsonObject WriteObject(object value, Type t)
        {
            var o = new JsonObject();
            if (value != null)
                foreach (var f in Serialization.Fields(t))
                    if (!IsReference(f.FieldType)) o[f.Name] = Write(f.GetValue(value), f.FieldType);
            return o;
        }

        static object Read(JsonNode node, Type t, object current)
        {
            if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (IsLeaf(t)) return node.Deserialize(t, Options[0]);
            var e = ElementOf(t);
            if (e != null)
            {
                var a = node.AsArray();
                var l = t.IsArray ? Array.CreateInstance(e, a.Count) : (IList)Activator.CreateInstance(t);
                for (var i = 0; i < a.Count; i++)
                    if (t.IsArray) l[i] = Read(a[i], e, null); else l.Add(Read(a[i], e, null));
                return l;
            }
            return Overwrite(node.AsObject(), current ?? Activator.CreateInstance(t, true));
        }

        static object Overwrite(JsonObject json, object target)
        {
            foreach (var f in Serialization.Fields(target.GetType()))
                if (!IsReference(f.FieldType) && json.TryGetPropertyValue(f.Name, out var n))
                    f.SetValue(target, Read(n, f.FieldType, f.GetValue(target)));
            return target;
        }

        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : WriteObject(obj, obj.GetType()).ToJsonString(Options[prettyPrint ? 1 : 0]);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? Read(null, type, null) : Overwrite(JsonNode.Parse(json).AsObject(), Activator.CreateInstance(type, true));

        public static void FromJsonOverwrite(string json, object target)
        {
            if (!string.IsNullOrEmpty(json) && target != null) Overwrite(JsonNode.Parse(json).AsObject(), target);
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            // Only ScriptableObject types backed by a JSON file next to the program load here, and
            // anything else gives null, unlike Unity, which loads any asset type from Resources.
            if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(file)) return null;
            var so = ScriptableObject.CreateInstance(typeof(T));
            so.name = path;
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
            return so as T;
        }
    }

    public static class Debug
    {
        public static void Log(object m) => Console.Out.WriteLine(m ?? "Null");
        public static void LogWarning(object m) => Log("Warning: " + (m ?? "Null"));
        public static void LogError(object m) => Log("Error: " + (m ?? "Null"));
        public static void LogFormat(string f, params object[] a) => Log(string.Format(f, a));
        public static void LogErrorFormat(string f, params object[] a) => LogError(string.Format(f, a));
        public static void LogException(Exception e) => LogError(e);
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string t) => tooltip = t; }
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string h) => header = h; }
    public class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float a, float b) => (min, max) = (a, b); }
    public class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type t) => m_Type0 = t; }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }
        /// <summary>
        /// No raycast is done: the list is only cleared, so nothing is ever hit, unlike Unity,
        /// which fills it with every UI object under the pointer.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem es) { }
    }

    public struct RaycastResult { public GameObject gameObject; }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        static readonly HttpClient http = new();
        Task task;
        public string url;
        public DownloadHandler downloadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        internal bool isDone => task != null && task.IsCompleted;

        public UnityWebRequest(string url) => this.url = url;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task ??= Run();
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Run()
        {
            try
            {
                using var response = await http.GetAsync(url);
                var data = await response.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) downloadHandler.data = data;
                responseCode = (long)response.StatusCode;
                if (isHttpError) error = $"HTTP/{response.Version} {responseCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        public UnityWebRequestAsyncOperation(UnityWebRequest request) => webRequest = request;
        public override bool isDone => webRequest.isDone;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D loaded;
        public Texture2D texture => loaded ??= Load();

        Texture2D Load()
        {
            var t = new Texture2D(2, 2);
            return data != null && t.LoadImage(data) ? t : null;
        }
    }
}
