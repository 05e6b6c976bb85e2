/*
 * Stand-in for the rest of the Unity runtime API that the scripts call: logging, application and
 * time, input, camera and ray casts, renderers and materials, assets from Resources, JSON, scenes,
 * maths types and attributes. Unity's meaning, no rendering: positions ignore rotation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type);
        }
    }

    public enum SystemLanguage
    {
        English,
        Japanese,
        Unknown
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string text, LogType type)
        {
            // Listeners always receive an empty stack trace here, while Unity passes the trace of
            // the logged message.
            logMessageReceived?.Invoke(text, "", type);
        }

        /// <summary> From the process's UI culture. </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ja": return SystemLanguage.Japanese;
                    case "en": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>
        /// The platform and, below, the version are fixed values whatever the machine, while Unity
        /// reports the running player and the built application's version.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string version
        {
            get { return "1.1.2"; }
        }

        /// <summary> The environment setting UNITY_PERSISTENT_DATA_PATH gives a run its own folder. </summary>
        public static string persistentDataPath
        {
            get
            {
                // Unity reads no environment setting for this path; its persistent data folder is
                // set by the platform and the product.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "colourflip");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            // The address is only logged, while Unity hands it to the system to open.
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)StandIn.time; }
        }

        public static float realtimeSinceStartup
        {
            // This is the same simulated clock as Time.time, unlike Unity, where real time keeps
            // running while game time is paused or scaled.
            get { return (float)StandIn.time; }
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return StandIn.mousePosition; }
        }

        public static bool GetMouseButton(int button)
        {
            // Only the left button (0) can ever read as held; any other button number always gives
            // false.
            return button == 0 && StandIn.mouseHeld;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920 portrait size, while Unity reports the real window.
        /// </summary>
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }
    }

    public class Camera : Behaviour
    {
        static Camera mainCamera;

        public static Camera main
        {
            // This is never null, because a camera is made on first use, unlike Unity, which
            // returns the first enabled camera tagged MainCamera or null.
            get { return mainCamera ?? (mainCamera = new Camera()); }
        }

        /// <summary> Screen and world coincide here: the start and the tests touch world points. </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public static class Physics
    {
        /// <summary> Every active box whose world x/y bounds hold the origin, nearest (lowest z) first. </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
        {
            // The direction is ignored and only box colliders are tested, and Unity's RaycastAll
            // gives its hits in no set order, so the sort by z is this stub's own.
            var hits = new List<(float, BoxCollider)>();
            foreach (GameObject go in StandIn.AllGameObjects().Where(g => g.activeInHierarchy))
            {
                foreach (BoxCollider box in go.components.OfType<BoxCollider>())
                {
                    Vector3 scale = go.transform.lossyScale;
                    Vector3 c = go.transform.position + Vector3.Scale(scale, box.center);
                    float hx = Math.Abs(box.size.x * scale.x) / 2, hy = Math.Abs(box.size.y * scale.y) / 2;
                    if (Math.Abs(origin.x - c.x) <= hx && Math.Abs(origin.y - c.y) <= hy)
                    {
                        hits.Add((c.z, box));
                    }
                }
            }
            return hits.OrderBy(h => h.Item1).Select(h => new RaycastHit { collider = h.Item2 }).ToArray();
        }
    }

    public class Material : Object
    {
        public Material()
        {
        }

        public Material(Material source)
        {
            // Only the name is copied, and SetColor and EnableKeyword below do nothing, while a
            // Unity copy takes the source's shader and properties and those calls change them.
            name = source.name;
        }

        public void SetColor(string propertyName, Color value)
        {
        }

        public void EnableKeyword(string keyword)
        {
        }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];

        /// <summary> This renderer's own materials: a copy made by Instantiate gets copies. </summary>
        public Material[] materials
        {
            // The getter returns the stored array itself, while Unity's returns a new array on
            // each call.
            get { return m_Materials; }
            set { m_Materials = value; }
        }

        internal override void OnCloned()
        {
            m_Materials = m_Materials.Select(m => new Material(m)).ToArray();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Animation : Behaviour
    {
        public bool Play()
        {
            // Nothing plays and the result is always true, while Unity returns false when there is
            // no clip to play.
            return true;
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] bool emissionEnabled = true;
        [SerializeField] float emissionRate = 10;

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(system.emissionRate); }
                set { system.emissionRate = value.constant; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }
        }
    }

    public class Texture2D : Object
    {
        public int width;
        public int height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The pivot and pixelsPerUnit are ignored, so a Sprite keeps only its texture and
            // rect.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class AudioClip : Object
    {
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(byte[] data)
        {
            this.data = data;
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public string text
        {
            get { return new System.Text.UTF8Encoding(false).GetString(data); }
        }
    }

    /// <summary>
    /// Assets from the Resources folder beside the program: a text asset by its path without the
    /// file's extension, a ScriptableObject from its JSON.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(TextAsset));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        static Object Load(string path, Type type)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault()
                : null;
            if (file == null)
            {
                return null;
            }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                ? (Object)JsonConvert.DeserializeObject(File.ReadAllText(file), type)
                : new TextAsset(File.ReadAllBytes(file));
            asset.name = Path.GetFileName(full);
            return asset;
        }

        /// <summary>
        /// Unloading does nothing in this stub.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // Newtonsoft also fills public properties and skips private fields, even those marked
            // with this SerializeField, while Unity's JsonUtility uses public and SerializeField
            // fields only.
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad,
        BeforeSceneLoad
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad)
        {
        }

        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            this.loadType = loadType;
        }

        public RuntimeInitializeLoadType loadType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color blue { get { return new Color(0, 0, 1); } }
        public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f); } }
        public static Color white { get { return new Color(1, 1, 1); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary> Like Unity, the scene is loaded at the end of the current frame. </summary>
        public static void LoadScene(string sceneName)
        {
            StandIn.RequestScene(sceneName);
        }
    }
}
