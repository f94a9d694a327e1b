// Stand-in for the Unity engine (namespace UnityEngine): only the members that the game's scripts
// and the host call. It renders nothing. It runs the scripts the way Unity does, on a frame step
// that the host calls (EngineLoop.Step): Awake, Start, Update, coroutines, LateUpdate and OnGUI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null and is false.
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed || o is Component c && c.owner.destroyed; }

        /// <summary>
        /// Copies a GameObject and its components to a position; the copy is awoken and started anew.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Unlike Unity, this takes only a GameObject, copies no children, clones components
            // shallowly, so their references still point at the original's objects, and defers
            // Awake to the next Step; Unity takes any Object, copies the hierarchy with references
            // remapped and awakes an active copy at once.
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.SetActive(source.activeSelf);
            foreach (Component c in source.components)
            {
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                clone.awoken = clone.started = false;
                copy.components.Add(clone);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Destruction is immediate here, calls no OnDestroy and leaves a GameObject's children
            // in the scene; Unity defers it to the end of the frame, calls OnDestroy and destroys
            // the children too.
            if (obj is Component c)
                c.gameObject.components.Remove(c);
            else
                EngineLoop.objects.Remove((GameObject)obj);
            obj.destroyed = true;
        }

        /// <summary>
        /// The objects of active GameObjects, and their components, enabled or not.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => new Object[] { g }.Concat(g.components)).OfType<T>().ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType<Object>().FirstOrDefault(type.IsInstanceOfType);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        internal GameObject owner;

        // As in Unity, a destroyed component's object can no longer be reached.
        public GameObject gameObject
        {
            get { return this ? owner : throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed."); }
            internal set { owner = value; }
        }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                // Enabling runs no OnEnable here; Unity calls it when a behaviour on an active
                // object is enabled.
                if (!value)
                    EngineLoop.Disable(this);
                isEnabled = value;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            EngineLoop.StartRoutine(this, routine);
        }

        public void StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            StartCoroutine((IEnumerator)method.Invoke(this, null));
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            EngineLoop.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            // Activating calls no OnEnable here, and never-awoken components wait for the next
            // Step; Unity runs their Awake and OnEnable during SetActive(true).
            if (!value)
                foreach (GameObject g in Tree().Where(g => g.activeInHierarchy))
                    foreach (Behaviour b in g.components.OfType<Behaviour>())
                        EngineLoop.Disable(b);
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake waits for the next Step, where Unity calls it inside AddComponent on an active
            // object.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// The Transform is not in components, so GetComponent&lt;Transform&gt;() gives null here;
        /// Unity returns the transform.
        /// </summary>
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return Tree().SelectMany(g => g.components).OfType<T>().FirstOrDefault(); }

        IEnumerable<GameObject> Tree()
        {
            return new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain field: moving a parent moves no child, and rotation and eulerAngles are
        /// unlinked, whereas in Unity children follow their parent and both name one rotation.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 eulerAngles;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        // Rotations are kept as angles about one axis at a time, so forward stays the z axis.
        public Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            // relativeTo is ignored, and the remainder keeps its sign: turning 0 by -30 gives -30,
            // where Unity reports 330.
            Vector3 turned = eulerAngles + axis * angle;
            eulerAngles = new Vector3(turned.x % 360f, turned.y % 360f, turned.z % 360f);
        }
    }

    /// <summary>
    /// The frame loop that Unity runs: the host calls Step once a frame with the frame's length.
    /// </summary>
    public static class EngineLoop
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float resumeAt;
            public int frame;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        static List<Routine> routines = new List<Routine>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float time;
        static int frame;

        /// <summary>
        /// Unloads the scene, running OnDestroy for each awoken component, and sets the clock and the
        /// input back, as loading the game's scene anew does.
        /// </summary>
        public static void Reset()
        {
            foreach (Component c in objects.SelectMany(g => g.components).Where(c => c.awoken).ToList())
                Call(c, "OnDestroy");
            foreach (GameObject g in objects)
                g.destroyed = true;
            objects.Clear();
            routines.Clear();
            time = Time.realtimeSinceStartup = 0f;
            Time.timeScale = 1f;
            Input.touches = new Touch[0];
            Input.mouseButton = Application.quitRequested = false;
            Input.keyDown = KeyCode.None;
        }

        public static void Step(float frameLength)
        {
            frame++;
            Time.deltaTime = frameLength * Time.timeScale;
            Time.realtimeSinceStartup += frameLength;
            time += Time.deltaTime;
            GUI.drawn.Clear();

            List<Component> live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();
            foreach (Component c in live.Where(c => !c.awoken))
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            foreach (Behaviour b in live.OfType<Behaviour>().Where(b => !b.started))
                if (Runs(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            // FixedUpdate runs once a frame here, right before Update; Unity runs it on a fixed
            // timestep, zero or more times a frame.
            foreach (string name in new[] { "FixedUpdate", "Update" })
                foreach (Behaviour b in live.OfType<Behaviour>().Where(b => b.started))
                    if (Runs(b))
                        Call(b, name);
            foreach (Routine r in routines.Where(r => r.frame != frame && time >= r.resumeAt).ToList())
                Resume(r);
            // OnGUI runs once a frame here; Unity calls it once for each GUI event, several times
            // a frame.
            foreach (string name in new[] { "LateUpdate", "OnGUI" })
                foreach (Behaviour b in live.OfType<Behaviour>().Where(b => b.started))
                    if (Runs(b))
                        Call(b, name);

            // A touch that began or moved is stationary on the next frame; a key is down for one frame.
            for (int i = 0; i < Input.touches.Length; i++)
                Input.touches[i].phase = TouchPhase.Stationary;
            Input.keyDown = KeyCode.None;
            Input.mouseWasDown = Input.mouseButton;
        }

        static bool Runs(Behaviour b)
        {
            return b.enabled && !b.destroyed && b.gameObject.activeInHierarchy;
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine r = new Routine { owner = owner, steps = steps };
            routines.Add(r);
            Resume(r);
        }

        // A coroutine stops once its object is inactive or gone.
        static void Resume(Routine r)
        {
            if (!r.owner || !r.owner.gameObject.activeInHierarchy || !Guard(() => r.steps.MoveNext()))
            {
                routines.Remove(r);
                return;
            }
            // Anything but WaitForSeconds waits one frame, so a nested IEnumerator is not run as
            // Unity would run it.
            WaitForSeconds wait = r.steps.Current as WaitForSeconds;
            r.resumeAt = time + (wait != null ? wait.seconds : 0f);
            r.frame = frame;
        }

        /// <summary>
        /// OnDisable runs for a behaviour that was enabled on an active object.
        /// </summary>
        internal static void Disable(Behaviour b)
        {
            if (b.enabled && b.awoken && b.gameObject.activeInHierarchy)
                Call(b, "OnDisable");
        }

        static void Call(Component c, string name)
        {
            (Type, string) key = (c.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
                methods[key] = method = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null)
                Guard(() => method.Invoke(c, null) == null);
        }

        // As in Unity, a script's exception is logged and the frame goes on.
        static bool Guard(Func<bool> step)
        {
            try
            {
                return step();
            }
            catch (Exception e)
            {
                Exception cause = e is TargetInvocationException ? e.InnerException : e;
                Debug.Log(cause.GetType().Name + ": " + cause.Message);
                return false;
            }
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 right { get { return new Vector2(1, 0); } }
        public static Vector2 up { get { return new Vector2(0, 1); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public Vector2 normalized { get { return magnitude > 1e-5f ? this * (1f / magnitude) : new Vector2(0, 0); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        /// <summary>
        /// The unsigned angle in degrees; 0 where either vector is zero.
        /// </summary>
        public static float Angle(Vector2 from, Vector2 to)
        {
            float lengths = from.magnitude * to.magnitude;
            if (lengths < 1e-15f)
                return 0f;
            return (float)(Math.Acos(Math.Clamp((from.x * to.x + from.y * to.y) / lengths, -1f, 1f)) * 180.0 / Math.PI);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 Normalize(Vector3 v)
        {
            float length = Distance(v, zero);
            return length > 1e-5f ? v * (1f / length) : zero;
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color blue { get { return new Color(0, 0, 1, 1); } }
        public static Color cyan { get { return new Color(0, 1, 1, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
        public static Color magenta { get { return new Color(1, 0, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f, 1); } }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        // Halves round to the even number, as in Unity: 2.5 gives 2.
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
    }

    public static class Random
    {
        static System.Random source = new System.Random();

        // The int overload leaves max out; the float one may give max.
        public static int Range(int min, int max) { return min < max ? source.Next(min, max) : min; }
        public static float Range(float min, float max) { return min + (float)source.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1f;
        public static float realtimeSinceStartup;
    }

    public enum KeyCode
    {
        None,
        Escape,
        Space
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// Set by the host: the touches, the left mouse button and where it is, a key down this frame.
    /// </summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;
        public static bool mouseButton;
        public static KeyCode keyDown;
        internal static bool mouseWasDown;

        public static int touchCount { get { return touches.Length; } }
        public static bool anyKeyDown { get { return keyDown != KeyCode.None || GetMouseButtonDown(0); } }
        public static bool GetKeyDown(KeyCode key) { return keyDown == key; }
        /// <summary>
        /// The button number is ignored, where Unity tells the mouse buttons apart.
        /// </summary>
        public static bool GetMouseButton(int button) { return mouseButton; }
        public static bool GetMouseButtonDown(int button) { return mouseButton && !mouseWasDown; }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    /// <summary>
    /// Values are kept in a file, so a saved value is there at the next start; path says which.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Each SetInt writes the file at once; Unity keeps prefs in a platform store and writes
        /// them on quit or Save.
        /// </summary>
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, int> Load()
        {
            if (!File.Exists(path))
                return new Dictionary<string, int>();
            return File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
        }

        public static bool HasKey(string key) { return Load().ContainsKey(key); }

        public static int GetInt(string key)
        {
            Load().TryGetValue(key, out int value);
            return value;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> all = Load();
            all[key] = value;
            File.WriteAllLines(path, all.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        public static bool isEditor;
        public static bool quitRequested;

        /// <summary>
        /// Only sets the flag the host reads, where Unity closes the player.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Texture2D : Object
    {
    }

    /// <summary>
    /// Records what OnGUI draws in the current frame, for the host to show.
    /// </summary>
    public static class GUI
    {
        public static List<(string texture, Rect rect)> drawn = new List<(string, Rect)>();

        public static void DrawTexture(Rect position, Texture2D image) { drawn.Add((image.name, position)); }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>
        /// Logs the clip's name instead of playing it, and throws with no clip, where Unity plays
        /// nothing.
        /// </summary>
        public void Play() { Debug.Log("Sound: " + clip.name); }
    }

    public enum Space
    {
        World,
        Self
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class HideInInspector : Attribute
    {
    }
}
