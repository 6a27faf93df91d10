// Stands in for Unity's engine services as the editor's play mode has them: Time (simulated), Debug
// (printed), Application, PlayerPrefs (a file in the data folder), Screen, SystemInfo, Input, Event,
// GUI, and the attributes src uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => Host.FrameTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("warning: " + message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("exception: " + exception);
    }

    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, Russian = 30 }

    public static class Application
    {
        /// <summary>
        /// The platform, editor flag, reachability and language are fixed here, where Unity reports
        /// the running device and its settings.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsEditor;
        public static bool isEditor => true;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string persistentDataPath => Host.DataFolder;
        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);
        public static void Quit() => Host.Quit();
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string Path => System.IO.Path.Combine(Host.DataFolder, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(Path))
                    foreach (var line in File.ReadAllLines(Path).Where(l => l.Contains('\t')))
                    {
                        var i = line.IndexOf('\t');
                        s_Values[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
                    }
                return s_Values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s) => System.Text.RegularExpressions.Regex.Unescape(s);

        internal static void Reset() => s_Values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;

        /// <summary>
        /// Each change is written to the file at once here, where Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Host.DataFolder);
            File.WriteAllLines(Path, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1920 by 1080 here, where Unity gives the current window or display size in
        /// pixels.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "editor-" + Environment.MachineName.ToLowerInvariant();
        public static string deviceModel => "Editor";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static bool mouseHeld, mouseUp;
        /// <summary>
        /// Only button 0 is ever reported, so the right and middle buttons always read as up,
        /// unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
    }

    public enum EventType { KeyDown = 4, Repaint = 7 }

    public sealed class Event
    {
        public EventType type;
        public KeyCode keyCode;
        public static Event current { get; internal set; }
    }

    public enum TextAnchor { UpperLeft }

    public sealed class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text) => Host.GuiButton(text);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) => this.order = order;
    }
}
