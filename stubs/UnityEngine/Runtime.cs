// Stand-in for UnityEngine's runtime services: Time (from the stand-in frame loop), Application (levels the
// host registered, platform set by the host, ExternalCall/OpenURL/Quit recorded), PlayerPrefs (in memory),
// Input (state the host sets), Debug (to the console), Resources (assets the host registered), Screen,
// the coroutine yield types, enums and attributes. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, realtimeSinceStartup, fixedTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount;
        internal static float timeSinceLevelLoadStart;
        public static float timeSinceLevelLoad { get { return time - timeSinceLevelLoadStart; } }
        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = fixedTime = timeSinceLevelLoadStart = 0f;
            fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer,
        WindowsEditor, IPhonePlayer, Android, LinuxPlayer, FlashPlayer
    }

    public static class Application
    {
        public static string loadedLevelName = "";
        public static int loadedLevel = -1;
        public static RuntimePlatform platform { get { return EngineHost.Platform; } }
        public static bool isWebPlayer
        {
            get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; }
        }
        public static bool isEditor
        {
            get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; }
        }
        public static bool isLoadingLevel { get { return EngineHost.pendingLevel != null; } }

        // The project's data folder; like a Unity project it holds a Resources folder.
        public static readonly string dataPath = MakeDataPath();
        /// <summary>
        /// Unity's dataPath is the editor's Assets folder or the player's data folder. Here it is a
        /// folder made for each process under the system temp path, with a Resources folder created
        /// in it.
        /// </summary>
        static string MakeDataPath()
        {
            string path = Path.Combine(Path.GetTempPath(), "paintball-data-" + Environment.ProcessId);
            Directory.CreateDirectory(Path.Combine(path, "Resources"));
            return path.Replace('\\', '/');
        }

        // The level is loaded at the end of the current frame, as in Unity.
        public static void LoadLevel(string name) { EngineHost.pendingLevel = name; }
        public static void LoadLevel(int index)
        {
            if (index >= 0 && index < EngineHost.Levels.Count) LoadLevel(EngineHost.Levels[index].Key);
            else Debug.LogError("Level index " + index + " is not in the build settings.");
        }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            LoadLevel(name);
            return EngineHost.pendingOperation = new AsyncOperation();
        }

        public static void ExternalCall(string functionName, params object[] args)
        {
            EngineHost.ExternalCalls.Add(functionName + "(" + string.Join(",", args.Select(a => Convert.ToString(a))) + ")");
        }
        public static void ExternalEval(string script) { EngineHost.ExternalCalls.Add("eval:" + script); }
        public static void OpenURL(string url) { EngineHost.OpenedURLs.Add(url); }
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) { s_values[key] = value; }
        public static void SetString(string key, string value) { s_values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return s_values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }
        public static void DeleteAll() { s_values.Clear(); }
    }

    public static class Input
    {
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static readonly HashSet<string> s_held = new HashSet<string>(), s_previous = new HashSet<string>();
        public static Vector3 mousePosition;

        /// <summary>Host side: an axis value, held until changed.</summary>
        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }
        /// <summary>Host side: a virtual button or key name held down or released.</summary>
        public static void SetButton(string buttonName, bool down)
        {
            if (down) s_held.Add(buttonName); else s_held.Remove(buttonName);
        }

        /// <summary>Host side: a key held down or released.</summary>
        public static void SetKey(KeyCode key, bool down) { SetButton("key:" + key, down); }
        /// <summary>Host side: a mouse button (0 left, 1 right, 2 middle) held down or released.</summary>
        public static void SetMouseButton(int button, bool down) { SetButton("mouse:" + button, down); }

        public static bool GetKey(KeyCode key) { return GetButton("key:" + key); }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown("key:" + key); }
        public static bool GetKeyUp(KeyCode key) { return GetButtonUp("key:" + key); }
        public static bool GetMouseButton(int button) { return GetButton("mouse:" + button); }
        public static bool GetMouseButtonDown(int button) { return GetButtonDown("mouse:" + button); }
        public static bool GetMouseButtonUp(int button) { return GetButtonUp("mouse:" + button); }

        /// <summary>
        /// An axis name that was never set gives 0 here. Unity throws an ArgumentException for an
        /// axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static bool GetButton(string buttonName) { return s_held.Contains(buttonName); }
        /// <summary>
        /// GetButton reads the live held set, while Down and Up compare the snapshots that
        /// BeginFrame takes. So a press set mid-frame shows in GetButton at once but in
        /// GetButtonDown only after the next BeginFrame. In Unity all three read the same per-frame
        /// state.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return s_frameHeld.Contains(buttonName) && !s_previous.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return !s_frameHeld.Contains(buttonName) && s_previous.Contains(buttonName); }

        static readonly HashSet<string> s_frameHeld = new HashSet<string>();
        internal static void BeginFrame()
        {
            s_previous.Clear();
            s_previous.UnionWith(s_frameHeld);
            s_frameHeld.Clear();
            s_frameHeld.UnionWith(s_held);
        }
        internal static void Reset() { s_axes.Clear(); s_held.Clear(); s_previous.Clear(); s_frameHeld.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Debug
    {
        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context object is ignored here. Unity uses it to select that object when the message
        /// is clicked in the Console.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Error: ", exception); }
        /// <summary>
        /// Empty here, where Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        static void Write(string level, object message)
        {
            string line = level + (message == null ? "Null" : message.ToString());
            EngineHost.Logs.Add(line);
            if (EngineHost.Echo != null) EngineHost.Echo(line);
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            return EngineHost.Resources.TryGetValue(path, out asset) ? asset : null;
        }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values the host may change. In Unity, width and height are read-only and
        /// report the real screen or window size.
        /// </summary>
        public static int width = 1024, height = 768;
        public static bool lockCursor, showCursor = true, fullScreen;
    }

    public static class QualitySettings
    {
        public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int s_level = 3;
        public static int antiAliasing;
        public static int GetQualityLevel() { return s_level; }
        public static void SetQualityLevel(int index) { s_level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static void IncreaseLevel(bool applyExpensiveChanges = false) { SetQualityLevel(s_level + 1); }
        public static void DecreaseLevel(bool applyExpensiveChanges = false) { SetQualityLevel(s_level - 1); }
        internal static void Reset() { s_level = 3; antiAliasing = 0; }
    }

    public struct LayerMask
    {
        /// <summary>The project's layer names by index: Unity's built-in ones, and those the host adds.</summary>
        public static readonly string[] layerNames = MakeNames();
        static string[] MakeNames()
        {
            var names = new string[32];
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            return names;
        }
        public static int NameToLayer(string layerName) { return Array.IndexOf(layerNames, layerName); }
    }

    // ---------------------------------------------------------------- coroutines
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 here, unlike Unity, which reports values between them while the load runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string methodName;
        internal object wait;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;
        internal void Finish() { done = true; }

        // Whether the coroutine may go on in this frame's coroutine pass.
        internal bool Ready()
        {
            if (wait is WaitForEndOfFrame || wait is WaitForFixedUpdate) return false;
            if (wait is WaitForSeconds) return Time.time + 1e-5f >= resumeAt;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is WWW) return ((WWW)wait).isDone;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            return Time.frameCount > yieldFrame;
        }
    }

    // ---------------------------------------------------------------- enums and attributes
    public enum KeyCode { None, Tab, Escape, Space, Alpha1, Alpha2, Alpha3, Alpha4, F, R, T, LeftShift, LeftControl, LeftAlt }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    /// <summary>Marks a method that may be called remotely (Unity's attribute, used by Photon).</summary>
    [AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }
    // Flash-export markers; they do nothing outside Unity's Flash build.
    public sealed class NotConverted : Attribute { }
    public sealed class NotRenamed : Attribute { }
}
