// Stand-in for the rest of the Unity engine API that the scripts call (not the engine): time,
// input, saved preferences, logging, scenes, and components that only keep their state (camera,
// renderers, animator, particles, audio). The device calls are logged so that a run shows them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
    }

    /// <summary>The host sets the pointer (mouse button 0, a finger).</summary>
    public static class Input
    {
        internal static bool held, released;
        internal static Vector3 position, delta;
        /// <summary>
        /// The button number is ignored here, unlike Unity, which reports each mouse button
        /// separately.
        /// </summary>
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonUp(int button) => released;
        public static bool anyKey => held;
        public static Vector3 mousePosition => position;
        public static float GetAxis(string axis) => axis == "Mouse X" ? delta.x : axis == "Mouse Y" ? delta.y : 0;
    }

    public static class Application
    {
        public static int targetFrameRate;

        /// <summary>The folder in PERSISTENT_DATA_PATH, else game-save in the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ??
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-save");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>Kept in playerprefs.txt in the persistent data folder, read again when that folder changes.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                if (path == file) return values;
                file = path;
                values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
                return values;
            }
        }

        static string Get(string key) => Values.TryGetValue(key, out string v) ? v : null;
        public static int GetInt(string key, int defaultValue = 0) => Get(key) is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllLines(Path.Combine(Application.persistentDataPath, "playerprefs.txt"), Values.Select(p => p.Key + "\t" + p.Value));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        /// <summary>
        /// Any camera counts here, the first found, unlike Unity, which returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();
    }

    public static class RenderSettings
    {
        public static Color fogColor;
    }

    public static class Shader
    {
        static readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public static void SetGlobalColor(string name, Color value) => colors[name] = value;
        public static Color GetGlobalColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
    }

    public class ParticleSystem : Component
    {
        float rate = 10;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public float rateOverTime { get { return system.rate; } set { system.rate = value; } }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        internal static readonly List<string> played = new List<string>();
        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend, minDistance = 1;
        /// <summary>
        /// Only records the clip name and plays no audio, unlike Unity.
        /// </summary>
        public void Play() { if (clip) played.Add(clip.name); }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("[device] Handheld.Vibrate()");
    }

    /// <summary>A device stand-in: each call without a result is logged, e.g. "[device] vibrate(3)".</summary>
    public class AndroidJavaObject
    {
        readonly string name;
        public AndroidJavaObject(string name) { this.name = name; }
        public T GetStatic<T>(string field) => (T)Activator.CreateInstance(typeof(T), name + "." + field);
        public T Call<T>(string method, params object[] args) => (T)Activator.CreateInstance(typeof(T), method + "(" + Format(args) + ")");
        public void Call(string method, params object[] args) => Debug.Log("[device] " + method + "(" + Format(args) + ")");
        static string Format(object[] args) => string.Join(", ", args.Select(a => a is long[] p ? "[" + string.Join(", ", p) + "]" : a.ToString()));
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Gizmos
    {
        public static Matrix4x4 matrix;
        public static Color color;
        /// <summary>
        /// Draws nothing here, unlike Unity, which draws the cube in the editor views.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class SpaceAttribute : Attribute { }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame, through the builder the host registered.</summary>
        public static void LoadScene(string name) => Host.pendingScene = name;
    }
}
