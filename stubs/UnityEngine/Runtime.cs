// Part of the plain stand-in for the Unity engine (see Engine.cs): time, logging, saved settings,
// JSON, resources, and the plain components and assets that the game's scripts touch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the parts of Unity's runtime that the game touches: a fixed-step clock, console
    /// logging, PlayerPrefs kept in a JSON file, a JsonUtility built on Newtonsoft.Json with
    /// Unity's field rules, and Resources, which builds each registered prefab once or reads a
    /// ScriptableObject from a JSON file. The components and assets it provides do little or
    /// nothing. SerializedFields chooses which fields count as serialized, for JsonUtility and also
    /// for the Instantiate copy, which points references to objects inside the copied hierarchy at
    /// their copies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is thrown away here, unlike Unity, which adds the required component
        /// whenever this one is added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    /// <summary>Simulated time: every frame is 0.02 seconds, so runs repeat exactly.</summary>
    public static class Time
    {
        internal const float FrameSeconds = 0.02f;
        internal static double _time, _real, _deltaTime;
        internal static int _frame;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup => (float)_real;

        internal static void Advance()
        {
            _frame++;
            _real += FrameSeconds;
            _deltaTime = FrameSeconds * timeScale;
            _time += _deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public class Logger
    {
        public ILogHandler logHandler { get; set; }
    }

    public static class Debug
    {
        internal static readonly ILogHandler Console = new ConsoleLogHandler();

        public static Logger logger { get; } = new Logger { logHandler = Console };
        /// <summary>
        /// This is always true here, whereas in Unity it is false in a release player.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => logger.logHandler.LogFormat(LogType.Log, null, "{0}", message);
        public static void LogException(Exception exception) => logger.logHandler.LogException(exception, null);

        private class ConsoleLogHandler : ILogHandler
        {
            public void LogFormat(LogType logType, Object context, string format, params object[] args) =>
                System.Console.WriteLine(string.Format(format, args));

            public void LogException(Exception exception, Object context) => System.Console.WriteLine(exception);
        }
    }

    public enum SystemLanguage { English, Russian, Unknown }

    public static class Application
    {
        private static string _persistentDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "RayTrace");

        /// <summary>The setter is stand-in only: the host or a test points the saved data elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }

        /// <summary>Read from the environment's LANG, as a device reports its language.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("ru") ? SystemLanguage.Russian : lang.StartsWith("en") || lang == "C" ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// This is always 0 here, whereas Unity reports the screen's dots per inch and gives 0 only
        /// when that is not known.
        /// </summary>
        public static float dpi => 0f;
        public static int sleepTimeout { get; set; }
    }

    /// <summary>Kept as JSON in a file under the persistent data path, written on every change.</summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static string _path;
        private static Store _store;

        private static Store Data
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != _path)
                {
                    _path = path;
                    _store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) : new Store();
                }
                return _store;
            }
        }

        private static void Save() => File.WriteAllText(_path, JsonConvert.SerializeObject(_store));

        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Data.Ints[key] = value;
            // The file is rewritten at once here, unlike Unity, which keeps the change in memory
            // until PlayerPrefs.Save or a normal quit.
            Save();
        }

        public static void SetString(string key, string value)
        {
            Data.Strings[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            _store = new Store();
            Save();
        }
    }

    /// <summary>Unity's field rules: public or [SerializeField] fields, not static, const, readonly or [NonSerialized].</summary>
    internal static class SerializedFields
    {
        internal static IEnumerable<FieldInfo> Fields(Type type, Type stop)
        {
            for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))) yield return f;
            }
        }

        /// <summary>Whether a value of this type is written by JsonUtility: plain data, not objects or events.</summary>
        internal static bool IsData(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t.IsArray) return IsData(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsData(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Events.UnityEventBase).IsAssignableFrom(t) && !t.IsGenericType;
        }

        /// <summary>Copies serialized fields for Instantiate; references inside the copied hierarchy point at the copies.</summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(source.GetType(), typeof(Component)))
            {
                if (Copy(f.GetValue(source), f.FieldType, map, out var value)) f.SetValue(target, value);
            }
        }

        private static bool Copy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || value is string || type.IsPrimitive || type.IsEnum) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out var mapped)) copy = mapped;
                return true;
            }
            if (value is Events.UnityEventBase)
            {
                copy = Activator.CreateInstance(value.GetType());
                (value as Events.UnityEvent)?.CopyPersistentTo((Events.UnityEvent)copy, o => map.TryGetValue(o, out var mapped) ? mapped : o);
                return true;
            }
            if (type.IsValueType) return true;
            if (value is Array array)
            {
                var element = type.GetElementType();
                var result = Array.CreateInstance(element, array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    if (Copy(array.GetValue(i), element, map, out var e)) result.SetValue(e, i);
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Copy(item, element, map, out var e) ? e : null);
                copy = list;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType) return false;
            copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            foreach (var f in Fields(type, null))
            {
                if (Copy(f.GetValue(value), f.FieldType, map, out var v)) f.SetValue(copy, v);
            }
            return true;
        }
    }

    public static class JsonUtility
    {
        private class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                SerializedFields.Fields(objectType, typeof(ScriptableObject)).Where(f => SerializedFields.IsData(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, Settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> Built = new Dictionary<string, GameObject>();

        /// <summary>
        /// A prefab that the host registered, or a ScriptableObject read from Resources/&lt;path&gt;.json
        /// beside the game.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (Prefabs.TryGetValue(path, out var build))
            {
                if (!Built.TryGetValue(path, out var prefab))
                {
                    Engine.BuildingPrefab = true;
                    try { Built[path] = prefab = build(); }
                    finally { Engine.BuildingPrefab = false; }
                }
                return typeof(T) == typeof(GameObject) ? prefab as T : prefab.GetComponent(typeof(T)) as T;
            }
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(file)) return null;
            // Each call makes a new instance here, whereas Unity returns the same loaded asset on
            // later loads of that path.
            var asset = ScriptableObject.CreateInstance(typeof(T));
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            asset.name = Path.GetFileName(path);
            return (T)(Object)asset;
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    /// <summary>
    /// This class has no members here, unlike Unity's Random, which has Range, value and the rest.
    /// </summary>
    public static class Random
    {
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
    }

    /// <summary>No animation runs here: Play records the state, and there are no states or transitions.</summary>
    public class Animator : Behaviour
    {
        internal int _state;

        public static int StringToHash(string name) => (name ?? "").Aggregate(-2128831035, (h, c) => unchecked((h ^ c) * 16777619));
        /// <summary>
        /// HasState and IsInTransition always give false here, whereas in Unity the answers depend
        /// on the controller's states.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => false;
        public void Play(int stateNameHash) => _state = stateNameHash;
        public void Play(string stateName) => Play(StringToHash(stateName));
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName));
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { shortNameHash = _state };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] internal MinMaxGradient _startColor;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public MinMaxGradient startColor { get { return _system._startColor; } set { _system._startColor = value; } }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
        }
    }

    /// <summary>A blank placeholder asset.</summary>
    public class Material : Object
    {
        internal readonly Dictionary<string, Color> Colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => Colors[name] = value;
    }

    /// <summary>A blank placeholder asset.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>A blank placeholder asset.</summary>
    public class Font : Object
    {
    }

    public enum FontStyle { Normal, Bold }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Stands in for the Android activity that shows the ads: a call is printed and does nothing more.</summary>
    public class AndroidJavaObject
    {
        private readonly string _name;

        public AndroidJavaObject(string className) { _name = className; }

        public void Call(string methodName, params object[] args) =>
            Debug.Log("[Android] " + _name + "." + methodName + "(" + string.Join(", ", args) + ")");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly string _className;

        public AndroidJavaClass(string className) : base(className) { _className = className; }

        /// <summary>
        /// This builds a new T from the text class.field and reads no Java field, unlike Unity,
        /// which returns the value of the static field.
        /// </summary>
        public T GetStatic<T>(string fieldName) => (T)Activator.CreateInstance(typeof(T), _className + "." + fieldName);
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName) { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>Prints the event; nothing is sent.</summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Debug.Log("[Analytics] " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
    }
}
