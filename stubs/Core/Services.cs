// Stand-in for the Unity engine (part 1, core): Time, Input, PlayerPrefs, Application, Resources, Debug and inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double unscaledTimeD;
        internal static double fixedTimeD;
        internal static float frameDelta;
        internal static float unscaledFrameDelta;
        internal static bool inFixed;
        static float scale = 1f;

        public static float time => (float)(inFixed ? fixedTimeD : timeD);
        public static float unscaledTime => (float)unscaledTimeD;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime => unscaledFrameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0f, value);
        }

        internal static void Reset()
        {
            timeD = unscaledTimeD = fixedTimeD = 0;
            frameDelta = unscaledFrameDelta = 0;
            inFixed = false;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    // Held states are set by the host; Down/Up hold for the one frame after the held state changed.
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        internal static readonly Dictionary<string, bool> keys = new Dictionary<string, bool>();
        internal static readonly bool[] mouse = new bool[3];
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> up = new HashSet<string>();
        static readonly Dictionary<string, bool> previous = new Dictionary<string, bool>();

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// An axis that was never set reads 0 here, while Unity throws ArgumentException for an
        /// axis not set up in the Input Manager and smooths keyboard axes over several frames.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        /// <summary>
        /// Gives exactly the GetAxis value, while in Unity the raw axis skips the smoothing, so the
        /// two can differ there.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        /// <summary>
        /// An unknown button name gives false here, and so do the Down and Up checks, while Unity
        /// throws ArgumentException for a button not set up in the Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => Held("b:" + buttonName);
        public static bool GetButtonDown(string buttonName) => down.Contains("b:" + buttonName);
        public static bool GetButtonUp(string buttonName) => up.Contains("b:" + buttonName);

        /// <summary>
        /// An unknown key name gives false here, while Unity throws ArgumentException for a key
        /// name it does not know.
        /// </summary>
        public static bool GetKeyDown(string name) => down.Contains("k:" + name);

        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && mouse[button];
        public static bool GetMouseButtonDown(int button) => down.Contains("m:" + button);
        public static bool GetMouseButtonUp(int button) => up.Contains("m:" + button);

        public static bool anyKeyDown => down.Count > 0;

        static bool Held(string id) => buttons.TryGetValue(id.Substring(2), out bool b) && b;

        static IEnumerable<KeyValuePair<string, bool>> Current()
        {
            foreach (var p in buttons)
            {
                yield return new KeyValuePair<string, bool>("b:" + p.Key, p.Value);
            }
            foreach (var p in keys)
            {
                yield return new KeyValuePair<string, bool>("k:" + p.Key, p.Value);
            }
            for (int i = 0; i < 3; i++)
            {
                yield return new KeyValuePair<string, bool>("m:" + i, mouse[i]);
            }
        }

        internal static void NewFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var pair in Current())
            {
                bool was = previous.TryGetValue(pair.Key, out bool p) && p;
                if (pair.Value && !was)
                {
                    down.Add(pair.Key);
                }
                else if (!pair.Value && was)
                {
                    up.Add(pair.Key);
                }
            }
            previous.Clear();
            foreach (var pair in Current())
            {
                previous[pair.Key] = pair.Value;
            }
        }

        internal static void Reset()
        {
            axes.Clear();
            buttons.Clear();
            keys.Clear();
            Array.Clear(mouse);
            down.Clear();
            up.Clear();
            previous.Clear();
            mousePosition = Vector3.zero;
        }
    }

    // Kept in memory only.
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // The last URL given to OpenURL (nothing is opened).
        public static string LastOpenedUrl;
        public static bool HasQuit;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => LastOpenedUrl = url;
        public static void Quit() => Host.Quit();

        public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);

        internal static void Reset()
        {
            LastOpenedUrl = null;
            HasQuit = false;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// Finds only objects the host put in assets under exactly this path, while Unity loads
        /// from the project's Resources folders.
        /// </summary>
        public static Object Load(string path) => assets.TryGetValue(path, out Object o) && !Object.IsNull(o) ? o : null;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            if (o is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return go.GetComponent(systemTypeInstance);
            }
            return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }

    // Logging goes nowhere; errors are kept so a host can look at them.
    public static class Debug
    {
        public static readonly List<string> Errors = new List<string>();

        public static void Log(object message)
        {
        }

        public static void LogError(object message) => Errors.Add(message?.ToString());

        /// <summary>
        /// Draws nothing, while Unity draws the ray in the Scene view for the given duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true)
        {
        }

        /// <summary>
        /// Draws nothing, while Unity draws the line in the Scene view for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true)
        {
        }

        /// <summary>
        /// Does nothing, while in the Unity editor this pauses play mode.
        /// </summary>
        public static void Break()
        {
        }

    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute() : this(8f)
        {
        }

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent)
        {
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2)
        {
            m_Type2 = requiredComponent3;
        }
    }
}
