// Stand-in for the Unity 5 engine (UnityEngine): time, input, log, player settings, resources, screen, GUI,
// JSON and WWW, as the project's scripts call them. The host sets the input and the folders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public const float Step = 1f / 30f;

        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { Space = 32, A = 97 }

    public static class Input
    {
        static readonly HashSet<KeyCode> mKeysDown = new HashSet<KeyCode>();
        static readonly bool[] mHeld = new bool[3], mDown = new bool[3], mUp = new bool[3];

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) { return mKeysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return mHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mUp[button]; }

        // Host: a key pressed for the next frame
        public static void PressKey(KeyCode key) { mKeysDown.Add(key); }

        // Host: the mouse at a position, the button pressed or released for the next frame
        public static void SetMouse(int button, bool held, Vector3 position)
        {
            mousePosition = position;
            mDown[button] |= held && !mHeld[button];
            mUp[button] |= !held && mHeld[button];
            mHeld[button] = held;
        }

        internal static void EndFrame()
        {
            mKeysDown.Clear();
            Array.Clear(mDown, 0, 3);
            Array.Clear(mUp, 0, 3);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("LOG: " + message); }
        public static void LogWarning(object message) { Console.WriteLine("WARNING: " + message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
        /// <summary>
        /// Draws nothing here, whereas Unity draws this line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum RuntimePlatform { LinuxPlayer = 13, Android = 11 }

    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Portuguese = 28, Spanish = 34, Vietnamese = 39 }

    public static class Application
    {
        /// <summary>
        /// Both values are fixed here, whereas Unity reports the platform the player actually runs
        /// on.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        // The host may point it at another folder before the first PlayerPrefs call
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "OPSChallenge");
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 and 320 dpi whatever the display, whereas Unity reports the actual
        /// screen.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 320; } }
    }

    // Kept in a file of Application.persistentDataPath, written at each change, read back at the next start
    public static class PlayerPrefs
    {
        static Dictionary<string, string> mValues;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (mValues == null)
                {
                    mValues = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                                mValues[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return mValues;
            }
        }

        /// <summary>
        /// Rewrites the whole file at every change, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        static void Set(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in mValues)
                lines.Add(kv.Key + "\t" + kv.Value);
            File.WriteAllLines(FilePath, lines);
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        /// <summary>
        /// A stored value that is not a number throws FormatException here, whereas Unity returns
        /// the default for a key of another type.
        /// </summary>
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object
    {
    }

    // Text assets and sprites from the Resources folder beside the program; prefabs registered by the host
    public static class Resources
    {
        public static string mFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> mLoaded = new Dictionary<string, Object>();

        // Host: the object becomes an asset (out of the scene) loaded under that path
        public static void Register(string path, GameObject prefab)
        {
            prefab.transform.SetParent(null);
            Engine.mRoots.Remove(prefab);
            MarkAsset(prefab.transform);
            mLoaded[Key(path, typeof(GameObject))] = prefab;
        }

        static void MarkAsset(Transform t)
        {
            t.gameObject.mIsAsset = true;
            foreach (Transform child in t.mChildren)
                MarkAsset(child);
        }

        static string Key(string path, Type type) { return Path.Combine(mFolder, path) + ":" + type.Name; }

        public static Object Load(string path, Type type)
        {
            string key = Key(path, type);
            if (mLoaded.TryGetValue(key, out Object found))
                return found;
            string dir = Path.Combine(mFolder, Path.GetDirectoryName(path));
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
            if (files.Length == 0)
                return null;
            Object asset = null;
            // Only text assets and .png sprites load, and such a Sprite holds no image, unlike
            // Unity's.
            if (type == typeof(TextAsset))
                asset = new TextAsset { text = File.ReadAllText(files[0]) };
            else if (type == typeof(Sprite) && files[0].EndsWith(".png"))
                asset = new Sprite();
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                mLoaded[key] = asset;
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>
        /// Searches only scene components, leaving out destroyed ones and assets, whereas Unity
        /// also returns loaded assets.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Component c in Engine.mComponents)
                if (c is T t && !c.mDestroyed && !c.gameObject.mIsAsset)
                    list.Add(t);
            return list.ToArray();
        }
    }

    public static class GUI
    {
        internal static string mPressed;

        // Host: the button of that label is pressed during the next frame's OnGUI
        public static void Press(string label) { mPressed = label; }

        /// <summary>
        /// True when the label matches the one the host pressed, wherever position lies, whereas
        /// Unity checks for a click inside position.
        /// </summary>
        public static bool Button(Rect position, string text) { return text == mPressed; }
    }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so AddComponent adds no required component as Unity does.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
    }

    public class WWWForm
    {
        readonly List<string> mFields = new List<string>();

        public void AddField(string fieldName, string value) { mFields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", mFields)); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    // The real HTTP request, through HttpClient (and its default proxy, which the host may set)
    public class WWW
    {
        static HttpClient mClient;
        volatile bool mDone;

        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return mDone; } }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            if (mClient == null)
                mClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
                request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (KeyValuePair<string, string> h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            mClient.SendAsync(request).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    error = t.Exception.GetBaseException().Message;
                else
                {
                    text = t.Result.Content.ReadAsStringAsync().Result;
                    if (!t.Result.IsSuccessStatusCode)
                        error = (int)t.Result.StatusCode + " " + t.Result.ReasonPhrase;
                }
                mDone = true;
            });
        }
    }
}
