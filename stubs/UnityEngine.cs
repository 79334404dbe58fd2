// Stand-in for the Unity engine, which is not rebuilt: the members the scripts call, and a plain
// frame loop for the host (example/) to run a scene with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Unity copies every component and child; this copy has only its Transform, so clones
            // run no scripts and have no body.
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.tag = original.tag;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Removed at once and only for a GameObject; Unity destroys after the current Update
            // loop, also destroys components, and takes children along.
            Engine.scene.Remove(obj as GameObject);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            // Matches GameObjects, so a component type finds nothing; Unity returns the active
            // components of that type.
            return Engine.scene.Where(g => g.activeInHierarchy && type.IsInstanceOfType(g)).ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class GameObject : Object
    {
        /// <summary>
        /// Any tag is accepted here; Unity throws on a tag that is not defined.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public static GameObject Find(string name)
        {
            return Engine.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            // Only the flag changes; Unity also calls OnEnable or OnDisable.
            activeSelf = value;
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            // Every component with the method is called, Transform included; Unity calls only
            // MonoBehaviours.
            foreach (Component component in components.ToArray())
            {
                received |= Engine.Call(component, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.coroutines[routine] = this;
            Engine.Step(routine);
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// Position ignores the parent and eulerAngles is unlinked from rotation; in Unity children
        /// move with their parent and the two angles agree.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
        public Quaternion rotation;
        private Vector3 angles;

        // Read back in 0..360, as Unity gives it.
        public Vector3 eulerAngles
        {
            get { return angles; }
            set { angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        }

        private static float Wrap(float angle)
        {
            return (angle % 360 + 360) % 360;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y); }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public static readonly Vector3 zero = new Vector3();

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1.0f;
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Mathf
    {
        // A critically damped spring toward target over about smoothTime seconds, the short way round.
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float omega = 2.0f / smoothTime;
            float x = omega * Time.deltaTime;
            float decay = 1.0f / (1.0f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = ((current - target) % 360 + 540) % 360 - 180;
            float temp = (currentVelocity + omega * change) * Time.deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * decay;
            return target + (change + temp) * decay;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory until DeleteAll or exit; Unity saves them to disk.
        /// </summary>
        private static Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key)
        {
            int value;
            ints.TryGetValue(key, out value);
            return value;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static void DeleteAll()
        {
            ints.Clear();
        }
    }

    public static class AudioListener
    {
        public static float volume = 1.0f;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1.0f;
        public float pitch = 1.0f;
        public bool loop;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Animator : Component
    {
        public float speed = 1.0f;
    }

    public enum RigidbodyType2D { Dynamic, Static }

    public enum RigidbodyConstraints2D { None = 0, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyConstraints2D constraints;
        private RigidbodyType2D type;

        // A body made Static loses its velocity.
        public RigidbodyType2D bodyType
        {
            get { return type; }
            set
            {
                type = value;
                velocity = value == RigidbodyType2D.Static ? new Vector2() : velocity;
            }
        }
    }

    public class Collider2D : Component
    {
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // The host's side of the engine: the scene, its frame loop and its coroutines.
    public static class Engine
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly Dictionary<IEnumerator, MonoBehaviour> coroutines = new Dictionary<IEnumerator, MonoBehaviour>();
        private static readonly Dictionary<IEnumerator, float> waitLeft = new Dictionary<IEnumerator, float>();

        // A prefab is kept out of the scene: it gets no frames and is not found.
        public static GameObject Prefab(string name, string tag = "Untagged")
        {
            GameObject prefab = new GameObject(name);
            prefab.tag = tag;
            scene.Remove(prefab);
            return prefab;
        }

        public static void Frame(float frameTime)
        {
            Time.deltaTime = frameTime * Time.timeScale;
            GameObject[] active = scene.Where(g => g.activeInHierarchy).ToArray();
            MonoBehaviour[] scripts = active.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();
            // Awake waits for the next frame alongside Start, on active objects only; Unity runs
            // Awake when an object is created or loaded.
            foreach (MonoBehaviour script in scripts.Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Awake", null);
                Call(script, "Start", null);
            }
            foreach (GameObject g in active)
            {
                Rigidbody2D body = g.GetComponent<Rigidbody2D>();
                // No mass, drag, gravity scale or collisions, and any constraint other than
                // FreezeAll does nothing.
                if (body != null && body.bodyType == RigidbodyType2D.Dynamic && body.constraints != RigidbodyConstraints2D.FreezeAll)
                {
                    body.velocity += new Vector2(0, -9.81f) * Time.deltaTime;
                    Vector3 position = g.transform.position;
                    position.x += body.velocity.x * Time.deltaTime;
                    position.y += body.velocity.y * Time.deltaTime;
                    g.transform.position = position;
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                Call(script, "Update", null);
            }
            foreach (IEnumerator routine in coroutines.Keys.ToArray())
            {
                GameObject owner = coroutines[routine].gameObject;
                if (!scene.Contains(owner) || !owner.activeInHierarchy)
                {
                    coroutines.Remove(routine);
                }
                else if ((waitLeft[routine] -= Time.deltaTime) < 0.0001f)
                {
                    Step(routine);
                }
            }
        }

        internal static void Step(IEnumerator routine)
        {
            if (!routine.MoveNext())
            {
                coroutines.Remove(routine);
                return;
            }
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            waitLeft[routine] = wait == null ? 0 : wait.seconds;
        }

        internal static bool Call(Component target, string methodName, object value)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                return false;
            }
            method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Set by the host: builds the named scene.
        public static Action<string> build;

        public static void LoadScene(string sceneName)
        {
            // Built at once; Unity completes a scene load on the next frame.
            Engine.scene.Clear();
            Engine.coroutines.Clear();
            build(sceneName);
        }
    }
}
