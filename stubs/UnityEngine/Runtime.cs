// Stand-in for the Unity engine: log, application paths, player preferences, input, screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Emit(message?.ToString() ?? "Null", string.Empty, LogType.Log);
        public static void LogWarning(object message) => Application.Emit(message?.ToString() ?? "Null", string.Empty, LogType.Warning);
        public static void LogError(object message) => Application.Emit(message?.ToString() ?? "Null", string.Empty, LogType.Error);
        public static void LogException(Exception e) => Application.Emit(e.GetType().Name + ": " + e.Message, e.StackTrace ?? string.Empty, LogType.Exception);
        /// <summary>
        /// Draws nothing here; in Unity the line shows in the Scene view while the game runs in the
        /// editor with gizmos enabled.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string dataPath { get; private set; }
        public static string streamingAssetsPath { get; private set; }
        public static string persistentDataPath { get; private set; }
        /// <summary>
        /// Always true in this stub, whereas Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>Stand-in: the last address OpenURL was given.</summary>
        public static string LastOpenedURL { get; private set; }

        /// <summary>Stand-in: sets dataPath, with StreamingAssets and Persistent under it.</summary>
        public static void SetDataPath(string path)
        {
            dataPath = path.Replace('\\', '/').TrimEnd('/');
            streamingAssetsPath = dataPath + "/StreamingAssets";
            // This stub places the persistent folder under dataPath; in Unity persistentDataPath
            // is a separate per-user folder chosen by the platform.
            persistentDataPath = dataPath + "/Persistent";
            Directory.CreateDirectory(persistentDataPath);
        }

        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Debug.Log("OpenURL " + url);
        }

        internal static void ResetLog() { logMessageReceived = null; LastOpenedURL = null; }

        internal static void Emit(string condition, string stackTrace, LogType type)
        {
            var handlers = logMessageReceived;
            if (handlers == null) return;
            foreach (LogCallback h in handlers.GetInvocationList())
            {
                try { h(condition, stackTrace, type); } catch { }
            }
        }
    }

    /// <summary>Preferences kept in a file under persistentDataPath, written at every change.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static Dictionary<string, string> Values
        {
            get
            {
                string file = File();
                if (loadedFrom != file)
                {
                    loadedFrom = file;
                    values = System.IO.File.Exists(file)
                        ? System.IO.File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 2)
                            .ToDictionary(p => Unescape(p[0]), p => Unescape(p[1]))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static string File() => Application.persistentDataPath + "/PlayerPrefs.txt";
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() =>
            System.IO.File.WriteAllLines(File(), Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void SetInt(string key, int value) => Set(key, "i" + value);
        public static void SetString(string key, string value) => Set(key, "s" + value);
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.StartsWith("i") ? int.Parse(v.Substring(1)) : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.StartsWith("s") ? v.Substring(1) : defaultValue;
    }

    public enum KeyCode { None, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow }

    /// <summary>Input state that the host or a test sets; presses and releases last one frame.</summary>
    public static class Input
    {
        static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) => held.Contains(button);
        public static bool GetMouseButtonDown(int button) => down.Contains(button);
        public static bool GetMouseButtonUp(int button) => up.Contains(button);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Stand-in: a mouse button goes down (held until released).</summary>
        public static void PressMouse(int button) { held.Add(button); down.Add(button); }
        /// <summary>Stand-in: a mouse button goes up.</summary>
        public static void ReleaseMouse(int button) { held.Remove(button); up.Add(button); }
        /// <summary>Stand-in: a key is pressed this frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame() { down.Clear(); up.Clear(); keysDown.Clear(); }
        internal static void Reset() { EndFrame(); held.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here so a host or test can pick a resolution; in Unity width and height are
        /// read-only and report the real window.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public struct LayerMask
    {
        /// <summary>
        /// The names here are a fixed table, whereas Unity reads user layer names from the project
        /// settings.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "transform" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }
}
