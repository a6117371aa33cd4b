// Stand-in for the Unity engine's runtime services: Time, Debug, Application, Screen, Input, PlayerPrefs, Resources, GUI, attributes and exceptions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Marks a private field as set from the scene or prefab. No target restriction (the game puts one on an enum).</summary>
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    /// <summary>Game time: a fixed 1/60 s per frame, advanced by EngineHost.Frame.</summary>
    public static class Time
    {
        public static float deltaTime => EngineHost.DeltaTime;
        public static float time => (float)EngineHost.time;
        public static float timeSinceLevelLoad => (float)(EngineHost.time - EngineHost.levelLoadTime);
        /// <summary>Game time as well: runs are repeatable.</summary>
        public static float realtimeSinceStartup => (float)EngineHost.time;
    }

    /// <summary>Writes to EngineHost.Log (stderr by default). Safe on any thread.</summary>
    public static class Debug
    {
        private static readonly object gate = new object();

        /// <summary>
        /// Always false in this stub, whereas Unity reports true in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);

        private static void Write(string kind, object message)
        {
            var writer = EngineHost.Log;
            if (writer == null) return;
            lock (gate)
            {
                writer.WriteLine($"[{kind}] {message}");
                writer.Flush();
            }
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public static class Application
    {
        /// <summary>-1 by default, as in Unity.</summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed to LinuxPlayer in this stub; Unity returns the platform the player actually runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => EngineHost.SystemLanguage;
        /// <summary>
        /// Fixed in this stub; Unity reports the device's current connection, which can be
        /// NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath => EngineHost.DataPath;
        /// <summary>Sets EngineHost.QuitRequested; the host decides when to stop.</summary>
        public static void Quit() => EngineHost.QuitRequested = true;
        /// <summary>
        /// Only logs the URL here; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Screen
    {
        public static int width => EngineHost.ScreenWidth;
        public static int height => EngineHost.ScreenHeight;
    }

    public enum KeyCode { Escape = 27 }

    public enum TouchPhase { Began, Moved }

    /// <summary>One finger on the screen (pixels, origin bottom-left). The host builds these for EngineHost.SetTouches.</summary>
    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.phase = phase;
        }

        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static int touchCount => EngineHost.touches.Length;
        public static Touch[] touches => (Touch[])EngineHost.touches.Clone();
        /// <summary>True during the frame after EngineHost.PressKey(key).</summary>
        public static bool GetKeyUp(KeyCode key) => EngineHost.KeyUp(key);
    }

    /// <summary>Kept in playerprefs.json under EngineHost.DataPath, loaded on first use and written on every
    /// change, so values last between runs. Thread-safe.</summary>
    public static class PlayerPrefs
    {
        private static readonly object gate = new object();
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(EngineHost.DataPath, "playerprefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                var path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                try
                {
                    if (File.Exists(path))
                        using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                            foreach (var p in doc.RootElement.EnumerateObject())
                            {
                                if (p.Value.TryGetProperty("int", out var i)) values[p.Name] = i.GetInt32();
                                else if (p.Value.TryGetProperty("string", out var s)) values[p.Name] = s.GetString();
                            }
                }
                catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException || e is InvalidOperationException)
                {
                    Debug.LogWarning($"PlayerPrefs: could not read {path}: {e.Message}");
                }
                return values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (gate) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        private static void Set(string key, object value)
        {
            lock (gate)
            {
                Values[key] = value;
                Write();
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void DeleteAll() { lock (gate) { Values.Clear(); Write(); } }

        private static void Write()
        {
            var path = FilePath;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var stream = new MemoryStream())
                {
                    using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                    {
                        w.WriteStartObject();
                        foreach (var kv in Values.OrderBy(k => k.Key, StringComparer.Ordinal))
                        {
                            w.WriteStartObject(kv.Key);
                            switch (kv.Value)
                            {
                                case int i: w.WriteNumber("int", i); break;
                                default: w.WriteString("string", (string)kv.Value); break;
                            }
                            w.WriteEndObject();
                        }
                        w.WriteEndObject();
                    }
                    var temp = path + ".tmp";
                    File.WriteAllBytes(temp, stream.ToArray());
                    File.Move(temp, path, true);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogWarning($"PlayerPrefs: could not write {path}: {e.Message}");
            }
        }
    }

    /// <summary>Reads EngineHost.ResourcesPath: text files as TextAsset, images as blank Sprites, each named
    /// after its file without extension. Paths have no extension, as in Unity. Each
    /// file gives the same asset instance every time.</summary>
    public static class Resources
    {
        private static readonly string[] textExtensions = { ".txt", ".csv", ".tsv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml", ".md" };
        private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif", ".bmp" };
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            var full = Path.Combine(EngineHost.ResourcesPath, path.Trim('/'));
            var dir = Path.GetDirectoryName(full);
            var name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    var asset = LoadFile(file);
                    if (asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
                }
            return null;
        }

        /// <summary>Every asset of that type in the folder (and below), or the single file at path.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var full = Path.Combine(EngineHost.ResourcesPath, path.Trim('/'));
            if (!Directory.Exists(full))
            {
                var single = Load(path, systemTypeInstance);
                return single == null ? new Object[0] : new[] { single };
            }
            return Directory.GetFiles(full, "*", SearchOption.AllDirectories)
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(LoadFile)
                .Where(a => a != null && systemTypeInstance.IsInstanceOfType(a))
                .ToArray();
        }

        private static Object LoadFile(string file)
        {
            lock (cache)
            {
                if (cache.TryGetValue(file, out var cached)) return cached;
                var ext = Path.GetExtension(file).ToLowerInvariant();
                // ▁
                var name = Path.GetFileNameWithoutExtension(file);
                Object asset = null;
                if (textExtensions.Contains(ext)) asset = new TextAsset(File.ReadAllText(file));
                else if (imageExtensions.Contains(ext)) asset = new Sprite();
                if (asset != null) asset.name = name;
                return cache[file] = asset;
            }
        }
    }

    public enum TextAnchor { UpperLeft }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    /// <summary>Immediate-mode GUI: labels drawn in OnGUI are recorded in EngineHost.GuiLabels.</summary>
    public static class GUI
    {
        /// <summary>
        /// Draws nothing and ignores position and style, only recording the text; Unity draws the
        /// label inside the given rectangle.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => EngineHost.AddGuiLabel(text);
    }

    /// <summary>Java bridge: only reached on Android, which this player never is.</summary>
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className) =>
            throw new NotSupportedException("AndroidJavaObject is only available on Android.");
        public FieldType GetStatic<FieldType>(string fieldName) => throw new NotSupportedException();
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => throw new NotSupportedException();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
