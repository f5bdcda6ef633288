// Stand-in for the Unity engine's object model: one scene held in memory, only what the project's
// code and a host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A static list stands for the one loaded scene. Each new GameObject joins it with a Transform
    /// as its first component, and lookups, Instantiate and Destroy walk that list and each
    /// object's component list. Lifecycle messages go out by reflection, matching parameterless
    /// methods by name from the concrete type up to MonoBehaviour. Destroy takes effect at once,
    /// not at the end of the frame as in Unity, so a destroyed object compares equal to null
    /// straight away.
    /// </summary>
    public class Object
    {
        internal bool _destroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) { return (object)o == null || o._destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Destroys at once: a GameObject leaves the scene with its children, a component its GameObject.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            var go = obj as GameObject;
            if (go != null) go.DestroyTree();
            else
            {
                var c = obj as Component;
                if (c != null) c.gameObject.RemoveComponent(c);
                obj._destroyed = true;
            }
        }

        /// <summary>Copies a GameObject's tree into the scene; meshes and materials are shared.</summary>
        public static Object Instantiate(Object original)
        {
            var go = original as GameObject;
            // Unity also accepts a component here, copies its GameObject and returns the matching
            // component of the copy; in this stub that throws.
            if (go == null) throw new NotSupportedException("Instantiate: only GameObjects are copied here");
            var copy = go.CopyTree(null);
            copy.name = go.name + "(Clone)";
            copy.AwakeTree();
            return copy;
        }

        public static Object FindObjectOfType(Type type)
        {
            return AllInScene(type).FirstOrDefault();
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return AllInScene(typeof(T)).Cast<T>().ToArray();
        }
        static IEnumerable<Object> AllInScene(Type type)
        {
            foreach (var go in GameObject._scene.ToArray())
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go._components.ToArray())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> _scene = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            _components.Add(new Transform { _go = this });
            _scene.Add(this);
        }

        public Transform transform { get { return (Transform)_components[0]; } }

        /// <summary>Awake, then OnEnable, run at once.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            c._go = this;
            _components.Add(c);
            Wake(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in _components)
            {
                var t = c as T;
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>This object first, then its descendants depth-first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            var result = new List<T>();
            Collect(result);
            return result.ToArray();
        }
        void Collect<T>(List<T> result) where T : class
        {
            foreach (var c in _components)
            {
                var t = c as T;
                if (t != null) result.Add(t);
            }
            foreach (Transform ch in transform)
                ch.gameObject.Collect(result);
        }

        /// <summary>Calls the named method on each behaviour that has it, whatever its access.</summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in _components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb._destroyed) Call(mb, methodName);
            }
        }

        internal static void Call(MonoBehaviour mb, string methodName)
        {
            for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try { m.Invoke(mb, null); }
                    catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                    return;
                }
            }
        }

        // A behaviour that comes hears Awake, then OnEnable.
        static void Wake(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            Call(mb, "Awake");
            Call(mb, "OnEnable");
        }

        // A behaviour that goes hears OnDisable, then OnDestroy.
        static void Retire(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            Call(mb, "OnDisable");
            Call(mb, "OnDestroy");
        }

        internal void RemoveComponent(Component c)
        {
            Retire(c);
            _components.Remove(c);
        }

        internal void DestroyTree()
        {
            if (_destroyed) return;
            foreach (var ch in transform._children.ToArray())
                ch.gameObject.DestroyTree();
            foreach (var c in _components.ToArray()) Retire(c);
            foreach (var c in _components) c._destroyed = true;
            if (transform._parent != null) transform._parent._children.Remove(transform);
            _scene.Remove(this);
            _destroyed = true;
        }

        /// <summary>A prefab is an asset: it and its children leave the scene.</summary>
        internal void TakeOutOfScene()
        {
            _scene.Remove(this);
            foreach (Transform ch in transform) ch.gameObject.TakeOutOfScene();
        }

        internal GameObject CopyTree(Transform parent)
        {
            var copy = new GameObject(name);
            var t = copy.transform;
            t._localPosition = transform._localPosition;
            t._localRotation = transform._localRotation;
            t._localScale = transform._localScale;
            if (parent != null) { t._parent = parent; parent._children.Add(t); }
            foreach (var c in _components.Skip(1))
            {
                var cc = c.CopyFor(copy);
                copy._components.Add(cc);
            }
            foreach (Transform ch in transform)
                ch.gameObject.CopyTree(t);
            return copy;
        }

        internal void AwakeTree()
        {
            foreach (var c in _components.ToArray()) Wake(c);
            foreach (Transform ch in transform) ch.gameObject.AwakeTree();
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go.transform; } }
        public override string name { get { return _go.name; } set { _go.name = value; } }
        public T GetComponent<T>() where T : class { return _go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return _go.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>A copy for Instantiate; subclasses with state of their own copy it here.</summary>
        internal virtual Component CopyFor(GameObject go)
        {
            var c = (Component)MemberwiseClone();
            c._go = go;
            return c;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it calls neither OnEnable nor OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type argument is ignored, so AddComponent adds no required components; in Unity it
        /// adds them automatically.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition = Vector3.zero;
        internal Rotation _localRotation = Rotation.identity;
        internal Vector3 _localScale = Vector3.one;

        /// <summary>Setting it keeps the local values.</summary>
        public Transform parent
        {
            get { return _parent; }
            // Unity's parent setter keeps the world position, rotation and scale and changes the
            // local values instead.
            set
            {
                if (_parent != null) _parent._children.Remove(this);
                _parent = value;
                if (value != null) value._children.Add(this);
            }
        }
        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

        /// <summary>A direct child of that name, or null.</summary>
        public Transform FindChild(string n)
        {
            foreach (var c in _children) if (c.name == n) return c;
            return null;
        }

        internal Rotation worldRotation { get { return _parent == null ? _localRotation : _parent.worldRotation * _localRotation; } }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Rotation.Euler(value); } }
        public Vector3 eulerAngles
        {
            get { return worldRotation.eulerAngles; }
            set { _localRotation = _parent == null ? Rotation.Euler(value) : _parent.worldRotation.inverse * Rotation.Euler(value); }
        }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
        public Vector3 up { get { return worldRotation * new Vector3(0, 1, 0); } }
        public Vector3 forward { get { return worldRotation * new Vector3(0, 0, 1); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = _parent == null ? p : _parent.InverseTransformPoint(p);
            var v = _localRotation.inverse * (local - _localPosition);
            return new Vector3(v.x / _localScale.x, v.y / _localScale.y, v.z / _localScale.z);
        }
    }
}
