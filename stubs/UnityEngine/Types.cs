// Stand-in for the Unity engine (see Object.cs): values, time, input, platform, storage, scenes,
// and the few components that the game's scripts touch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a); }
    }

    public class Material
    {
        public Color color = Color.white;
        public int renderQueue;
    }

    public class Renderer : Behaviour
    {
        /// <summary>
        /// A plain field here, shared with any copy made by Instantiate; Unity's material property
        /// gives each renderer its own copy on first access.
        /// </summary>
        public Material material = new Material();
    }

    public class Collider : Behaviour { }

    // What a text object draws.
    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    // Stand-in for the sound device: playing prints a line.
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        /// <summary>
        /// Once Play is called, this stays true with no clip at all, while in Unity it turns false
        /// when the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("audio: play " + name + " at volume " + volume.ToString(CultureInfo.InvariantCulture));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1024 by 768 here; Unity reports the real window size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    // An orthographic camera looking along +z; orthographicSize is half the screen height in world units.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The first active Camera found here; Unity's main is the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }

        float unitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        /// <summary>
        /// position.z is ignored and the result takes the camera's own z; Unity reads position.z as
        /// the distance in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 offset = new Vector3(position.x - Screen.width * 0.5f, position.y - Screen.height * 0.5f, 0f);
            return transform.position + offset * unitsPerPixel;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = (position - transform.position) * (1f / unitsPerPixel);
            return new Vector3(offset.x + Screen.width * 0.5f, offset.y + Screen.height * 0.5f, 0f);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        // Every collider is a box of its object's scale around its position. The ray goes along +z,
        // as from the GUI camera, and hits the nearest enabled collider whose layer is in the mask.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float nearest = maxDistance;
            foreach (GameObject go in Engine.s_objects)
            {
                Collider collider = go.GetComponent<Collider>();
                if (collider == null || !collider.enabled || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                Vector3 center = go.transform.position;
                Vector3 size = go.transform.lossyScale;
                float distance = center.z - origin.z;
                if (Math.Abs(origin.x - center.x) <= size.x * 0.5f && Math.Abs(origin.y - center.y) <= size.y * 0.5f &&
                    distance >= 0f && distance <= nearest)
                {
                    nearest = distance;
                    hitInfo.collider = collider;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Sums the dt values given to Frame rather than wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            realtimeSinceStartup += dt;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            timeScale = 1f;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    // A press or release set by Engine.SetInput lasts one frame; phones get it as a touch.
    public static class Input
    {
        internal static Vector3 s_position;
        internal static bool s_down, s_up;

        public static Vector3 mousePosition { get { return s_position; } }
        /// <summary>
        /// Only button 0 ever reports a press or release here; Unity also reports the other mouse
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
        /// <summary>
        /// Always 0 here; Unity returns the axis's current input value.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }

        public static int touchCount
        {
            get
            {
                bool phone = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
                return phone && (s_down || s_up) ? 1 : 0;
            }
        }

        public static Touch GetTouch(int index)
        {
            // The index is not checked, unlike Unity, which throws for an index at or past
            // touchCount.
            return new Touch { position = new Vector2(s_position.x, s_position.y), phase = s_down ? TouchPhase.Began : TouchPhase.Ended };
        }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

    public static class Application
    {
        public static RuntimePlatform platform { get { return Engine.platform; } }
        public static string loadedLevelName { get { return Engine.s_activeScene; } }
        public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
    }

    public static class Resources
    {
        // A blank placeholder object for an asset file shipped under the Resources folder beside the program.
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Path.GetFileName(path);
            if (!Directory.Exists(folder) || Directory.GetFiles(folder, file + ".*").Length == 0) return null;
            return Engine.Asset(file) as T;
        }

        // Nothing is cached here to unload.
        public static void UnloadUnusedAssets() { }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return s_values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { s_values[key] = value; }
        public static void SetFloat(string key, float value) { s_values[key] = value; }
        public static void SetString(string key, string value) { s_values[key] = value; }
        public static bool HasKey(string key) { return s_values.ContainsKey(key); }

        // One line a key: its kind (i, f or s), the key and the value, split by tabs.
        public static void Save()
        {
            if (Engine.playerPrefsFile == null) return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in s_values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                lines.Add(kind + "\t" + pair.Key + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(Engine.playerPrefsFile, lines);
        }

        internal static void Load()
        {
            s_values.Clear();
            if (Engine.playerPrefsFile == null || !File.Exists(Engine.playerPrefsFile)) return;
            foreach (string line in File.ReadAllLines(Engine.playerPrefsFile))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                if (parts[0] == "i") s_values[parts[1]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                else if (parts[0] == "f") s_values[parts[1]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                else s_values[parts[1]] = parts[2];
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = Engine.s_activeScene }; }

        // As in Unity, the load takes effect at the end of the frame.
        public static void LoadScene(string sceneName) { Engine.s_pendingScene = sceneName; }

        internal static void Loaded() { sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); }
        internal static void Reset() { sceneLoaded = null; }
    }
}
