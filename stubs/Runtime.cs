// Stand-in for the game engine's runtime services: time, logging, the application, resources,
// input, the camera, the screen and ray casts. Written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public enum SystemLanguage { English, German }

    public static class Time
    {
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        internal static void LogException(Exception exception) { Write(exception, LogType.Exception); }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            // Only the first line is printed, to standard error, unlike Unity, which logs the
            // whole message.
            Console.Error.WriteLine(type + ": " + text.Split('\n')[0]);
            Application.Report(text, new StackTrace(2, true).ToString(), type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static bool isQuitting;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                // This comes from GAME_DATA_PATH or a save folder and is created on read, unlike
                // Unity's fixed per-platform folder.
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version
        {
            get { return typeof(Application).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion; }
        }

        public static bool isEditor { get { return Environment.GetEnvironmentVariable("GAME_EDITOR") == "1"; } }

        public static SystemLanguage systemLanguage
        {
            get { return (Environment.GetEnvironmentVariable("LANG") ?? string.Empty).StartsWith("de") ? SystemLanguage.German : SystemLanguage.English; }
        }

        // OnApplicationQuit goes to every component, then the player loop ends.
        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            foreach (MonoBehaviour m in Object.allComponents.OfType<MonoBehaviour>().ToList()) m.SendMessage("OnApplicationQuit");
        }

        internal static void Report(string message, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(message, stackTrace, type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            isQuitting = false;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        internal TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        // Reads Resources/PATH.xml beside the program.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
            // Only .xml files are read, and always as a TextAsset; Unity loads any asset type from
            // Resources folders.
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.allComponents.OfType<T>().ToArray();
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public enum KeyCode { Escape, Menu }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed, unlike Unity, which reports the real screen.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Object.allComponents.OfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera" && c.gameObject.activeInHierarchy); }
        }

        // Screen and world share one scale: x and y stay, z is as given.
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        // The nearest active box along +z whose x and y hold the origin's.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            // The direction is ignored and only box colliders count, unlike Unity, which casts
            // along the given direction.
            BoxCollider nearest = Object.allComponents.OfType<BoxCollider>()
                .Where(b => b.enabled && b.gameObject.activeInHierarchy && Holds(b, origin) && b.transform.position.z + b.size.z / 2 >= origin.z)
                .OrderBy(b => b.transform.position.z - b.size.z / 2).FirstOrDefault();
            hitInfo = new RaycastHit { collider = nearest };
            return nearest != null;
        }

        static bool Holds(BoxCollider box, Vector3 point)
        {
            Vector3 c = box.transform.position;
            return Math.Abs(point.x - c.x) <= box.size.x / 2 && Math.Abs(point.y - c.y) <= box.size.y / 2;
        }
    }
}
