// Stand-in for the Unity engine (UnityEngine): not the engine, draws nothing; objects, the hierarchy and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string m_name = "";
        internal bool m_destroyed;
        internal bool m_dying;

        public Object()
        {
            Engine.Register(this);
        }

        public virtual string name
        {
            get => m_name;
            set => m_name = value ?? "";
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);

        // The copy is put under parent (keeping its local pose) before its Awake runs.
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true);

        // Immediate, like DestroyImmediate.
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        public static void DestroyImmediate(Object obj)
        {
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }

            obj?.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            m_destroyed = true;
            Engine.Unregister(this);
        }

        // A destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_destroyed;
            bool bNull = b is null || b.m_destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { m_gameObject = this };
            m_components.Add(transform);
        }

        public Transform transform { get; }
        /// <summary>
        /// Any int is kept in this stub, whereas Unity only accepts layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => !m_destroyed && m_activeSelf &&
            (transform.m_parent is null || transform.m_parent.gameObject.activeInHierarchy);

        // Becoming active in the hierarchy runs the Awake not yet run.
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            // Deactivating runs nothing in this stub, while Unity calls OnDisable on the enabled
            // behaviours that leave the hierarchy.
            if (!wasActive && activeInHierarchy)
            {
                Lifecycle.AwakeTree(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract ||
                componentType == typeof(Transform))
            {
                throw new ArgumentException("AddComponent: '" + componentType + "' is not a component that can be added.");
            }

            Component component = Lifecycle.Create(componentType);
            component.m_gameObject = this;
            m_components.Add(component);
            if (activeInHierarchy)
            {
                Lifecycle.Awake(component);
            }

            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();

        // Itself, then its children depth-first in child order; inactive objects (and all below) only if includeInactive.
        private IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return Enumerable.Empty<T>();
            }

            return m_components.OfType<T>().Concat(transform.m_children.SelectMany(child => child.gameObject.InChildren<T>(includeInactive)));
        }

        // Its components, then its children; OnDestroy runs where Awake ran.
        internal override void DestroyNow()
        {
            if (m_destroyed || m_dying)
            {
                return;
            }

            m_dying = true;
            foreach (Component c in m_components.ToArray())
            {
                if (!(c is Transform))
                {
                    c.DestroyNow();
                }
            }

            foreach (Transform child in transform.m_children.ToArray())
            {
                child.gameObject.DestroyNow();
            }

            transform.m_parent?.m_children.Remove(transform);
            transform.m_parent = null;
            transform.MarkDestroyed();
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;

        // A component's name is its object's.
        public override string name
        {
            get => m_gameObject != null ? m_gameObject.name : base.name;
            set
            {
                if (m_gameObject != null)
                {
                    m_gameObject.name = value;
                }
            }
        }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);

        // This object first, then each parent up to the root.
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; !(t is null); t = t.m_parent)
            {
                T found = includeInactive || t.gameObject.activeInHierarchy ? t.gameObject.GetComponent<T>() : default(T);
                if (found != null)
                {
                    return found;
                }
            }

            return default(T);
        }

        internal override void DestroyNow()
        {
            if (m_destroyed || m_dying)
            {
                return;
            }

            m_dying = true;
            if (this is MonoBehaviour behaviour && m_awoken)
            {
                Lifecycle.Send(behaviour, "OnDestroy");
            }

            m_gameObject?.m_components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag in this stub: changing it runs no callback, whereas Unity calls OnEnable or
        /// OnDisable on an active object's behaviour when it flips.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    // Awake, Update, LateUpdate and OnDestroy are found by name (see Engine).
    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => m_parent is null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent is null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        internal Vector3 lossyScale => m_parent is null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value, true);
        }


        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent is object && parent.IsChildOf(this))
            {
                Debug.LogError("SetParent: '" + name + "' cannot become a child of itself or of its own child.");
                return;
            }

            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;

            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 s = parent is null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, s.x), Divide(worldScale.y, s.y), Divide(worldScale.z, s.z));
            }

            if (!wasActive && gameObject.activeInHierarchy)
            {
                Lifecycle.AwakeTree(gameObject);
            }
        }

        private static float Divide(float a, float b) => b == 0f ? 0f : a / b;

        // Local point to world: scale, rotation and position of this transform and every parent.
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return m_parent is null ? p : m_parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_parent is null ? point : m_parent.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
        }

        // Rotation only, as in Unity.

        // A direct child by name.
        public Transform Find(string n) => m_children.FirstOrDefault(child => child.name == n);

        // True for the transform itself too.
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; !(t is null); t = t.m_parent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }

            return false;
        }

        // Over a snapshot of the direct children, so destroying one on the way is safe.
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        internal void MarkDestroyed()
        {
            m_destroyed = true;
            Engine.Unregister(this);
        }

        // Only its GameObject destroys a Transform.
        internal override void DestroyNow()
        {
        }
    }
}
