// Stand-in for Unity's runtime services (Unity engine): Application paths and log events,
// Debug, Time, Input, Screen, yield instructions, the player-prefs store, JsonUtility and the
// editor attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>Host settings of the stand-in: paths, language, screen, log sink (kept by Reset).</summary>
    [KeepOnReset]
    public static class EngineConfig
    {
        public static string DataPath = Path.GetFullPath("Assets");
        public static string PersistentPath = Path.Combine(Path.GetTempPath(), "game-persistent");
        public static string TempPath = Path.Combine(Path.GetTempPath(), "game-temp");
        public static SystemLanguage Language = SystemLanguage.English;
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;
        public static float Dpi = 160f;
        public static Action<string, string, LogType> LogSink;
        internal static HashSet<Assembly> Scripts = new HashSet<Assembly>();
        internal static Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6,
        Czech = 7, Danish = 8, Dutch = 9, English = 10, French = 14, German = 15, Japanese = 22,
        Korean = 23, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static string dataPath { get { return EngineConfig.DataPath; } }
        public static string streamingAssetsPath { get { return EngineConfig.DataPath + "/StreamingAssets"; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(EngineConfig.PersistentPath); return EngineConfig.PersistentPath; } }
        public static string temporaryCachePath { get { Directory.CreateDirectory(EngineConfig.TempPath); return EngineConfig.TempPath; } }
        public static SystemLanguage systemLanguage { get { return EngineConfig.Language; } }
        public static bool isPlaying { get { return true; } }
        public static string bundleIdentifier { get { return "com.example.game"; } }

        public static void OpenURL(string url)
        {
            // Only logs the url; Unity opens it with the system's handler.
            Debug.Log("OpenURL: " + url);
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            EngineConfig.LogSink?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Logs and warnings pass an empty stack trace to the log callbacks, where Unity passes
            // one.
            Application.Log(Convert.ToString(message), "", LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Log(Convert.ToString(message), "", LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Log(Convert.ToString(message), Environment.StackTrace, LogType.Error);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(args.Length == 0 ? format : string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float time;
        public static float unscaledTime;
        public static float fixedDeltaTime = Engine.FrameTime;
        public static int frameCount;

        public static float realtimeSinceStartup
        {
            // Moves only by the frame steps given to Advance and stands still within a frame;
            // Unity's value is wall-clock time since start.
            get { return unscaledTime; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            unscaledTime += step;
            time += deltaTime;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        static List<KeyCode> queued = new List<KeyCode>();
        static List<KeyCode> down = new List<KeyCode>();

        /// <summary>
        /// No device is read: a key is down only for the one frame after NextFrame takes it from
        /// the keys queued by Press.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        internal static void Press(KeyCode key)
        {
            queued.Add(key);
        }

        internal static void NextFrame()
        {
            down = queued;
            queued = new List<KeyCode>();
        }
    }

    public static class Screen
    {
        public static int width { get { return EngineConfig.ScreenWidth; } }
        public static int height { get { return EngineConfig.ScreenHeight; } }
        public static float dpi { get { return EngineConfig.Dpi; } }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float until;

        public WaitForSeconds(float seconds)
        {
            // The deadline is fixed when the object is made, so an instance kept and yielded again
            // waits no more; Unity times each yield from when it starts.
            until = Time.time + seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>An operation the engine advances once a frame until it reports done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Func<AsyncOperation, bool> step;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal bool Tick()
        {
            if (!isDone && step != null && step(this))
            {
                isDone = true;
                progress = 1f;
            }
            return isDone;
        }
    }

    /// <summary>The player-prefs store, kept as a JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonNode> data;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "prefs.json"); }
        }

        static Dictionary<string, JsonNode> Data
        {
            get
            {
                if (data == null)
                {
                    data = new Dictionary<string, JsonNode>();
                    if (File.Exists(FilePath) && JsonNode.Parse(File.ReadAllText(FilePath)) is JsonObject o)
                    {
                        foreach (var kv in o)
                        {
                            data[kv.Key] = kv.Value?.DeepClone();
                        }
                    }
                }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Data.TryGetValue(key, out var v) && v is JsonValue j && j.TryGetValue(out int i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Data.TryGetValue(key, out var v) && v is JsonValue j && j.TryGetValue(out string s) ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Data[key] = JsonValue.Create(value);
            // Each set rewrites the file at once, where Unity holds changes in memory until Save
            // or quit.
            Save();
        }

        public static void SetString(string key, string value)
        {
            Data[key] = JsonValue.Create(value);
            Save();
        }

        public static void Save()
        {
            var o = new JsonObject();
            foreach (var kv in Data)
            {
                o[kv.Key] = kv.Value?.DeepClone();
            }
            File.WriteAllText(FilePath, o.ToJsonString());
        }
    }

    /// <summary>Unity's JSON rules on System.Text.Json: public and [SerializeField] instance fields only.</summary>
    public static class JsonUtility
    {
        static JsonSerializerOptions options = new JsonSerializerOptions
        {
            NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } }
        };

        static JsonSerializerOptions pretty = new JsonSerializerOptions(options) { WriteIndented = true };

        static void UnityFields(JsonTypeInfo info)
        {
            // Non-object types keep System.Text.Json's own handling, so a Dictionary field is
            // written and read here, though Unity's serializer skips dictionaries.
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            info.Properties.Clear();
            for (var t = info.Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Field types need no [Serializable] here, while Unity skips fields of custom
                    // classes that lack it.
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                    {
                        var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                        var field = f;
                        p.Get = o => field.GetValue(o);
                        p.Set = (o, v) => field.SetValue(o, v);
                        info.Properties.Add(p);
                    }
                }
            }
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null || obj is IDictionary || obj is IEnumerable && !(obj is string))
            {
                return "{}";
            }
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        /// <summary>A field whose JSON value does not fit its type keeps its default, as in Unity.</summary>
        public static object FromJson(string json, Type type)
        {
            var obj = Activator.CreateInstance(type, true);
            var node = JsonNode.Parse(json) as JsonObject;
            foreach (var p in options.GetTypeInfo(type).Properties)
            {
                if (node != null && node.TryGetPropertyValue(p.Name, out var v) && v != null)
                {
                    try
                    {
                        p.Set(obj, v.Deserialize(p.PropertyType, options));
                    }
                    catch (Exception)
                    {
                        if (v is JsonValue j && j.TryGetValue(out string s) && bool.TryParse(s, out bool b) && p.PropertyType == typeof(bool))
                        {
                            p.Set(obj, b);
                        }
                    }
                }
            }
            return obj;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyAttribute : Attribute
    {
    }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The text is dropped; Unity keeps it in the attribute's header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order = 0)
        {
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
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static uint GetMonoUsedSize() { return (uint)GC.GetTotalMemory(false); }
        public static uint GetMonoHeapSize() { return (uint)GC.GetGCMemoryInfo().HeapSizeBytes; }
        /// <summary>
        /// Reports the process working set, where Unity reports the memory it has reserved.
        /// </summary>
        public static uint GetTotalReservedMemory() { return (uint)Environment.WorkingSet; }
        public static uint GetTotalAllocatedMemory() { return (uint)GC.GetTotalAllocatedBytes(); }
        public static uint GetTotalUnusedReservedMemory() { return (uint)Math.Max(0L, Environment.WorkingSet - GC.GetTotalMemory(false)); }
    }
}
