// A plain stand-in for the game engine's services: input, screen, camera, application, cursor, immediate GUI,
// system information, player preferences, audio, art assets, renderers, HTTP (WWW) and scene management.
// Nothing is drawn and nothing is heard: sounds and opened URLs are printed as lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Quote = 39, Plus = 43, Comma = 44,
        Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Underscore = 95,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, Mouse0 = 323, Mouse1 = 324
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), holding = new HashSet<KeyCode>(), releasing = new HashSet<KeyCode>();
        static HashSet<KeyCode> tapped = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static Vector2 scroll;

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        public static bool anyKey { get { return held.Count > 0 || tapped.Count > 0; } }
        public static bool GetKey(KeyCode key) { return held.Contains(key) || tapped.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static float GetAxis(string axisName)
        {
            // Axes jump straight to -1, 0 or 1 from the arrow keys only, and an unknown axis name
            // gives 0; Unity smooths GetAxis values, and it throws ArgumentException for an axis
            // that is not set up.
            if (axisName == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
            if (axisName == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0);
            return 0;
        }

        // Start of a frame: keys given with Press are down for this frame only; Hold keeps a key down until Release.
        internal static void NextFrame()
        {
            held.ExceptWith(releasing);
            down = new HashSet<KeyCode>(pressed.Concat(holding.Where(k => !held.Contains(k))));
            held.UnionWith(holding);
            tapped = new HashSet<KeyCode>(pressed);
            pressed.Clear();
            holding.Clear();
            releasing.Clear();
            mouseScrollDelta = scroll;
            scroll = Vector2.zero;
        }

        internal static void Clear()
        {
            pressed.Clear(); holding.Clear(); releasing.Clear();
            tapped.Clear(); held.Clear(); down.Clear();
            scroll = mouseScrollDelta = Vector2.zero;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 here, unlike Unity, which reports the actual window or
        /// screen resolution.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1);

        public static Camera main
        {
            // This stub takes the first enabled camera on an active object and ignores tags,
            // unlike Unity, which looks for a camera tagged MainCamera.
            get { return (Camera)EngineHost.SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(c => c is Camera cam && cam.enabled && !cam.destroyed); }
        }

        public float aspect { get { return Screen.width / (float)Screen.height; } }

        // Viewport (0,0) is the lower left corner of the view, (1,1) the upper right; z is the distance in front.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            // Every camera is treated as orthographic and unrotated, whatever the orthographic
            // field holds; Unity also handles perspective cameras and the camera's rotation.
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (position.y - 0.5f) * 2 * orthographicSize, p.z + position.z);
        }
    }

    public static class Application
    {
        internal static Func<bool> quitHandlers;
        static string product, persistentPath, dataFolder;

        public static event Func<bool> wantsToQuit { add { quitHandlers += value; } remove { quitHandlers -= value; } }
        public static bool isPlaying { get { return true; } }
        public static int loadedLevel { get { return EngineHost.ActiveSceneIndex; } }
        /// <summary>
        /// Quit only sets HasQuit here, unlike a Unity player, which closes the application.
        /// </summary>
        public static void Quit() { EngineHost.RequestQuit(); }
        public static void OpenURL(string url) { EngineHost.Print("[url] " + url); }

        public static string productName
        {
            get { return product ?? Assembly.GetEntryAssembly()?.GetName().Name; }
            set { product = value; }
        }

        public static string dataPath
        {
            get { return dataFolder ?? AppContext.BaseDirectory.TrimEnd('/', '\\'); }
            set { dataFolder = value; }
        }

        public static string persistentDataPath
        {
            get { return persistentPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName ?? "Game"); }
            set { persistentPath = value; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string language = CultureInfo.GetCultureInfo(CultureInfo.CurrentCulture.TwoLetterISOLanguageName).EnglishName;
                return Enum.TryParse(language, out SystemLanguage result) ? result : SystemLanguage.Unknown;
            }
        }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        internal static Texture2D texture;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
    }

    public static class GUI
    {
        /// <summary>
        /// The empty body draws nothing, unlike Unity, which draws the texture into the given
        /// rectangle.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public class Event
    {
        // GUI coordinates: y counts from the top of the screen.
        public Vector2 mousePosition;
        /// <summary>
        /// A fresh event is built at every call, even outside OnGUI, unlike Unity, where
        /// Event.current is the event being processed by OnGUI.
        /// </summary>
        public static Event current { get { return new Event { mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) }; } }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }

        public static string deviceModel
        {
            get
            {
                string model = ReadFile("/sys/class/dmi/id/product_name");
                return string.IsNullOrEmpty(model) ? RuntimeInformation.OSDescription + " " + RuntimeInformation.OSArchitecture : model;
            }
        }

        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = ReadFile("/etc/machine-id");
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(id) ? deviceName : id));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        static string ReadFile(string path)
        {
            try { return File.Exists(path) ? File.ReadAllText(path).Trim() : null; }
            catch (Exception) { return null; }
        }
    }

    // Kept in a text file under persistentDataPath, one "type key value" line per key, rewritten at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = new Dictionary<string, object>();
                if (File.Exists(loadedFrom))
                    foreach (string line in File.ReadAllLines(loadedFrom))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string key = Unescape(parts[1]), value = Unescape(parts[2]);
                        if (parts[0] == "int") values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                        else if (parts[0] == "float") values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                        else values[key] = value;
                    }
                return values;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Each change is written to disk at once here, unlike Unity, which keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Values.Select(p => (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t" + Escape(p.Key) + "\t"
                + Escape(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    // Placeholder assets: each is only a name.
    public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }
    public class Texture : Object { }
    public class Texture2D : Texture { public Texture2D(string name) { this.name = name; } }
    public class Sprite : Object { public Sprite(string name) { this.name = name; } }
    public class Material : Object { public Material(string name) { this.name = name; } }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop is called, unlike Unity, where it becomes false when
            // a clip that does not loop reaches its end; volume and volumeScale are ignored.
            isPlaying = true;
            EngineHost.Print("[sound] " + name + " plays " + (clip is null ? "nothing" : clip.name) + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            if (!isPlaying) return;
            isPlaying = false;
            EngineHost.Print("[sound] " + name + " stops " + (clip is null ? "nothing" : clip.name));
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            EngineHost.Print("[sound] " + name + " plays " + (clip is null ? "nothing" : clip.name) + " once");
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];
        /// <summary>
        /// The getter returns the shared first material, unlike Unity, whose Renderer.material
        /// makes and returns a copy for this renderer.
        /// </summary>
        public Material material { get { return materials.FirstOrDefault(); } set { materials = new[] { value }; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    // A real HTTP request made in the background; a coroutine that yields it resumes once it is done.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
        volatile bool done;

        public string text { get; private set; }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public bool isDone { get { return done; } }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Task.Run(() => Send(url, postData, headers));
        }

        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (KeyValuePair<string, string> header in headers)
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    var received = new Dictionary<string, string>();
                    foreach (var header in response.Headers.Concat(response.Content.Headers)) received[header.Key] = string.Join(", ", header.Value);
                    responseHeaders = received;
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                text = "";
            }
            done = true;
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// An unknown scene name or build index throws ArgumentException here, unlike Unity, which
        /// logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName) { EngineHost.LoadLater(EngineHost.IndexOf(sceneName)); }
        public static void LoadScene(int sceneBuildIndex) { EngineHost.LoadLater(sceneBuildIndex); }
        public static Scene GetActiveScene() { return new Scene { buildIndex = EngineHost.ActiveSceneIndex, name = EngineHost.ActiveSceneName }; }
    }
}
