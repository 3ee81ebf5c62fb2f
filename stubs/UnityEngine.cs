// Plain stand-in for the Unity engine (UnityEngine, its UI, scenes and AI), not the engine itself:
// objects, hierarchy, lifecycle, a frame loop, box colliders and a few helpers, enough for the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using N = System.Numerics;

namespace UnityEngine
{
    public class SerializeField : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public Type Type; public RequireComponent(Type type) => Type = type; }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => default;
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
        public static Vector3 zero => default;
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => ((N.Vector3)this).Length();
        public Vector3 normalized => magnitude > 1e-5f ? N.Vector3.Normalize(this) : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
        public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
        public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;
        public static Vector3 operator /(Vector3 a, float d) => (N.Vector3)a / d;
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => N.Vector3.Lerp(a, b, Mathf.Clamp01(t));
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
        {
            Vector3 d = target - current;
            return d.magnitude <= maxDelta ? target : current + d.normalized * maxDelta;
        }
    }

    public struct Quaternion
    {
        internal N.Quaternion q;
        Quaternion(N.Quaternion q) => this.q = q;
        public static Quaternion identity => new(N.Quaternion.Identity);
        public static Quaternion Euler(float x, float y, float z) =>
            new(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            return Euler(-MathF.Asin(f.y) * Mathf.Rad2Deg, MathF.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
        }
        public static Quaternion Inverse(Quaternion r) => new(N.Quaternion.Inverse(r.q));
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new(N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp01(t)));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new(N.Quaternion.Concatenate(b.q, a.q));
        public static Vector3 operator *(Quaternion r, Vector3 v) => N.Vector3.Transform(v, r.q);
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) => p.x >= min.x && p.y >= min.y && p.z >= min.z && p.x <= max.x && p.y <= max.y && p.z <= max.z;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new() { value = v };
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f, Rad2Deg = 180f / MathF.PI;
        public static float Clamp01(float v) => Math.Clamp(v, 0f, 1f);
        public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int FloorToInt(float v) => (int)MathF.Floor(v);
        /// <summary>
        /// At a difference of exactly 180 degrees this gives -180, whereas Unity's DeltaAngle
        /// returns 180.
        /// </summary>
        public static float DeltaAngle(float a, float b) => ((b - a) % 360f + 540f) % 360f - 180f;
    }

    public static class Random
    {
        static readonly System.Random Rng = new();
        public static float Range(float min, float max) => min + (float)Rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => Rng.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 seconds per frame, and unscaledDeltaTime is the same value; in Unity both
        /// follow the real frame time and differ when timeScale is not 1.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float unscaledDeltaTime => deltaTime;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Open URL: " + url);
    }

    public enum CursorLockMode { None, Locked }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        internal bool _dead;
        internal virtual bool Dead => _dead;
        public virtual string name { get; set; }
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        static bool Alive(Object o) => o is not null && !o.Dead;
        public override string ToString() => name;

        public static void Destroy(Object obj) { if (obj) Engine.DestroyQueue.Add(obj); }
        /// <summary>
        /// Marks the root of the target's hierarchy even for a child object; Unity applies this
        /// only to root objects and warns otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).transform.root.gameObject._keep = true;
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
        /// <summary>
        /// The sort mode is ignored, so InstanceID gives no sorted order here, unlike Unity.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object =>
            Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<T>()).ToArray();
        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // The copy takes the original's world position and rotation even when a parent is
            // given; Unity's Instantiate with a parent keeps the original's local values relative
            // to the new parent.
            Transform src = (original as Component)?.transform ?? ((GameObject)(Object)original).transform;
            return Engine.Clone(original, src.position, src.rotation, parent);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, position, rotation, null);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new();
        internal bool _active = true, _asset, _keep;
        public int layer;
        public Transform transform { get; }
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { _go = this };
            _components.Add(transform);
            Engine.Objects.Add(this);
        }
        /// <summary>Scene-file stand-in: a prefab asset, kept out of the scene until instantiated.</summary>
        public static GameObject CreateAsset(string name) => new(name) { _asset = true };
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !_dead && !transform.root.gameObject._asset;
        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            Engine.Wake(this);
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal Component AddComponent(Type type, bool wake = true)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(r.Type) == null) AddComponent(r.Type, wake);
            var c = (Component)Activator.CreateInstance(type);
            c._go = this;
            _components.Add(c);
            if (wake) Engine.Wake(this);
            return c;
        }
        internal Component GetComponent(Type t) => _components.FirstOrDefault(c => !c._dead && t.IsInstanceOfType(c));
        public T GetComponent<T>() => _components.Where(c => !c._dead).OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T c) => (c = GetComponent<T>()) != null;
        public T[] GetComponentsInChildren<T>() =>
            transform.Subtree().Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject._components.Where(c => !c._dead).OfType<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            T c = GetComponent<T>();
            // Inactive objects are not skipped here; Unity's default GetComponentInParent returns
            // only components on active objects.
            return c != null || transform.parent == null ? c : transform.parent.gameObject.GetComponentInParent<T>();
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        internal List<IDisposable> _disposables = new();
        internal override bool Dead => _dead || _go._dead;
        public GameObject gameObject => _go;
        public Transform transform => _go.transform;
        public override string name { get => _go.name; set => _go.name = value; }
        public T GetComponent<T>() => _go.GetComponent<T>();
        public bool TryGetComponent<T>(out T c) => _go.TryGetComponent(out c);
        public T[] GetComponentsInChildren<T>() => _go.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool _awake, _started, _onEnabled;
        public bool enabled { get => _enabled; set { _enabled = value; Engine.Refresh(this); } }
        public bool isActiveAndEnabled => _onEnabled;
    }

    public class MonoBehaviour : Behaviour
    {
        internal CancellationTokenSource _cts = new();
        public CancellationToken destroyCancellationToken => _cts.Token;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new() { name = typeof(T).Name };
    }

    public class Transform : Component
    {
        internal readonly List<Transform> _children = new();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 TransformPoint(Vector3 p) => position + rotation * p;
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 p = position; Quaternion r = rotation;
            parent?._children.Remove(this);
            parent = newParent;
            newParent?._children.Add(this);
            if (worldPositionStays) SetPositionAndRotation(p, r);
            Engine.Wake(gameObject);
        }
        internal IEnumerable<Transform> Subtree() => _children.SelectMany(c => c.Subtree()).Prepend(this);
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center, size = Vector3.one;
        public Bounds bounds
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector3 e = size * 0.5f;
                N.Vector3 extents = N.Vector3.Abs(r * new Vector3(e.x, 0, 0)) + N.Vector3.Abs(r * new Vector3(0, e.y, 0)) + N.Vector3.Abs(r * new Vector3(0, 0, e.z));
                return new(transform.TransformPoint(center), (Vector3)extents * 2);
            }
        }
    }
    public class BoxCollider : Collider { }
    public class Renderer : Component { }

    public enum ForceMode { Force, Impulse }
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 linearVelocity, angularVelocity;
        /// <summary>
        /// The force is added straight to linearVelocity for either mode, with no mass or time
        /// step, and nothing here moves the body by its velocity; Unity divides by mass and scales
        /// Force by the fixed time step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) linearVelocity += force; }
    }

    public class Animator : Component
    {
        /// <summary>
        /// Only logs the trigger; no animation state changes, unlike Unity's Animator.
        /// </summary>
        public void SetTrigger(string name) => Debug.Log($"{this.name}: animation trigger {name}");
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        static IEnumerable<Collider> Colliders() => Object.FindObjectsByType<Collider>(FindObjectsSortMode.None).Where(c => c.enabled);
        /// <summary>
        /// Unlike Unity, direction is not normalized, so distance counts multiples of its length,
        /// and a ray starting inside a box hits it at distance 0, where Unity reports no hit on a
        /// collider that contains the origin.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            hit.distance = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                Bounds b = c.bounds;
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    float o = origin[i], d = direction[i], lo = b.min[i], hi = b.max[i];
                    if (MathF.Abs(d) < 1e-6f) { if (o < lo || o > hi) far = -1; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near <= far && near < hit.distance) hit = new RaycastHit { collider = c, distance = near };
            }
            return hit.collider != null;
        }
        /// <summary>
        /// orientation is ignored and each collider is tested by its axis-aligned world bounds,
        /// whereas Unity rotates the query box and tests the collider's own shape.
        /// </summary>
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) =>
            Colliders().Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(c.bounds, new Bounds(center, halfExtents * 2)));
        static bool Overlap(Bounds a, Bounds b) => a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Component
    {
        float _end;
        public AudioClip clip;
        public bool isPlaying => !Dead && Time.time < _end;
        public void Play() => _end = Time.time + clip.length;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true, interactable = true;
    }

    /// <summary>The frame loop that the host and the tests drive, and the lifecycle it calls.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new();
        internal static readonly List<Object> DestroyQueue = new();
        internal static readonly List<Func<bool>> Waiters = new();
        internal static int Loading;
        static readonly Dictionary<(Type, string), MethodInfo> Messages = new();

        internal static IEnumerable<GameObject> Live() => Objects.Where(g => g.InScene).ToList();
        static IEnumerable<Behaviour> Behaviours() => Live().SelectMany(g => g._components.OfType<Behaviour>()).ToList();

        static void Send(Behaviour b, string message)
        {
            Type type = b.GetType();
            if (!Messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                Messages[(type, message)] = m;
            }
            try { m?.Invoke(b, null); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }

        internal static void Refresh(Behaviour b)
        {
            bool on = b._awake && b.enabled && !b.Dead && b.gameObject.activeInHierarchy;
            if (on == b._onEnabled) return;
            b._onEnabled = on;
            Send(b, on ? "OnEnable" : "OnDisable");
        }

        internal static void Wake(GameObject go)
        {
            if (Loading > 0 || !go.InScene) return;
            foreach (Transform t in go.transform.Subtree().ToList())
                foreach (Behaviour b in t.gameObject._components.OfType<Behaviour>().ToList())
                {
                    if (!b._awake && t.gameObject.activeInHierarchy && !b.Dead) { b._awake = true; Send(b, "Awake"); }
                    Refresh(b);
                }
        }

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (Behaviour b in Behaviours().Where(b => b.isActiveAndEnabled && !b._started)) { b._started = true; Send(b, "Start"); }
            foreach (Behaviour b in Behaviours()) if (b.isActiveAndEnabled) Send(b, "Update");
            foreach (Func<bool> w in Waiters.ToList()) if (w()) Waiters.Remove(w);
            foreach (Behaviour b in Behaviours()) if (b.isActiveAndEnabled) Send(b, "LateUpdate");
            Flush();
            SceneManagement.SceneManager.Activate();
        }

        internal static void Flush()
        {
            while (DestroyQueue.Count > 0)
            {
                Object o = DestroyQueue[0];
                DestroyQueue.RemoveAt(0);
                if (o is GameObject go) Kill(go);
                else if (o is Component c && !c.Dead) Kill(c);
            }
        }

        static void Kill(GameObject go)
        {
            if (go._dead) return;
            foreach (Transform t in go.transform.Subtree().Reverse().ToList())
            {
                foreach (Component c in t.gameObject._components.ToList()) Kill(c);
                t.gameObject._dead = true;
                Objects.Remove(t.gameObject);
            }
            go.transform.parent?._children.Remove(go.transform);
        }

        static void Kill(Component c)
        {
            if (c is Behaviour b)
            {
                c._dead = true;
                Refresh(b);
                if (b._awake) Send(b, "OnDestroy");
                (b as MonoBehaviour)?._cts.Cancel();
            }
            c._dead = true;
            c._disposables.ForEach(d => d.Dispose());
        }

        /// <summary>Clears every object, as a fresh start of the player does.</summary>
        public static void Reset()
        {
            Objects.ToList().ForEach(Kill);
            DestroyQueue.Clear();
            Waiters.Clear();
            InputSystem.InputAction.All.Clear();
        }

        internal static void UnloadScene()
        {
            foreach (GameObject go in Live().Where(g => g.transform.parent == null && !g._keep)) Kill(go);
        }

        internal static T Clone<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject source = (original as Component)?.gameObject ?? (GameObject)(Object)original;
            var map = new Dictionary<object, object>();
            Loading++;
            GameObject copy = Copy(source.transform, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && c is not Transform)
                    for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.FieldType.Name.StartsWith("NetworkVariable"))
                                f.SetValue(pair.Value, Map(f.GetValue(c), map));
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            copy.transform.SetPositionAndRotation(position, rotation);
            Loading--;
            Wake(copy);
            return (T)map[original];
        }

        static GameObject Copy(Transform src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { _active = src.gameObject._active, layer = src.gameObject.layer };
            map[src.gameObject] = go;
            map[src] = go.transform;
            go.transform.localPosition = src.localPosition;
            go.transform.localRotation = src.localRotation;
            foreach (Component c in src.gameObject._components.Where(c => c is not Transform))
                map[c] = go._components.FirstOrDefault(x => x.GetType() == c.GetType() && !map.ContainsValue(x)) ?? go.AddComponent(c.GetType(), false);
            foreach (Transform child in src._children) Copy(child, map).transform.SetParent(go.transform, false);
            return go;
        }

        /// <summary>
        /// Only Object references into the cloned hierarchy are redirected, and arrays and generic
        /// lists are rebuilt; other reference values are shared with the original, whereas Unity's
        /// Instantiate deep-copies serializable fields.
        /// </summary>
        static object Map(object value, Dictionary<object, object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Map(item, map));
                return copy;
            }
            return value;
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> _listeners = new();
        public void AddListener(Action call) => _listeners.Add(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke() => _listeners.ToList().ForEach(l => l());
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick { get; } = new();
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public class AsyncOperation
    {
        internal string _scene;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> Builders = new();
        static readonly List<AsyncOperation> Pending = new();

        /// <summary>The host registers what each scene file would hold.</summary>
        public static void Register(string scene, Action build) => Builders[scene] = build;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { _scene = sceneName };
            Pending.Add(op);
            return op;
        }

        /// <summary>
        /// Loads at once, with Awake and OnEnable run before this returns; Unity's LoadScene
        /// finishes the switch in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.UnloadScene();
            Engine.Loading++;
            try { Builders[sceneName](); }
            finally { Engine.Loading--; }
            foreach (GameObject go in Engine.Live()) Engine.Wake(go);
        }

        internal static void Activate()
        {
            foreach (AsyncOperation op in Pending.ToList())
            {
                // progress jumps to 0.9 on the first frame and the scene then loads at once if
                // allowed; Unity loads asynchronously over several frames.
                op.progress = 0.9f;
                if (!op.allowSceneActivation) continue;
                Pending.Remove(op);
                LoadScene(op._scene);
            }
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// Moves in a straight line toward the destination with no navigation mesh, path or
    /// acceleration, and snaps rotation to the heading; SetDestination always returns true, and
    /// remainingDistance is the straight-line distance rather than the distance along a path as in
    /// Unity.
    /// </summary>
    public class NavMeshAgent : MonoBehaviour
    {
        Vector3 _destination;
        public float speed = 2f;
        public float remainingDistance => Vector3.Distance(transform.position, _destination);
        public bool SetDestination(Vector3 target) { _destination = target; return true; }

        private void Update()
        {
            Vector3 step = Vector3.MoveTowards(transform.position, _destination, speed * Time.deltaTime);
            if (step != transform.position) transform.rotation = Quaternion.LookRotation(step - transform.position);
            transform.position = step;
        }
    }
}
