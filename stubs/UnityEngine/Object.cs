// Stand-in for the game engine's object model (Unity's UnityEngine.Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour): plain C# objects kept by EngineHost; no renderer, no editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // Like the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original); }
        public static void Destroy(Object obj) { EngineHost.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DontDestroyOnLoad(Object obj) { EngineHost.kept.Add(((obj as Component)?.gameObject ?? (GameObject)obj).transform.root.gameObject); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            EngineHost.Register(this);
        }

        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            EngineHost.FillSerialized(c);
            components.Add(c);
            EngineHost.Added(c);
            return c;
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            if (!value) EngineHost.Activation(this, false);
            active = value;
            if (!was && activeInHierarchy) EngineHost.Activation(this, true);
        }

        // Calls the method on every component, with the argument or with none when it takes none.
        public void SendMessage(string methodName, object value = null)
        {
            bool found = false;
            foreach (var c in components.ToList())
                found |= EngineHost.Call(c, methodName, value);
            // A missing receiver is only a warning here, while Unity's SendMessage with its
            // default options logs it as an error.
            if (!found) Debug.LogWarning("SendMessage " + methodName + " has no receiver on " + name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        internal bool awoken, started, onEnabled;

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
        // Copies made by Instantiate get their own state here.
        internal protected virtual void Cloned() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled calls neither OnEnable nor OnDisable here, unlike Unity, which calls
        /// them when the flag changes.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Returns nothing here, unlike Unity, whose StartCoroutine returns a Coroutine that can be
        /// yielded or stopped.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) { EngineHost.StartCoroutine(this, routine); }
        public void Invoke(string methodName, float time) { EngineHost.invokes.Add((this, methodName, EngineHost.time + time)); }
    }

    // Positions, rotations (about z, the 2D axis) and scales relative to the parent.
    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 pos = position, scale = lossyScale;
                float angle = rotation.eulerAngles.z;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = pos;
                rotation = Quaternion.Euler(angle);
                Vector3 ps = _parent == null ? new Vector3(1, 1, 1) : _parent.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
        }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Only direct children are matched, by whole name, so a name containing slashes finds
        /// nothing, whereas Unity's lookup treats it as a path.
        /// </summary>
        public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 p = _parent == null ? new Vector3(1, 1, 1) : _parent.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return Quaternion.Euler((_parent == null ? 0 : _parent.rotation.eulerAngles.z) + localRotation.eulerAngles.z); }
            set { localRotation = Quaternion.Euler(value.eulerAngles.z - (_parent == null ? 0 : _parent.rotation.eulerAngles.z)); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localRotation.Rotate(new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z)) + localPosition;
            return _parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = (_parent == null ? p : _parent.InverseTransformPoint(p)) - localPosition;
            v = Quaternion.Euler(-localRotation.eulerAngles.z).Rotate(v);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
    public class UnityException : Exception { public UnityException(string message) : base(message) { } }
}
namespace UnityEngine.UI { }
