// Stand-in for UnityEngine (Unity engine): time, input, logging, settings, resources, JSON, audio,
// animation, camera, lights and materials. The host drives time and input frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float timeScale = 1;
        public static int frameCount;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, LeftControl,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static float scroll;

        static Vector3 pointer;

        // A locked cursor stays at the centre of the screen, as in Unity.
        public static Vector3 mousePosition
        {
            get => Cursor.lockState == CursorLockMode.Locked ? new Vector3(Screen.width / 2f, Screen.height / 2f) : pointer;
            set => pointer = value;
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// Any other axis reads 0 here, where Unity reads it from the input manager and throws for
        /// axis names it does not define.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;

        // The host's side: a key or button goes down or up before the next frame.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }

        public static void SetScroll(float amount) => scroll = amount;

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            scroll = 0;
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
    }

    // Kept in one file next to the running program, as Unity keeps them on disk: read on first use,
    // written whenever a value changes.
    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(path)) return values;
                JsonElement saved = JsonDocument.Parse(File.ReadAllText(path)).RootElement;
                foreach (JsonProperty p in saved.GetProperty("ints").EnumerateObject()) values[p.Name] = p.Value.GetInt32();
                foreach (JsonProperty p in saved.GetProperty("floats").EnumerateObject()) values[p.Name] = p.Value.GetSingle();
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(path, JsonSerializer.Serialize(new
            {
                ints = Values.Where(v => v.Value is int).ToDictionary(v => v.Key, v => v.Value),
                floats = Values.Where(v => v.Value is float).ToDictionary(v => v.Key, v => v.Value)
            }));
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        // The host's side: a fresh start reads them from the file again.
        internal static void Unload() => values = null;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Sprite : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, Func<Object>> builders = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // The host's side: what Load returns for a path, made once on first use as an asset.
        public static void Register(string path, Func<Object> build) => builders[path] = build;

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (File.Exists(file))
            {
                asset = new TextAsset(File.ReadAllText(file));
            }
            else if (builders.TryGetValue(path, out Func<Object> build))
            {
                bool wasAsset = Engine.buildingAsset;
                Engine.buildingAsset = true;
                try
                {
                    asset = build();
                }
                finally
                {
                    Engine.buildingAsset = wasAsset;
                }
            }
            if (asset != null) loaded[path] = asset;
            return asset;
        }

        // Forgets loaded assets, so that edits the game made to them are gone at the next start.
        public static void UnloadAll() => loaded.Clear();
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)Read(JsonDocument.Parse(json).RootElement, typeof(T));

        static object Read(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return e.GetString();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt32());
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                JsonElement[] items = e.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Read(items[i], element), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            object target = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            // Only public fields are read here; Unity's JsonUtility also fills private fields
            // marked SerializeField, and it needs the Serializable attribute on nested class
            // types.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (e.TryGetProperty(f.Name, out JsonElement value)) f.SetValue(target, Read(value, f.FieldType));
                else if (f.GetValue(target) == null && f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.GetValue(target) == null && f.FieldType.IsGenericType) f.SetValue(target, Activator.CreateInstance(f.FieldType));
            }
            return target;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip m_Clip;
        float startTime = -1;

        public float volume = 1;

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        /// <summary>
        /// Playback is judged by scaled Time.time here, so a time scale of 0 keeps isPlaying true
        /// forever; in Unity audio plays on regardless of Time.timeScale, and volume here changes
        /// nothing.
        /// </summary>
        public bool isPlaying => m_Clip != null && startTime >= 0 && Time.time - startTime < m_Clip.length;

        public void Play() => startTime = Time.time;
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        string state = "Idle";
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Play switches the state at once here, where Unity applies it at the next animator
        /// update, and SetBool only stores the value without driving any transition; IsName
        /// compares the plain state name only, while Unity also accepts it with its layer prefix.
        /// </summary>
        public void Play(string stateName) => state = stateName;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
    }

    public class Camera : Behaviour
    {
        static Camera cached;

        // The first enabled camera, kept until it is disabled or destroyed.
        public static Camera main
        {
            get
            {
                // Any enabled camera qualifies here; Unity's Camera.main only returns one tagged
                // MainCamera.
                if (!cached || !cached.isActiveAndEnabled) cached = Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
                return cached;
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public Color color = Color.white;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Every name gives a new shader in this stub; Unity's Shader.Find returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0;
    }

    public class Renderer : Component
    {
        [SerializeField]
        Material[] m_Materials = new Material[0];
        bool ownMaterials;

        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true;

        public Material[] sharedMaterials
        {
            get => m_Materials.ToArray();
            set
            {
                m_Materials = value.ToArray();
                ownMaterials = false;
            }
        }

        public Material sharedMaterial
        {
            get => m_Materials.FirstOrDefault();
            set => sharedMaterials = new[] { value };
        }

        // The first use gives this renderer its own copies, as in Unity.
        public Material[] materials
        {
            get
            {
                if (!ownMaterials)
                {
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m)).ToArray();
                    ownMaterials = true;
                }
                return m_Materials.ToArray();
            }
            set
            {
                m_Materials = value.ToArray();
                ownMaterials = true;
            }
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set => materials = new[] { value };
        }
    }

    public class MeshRenderer : Renderer { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;
        /// <summary>
        /// Unity reports the monitor's resolution here; this stub reports the window's width and
        /// height from Screen.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        /// <summary>
        /// Unity applies a resolution change when the current frame finishes; here width and height
        /// change at once, and the refresh rate is ignored.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode mode, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = mode;
        }
    }

    public static class QualitySettings
    {
        static int level;

        public static string[] names = { "Low", "Medium", "High" };

        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Only the quitting event is raised here; a Unity player would then shut down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class ComputeShader : Object { }

    public class RenderTexture : Object { }
}
