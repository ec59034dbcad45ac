// Stand-in for the Unity engine (UnityEngine): not the engine, draws nothing; the frame loop, Time, Debug and Instantiate's copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    // STAND-IN ONLY: the host's part, not a Unity type.
    public static class Engine
    {
        private static readonly HashSet<Object> s_live = new HashSet<Object>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static double s_time;

        // STAND-IN ONLY. Advances Time, then Update and LateUpdate on every enabled MonoBehaviour active in
        // the hierarchy, in creation order (new ones start next frame); exceptions are logged, as in Unity.
        public static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            s_time += deltaTime;
            Time.time = (float)s_time;

            MonoBehaviour[] snapshot = s_behaviours.ToArray();
            foreach (string message in new[] { "Update", "LateUpdate" })
            {
                foreach (MonoBehaviour b in snapshot)
                {
                    if (!b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy)
                    {
                        Lifecycle.Send(b, message);
                    }
                }
            }
        }

        // STAND-IN ONLY. Destroys every live object (OnDestroy runs), forgets the registered
        // shaders (they are objects too) and sets Time back to zero.
        public static void Reset()
        {
            foreach (Object o in new List<Object>(s_live))
            {
                if (o is GameObject go && go.transform.m_parent is null)
                {
                    Object.DestroyImmediate(go);
                }
            }

            // What is left: the assets, and anything made while the objects went.
            foreach (Object o in new List<Object>(s_live))
            {
                o.DestroyNow();
                o.m_destroyed = true;
            }

            s_live.Clear();
            s_behaviours.Clear();
            Shader.Clear();
            s_time = 0;
            Time.deltaTime = Time.time = 0f;
            Time.frameCount = 0;
        }

        internal static void Register(Object o) => s_live.Add(o);

        internal static void Track(MonoBehaviour b) => s_behaviours.Add(b);

        internal static void Unregister(Object o)
        {
            s_live.Remove(o);
            if (o is MonoBehaviour b)
            {
                s_behaviours.Remove(b);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        // The number of frames run.
        public static int frameCount { get; internal set; }
    }

    // Writes to the console.
    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogWarning(object message) => System.Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => System.Console.WriteLine("Error: " + message);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    // Creating components and sending them Awake, Update, LateUpdate and OnDestroy: instance
    // methods without parameters, of any visibility, on the class or its bases.
    internal static class Lifecycle
    {
        internal static Component Create(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is MonoBehaviour b)
            {
                Engine.Track(b);
            }

            return c;
        }

        private static MethodInfo Find(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo found = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        internal static void Send(MonoBehaviour b, string message)
        {
            try
            {
                Find(b.GetType(), message)?.Invoke(b, null);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogError(ex.InnerException ?? ex);
            }
        }

        /// <summary>
        /// Only Awake is sent when an object is made. Start, OnEnable and OnDisable are never sent
        /// by this stub. Unity calls OnEnable right after Awake and Start before a behaviour's
        /// first Update, so set-up done in those never runs here.
        /// </summary>
        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.m_awoken && !b.m_destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_awoken = true;
                Send(b, "Awake");
            }
        }

        // Awake on the object's components, then on its children's, depth-first.
        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }

            foreach (Component c in go.m_components.ToArray())
            {
                Awake(c);
            }

            foreach (Transform child in go.transform.m_children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }
    }

    // Instantiate: objects inside the copy map to their copies, other engine objects (assets) are shared;
    // [Serializable] plain classes, arrays and lists are copied deeply; dictionaries and hash sets become
    // new collections with the same entries; value types are copied; any other reference is shared.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool underParent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            var map = new Dictionary<object, object>(ReferenceComparer.Instance);
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root is null)
            {
                var asset = (Object)FormatterServices.GetUninitializedObject(original.GetType());
                map[original] = asset;
                CopyFields(original, asset, typeof(Object), map);
                asset.name = original.name + "(Clone)";
                Engine.Register(asset);
                return asset;
            }

            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(root, map, pairs);
            copy.name = root.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, typeof(Component), map);
            }

            if (underParent && !(parent is null))
            {
                copy.transform.SetParent(parent, false);
            }
            else
            {
                copy.transform.localPosition = root.transform.position;
                copy.transform.localRotation = root.transform.rotation;
            }

            Lifecycle.AwakeTree(copy);
            return (Object)map[original];
        }

        // New objects and components, without their fields yet and without Awake.
        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform from = source.transform;
            var copy = new GameObject(source.name) { layer = source.layer, m_activeSelf = source.m_activeSelf };
            Transform to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[source] = copy;
            map[from] = to;
            foreach (Component c in source.m_components)
            {
                if (!(c is Transform))
                {
                    Component made = Lifecycle.Create(c.GetType());
                    made.m_gameObject = copy;
                    copy.m_components.Add(made);
                    map[c] = made;
                    pairs.Add(new KeyValuePair<Component, Component>(c, made));
                }
            }

            foreach (Transform child in from.m_children)
            {
                Transform childCopy = CopyTree(child.gameObject, map, pairs).transform;
                childCopy.m_parent = to;
                to.m_children.Add(childCopy);
            }

            return copy;
        }

        // Every instance field of the type and its bases, stopping before stopAt.
        private static void CopyFields(object source, object target, Type stopAt, Dictionary<object, object> map)
        {
            // Every instance field is copied, including private, [NonSerialized], dictionary and
            // hash-set fields. Unity's Instantiate copies only serialized fields, so there a
            // clone's unserialized fields keep the values its own field initializers give.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = source.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    field.SetValue(target, CopyValue(field.GetValue(source), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value is Object engineObject)
            {
                return map.TryGetValue(engineObject, out object mapped) ? mapped : engineObject;
            }

            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }

            if (map.TryGetValue(value, out object seen))
            {
                return seen;
            }

            Type type = value.GetType();
            if (value is Array array)
            {
                Type element = type.GetElementType();
                if (element.IsValueType || element == typeof(string) || array.Rank != 1)
                {
                    return map[value] = array.Clone();
                }

                Array copy = Array.CreateInstance(element, array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }

                return copy;
            }

            Type definition = type.IsGenericType ? type.GetGenericTypeDefinition() : null;
            if (definition == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map));
                }

                return copy;
            }

            if (definition == typeof(Dictionary<,>) || definition == typeof(HashSet<>))
            {
                // The same entries and the same comparer.
                Type[] args = type.GetGenericArguments();
                Type entries = (definition == typeof(HashSet<>) ? typeof(IEnumerable<>) : typeof(IDictionary<,>)).MakeGenericType(args);
                Type comparer = typeof(IEqualityComparer<>).MakeGenericType(args[0]);
                return map[value] = type.GetConstructor(new[] { entries, comparer })
                    .Invoke(new[] { value, type.GetProperty("Comparer").GetValue(value) });
            }

            // The game's [Serializable] classes; not delegates nor the framework's own types.
            string space = type.Namespace ?? "";
            if ((type.Attributes & TypeAttributes.Serializable) != 0 && !(value is Delegate) &&
                !space.StartsWith("System", StringComparison.Ordinal) && !space.StartsWith("Microsoft", StringComparison.Ordinal))
            {
                object copy = FormatterServices.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, null, map);
                return copy;
            }

            return value;
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
