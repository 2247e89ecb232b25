// Unity engine stand-in: objects, game objects, components, transforms and behaviours, with Unity's life cycle.
// A plain stand-in, not a rebuilt engine: only what src/ calls and what a host needs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Object
    {
        string _name = "";
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) { if (obj) EngineHost.destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) EngineHost.DestroyNow(obj); }

        public static Object Instantiate(Object original) => EngineHost.Clone(original);
        public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original);

        public static T FindObjectOfType<T>() where T : Object =>
            EngineHost.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool _active = true, inScene;
        readonly Transform _transform;
        /// <summary>
        /// A plain field takes any string here, whereas setting a tag that is not defined in Unity
        /// throws.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept as the layer in this stub, while Unity accepts only 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            if (inScene) { this.inScene = true; EngineHost.roots.Add(this); }
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent != null ? transform.parent.gameObject.activeInHierarchy : inScene);

        public void SetActive(bool value)
        {
            if (value == _active) return;
            EngineHost.ChangeHierarchy(this, () => _active = value);
        }

        internal void Attach(Component c) { c._gameObject = this; components.Add(c); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) EngineHost.Activate(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                received |= EngineHost.Call(b, methodName, value);
            if (!received) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>
        /// The argument is compared whole against each object's name, so a path such as "A/B" finds
        /// nothing here. Unity's GameObject.Find walks a name containing '/' as a hierarchy path.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineHost.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineHost.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public Component GetComponentInChildren(Type type) =>
            ActiveTree(transform).SelectMany(t => t.gameObject.components).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => ActiveTree(transform).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        static IEnumerable<Transform> ActiveTree(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            yield return t;
            foreach (var c in t.children.ToArray())
                foreach (var d in ActiveTree(c)) yield return d;
        }
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        internal Vector3 TransformPoint(Vector3 p) => position + Quaternion.Rotate(rotation, Vector3.Scale(lossyScale, p));
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Rotate(Quaternion.Inverse(rotation), p - position), s = lossyScale;
            return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => Quaternion.Rotate(rotation, Vector3.forward);
        public Vector3 right => Quaternion.Rotate(rotation, Vector3.right);
        public Vector3 up => Quaternion.Rotate(rotation, Vector3.up);

        public void SetParent(Transform p)
        {
            if (p == _parent) return;
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            EngineHost.ChangeHierarchy(gameObject, () =>
            {
                if (_parent != null) _parent.children.Remove(this); else EngineHost.roots.Remove(gameObject);
                _parent = p;
                if (p != null) p.children.Add(this);
                else { EngineHost.roots.Add(gameObject); gameObject.inScene = true; }
            });
            position = pos; rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(ps.x != 0 ? scale.x / ps.x : 0, ps.y != 0 ? scale.y / ps.y : 0, ps.z != 0 ? scale.z / ps.z : 0);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? Quaternion.Rotate(rotation, translation) : translation;
        }
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                    EngineHost.Call(mb, value ? "OnEnable" : "OnDisable", null);
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) =>
            EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, due = Time.time + time });
        public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => i.owner == this);

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineHost.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            try
            {
                return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
            }
            catch (Exception e) when (e is ArgumentException || e is TargetParameterCountException)
            {
                Debug.LogError($"Failed to call function {methodName} of class {GetType().Name}: {e.Message}");
                return null;
            }
        }
        public void StopAllCoroutines() => EngineHost.coroutines.ForEach(c => { if (c.owner == this) c.done = true; });

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal float resumeAt;
        internal int frame;
        internal Coroutine waitFor;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
