// Stand-in for the Unity engine: log, time, screen, application, PlayerPrefs, Resources, input and the Social leaderboard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed defaults that callers may set; in Unity these are read-only and report the real
        /// screen.
        /// </summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public static class Application
    {
        static string dataPath;
        public static string identifier = "com.game.block1010";
        public static List<string> openedURLs = new List<string>();
        public static bool isQuitRequested;

        public static string persistentDataPath
        {
            get { return dataPath ?? (persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game1010")); }
            // Settable in this stub only; Unity's persistentDataPath has no setter.
            set { dataPath = value; Directory.CreateDirectory(value); }
        }

        /// <summary>
        /// Nothing is opened; the address is only recorded and logged.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>
        /// The application keeps running: only a flag is set and OnApplicationQuit is broadcast at
        /// once, where Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            isQuitRequested = true;
            Debug.Log("Application.Quit");
            PlayerLoop.Broadcast("OnApplicationQuit");
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (file != loadedFrom)
                {
                    loadedFrom = file;
                    prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        static string Get(string key, char type)
        {
            string value;
            return Prefs.TryGetValue(key, out value) && value[0] == type ? value.Substring(2) : null;
        }

        public static int GetInt(string key, int defaultValue = 0) { return int.Parse(Get(key, 'i') ?? defaultValue.ToString()); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
        public static void SetInt(string key, int value) { Set(key, "i:" + value); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        /// <summary>
        /// Each change is written to disk at once, while Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, string value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        public static void Save()
        {
            string text = JsonSerializer.Serialize(Prefs);
            File.WriteAllText(loadedFrom, text);
        }
    }

    public static class Resources
    {
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) { assets[path] = asset; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            // A missing Sprite path yields a new blank sprite instead of the null Unity returns.
            if (!assets.TryGetValue(path, out asset) && systemTypeInstance == typeof(Sprite))
            {
                asset = assets[path] = Sprite.CreateBlank(Path.GetFileName(path));
            }
            if (asset is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return ((GameObject)asset).GetComponent(systemTypeInstance);
            }
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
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

    public static class Input
    {
        static Touch[] pending = new Touch[0], current = new Touch[0];
        static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static void SetTouches(params Touch[] touches) { pending = touches; }
        public static void PressKey(KeyCode key) { pendingKeys.Add(key); }

        internal static void BeginFrame()
        {
            current = pending;
            pending = new Touch[0];
            keys = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
        }

        internal static void EndFrame()
        {
            current = new Touch[0];
            keys.Clear();
        }
    }

    public static class Social
    {
        public static readonly Dictionary<string, long> reportedScores = new Dictionary<string, long>();

        public static LocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!reportedScores.TryGetValue(board, out best) || score > best)
            {
                reportedScores[board] = score;
            }
            if (callback != null)
            {
                callback(true);
            }
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("Leaderboard:");
            foreach (KeyValuePair<string, long> entry in reportedScores)
            {
                Console.WriteLine("  " + entry.Key + ": " + entry.Value);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public bool authenticated { get; set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}
