// A plain stand-in for the Unity engine, not the engine. It holds the members that the game's
// scripts call, written from how they call them, so that those scripts run here: objects and
// their messages, frames on simulated time, scenes and prefabs that the host registers.
// Members marked "stand-in only" are not Unity's; the host (the example, the tests) uses them
// to do what the editor and the player would do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Only None exists here, unlike Unity's HideFlags with its several flags, and the hideFlags
    /// value set on an object changes nothing in this stub.
    /// </summary>
    public enum HideFlags { None }

    public class Object
    {
        internal bool _destroyed;
        private string _name;

        public virtual string name { get { return _name; } set { _name = value; } }
        public HideFlags hideFlags { get; set; }

        private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o._destroyed;

        public static implicit operator bool(Object o) => Alive(o);
        /// <summary>
        /// Two different destroyed objects compare equal here, since both count as dead, whereas
        /// Unity compares their instance IDs and calls them unequal.
        /// </summary>
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null, null);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) Engine.DestroyQueue.Add((obj, t <= 0 ? -1 : Time._time + t));
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g is T t ? new[] { t } : g._components.OfType<T>())
                .ToArray();

        /// <summary>Scenes are only ever loaded additively here, so nothing is unloaded by a load.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object: Unity's CreateInstance also sends it Awake and OnEnable,
        /// which this stub never calls.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _prefab;
        internal Scene _scene;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { _go = this };
            _components.Add(transform);
            Engine.Register(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            !_destroyed && _activeSelf && (transform.parent == null ? !_prefab : transform.parent.gameObject.activeInHierarchy);

        public Scene scene
        {
            get
            {
                var t = transform;
                while (t.parent != null) t = t.parent;
                return t.gameObject._scene;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var was = activeInHierarchy;
            _activeSelf = value;
            if (was && !activeInHierarchy) Engine.Deactivate(this);
            else if (!was && activeInHierarchy && Engine.Live(this)) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = this;
            _components.Add(c);
            if (c is MonoBehaviour b && Engine.Live(this) && activeInHierarchy) Engine.Wake(b);
            return c;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (var child in transform._children.ToArray())
            foreach (var g in child.gameObject.Subtree())
                yield return g;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g._components.OfType<T>()).ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) result.AddRange(t.gameObject._components.OfType<T>());
            }
            return result.ToArray();
        }

        /// <summary>
        /// Matches a whole name only, whereas Unity's GameObject.Find also takes a '/' path through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        /// <summary>Calls the method on every behaviour of this object that has it, with or without the value.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // An object with no such method is passed over silently, where Unity's default
            // RequireReceiver option logs an error; the first method of that name taking at most
            // one parameter is the one called.
            foreach (var b in _components.OfType<MonoBehaviour>().ToArray())
            {
                var method = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
                if (method == null) continue;
                var args = method.GetParameters().Length == 0 ? null : new[] { value };
                Engine.Invoke(() => method.Invoke(b, args));
            }
        }
    }

    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject => _go;
        public Transform transform => _go.transform;
        public override string name { get { return _go.name; } set { _go.name = value; } }

        public T GetComponent<T>() => _go.GetComponent<T>();
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _go.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour b && b._awoken && gameObject.activeInHierarchy)
                {
                    if (value) Engine.Enable(b);
                    else Engine.Disable(b);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _enableCalled, _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { Owner = this, Routine = routine };
            Engine.Coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Engine.Coroutines.Where(c => c.Owner == (object)this)) c.Done = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal object Wait;
        internal int Frame;
        internal double At;
        internal bool Done;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => _parent;

        /// <summary>
        /// With worldPositionStays, world position and rotation are kept but localScale is left as
        /// it was, where Unity also changes localScale so that the world scale stays.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var pos = position;
            var rot = rotation;
            var oldScene = gameObject.scene;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (p == null) gameObject._scene = oldScene;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        internal Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles => localRotation.eulerAngles;

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = _parent == null ? p : _parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>Finds a descendant by a path of names separated by '/'.</summary>
        public Transform FindChild(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t._children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
    }

    /// <summary>Stand-in only: what the host does in place of the editor and the player loop.</summary>
    public static class StandIn
    {
        /// <summary>Registers the builder of the scene at a build index.</summary>
        public static void AddScene(int buildIndex, string name, Action build) => SceneManager.Builders[buildIndex] = (name, build);

        /// <summary>Registers a prefab under a Resources path; it is built once, on first load.</summary>
        public static void AddPrefab(string path, Func<GameObject> build) => Resources.Prefabs[path] = build;

        /// <summary>Loads the scene of build index 0 at once, as the player does at start.</summary>
        public static void LoadFirstScene() => SceneManager.Load(0);

        /// <summary>Runs one frame of 0.02 seconds.</summary>
        public static void Frame() => Engine.Frame();

        /// <summary>Destroys every scene object and resets time and logging; registries and prefabs stay.</summary>
        public static void Reset()
        {
            foreach (var g in Engine.Objects.Where(g => g.transform.parent == null).ToArray()) Engine.DestroyNow(g);
            Engine.Objects.Clear();
            Engine.Coroutines.Clear();
            Engine.DestroyQueue.Clear();
            Engine.PendingStart.Clear();
            SceneManager.Reset();
            Time.Reset();
            Debug.logger.logHandler = Debug.Console;
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double at)> DestroyQueue = new List<(Object, double)>();
        internal static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        internal static Scene Building;
        internal static bool BuildingPrefab;
        private static double _fixedTime;
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject g)
        {
            if (BuildingPrefab)
            {
                g._prefab = true;
                return;
            }
            g._scene = Building ?? SceneManager.Active;
            Objects.Add(g);
        }

        /// <summary>True for a scene object that takes messages now (not a prefab, not inside a build).</summary>
        internal static bool Live(GameObject g) => !g._prefab && Building == null;

        internal static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Calls a message found by name on the most derived class that declares it.</summary>
        internal static void Send(MonoBehaviour b, string message)
        {
            var method = FindMessage(b.GetType(), message);
            // The return value is dropped, so a message returning IEnumerator, such as an
            // IEnumerator Start, is only called and its body never runs, unlike Unity, which runs
            // it as a coroutine.
            if (method != null) Invoke(() => method.Invoke(b, null));
        }

        internal static MethodInfo FindMessage(Type type, string message)
        {
            if (Methods.TryGetValue((type, message), out var found)) return found;
            MethodInfo method = null;
            for (var t = type; method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            }
            return Methods[(type, message)] = method;
        }

        /// <summary>Awake, then OnEnable when enabled, for a behaviour of an active object.</summary>
        internal static void Wake(MonoBehaviour b)
        {
            if (b._destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b._awoken)
            {
                b._awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b._destroyed && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (b._enableCalled) return;
            b._enableCalled = true;
            if (!b._started) PendingStart.Add(b);
            Send(b, "OnEnable");
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b._enableCalled) return;
            b._enableCalled = false;
            Send(b, "OnDisable");
        }

        internal static void WakeObject(GameObject g)
        {
            foreach (var b in g._components.OfType<MonoBehaviour>().ToArray()) Wake(b);
        }

        internal static void Activate(GameObject root)
        {
            foreach (var g in root.Subtree().ToArray())
            {
                if (g.activeInHierarchy) WakeObject(g);
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var g in root.Subtree().ToArray())
            foreach (var b in g._components.OfType<MonoBehaviour>().ToArray())
            {
                Disable(b);
                b.StopAllCoroutines();
            }
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            // Anything but a game object or component throws here, where Unity also clones
            // ScriptableObjects and other assets.
            if (source == null) throw new ArgumentException("Only game objects and components are instantiated here");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
            {
                SerializedFields.CopyFields(pair.Key, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (Live(clone) && clone.activeInHierarchy) Activate(clone);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { layer = source.layer, _activeSelf = source._activeSelf };
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            foreach (var c in source._components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._go = g;
                g._components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform._children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(g.transform, false);
            }
            return g;
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                var done = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
                while (true)
                {
                    var batch = g.Subtree().Where(done.Add).ToArray();
                    if (batch.Length == 0) break;
                    foreach (var b in batch.SelectMany(x => x._components.OfType<MonoBehaviour>()).ToArray()) Disable(b);
                    foreach (var b in batch.SelectMany(x => x._components.OfType<MonoBehaviour>()).ToArray())
                    {
                        if (b._awoken) Send(b, "OnDestroy");
                    }
                }
                foreach (var x in done)
                {
                    x._destroyed = true;
                    foreach (var c in x._components) c._destroyed = true;
                    Objects.Remove(x);
                }
                g.transform._parent?._children.Remove(g.transform);
                Coroutines.RemoveAll(c => c.Owner._destroyed);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    if (b._awoken) Send(b, "OnDestroy");
                    b.StopAllCoroutines();
                }
                c._destroyed = true;
                c.gameObject._components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        internal static void Step(Coroutine c)
        {
            var more = false;
            Invoke(() => more = c.Routine.MoveNext());
            if (!more || c.Owner._destroyed)
            {
                c.Done = true;
                return;
            }
            c.Wait = c.Routine.Current;
            c.Frame = Time._frame;
            if (c.Wait is WaitForSeconds w) c.At = Time._time + w.Seconds;
        }

        /// <summary>Sends a message to every started, enabled behaviour that is still active when its turn comes.</summary>
        private static void Broadcast(string message)
        {
            var behaviours = Objects.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g._components.OfType<MonoBehaviour>()).Where(b => b._started).ToArray();
            foreach (var b in behaviours)
            {
                if (b.enabled && !b._destroyed && b.gameObject.activeInHierarchy) Send(b, message);
            }
        }

        internal static void Frame()
        {
            Time.Advance();
            SceneManager.ProcessPending();

            while (PendingStart.Count > 0)
            {
                var pending = PendingStart.ToArray();
                PendingStart.Clear();
                foreach (var b in pending.Where(b => !b._started && !b._destroyed && b._enableCalled))
                {
                    b._started = true;
                    Send(b, "Start");
                }
            }

            _fixedTime += Time._deltaTime;
            while (_fixedTime >= Time.fixedDeltaTime - 1e-7)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Broadcast("Update");

            // A coroutine that yields any value but null, WaitForSeconds or WaitForEndOfFrame
            // never resumes here, including one yielding another StartCoroutine, whereas Unity
            // waits for a yielded Coroutine or IEnumerator to finish and treats other values as
            // one frame.
            RunCoroutines(c => c.Frame < Time._frame && (c.Wait == null || c.Wait is WaitForSeconds && Time._time >= c.At));
            RunCoroutines(c => c.Wait is WaitForEndOfFrame);

            while (true)
            {
                var due = DestroyQueue.Where(d => d.at < 0 || d.at <= Time._time).ToArray();
                if (due.Length == 0) break;
                foreach (var d in due) DestroyQueue.Remove(d);
                foreach (var d in due) DestroyNow(d.obj);
            }
            Coroutines.RemoveAll(c => c.Done);
        }

        private static void RunCoroutines(Func<Coroutine, bool> due)
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (!c.Done && !c.Owner._destroyed && due(c)) Step(c);
            }
        }
    }
}
