// Stand-in of the Unity engine, not the engine itself: scene objects, components and transforms,
// with only the members that the project's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool _destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        internal virtual bool IsDestroyed => _destroyed;

        // As in the engine, a destroyed object compares equal to null and converts to false.
        public static implicit operator bool(Object o) => !(o is null) && !o.IsDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives the bare name; Unity's Object.ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent);

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        /// <summary>
        /// Goes through the same call as Destroy; in Unity, Destroy waits until after the current
        /// update while DestroyImmediate acts at once.
        /// </summary>
        public static void DestroyImmediate(Object obj) => Engine.Destroy(obj);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Unity skips components on inactive game objects by default; this stub has no active
        /// state and gathers the components of every object in Engine.Objects, in that list's
        /// order, leaving out destroyed ones.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Objects.SelectMany(go => go.GetComponents<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool InScene;

        public int layer { get; set; }
        public Transform transform { get; }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { Owner = this };
            Components.Add(transform);
            InScene = inScene;
            if (inScene) Engine.Objects.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.Type) == null) AddComponent(require.Type);

            var component = (Component)Activator.CreateInstance(type, true);
            component.Owner = this;
            Serializer.FillNulls(component);
            Components.Add(component);
            (component as Collider)?.Sync();
            if (InScene) Engine.Awaken(component);
            return component;
        }

        private Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() => Components.Where(c => c).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // The object itself first, then its hierarchy depth first in child order.
        public T[] GetComponentsInChildren<T>() => Hierarchy().SelectMany(go => go.GetComponents<T>()).ToArray();

        internal IEnumerable<GameObject> Hierarchy() =>
            new[] { this }.Concat(transform.Children.SelectMany(child => child.gameObject.Hierarchy()));
    }

    public class Component : Object
    {
        internal GameObject Owner;

        public GameObject gameObject => Owner;
        public Transform transform => Owner.transform;

        public override string name
        {
            get => Owner.name;
            set => Owner.name = value;
        }

        internal override bool IsDestroyed => _destroyed || Owner._destroyed;

        public T GetComponent<T>() => Owner.GetComponent<T>();
        public T[] GetComponents<T>() => Owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => Owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => Owner.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.Invokes.Add(new Engine.Invoke { Target = this, Method = methodName, Next = Time.time + time, Rate = repeatRate });
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            Serializer.FillNulls(instance);
            // Named after the type here; Unity's CreateInstance leaves the name empty.
            instance.name = typeof(T).Name;
            return instance;
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        internal readonly List<Transform> Children = new List<Transform>();

        public bool hasChanged { get; set; }

        public Vector3 localPosition
        {
            get => _localPosition;
            set
            {
                _localPosition = value;
                hasChanged = true;
            }
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.position + _parent.rotation * _localPosition;
            set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set
            {
                _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
                hasChanged = true;
            }
        }

        public Vector3 forward => rotation * Vector3.forward;

        // Setting the parent keeps the world position and rotation, as the engine does.
        public Transform parent
        {
            get => _parent;
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                _parent?.Children.Remove(this);
                _parent = value;
                _parent?.Children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        /// <summary>
        /// Walks a copy of the child list, so children reparented during the loop are still
        /// visited; Unity's enumerator reads the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();
    }
}
