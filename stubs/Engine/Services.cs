// Stand-in for the engine's services (UnityEngine and its SceneManagement and Analytics parts):
// logging, application and screen facts, time, saved preferences, resources, input, 2D hit
// tests, scene loading, analytics, HTTP requests and the recorded Android Java bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum KeyCode { None, Escape, Menu }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor
    }

    public static class Debug
    {
        /// <summary>Where Log writes; the console player sends it to a log file.</summary>
        public static TextWriter LogOut = TextWriter.Null;

        public static void Log(object message)
        {
            lock (LogOut)
            {
                LogOut.WriteLine(message);
                LogOut.Flush();
            }
        }

        public static void LogWarning(object message)
        {
            Log("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Log("Error: " + message);
            Console.Error.WriteLine("[error] " + message);
        }
    }

    public static class Application
    {
        private static string dataPath;
        private static RuntimePlatform? platformValue;

        /// <summary>The player's save folder; the console player and tests set it.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FaceOff");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set
            {
                dataPath = value;
                PlayerPrefs.Reload();
            }
        }

        /// <summary>This machine's platform unless a test sets another.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (platformValue.HasValue)
                {
                    return platformValue.Value;
                }
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
            set
            {
                platformValue = value;
            }
        }

        /// <summary>
        /// Only recorded through Player.Report and no browser opens, unlike Unity, which hands the
        /// URL to the system.
        /// </summary>
        public static void OpenURL(string url)
        {
            Player.Report("open", url);
        }

        /// <summary>
        /// Records the quit and sets a flag for the player to act on; unlike Unity, it does not end
        /// the application itself.
        /// </summary>
        public static void Quit()
        {
            Player.Report("quit", "application quit");
            Player.quitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed fields that code may overwrite; in Unity, Screen.width and Screen.height are
        /// read-only properties taken from the display.
        /// </summary>
        public static int width = 1024;
        public static int height = 768;
        public static float dpi = 132f;
    }

    public static class Time
    {
        /// <summary>
        /// Wall-clock seconds from the player's clock, read afresh on each call, so two reads in
        /// one frame can differ; Unity's Time.time stays fixed for the whole frame and follows the
        /// time scale, while here realtimeSinceStartup is simply the same value.
        /// </summary>
        public static float time { get { return (float)Player.clock.Elapsed.TotalSeconds; } }
        public static float realtimeSinceStartup { get { return time; } }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>Kept as JSON in the save folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Reload()
        {
            values = null;
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        /// <summary>
        /// Empty because Set already rewrites the whole file on every change; Unity keeps changes
        /// in memory until Save or a normal quit writes them to disk.
        /// </summary>
        public static void Save()
        {
        }
    }

    /// <summary>Assets under the Resources folder beside the program, and registered prefabs. A
    /// missing path gives null, as in the engine.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            if (Player.prefabs.TryGetValue(path, out GameObject prefab))
            {
                return type.IsAssignableFrom(typeof(GameObject)) ? prefab : null;
            }
            lock (cache)
            {
                string key = path + "|" + type.Name;
                if (!cache.TryGetValue(key, out Object asset))
                {
                    asset = Read(path, type);
                    cache[key] = asset;
                }
                return asset;
            }
        }

        private static Object Read(string path, Type type)
        {
            string directory = Path.GetDirectoryName(Path.Combine(Root, path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(directory).OrderBy(f => f))
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string extension = Path.GetExtension(file).ToLowerInvariant();
                Object asset = null;
                if (extension == ".png" && type.IsAssignableFrom(typeof(Sprite)))
                {
                    asset = new Sprite(Texture2D.FromPng(File.ReadAllBytes(file)));
                }
                else if (extension == ".png" && type.IsAssignableFrom(typeof(Texture2D)))
                {
                    asset = Texture2D.FromPng(File.ReadAllBytes(file));
                }
                else if (extension == ".wav" && type.IsAssignableFrom(typeof(AudioClip)))
                {
                    // An empty clip that reads no samples from the file; Unity decodes the audio
                    // data.
                    asset = new AudioClip();
                }
                else if ((extension == ".json" || extension == ".txt" || extension == ".sql" || extension == ".bytes") && type.IsAssignableFrom(typeof(TextAsset)))
                {
                    asset = new TextAsset(File.ReadAllBytes(file));
                }
                if (asset != null)
                {
                    asset.name = name;
                    return asset;
                }
            }
            return null;
        }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Fed by the console player (or a test) for the next frame only.</summary>
    public static class Input
    {
        private static Touch[] touchList = new Touch[0];
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static int touchCount { get { return touchList.Length; } }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        public static void SetTouches(params Touch[] newTouches)
        {
            touchList = newTouches;
        }

        public static void SetKeyUp(KeyCode key)
        {
            keysUp.Add(key);
        }

        internal static void Clear()
        {
            touchList = new Touch[0];
            keysUp.Clear();
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>The topmost active collider whose rectangle holds the point; screen space is
        /// world space, as on a screen-space canvas.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored and only the origin point is tested; Unity casts a ray
            // along the direction and returns the first collider it crosses. When several
            // colliders hold the point, the last one in Player.AllObjects() wins.
            RaycastHit2D hit = new RaycastHit2D();
            foreach (GameObject go in Player.AllObjects())
            {
                Collider2D collider = go.GetComponent<Collider2D>();
                if (collider != null && collider.enabled && go.activeInHierarchy && ((RectTransform)go.transform).Contains(origin))
                {
                    hit.collider = collider;
                }
            }
            return hit;
        }
    }

    public class CustomYieldInstruction
    {
        public virtual bool keepWaiting { get { return false; } }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        internal float resumeAt;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    /// <summary>A real HTTP request; a coroutine that yields it waits until it is done.</summary>
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private volatile bool done;

        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get { return done; } }
        public override bool keepWaiting { get { return !done; } }

        public WWW(string url) : this(url, null, new Dictionary<string, string>())
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                {
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            client.SendAsync(request).ContinueWith(task =>
            {
                try
                {
                    HttpResponseMessage response = task.Result;
                    bytes = response.Content.ReadAsByteArrayAsync().Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    error = e.GetBaseException().Message;
                }
                done = true;
            });
        }

        /// <summary>Form encoding: a space becomes '+'.</summary>
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }

    /// <summary>A multipart form body with its Content-Type header.</summary>
    public class WWWForm
    {
        private readonly string boundary = "----form" + Guid.NewGuid().ToString("N");
        private readonly MemoryStream body = new MemoryStream();

        private void Part(string disposition, string contentType, byte[] content)
        {
            StringBuilder head = new StringBuilder();
            head.Append("--").Append(boundary).Append("\r\n");
            head.Append("Content-Disposition: form-data; ").Append(disposition).Append("\r\n");
            if (contentType != null)
            {
                head.Append("Content-Type: ").Append(contentType).Append("\r\n");
            }
            head.Append("\r\n");
            byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
            body.Write(headBytes, 0, headBytes.Length);
            body.Write(content, 0, content.Length);
            body.Write(new byte[] { 13, 10 }, 0, 2);
        }

        public void AddField(string fieldName, string value)
        {
            Part("name=\"" + fieldName + "\"", null, Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = "file.dat", string mimeType = "application/octet-stream")
        {
            Part("name=\"" + fieldName + "\"; filename=\"" + fileName + "\"", mimeType ?? "application/octet-stream", contents);
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "multipart/form-data; boundary=" + boundary } }; }
        }

        public byte[] data
        {
            get
            {
                MemoryStream all = new MemoryStream();
                body.WriteTo(all);
                byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                all.Write(end, 0, end.Length);
                return all.ToArray();
            }
        }
    }

    /// <summary>The device's Java side is not here: the bridge records each call.</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Player.Report("android", "new " + className + Arguments(args));
        }

        protected static string Arguments(object[] args)
        {
            return "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject j ? j.className : Convert.ToString(a))) + ")";
        }

        /// <summary>
        /// Returns nothing and runs no Java code; Unity's Call invokes the method on the device's
        /// Java object.
        /// </summary>
        public void Call(string method, params object[] args)
        {
            Player.Report("android", className + "." + method + Arguments(args));
        }

        public void CallStatic(string method, params object[] args)
        {
            Player.Report("android", className + "." + method + Arguments(args));
        }

        public T GetStatic<T>(string field)
        {
            Player.Report("android", className + "." + field);
            // A field of any type other than AndroidJavaObject comes back as default(T), such as
            // 0, false or null, rather than the Java field's value.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + field) : default(T);
        }

        /// <summary>
        /// Empty because nothing is held; Unity's Dispose releases the Java reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The old scene's objects go and the new scene is built at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Player.LoadScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Player.activeScene };
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>
        /// Always returns Ok and only records the event; Unity sends it to its analytics service
        /// and can return failure results.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = string.Join(", ", eventData.Select(pair => pair.Key + "=" + pair.Value));
            Player.Report("analytics", customEventName + (data.Length > 0 ? " {" + data + "}" : string.Empty));
            return AnalyticsResult.Ok;
        }
    }
}
