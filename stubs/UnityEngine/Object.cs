// Stand-in for the Unity engine, which cannot run here: objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static bool operator ==(Object _a, Object _b) => ReferenceEquals(Alive(_a), Alive(_b));
        public static bool operator !=(Object _a, Object _b) => !(_a == _b);
        private static Object Alive(Object _o) => _o is { destroyed: false } ? _o : null;
        public override bool Equals(object _o) => base.Equals(_o);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject _original, Vector3 _position, Quaternion _rotation,
            Transform _parent = null)
        {
            var _clone = Clone(_original, _parent);
            _clone.transform.position = _position;
            _clone.transform.rotation = _rotation;
            return _clone;
        }

        private static GameObject Clone(GameObject _original, Transform _parent)
        {
            // Unity names a clone after its original with "(Clone)" added. Here the clone keeps
            // the original's name unchanged, so name lookups such as GameObject.Find can match a
            // clone.
            var _clone = new GameObject(_original.name) { tag = _original.tag, activeSelf = _original.activeSelf };
            var _from = _original.transform;
            var _to = _clone.transform;
            _to.parent = _parent;
            _to.localPosition = _from.localPosition;
            _to.localRotation = _from.localRotation;
            _to.localScale = _from.localScale;
            foreach (var _component in _original.components.Where(_c => _c is not Transform))
            {
                var _copy = _clone.Add((Component)Activator.CreateInstance(_component.GetType()));
                // The stub copies only public instance fields, and copies object references as
                // they are. Unity also copies private fields marked SerializeField, and points
                // references inside the copied hierarchy at the new copies.
                foreach (var _field in _component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    _field.SetValue(_copy, _field.GetValue(_component));
            }
            foreach (Transform _child in _from)
                Clone(_child.gameObject, _to);
            return _clone;
        }

        public static void Destroy(Object _obj) => Engine.destroying.Add(_obj);

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.objects.Where(_o => _o.activeInHierarchy).SelectMany(_o => _o.GetComponents<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string _name)
        {
            name = _name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool _value) => activeSelf = _value;
        public bool CompareTag(string _tag) => tag == _tag;
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        public T GetComponentInParent<T>() where T : Component =>
            GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        public static GameObject Find(string _name) =>
            Engine.objects.FirstOrDefault(_o => _o.name == _name && _o.activeInHierarchy);

        internal Component Add(Component _component)
        {
            _component.gameObject = this;
            components.Add(_component);
            return _component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public bool CompareTag(string _tag) => gameObject.CompareTag(_tag);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator _routine) => Engine.Step(new Engine.Coroutine { owner = this, routine = _routine });

        internal void Call(string _method, params object[] _args) =>
            GetType().GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, _args, null);
    }

    public sealed class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        private Transform up;
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => up;
            // The stub keeps world position and rotation across the reparent but leaves localScale
            // as it is, so world scale changes with the new parent's lossyScale. Unity keeps world
            // scale as well.
            set
            {
                var _position = position;
                var _rotation = rotation;
                up?.children.Remove(this);
                up = value;
                up?.children.Add(this);
                position = _position;
                rotation = _rotation;
            }
        }

        public Vector3 lossyScale => up == null ? localScale : Vector3.Scale(up.lossyScale, localScale);

        public Vector3 position
        {
            get => up == null ? localPosition : up.position + up.rotation * Vector3.Scale(up.lossyScale, localPosition);
            set
            {
                if (up == null)
                {
                    localPosition = value;
                    return;
                }
                var _scale = up.lossyScale;
                localPosition = Vector3.Scale(Quaternion.Inverse(up.rotation) * (value - up.position),
                    new Vector3(1 / _scale.x, 1 / _scale.y, 1 / _scale.z));
            }
        }

        public Quaternion rotation
        {
            get => up == null ? localRotation : up.rotation * localRotation;
            set => localRotation = up == null ? value : Quaternion.Inverse(up.rotation) * value;
        }

        public Vector3 right => rotation * Vector3.right;
        public Transform GetChild(int _index) => children[_index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
