// Stand-in for the Unity engine (UnityEngine): objects, components, the lifecycle Unity runs
// (Awake, OnEnable, Start, Update, OnDisable, coroutines) and Instantiate's cloning. Unity itself
// does not run here; the stand-in-only Frames.Run plays one frame when the host asks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        static Object Live(Object o) => o is null || o.destroyed ? null : o;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Live(o) != null;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var clone = Engine.CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    Engine.CopyFields(from, pair.Value, from.GetType(), map);
            clone.transform.SetParent(parent, worldPositionStays);
            Engine.Register(clone);
            return (T)map[original];
        }

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            // With a delay of zero, this stub destroys the object at once. Unity marks it and
            // destroys it after the current Update loop, so in Unity it still reads as alive for
            // the rest of that frame.
            if (t > 0) Engine.pendingDestroys.Add((obj, Time.time + t));
            else Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : (GameObject)target;
            go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy && o.live).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, asset, keep;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
            foreach (var type in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            Attach(transform);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => !destroyed && self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool live => !destroyed && !transform.root.gameObject.asset;

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
                if (live && activeInHierarchy) Engine.Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (!live) return;
            if (!was && activeInHierarchy) Engine.Activate(this);
            else if (was && !activeInHierarchy) Engine.Deactivate(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            void Walk(Transform t)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) return;
                found.AddRange(t.gameObject.components.OfType<T>());
                foreach (var child in t.children) Walk(child);
            }
            Walk(transform);
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;
        internal bool awoken, enabledCalled, started;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject.live && gameObject.activeInHierarchy)
                {
                    if (value) Engine.Wake(mb);
                    else Engine.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled => !destroyed && _enabled && gameObject.live && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy || destroyed)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Engine.coroutines.Where(c => c.routine == routine)) co.done = true;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var co in Engine.coroutines.Where(c => c.owner == this)) co.done = true;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Func<bool> wait;
        internal bool done;
    }
    public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public class WaitForFixedUpdate { }

    /// <summary>Stand-in only: the host's frame driver.</summary>
    public static class Frames
    {
        /// <summary>Runs one frame of the given real length: pending scene loads, Start for new
        /// behaviours, Update, audio, coroutines, delayed Destroy and scene loading progress.</summary>
        public static void Run(float deltaTime = 1f / 60)
        {
            SceneManagement.SceneManager.ApplyPending();
            Time.Advance(deltaTime);
            var now = Engine.behaviours.ToList();
            foreach (var mb in now)
            {
                if (!mb.isActiveAndEnabled || mb.started) continue;
                mb.started = true;
                Engine.Call(mb, "Start");
            }
            foreach (var mb in now)
                if (mb.started && mb.isActiveAndEnabled) Engine.Call(mb, "Update");
            AudioSource.AdvanceAll(deltaTime);
            foreach (var co in Engine.coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else Engine.Step(co);
            }
            Engine.coroutines.RemoveAll(c => c.done);
            foreach (var due in Engine.pendingDestroys.Where(d => d.at <= Time.time).ToList())
            {
                Engine.pendingDestroys.Remove(due);
                Object.Destroy(due.obj);
            }
            Engine.behaviours.RemoveAll(b => b.destroyed);
            SceneManagement.SceneManager.Progress();
        }

        /// <summary>Runs frames of the given length until that much real time has passed.</summary>
        public static void RunFor(float seconds, float deltaTime = 1f / 60)
        {
            for (float t = 0; t < seconds - deltaTime / 2; t += deltaTime) Run(deltaTime);
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Call(MonoBehaviour mb, string name)
        {
            if (!methods.TryGetValue((mb.GetType(), name), out var method))
            {
                for (var t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(mb.GetType(), name)] = method;
            }
            try
            {
                method?.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                // Exceptions thrown by a message are rethrown here and end the frame. Unity logs
                // them and goes on with the other behaviours.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.isActiveAndEnabled && !mb.enabledCalled)
            {
                mb.enabledCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledCalled) return;
            mb.enabledCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (go.activeInHierarchy && !mb.destroyed) Wake(mb);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.self && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Disable(mb);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.self) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            // Destroying a Transform only sets its flag here, while Unity refuses with an error
            // and leaves it in place. No OnDestroy is sent for anything destroyed here, unlike
            // Unity.
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && go.live) Deactivate(go);
                MarkDestroyed(go);
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb) Disable(mb);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        internal static void Step(Coroutine co)
        {
            if (co.done || (co.wait != null && !co.wait())) return;
            co.wait = null;
            if (!co.routine.MoveNext())
            {
                co.done = true;
                return;
            }
            int frame = Time.frameCount;
            float at;
            switch (co.routine.Current)
            {
                case WaitForSeconds w:
                    at = Time.time + w.seconds;
                    co.wait = () => Time.frameCount > frame && Time.time >= at;
                    break;
                case WaitForSecondsRealtime w:
                    at = Time.unscaledTime + w.seconds;
                    co.wait = () => Time.frameCount > frame && Time.unscaledTime >= at;
                    break;
                case WaitForFixedUpdate _:
                    // No physics step runs in this stub, so the wait ends on the next frame in
                    // which time is not paused. Unity resumes after the next FixedUpdate, which
                    // need not fall in every frame.
                    co.wait = () => Time.frameCount > frame && Time.timeScale > 0;
                    break;
                case Coroutine inner:
                    co.wait = () => inner == null || inner.done;
                    break;
                // Null or any other value, including an IEnumerator, waits one frame here. Unity
                // runs a yielded IEnumerator as a nested coroutine and resumes when it ends.
                default:
                    co.wait = () => Time.frameCount > frame;
                    break;
            }
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var old = source.transform;
            var transform = old is RectTransform rect ? new RectTransform { sizeDelta = rect.sizeDelta } : new Transform();
            var go = new GameObject(source.name, transform) { self = source.self };
            transform.localPosition = old.localPosition;
            transform.localScale = old.localScale;
            map[source] = go;
            map[old] = transform;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in old.children) CloneTree(child.gameObject, map).transform.SetParent(transform, false);
            return go;
        }

        internal static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serialized(f.FieldType)) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
        }

        static bool Serialized(Type type) =>
            !typeof(Delegate).IsAssignableFrom(type) &&
            (type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) ||
             (type.IsArray && Serialized(type.GetElementType())) ||
             (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Serialized(type.GetGenericArguments()[0])) ||
             (type.IsClass && !type.IsGenericType && type.IsSerializable && !(type.Namespace ?? "").StartsWith("System")));

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                case string _: return value;
                case Array array:
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return copy;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CloneValue(item, map));
                    return newList;
                // A UnityEvent comes back as a new empty event, so the listeners saved on the
                // source are lost. Unity's Instantiate copies the persistent listeners.
                case Events.UnityEventBase _: return Activator.CreateInstance(value.GetType());
            }
            if (value.GetType().IsValueType) return value;
            var instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, value.GetType(), map);
            return instance;
        }

        internal static void Register(GameObject root)
        {
            void Add(GameObject go)
            {
                objects.Add(go);
                behaviours.AddRange(go.components.OfType<MonoBehaviour>());
                foreach (var child in go.transform.children) Add(child.gameObject);
            }
            Add(root);
            if (root.live && root.activeInHierarchy) Activate(root);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 position
        {
            // Transform has no rotation in this stub, so world position and InverseTransformVector
            // use only parent positions and scales, unlike Unity.
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale);
        }

        public Vector3 InverseTransformVector(Vector3 vector) => Divide(vector, lossyScale);
        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, b.z == 0 ? a.z : a.z / b.z);

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
            if (!go.live) return;
            if (!was && go.activeInHierarchy) Engine.Activate(go);
            else if (was && !go.activeInHierarchy) Engine.Deactivate(go);
        }

        public void SetAsLastSibling()
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Here rect always starts at (0, 0) and takes its size from sizeDelta. In Unity its origin
        /// follows the pivot, and with stretched anchors its size differs from sizeDelta.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
    }
}
