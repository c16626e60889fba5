// Stand-in for UnityEngine's small services and attributes: Time, Debug (to standard output), Gizmos (draw
// nothing), Application, Screen, Cursor, PlayerPrefs (in memory, or in a file the host names), Resources (assets
// the host registers), and the inspector and start-up attributes.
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
        public static float timeScale { get; set; } = 1f;
        public static float time => (float)Engine.time;
        public static float realtimeSinceStartup => (float)Engine.realtime;
        public static int frameCount => Engine.frame;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Application
    {
        /// <summary>
        /// In this stub isPlaying is always true, while in Unity it is false in the editor outside
        /// play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Here Quit only raises a flag for the host to act on, while in Unity it closes the built
        /// player.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; } = true;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        static string _file;
        public static float GetFloat(string key, float defaultValue = 0f) => _values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetFloat(string key, float value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);

        /// <summary>
        /// Each set rewrites the whole file when the host names one, while Unity writes its
        /// preferences to disk on PlayerPrefs.Save or when the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            _values[key] = value;
            if (_file != null)
                File.WriteAllLines(_file, _values.Select(p => $"{p.Key}\t{(p.Value is int ? "int" : "float")}\t{Convert.ToString(p.Value, CultureInfo.InvariantCulture)}"));
        }

        // Empty, or what the file holds, when the host keeps them in one.
        internal static void Reset(string file)
        {
            _values.Clear();
            _file = file;
            if (file == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (!File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file).Select(l => l.Split('\t')))
                _values[line[0]] = line[1] == "int" ? (object)int.Parse(line[2], CultureInfo.InvariantCulture) : float.Parse(line[2], CultureInfo.InvariantCulture);
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => EngineHost.resources.TryGetValue(path, out var o) ? o as T : null;
    }

    public class Sprite : Object { }
    public class Texture2D : Object { }
    public class StateMachineBehaviour : ScriptableObject { }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) { this.loadType = loadType; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type[] types { get; }
        public RequireComponent(Type type, Type type2 = null) { types = new[] { type, type2 }; }
    }

    /// <summary>
    /// These inspector attributes drop their arguments in this stub, while Unity's keep them as
    /// fields, such as the header text or a range's min and max.
    /// </summary>
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class DisallowMultipleComponent : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }
}
