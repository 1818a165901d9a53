// Stand-in for the Unity engine's core (objects, components, transforms, messages, coroutines, input, camera, 2D triggers):
// own code written from the game's callers. It runs the project's MonoBehaviours as Unity does; the host drives it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => id;

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !Dead(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => id;

        public override string ToString() => name;

        /// <summary>
        /// Clone takes the GameObject of whatever it is given, so cloning a ScriptableObject, which
        /// is neither a GameObject nor a Component, throws here, unlike Unity, which copies it.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent);

        public static void Destroy(Object obj)
        {
            if (obj) Engine.pending.Add(obj);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which moves the object to a scene that survives
        /// scene loads; Engine.Reset destroys it along with everything else.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when a tag that is not
        /// defined is set.
        /// </summary>
        public string tag = "Untagged";

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            var was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.Activation(this);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) SwapToRectTransform();
                return transform;
            }
            var c = Attach(type);
            if (c is MonoBehaviour m && activeInHierarchy) Engine.Activation(m);
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component) Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m) Engine.scripts.Add(m);
            return c;
        }

        void SwapToRectTransform()
        {
            var old = transform;
            var r = new RectTransform { gameObject = this, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale, parentT = old.parentT };
            r.children.AddRange(old.children);
            r.children.ForEach(c => c.parentT = r);
            if (r.parentT != null) r.parentT.children[r.parentT.children.IndexOf(old)] = r;
            components[components.IndexOf(old)] = r;
            transform = r;
        }

        public T GetComponent<T>() => (T) (object) GetComponent(typeof(T));

        public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(components.OfType<T>());
            foreach (var child in transform.children) child.gameObject.Collect(list, includeInactive);
        }

        /// <summary>
        /// Checks inactive parents too, unlike Unity, whose default GetComponentInParent only
        /// searches active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent(typeof(T)) is T found) return found;
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public bool CompareTag(string t) => gameObject.CompareTag(t);

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type t) => gameObject.GetComponent(t);

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                on = value;
                if (this is MonoBehaviour m && m.awake) Engine.Refresh(m);
            }
        }

        public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, live, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);

        public void StopAllCoroutines() => Engine.routines.RemoveAll(c => c.owner == this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T) CreateInstance(typeof(T));

        /// <summary>
        /// Only constructs the object, so no Awake or OnEnable runs, unlike Unity's CreateInstance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject) Activator.CreateInstance(type, true);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value); }

        public Transform root => parentT == null ? this : parentT.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 up => rotation * Vector3.up;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);

        static Vector3 Divide(Vector3 v, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            var rot = rotation;
            var was = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            if (was != gameObject.activeInHierarchy) Engine.Activation(gameObject);
        }

        public void SetPositionAndRotation(Vector3 pos, Quaternion rot)
        {
            position = pos;
            rotation = rot;
        }

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void SetAsLastSibling()
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Add(this);
        }

        /// <summary>
        /// Matches only a direct child's exact name, unlike Unity, which also accepts a path such
        /// as a/b.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Stays a fixed 100 by 100 square around the pivot, unlike Unity, where the rect follows
        /// the anchors and size.
        /// </summary>
        public Rect rect = new Rect(-50, -50, 100, 100);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always reports done, so a coroutine waiting on an operation resumes on the next frame,
        /// unlike Unity, where isDone tracks the operation.
        /// </summary>
        public virtual bool isDone => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Vector3 mouse, lastMouse;
        internal static bool held, wasHeld;

        public static Vector3 mousePosition => mouse;

        public static Touch[] touches => Engine.Touches;

        public static int touchCount => touches.Length;

        /// <summary>
        /// Only button 0 is simulated; unlike Unity, every other button always reads false.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;

        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;

        /// <summary>
        /// Mouse X and Mouse Y give a tenth of the pixel movement since the last frame; unlike
        /// Unity, every other axis, such as Horizontal, reads 0.
        /// </summary>
        public static float GetAxis(string axisName) =>
            axisName == "Mouse X" ? (mouse.x - lastMouse.x) * 0.1f : axisName == "Mouse Y" ? (mouse.y - lastMouse.y) * 0.1f : 0;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;

        public static Rect safeArea => new Rect(0, 0, width, height);

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class GL
    {
        public static bool invertCulling { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Cameras start orthographic here, unlike Unity, where a new camera is perspective.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000;
        Matrix4x4? projection;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float aspect => (float) Screen.width / Screen.height;

        public Matrix4x4 projectionMatrix { get => projection ?? Orthographic(); set => projection = value; }

        public void ResetProjectionMatrix() => projection = null;

        public void ResetWorldToCameraMatrix() { }

        Matrix4x4 Orthographic()
        {
            var m = Matrix4x4.identity;
            m.m00 = 1 / (orthographicSize * aspect);
            m.m11 = 1 / orthographicSize;
            m.m22 = -2 / (farClipPlane - nearClipPlane);
            m.m23 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
            return m;
        }

        /// <summary>
        /// Both conversions treat the camera as orthographic and unrotated, whatever its
        /// orthographic flag and rotation say, unlike Unity.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
        }
    }

    /// <summary>
    /// Holds settings only: nothing in the stub moves bodies, so gravityScale has no effect, unlike
    /// Unity's physics.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public float gravityScale = 1;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// An axis-aligned box built from position, offset and scale that ignores rotation, unlike
        /// Unity, whose bounds enclose the rotated box.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.position + new Vector3(offset.x * s.x, offset.y * s.y),
                    new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }
    }

    internal static class Serialization
    {
        static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();
        static readonly Type[] roots = { typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        public static List<FieldInfo> Fields(Type type)
        {
            if (cache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && !roots.Contains(t); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)));
            return cache[type] = list;
        }

        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.IsArray && Serializable(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0])
            || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
    }

    // The host's side of the engine: it runs frames, gives the input and application events, and clears the scene.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly HashSet<Object> pending = new HashSet<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(int, int)> overlaps = new HashSet<(int, int)>();
        static Vector2 mouse;
        static bool held;

        public static Touch[] Touches = new Touch[0];

        public static void SetMouse(Vector2 position, bool pressed)
        {
            mouse = position;
            held = pressed;
        }

        public static void Run(float seconds, float step = 1 / 60f)
        {
            for (var i = Mathf.RoundToInt(seconds / step); i > 0; i--) Frame(step);
        }

        public static void Frame(float step = 1 / 60f)
        {
            Time.unscaledDeltaTime = step;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += step;
            Time.frameCount++;
            Input.lastMouse = Input.mouse;
            Input.wasHeld = Input.held;
            Input.mouse = mouse;
            Input.held = held;
            foreach (var m in scripts.ToList())
                if (m.live && !m.started)
                {
                    m.started = true;
                    Call(m, "Start");
                }
            Each("Update");
            // Triggers are checked once a frame after Update and FixedUpdate is never sent, unlike
            // Unity, which handles both in its physics step before Update and skips that step
            // while timeScale is 0.
            Triggers();
            Resume(false);
            Each("LateUpdate");
            foreach (var cam in Object.FindObjectsOfType<Camera>().Where(c => c.enabled))
                foreach (var n in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                    foreach (var m in cam.GetComponents<MonoBehaviour>().Where(m => m.live)) Call(m, n);
            Resume(true);
            foreach (var o in pending.ToList()) Kill(o);
            pending.Clear();
        }

        // Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every running script.
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var m in scripts.ToList().Where(m => m.live)) Call(m, message, args);
        }

        public static void Reset()
        {
            while (objects.Count > 0)
            {
                var g = objects[0];
                Kill(g);
                objects.Remove(g);
            }
            scripts.Clear();
            routines.Clear();
            pending.Clear();
            overlaps.Clear();
            Time.time = Time.unscaledTime = 0;
            Time.timeScale = 1;
            SetMouse(Vector2.zero, false);
            Input.mouse = Input.lastMouse = Vector3.zero;
            Input.held = Input.wasHeld = false;
        }

        static void Each(string message)
        {
            foreach (var m in scripts.ToList())
                if (m.started && m.live) Call(m, message);
        }

        internal static void Call(MonoBehaviour m, string message, params object[] args)
        {
            var type = m.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(m, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Refresh(MonoBehaviour m)
        {
            var want = !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;
            if (want == m.live) return;
            m.live = want;
            Call(m, want ? "OnEnable" : "OnDisable");
        }

        internal static void Activation(MonoBehaviour m)
        {
            if (!m.awake && !m.destroyed && m.gameObject.activeInHierarchy)
            {
                m.awake = true;
                Call(m, "Awake");
            }
            if (m.awake) Refresh(m);
            if (!m.gameObject.activeInHierarchy) m.StopAllCoroutines();
        }

        internal static void Activation(GameObject g)
        {
            foreach (var m in g.components.OfType<MonoBehaviour>().ToList()) Activation(m);
            foreach (var child in g.transform.children.ToList())
                if (child.gameObject.active) Activation(child.gameObject);
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
                foreach (var c in g.components.ToList()) Kill(c);
                g.transform.parentT?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is MonoBehaviour m)
            {
                if (m.live)
                {
                    m.live = false;
                    Call(m, "OnDisable");
                }
                if (m.awake) Call(m, "OnDestroy");
                scripts.Remove(m);
                m.StopAllCoroutines();
            }
            if (o is Component component) component.gameObject.components.Remove(component);
            o.destroyed = true;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            if (Step(c)) routines.Add(c);
            return c;
        }

        static bool Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            while (c.stack.Count > 0)
            {
                var e = c.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception x)
                {
                    Debug.LogException(x);
                    break;
                }
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                if (e.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = e.Current;
                if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
                return true;
            }
            c.done = true;
            return false;
        }

        static bool Ready(Coroutine c, bool endOfFrame) => c.wait switch
        {
            WaitForEndOfFrame _ => endOfFrame,
            _ when endOfFrame || c.frame == Time.frameCount => false,
            WaitForSeconds _ => Time.time >= c.until,
            AsyncOperation a => a.isDone,
            Coroutine other => other.done,
            _ => true
        };

        static void Resume(bool endOfFrame)
        {
            foreach (var c in routines.ToList())
                if (routines.Contains(c) && Ready(c, endOfFrame) && !Step(c)) routines.Remove(c);
        }

        /// <summary>
        /// Only OnTriggerEnter2D is sent, once when a pair starts to overlap; unlike Unity, there
        /// is no OnTriggerStay2D or OnTriggerExit2D.
        /// </summary>
        static void Triggers()
        {
            var colliders = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(int, int)>();
            var entered = new List<(Collider2D, Collider2D)>();
            foreach (var a in colliders)
            {
                var body = a.attachedRigidbody;
                if (body == null) continue;
                foreach (var b in colliders)
                {
                    if (!(a.isTrigger || b.isTrigger) || b.attachedRigidbody == body || !a.bounds.Intersects(b.bounds)) continue;
                    var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
                    if (now.Add(key) && !overlaps.Contains(key)) entered.Add((a, b));
                }
            }
            overlaps = now;
            foreach (var (a, b) in entered)
            {
                Send(a, b);
                Send(b, a);
            }
        }

        static void Send(Collider2D target, Collider2D other)
        {
            foreach (var m in target.GetComponents<MonoBehaviour>()) Call(m, "OnTriggerEnter2D", other);
        }

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = Copy(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c)
                {
                    foreach (var f in Serialization.Fields(c.GetType())) f.SetValue(pair.Value, Copy(f.GetValue(c), map));
                    if (c is Behaviour b) ((Behaviour) pair.Value).on = b.on;
                }
            if (parent == null)
            {
                root.transform.localPosition = source.transform.position;
                root.transform.localRotation = source.transform.rotation;
            }
            else
            {
                root.transform.parentT = parent;
                parent.children.Add(root.transform);
            }
            root.active = source.active;
            if (root.activeInHierarchy) Activation(root);
            return (T) map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, active = source.active };
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (var c in source.components.Where(c => !(c is Transform))) map[c] = g.Attach(c.GetType());
            foreach (var child in source.transform.children)
            {
                var copy = Copy(child.gameObject, map).transform;
                copy.parentT = g.transform;
                g.transform.children.Add(copy);
            }
            return g;
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList) Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(Copy(item, map));
                    return list;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            var result = type.IsValueType ? value : Activator.CreateInstance(type, true);
            foreach (var f in Serialization.Fields(type)) f.SetValue(result, Copy(f.GetValue(value), map));
            return result;
        }
    }
}
