// Stand-in for the Unity engine: a plain replacement with only the members that src/ and the host
// call. Objects carry components; messages are called by name as Unity does; Engine.Step runs one
// frame (Start, one FixedUpdate, trigger checks, Update, coroutines, animators).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        // The maximum is excluded, as in Unity's int overload.
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        private static string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "runner-game");

        /// <summary>
        /// Always LinuxPlayer, whatever machine runs it.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        // Both data folders are one folder here; a test points it at a temporary one.
        public static string persistentDataPath
        {
            // Reading creates the folder, and unlike Unity's the path can be set.
            get { Directory.CreateDirectory(folder); return folder; }
            set { folder = value; }
        }

        public static string dataPath => persistentDataPath;
    }

    // Kept in PlayerPrefs.json in the data folder, written on every set.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string file;

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != file)
                {
                    file = path;
                    values = File.Exists(path) ? JsonUtility.FromJson<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(file, JsonUtility.ToJson(values));
        }
    }

    // Hands on to System.Text.Json, public fields included.
    public static class JsonUtility
    {
        /// <summary>
        /// Unlike Unity's JsonUtility, this serializes dictionaries, which PlayerPrefs and the
        /// HeroEditor stub store here.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        // Clones a prefab or scene object with its components' public and [SerializeField] fields.
        public static GameObject Instantiate(GameObject original)
        {
            GameObject clone = new GameObject(original.name + "(Clone)") { tag = original.tag };
            clone.activeSelf = original.activeSelf;
            foreach (Component c in original.components)
            {
                Component copy = c is Transform ? clone.transform : clone.Attach(c.GetType());
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        {
                            // Values are copied as they stand, so a list or other reference field
                            // is shared between original and clone, where Unity clones serialized
                            // lists.
                            f.SetValue(copy, f.GetValue(c));
                        }
                    }
                }
            }
            clone.Activate();
            return clone;
        }

        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                // Destruction is at once: the object equals null for the rest of the frame, where
                // Unity waits until the frame's end, and no OnDisable or OnDestroy is sent.
                go.components.ForEach(c => c.destroyed = true);
            }
            obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.Live().SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        internal bool prefab;

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = (Transform)Attach(typeof(Transform));
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; internal set; }
        internal bool InScene => activeSelf && !prefab && !destroyed;

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Attach(typeof(T));
            if (InScene)
            {
                c.Enable();
            }
            return c;
        }

        internal Component Attach(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        // Objects carry no children here, so the search covers the object itself.
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() where T : Component => GetComponent<T>();

        public void SetActive(bool value)
        {
            bool wasActive = activeSelf;
            activeSelf = value;
            if (value && !wasActive)
            {
                Activate();
            }
            else if (!value && wasActive)
            {
                // OnDisable for the components that had OnEnable.
                components.Where(c => c.awoken).ToList().ForEach(c => c.Call("OnDisable"));
            }
        }

        internal void Activate()
        {
            if (InScene)
            {
                components.ToList().ForEach(c => c.Enable());
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                // A message that no component has is ignored silently, where Unity's default logs
                // an error.
                mb.Call(methodName, value);
            }
        }

        public static GameObject Find(string name) => Engine.Live().FirstOrDefault(go => go.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().FirstOrDefault(go => go.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(go => go.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();

        // Awake once, then OnEnable, each time the object becomes active in the scene.
        internal void Enable()
        {
            // A disabled behaviour gets neither Awake nor OnEnable here; Unity still calls Awake
            // on it.
            if (this is Behaviour b && !b.enabled)
            {
                return;
            }
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        // Calls a message by name, as Unity does, whatever the method's access.
        internal void Call(string message, object value = null)
        {
            MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || destroyed)
            {
                return;
            }
            try
            {
                m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public void Translate(Vector3 translation)
        {
            position = position + translation;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it sends no OnEnable or OnDisable, unlike Unity's property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            c.Next();
            return c;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wait;

        internal void Next()
        {
            if (routine.MoveNext())
            {
                // Only WaitForSeconds delays; anything else yielded, a nested Coroutine included,
                // resumes on the next frame, where Unity waits for the nested one to finish.
                wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
            }
            else
            {
                Engine.coroutines.Remove(this);
            }
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class AudioSource : Behaviour
    {
        // No sound device here: playing is silent.
        public void Play()
        {
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Contains(Vector2 p, Vector2 extent)
        {
            // The size is not scaled by the transform and has no offset, and boxes whose edges
            // only touch do not overlap.
            return Math.Abs(p.x - transform.position.x) < (size.x + extent.x) / 2 && Math.Abs(p.y - transform.position.y) < (size.y + extent.y) / 2;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }

    public class AnimationClip
    {
        public string name;
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public struct AnimatorStateInfo
    {
        private readonly string name;

        internal AnimatorStateInfo(string name)
        {
            this.name = name;
        }

        public bool IsName(string stateName) => stateName == name;
    }

    public class Animator : Behaviour
    {
        // The controller's clips that play once; "" is the looping state the bools choose.
        public List<AnimationClip> clips = new List<AnimationClip>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private AnimationClip playing;
        private float time;

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        /// <summary>
        /// The layer index is ignored.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(playing?.name ?? "");

        public void Play(string stateName)
        {
            // A state with no clip throws here, where Unity logs a warning.
            playing = clips.First(c => c.name == stateName);
            time = 0;
        }

        // Fires the clip's events that fall in this frame, then leaves the clip at its end.
        internal void Advance(float deltaTime)
        {
            AnimationClip clip = playing;
            if (clip == null)
            {
                return;
            }
            float from = time;
            time += deltaTime;
            foreach (AnimationEvent e in clip.events.Where(e => e.time >= from && e.time < time))
            {
                gameObject.SendMessage(e.functionName, e.stringParameter);
            }
            if (time >= clip.length && playing == clip)
            {
                playing = null;
            }
        }
    }

    // The engine's player loop, driven by the host.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static IEnumerable<GameObject> Live() => objects.Where(go => go.InScene).ToList();

        // An object that is not in the scene, to instantiate from.
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name) { prefab = true };
            objects.Remove(go);
            return go;
        }

        // Destroys what was not kept across scene loads, or everything.
        public static void Unload(bool all)
        {
            foreach (GameObject go in objects.Where(go => all || !go.kept).ToList())
            {
                Object.Destroy(go);
                objects.Remove(go);
            }
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour mb in Behaviours<MonoBehaviour>().Where(mb => !mb.started))
            {
                mb.started = true;
                mb.Call("Start");
            }
            Send("FixedUpdate");
            Triggers();
            Send("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner == null || !c.owner.gameObject.activeSelf)
                {
                    coroutines.Remove(c);
                }
                else if ((c.wait -= deltaTime) <= 0)
                {
                    c.Next();
                }
            }
            foreach (Animator a in Behaviours<Animator>())
            {
                a.Advance(deltaTime);
            }
            objects.RemoveAll(go => go.destroyed);
        }

        // A click at a point of the world reaches the object whose collider holds it.
        public static void Click(Vector2 point)
        {
            // The point is in world space, with no camera ray; the first collider holding it gets
            // OnMouseDown.
            Behaviours<BoxCollider2D>().FirstOrDefault(c => c.Contains(point, new Vector2()))?.gameObject.SendMessage("OnMouseDown");
        }

        private static List<T> Behaviours<T>() where T : Behaviour => Object.FindObjectsOfType<T>().Where(b => b.enabled).ToList();

        private static void Send(string message)
        {
            foreach (MonoBehaviour mb in Behaviours<MonoBehaviour>().Where(mb => mb.started))
            {
                mb.Call(message);
            }
        }

        // Sends OnTriggerEnter2D to both objects once, when two box colliders begin to overlap.
        private static void Triggers()
        {
            List<BoxCollider2D> colliders = Behaviours<BoxCollider2D>();
            HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    BoxCollider2D a = colliders[i], b = colliders[j];
                    // No isTrigger flag or Rigidbody2D is needed, and no OnTriggerStay2D or
                    // OnTriggerExit2D is ever sent.
                    if (a.Contains(b.transform.position, b.size) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                        b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    }
                }
            }
            touching = now;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static Scene active;

        // The host registers how each scene is built, in place of the scene files.
        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            // Loading is done inside the call, where Unity finishes it on the next frame; the old
            // scene's objects, the caller's included, are destroyed before it returns.
            Engine.Unload(false);
            active.name = sceneName;
            scenes[sceneName]();
        }
    }
}
