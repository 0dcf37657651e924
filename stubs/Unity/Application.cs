// Stand-in for Unity's application services (UnityEngine): Application, Screen, SystemInfo, Debug (to the
// console), PlayerPrefs (a file under persistentDataPath), JsonUtility (over LitJson) and Input (state the
// host sets). Settings: the project setting Assets/ProjectSettings.txt (version=...) and the environment
// variable UNITY_DATA_PATH for persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's application statics with plain process state: settings read from a text
    /// file, prefs kept in a tab-separated file, logs written to the console with text prefixes,
    /// JSON handled through LitJson, and input values that the host writes in.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8
    }

    public static class Application
    {
        static string persistent;

        public static event Func<bool> wantsToQuit;

        /// <summary>Set when a quit went through; the host stops its loop then.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>
        /// Always WindowsPlayer here, whatever machine runs it, while Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;

        public static string version => Setting("version", "1.0.0");

        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    persistent = Environment.GetEnvironmentVariable("UNITY_DATA_PATH")
                        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TeacherApp");
                    Directory.CreateDirectory(persistent);
                }
                return persistent;
            }
        }

        /// <summary>A value of Assets/ProjectSettings.txt (key=value lines).</summary>
        internal static string Setting(string key, string fallback)
        {
            string file = Path.Combine(Engine.AssetsPath, "ProjectSettings.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && line.Substring(0, eq).Trim() == key)
                    {
                        return line.Substring(eq + 1).Trim();
                    }
                }
            }
            return fallback;
        }

        internal static void Restart()
        {
            wantsToQuit = null;
            HasQuit = false;
        }

        /// <summary>Asks every wantsToQuit handler; any false cancels, as in Unity.</summary>
        public static void Quit()
        {
            if (wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Select(f => f()).ToList().Contains(false))
            {
                Debug.Log("[Application] quit cancelled");
                return;
            }
            Debug.Log("[Application] quit");
            Engine.Quit();
            HasQuit = true;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;

        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        static bool full;

        public static bool fullScreen
        {
            get => full;
            set
            {
                full = value;
                Debug.Log("[screen] " + (value ? "full screen" : "window " + width + "x" + height));
            }
        }

        /// <summary>The monitor's size (a small one, so a larger window size can be seen refused); the host may set another.</summary>
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1600, height = 900 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The size changes at once here, while Unity applies a resolution change only when the
            // current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable per machine and user.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }
    }

    public static class Debug
    {
        public static event Action<string> Logged;

        static void Write(string level, object message)
        {
            string line = level + message;
            Console.WriteLine(line);
            Logged?.Invoke(line);
        }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("[warning] ", message);
        public static void LogError(object message) => Write("[error] ", message);
        public static void LogException(Exception exception) => Write("[exception] ", exception);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return values;
            }
        }

        static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Each set or delete rewrites the whole file at once, while Unity keeps changes in
            // memory until PlayerPrefs.Save or quitting.
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        /// <summary>Forgets the cached values so the file is read again (a new start of the player).</summary>
        public static void Reload() => values = null;
    }

    public static class JsonUtility
    {
        /// <summary>
        /// LitJson also maps properties and dictionaries, while Unity's JsonUtility handles only
        /// serializable fields, so data can survive a round trip here that Unity would drop.
        /// </summary>
        public static T FromJson<T>(string json) => LitJson.JsonMapper.ToObject<T>(json);

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            var writer = new LitJson.JsonWriter { PrettyPrint = prettyPrint };
            LitJson.JsonMapper.ToJson(obj, writer);
            return writer.ToString();
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Input state that the host sets: mouse position, wheel axis, touches.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static float MouseScrollWheel { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        /// <summary>
        /// Any other axis name gives 0 here, while Unity throws an ArgumentException for an axis
        /// that is not set up in the input manager.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? MouseScrollWheel : 0f;
    }
}
