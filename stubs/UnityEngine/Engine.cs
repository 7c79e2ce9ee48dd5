// Stand-in for the rest of the Unity engine that the game's scripts call: time, input, logging,
// resources, JSON, application settings, cameras, animation, audio, rendering components, colliders,
// canvases and coroutine waits. Plain placeholders: nothing is drawn or heard; timings are kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeAsDouble, realtimeAsDouble;
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float time { get { return (float)timeAsDouble; } }
        public static float realtimeSinceStartup { get { return (float)realtimeAsDouble; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            deltaTime = seconds * timeScale;
            timeAsDouble += deltaTime;
            realtimeAsDouble += seconds;
        }

        internal static void Reset()
        {
            timeAsDouble = realtimeAsDouble = 0;
            deltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return EngineHost.KeyDown(key); }
    }

    public enum LogType { Log, Exception }

    /// <summary>To the listeners of Application.logMessageReceived, else to the console.</summary>
    public static class Debug
    {
        /// <summary>A release build: false, unless a test's own call makes it a development build.</summary>
        public static bool isDebugBuild { get; internal set; }
        public static void DevelopmentBuildForTest() { isDebugBuild = true; }
        public static void Log(object message) { Application.Log(message + "", LogType.Log); }
    }

    public static class Resources
    {
        public static Object Load(string path) { return EngineHost.LoadResource(path); }
    }

    /// <summary>Through System.Text.Json; engine objects are written as null.</summary>
    public static class JsonUtility
    {
        class ObjectReference : JsonConverter<Object>
        {
            public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }
            public override Object Read(ref Utf8JsonReader reader, Type t, JsonSerializerOptions o) { reader.Skip(); return null; }
            public override void Write(Utf8JsonWriter writer, Object value, JsonSerializerOptions o) { writer.WriteNullValue(); }
        }

        static JsonSerializerOptions Options(bool pretty)
        {
            JsonSerializerOptions o = new JsonSerializerOptions { WriteIndented = pretty, TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } } };
            o.Converters.Add(new ObjectReference());
            return o;
        }

        /// <summary>Unity's rule: the public and [SerializeField] fields, no properties.</summary>
        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            foreach (FieldInfo f in info.Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint) { return JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint)); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, Options(false)); }
    }

    public static class Application
    {
        /// <summary>The host sets it; the phone would give the app's own folder.</summary>
        public static string persistentDataPath { get; set; } = "save";
        public static void Quit() { EngineHost.Quit(); }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void ClearLog() { logMessageReceived = null; }
        internal static void Log(string message, LogType type)
        {
            if (logMessageReceived == null) Console.WriteLine(message);
            else logMessageReceived(message, "", type);
        }
    }

    public static class QualitySettings
    {
        internal static int level = 3;
        public static string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return EngineHost.SceneObjects().Where(go => go.tag == "MainCamera" && go.activeInHierarchy).Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return state == name; }
    }

    /// <summary>Remembers the state played, triggers, bools and layer weights; a state lasts stateLength seconds.</summary>
    public class Animator : Behaviour
    {
        public string[] layers = { "Base Layer" };
        public float stateLength = 1f;
        public float speed = 1f;
        string state = "";
        float stateTime;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        readonly List<string> triggers = new List<string>();

        void OnEnable() { stateTime = 0; }
        void Update() { stateTime += Time.deltaTime * speed; }

        public void Play(string stateName) { state = stateName; stateTime = 0; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public int GetLayerIndex(string layerName) { return Array.IndexOf(layers, layerName); }
        public void SetLayerWeight(int layerIndex, float weight) { weights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) { return weights.TryGetValue(layerIndex, out float w) ? w : 0f; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = state, length = stateLength, normalizedTime = stateTime / stateLength };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { objName = name, length = lengthSamples / (float)frequency };
        }
    }

    /// <summary>Plays nothing; isPlaying holds from Play until the clip's length has passed in real time, or until Stop when looping.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        bool playing;
        double started;

        public void Play() { playing = true; started = Time.realtimeAsDouble; }
        public void Stop() { playing = false; }
        public bool isPlaying { get { return playing && clip != null && (loop || Time.realtimeAsDouble - started < clip.length); } }
    }

    [Serializable]
    public class Material
    {
        public Color color = Color.white;
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material() };
        public Material material { get { return materials[0]; } set { materials[0] = value; } }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Collider2D : Behaviour { }
    public class CircleCollider2D : Collider2D { }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float planeDistance = 100f;
        public string sortingLayerName = "Default";
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal object routine; }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Game time: it does not end while Time.timeScale is 0.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
