// Stand-in for Unity's engine services and components: attributes, Time, Debug, Application, PlayerPrefs (a JSON
// file in the folder named by UNITY_PLAYERPREFS_DIR), Screen, SystemInfo, QualitySettings, Input, Camera,
// colliders, renderers, Animator, AudioSource, Canvas, WWW/WWWForm (real HTTP POST), SceneManager, Analytics, CrashLog.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
    public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float step)
        {
            unscaledDeltaTime = step; unscaledTime += step; realtimeSinceStartup += step;
            deltaTime = step * timeScale; time += deltaTime; frameCount++;
        }
        internal static void Reset() { time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0; timeScale = 1f; frameCount = 0; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace = "")
        {
            Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + message);
            Application.RaiseLog(message, stackTrace, type);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception e)
        {
            // The message passed on to logMessageReceived gets the first stack-trace line added in
            // parentheses, unlike Unity, whose message is only the exception's type name and its
            // message.
            string where = (e.StackTrace ?? "").Split('\n')[0].Trim();
            Write(LogType.Exception, e.GetType().Name + ": " + e.Message + (where == "" ? "" : " (" + where + ")"), e.StackTrace + "\n");
        }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string m, string s, LogType t) => logMessageReceived?.Invoke(m, s, t);
        public static bool isPlaying = true;
        public static bool isEditor => false;
        /// <summary>A desktop player; a test may set it to try the touch paths.</summary>
        public static bool isMobilePlatform { get; set; }
        /// <summary>
        /// The stub reports LinuxPlayer on whatever system it runs, unlike Unity, which reports the
        /// actual platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate = -1;
        public static string version = "1.0";
        /// <summary>URLs opened by the game; a headless player only records and prints them.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>
        /// The stub only records and prints the URL, unlike Unity, which opens it in the system's
        /// browser or handler.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Console.WriteLine("[OpenURL] " + url); }
        /// <summary>
        /// The stub only sets a flag and prints a line, unlike Unity, which closes the player.
        /// </summary>
        public static void Quit() { Headless.QuitRequested = true; Console.WriteLine("[Application] Quit"); }
    }

    /// <summary>PlayerPrefs kept as JSON in UNITY_PLAYERPREFS_DIR (default: a folder in the temp directory).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        public static string Folder => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_DIR") is string d && d != "" ? d : Path.Combine(Path.GetTempPath(), "gladiabots-playerprefs");
        static string FilePath => Path.Combine(Folder, "playerprefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return values;
            }
        }
        internal static void Reload() { values = null; }
        public static void Save() { Directory.CreateDirectory(Folder); File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        /// <summary>
        /// Every Set call writes the whole JSON file at once, unlike Unity, which keeps changes in
        /// memory until Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = (double)value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        /// <summary>
        /// A key that was set with SetInt is also accepted here, because it is stored as a long, so
        /// GetFloat returns that whole number, unlike Unity, which returns the default when the
        /// stored type differs.
        /// </summary>
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && (v is double || v is long) ? Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    public struct Resolution { public int width, height, refreshRate; public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz"; }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static bool fullScreen;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Headless " + Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        /// <summary>A stable ID per machine and user, as a device ID is.</summary>
        public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("UNITY_DEVICE_ID") is string id && id != ""
            ? id : Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }

    public static class QualitySettings
    {
        public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int level = 3;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
    }

    public struct Touch { public Vector2 position; }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>
    /// Input state, set by the player's typed lines (or a test) and read by the game. A press, a release
    /// or an axis value set between frames is seen during the next frame only, as Unity's are.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly List<Touch> touchList = new List<Touch>();
        static readonly Dictionary<object, int> downFrames = new Dictionary<object, int>(), upFrames = new Dictionary<object, int>();
        static readonly Dictionary<string, KeyValuePair<int, float>> axes = new Dictionary<string, KeyValuePair<int, float>>();

        static int NextFrame => Time.frameCount + 1;
        static bool At(Dictionary<object, int> frames, object key) => frames.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int i) => touchList[i];
        public static Touch[] touches => touchList.ToArray();
        public static bool GetMouseButtonDown(int b) => At(downFrames, b);
        public static bool GetMouseButtonUp(int b) => At(upFrames, b);
        public static bool GetKeyDown(KeyCode k) => At(downFrames, k);
        /// <summary>
        /// The value counts only during the frame right after SetAxis, and 0 is returned before and
        /// after that frame, unlike Unity, whose axes keep a value for as long as the input lasts.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) && v.Key == Time.frameCount ? v.Value : 0f;

        public static void SetMouseButton(int b, bool down) => (down ? downFrames : upFrames)[b] = NextFrame;
        public static void SetKey(KeyCode k, bool down) => (down ? downFrames : upFrames)[k] = NextFrame;
        public static void SetAxis(string name, float value) => axes[name] = new KeyValuePair<int, float>(NextFrame, value);
        internal static void Reset() { touchList.Clear(); downFrames.Clear(); upFrames.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
    }

    public struct LayerMask
    {
        static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name) => Array.IndexOf(layerNames, name);
    }

    /// <summary>A pinhole camera: projects world points on a Screen.width × Screen.height image.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f;
        public bool orthographic;
        /// <summary>
        /// A disabled camera is still found here, because only the tag and the object's active
        /// state are checked, unlike Unity, which returns the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        float Scale => orthographic ? Screen.height / (2f * orthographicSize) : Screen.height / (2f * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad));
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float k = orthographic ? Scale : (local.z != 0 ? Scale / local.z : 0);
            return new Vector3(Screen.width / 2f + local.x * k, Screen.height / 2f + local.y * k, local.z);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            float x = (s.x - Screen.width / 2f) / Scale, y = (s.y - Screen.height / 2f) / Scale;
            if (orthographic) return new Ray(transform.position + transform.rotation * new Vector3(x, y, 0), transform.forward);
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal; public float distance; public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>Where a ray first meets this collider, as its shape defines.</summary>
        internal virtual bool Intersect(Ray ray, out float distance) { distance = 0; return false; }
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            bool found = Intersect(ray, out float d) && d <= maxDistance;
            // The normal is always the reversed ray direction here, unlike Unity, which gives the
            // surface normal of the face that was hit.
            hit = found ? new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d), normal = -ray.direction } : default;
            return found;
        }
    }
    /// <summary>An axis-aligned box around the transform's position, scaled by its lossy scale.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override bool Intersect(Ray ray, out float distance)
        {
            // Only the centre follows the transform's rotation here, while the box edges stay on
            // the world axes, unlike Unity, whose box turns with the transform.
            Vector3 c = transform.TransformPoint(center), half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = c[i] - Mathf.Abs(half[i]), hi = c[i] + Mathf.Abs(half[i]);
                if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) { distance = 0; return false; } continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2)); tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            }
            // When the ray starts inside the box, tmin is negative, so the exit distance tmax is
            // reported as a hit, unlike Unity, which does not report a collider that contains the
            // ray's origin.
            distance = tmin >= 0 ? tmin : tmax;
            return tmax >= tmin && tmax >= 0;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh = new Mesh(); }
    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;
        public void SetPosition(int index, Vector3 p) => positions[index] = p;
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }
    public class Light : Behaviour { public Color color = Color.white; }
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>Animator: keeps its parameters; no clips are played headless.</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        public bool isInitialized => gameObject != null && gameObject.activeInHierarchy;
        public float speed = 1f;
        public void SetBool(string name, bool v) => Parameters[name] = v;
        public void SetFloat(string name, float v) => Parameters[name] = v;
        public void SetInteger(string name, int v) => Parameters[name] = v;
        /// <summary>
        /// A trigger is stored as a plain true that stays set, so GetBool later returns true for
        /// it, unlike Unity, which resets a trigger once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => Parameters[name] = true;
        public bool GetBool(string name) => Parameters.TryGetValue(name, out object v) && v is bool b && b;
        public float GetFloat(string name) => Parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public int GetInteger(string name) => Parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
    }

    /// <summary>AudioSource: plays by marking the clip as playing for its length (a loop for ever); no sound is made, the clip is printed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        float endTime = -1f;
        public bool isPlaying => endTime >= 0 && (loop || Time.unscaledTime < endTime);
        public void Play()
        {
            endTime = Time.unscaledTime + (clip != null ? clip.length : 0f);
            Console.WriteLine("[Audio] " + name + ": " + (clip != null ? clip.name : "no clip") + (loop ? " (loop)" : ""));
        }
        public void Stop() { endTime = -1f; }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }
    public class CanvasGroup : Behaviour { public float alpha = 1f; public bool interactable = true, blocksRaycasts = true; }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
    }

    /// <summary>WWW: a real HTTP request (POST when a form is given), done in the background.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        static readonly List<Task> pending = new List<Task>();
        readonly Task task;

        /// <summary>
        /// A headless frame takes no real time, so while a request is in flight each frame lasts at
        /// least as long as it would in real time: game and real time stay in step for timeouts.
        /// </summary>
        internal static void AwaitPending(float seconds)
        {
            Task[] running;
            lock (pending) { pending.RemoveAll(t => t.IsCompleted); running = pending.ToArray(); }
            if (running.Length > 0) Task.WaitAny(running, TimeSpan.FromSeconds(seconds));
        }
        public string url { get; }
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone => task.IsCompleted;
        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    text = await r.Content.ReadAsStringAsync();
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
            });
            lock (pending) pending.Add(task);
        }
        public void Dispose() { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAs : Attribute { public FormerlySerializedAs(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are builders registered by the start (Headless.RegisterScene).</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Headless.activeScene };
        public static void LoadScene(string name) => Headless.RequestScene(name);
        /// <summary>
        /// The index is passed on as its decimal string and treated as a scene name (2 becomes
        /// "2"), unlike Unity, which loads the scene at that build index.
        /// </summary>
        public static void LoadScene(int index) => Headless.RequestScene(index.ToString());
        public static AsyncOperation LoadSceneAsync(string name) => Headless.RequestScene(name);
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }
    /// <summary>Analytics: prints each event with its data and answers Ok.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data = null)
        {
            Console.WriteLine("[Analytics] " + name + (data == null ? "" : " " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value))));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.CrashLog
{
    /// <summary>Crash reporting: only prints that it started.</summary>
    public static class CrashReporting
    {
        public static void Init(string projectId, string version = "", string userId = "") => Console.WriteLine("[CrashReporting] Init " + projectId);
    }
}
