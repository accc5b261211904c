// Stand-in for Unity's scene objects (UnityEngine): objects, components, scripts, transforms and
// coroutines. Only the members this project and its example call; Engine.cs runs their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Scene objects live in the Engine's static lists: a GameObject registers itself when built,
    /// and each component attaches to one GameObject. Instantiate copies the whole tree, remaps
    /// public fields onto the copies, and then wakes every copied object.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, (position, rotation));

        /// <summary>
        /// Only a GameObject can be passed here, because a component throws an
        /// InvalidCastException; Unity instead destroys just that component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Engine.objects.Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToArray();

        // Copies the object with its children and components; public fields that point into the
        // original point into the copy. Private state and listeners are not copied.
        static T Clone<T>(T original, Transform parent, (Vector3, Quaternion)? pose) where T : Object
        {
            GameObject root = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(root, parent, map);
            copy.name = root.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                foreach (var field in pair.Key.GetType().GetFields())
                {
                    object value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
                }
            if (pose.HasValue)
                (copy.transform.position, copy.transform.rotation) = pose.Value;
            foreach (GameObject g in map.Values.OfType<GameObject>())
                Engine.Wake(g, false);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(g.name) { layer = g.layer, activeSelf = g.activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = g.transform.localPosition;
            copy.transform.localRotation = g.transform.localRotation;
            map[g] = copy;
            map[g.transform] = copy.transform;
            foreach (Component c in g.components.Where(c => !(c is Transform)))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in g.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public int layer;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = (T)Attach(new T());
            Engine.Wake(this, false);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Runs OnEnable/OnDisable (and Awake on first activation) on every object whose state changes.
        public void SetActive(bool value)
        {
            var tree = transform.Tree().Select(t => (t.gameObject, was: t.gameObject.activeInHierarchy)).ToList();
            activeSelf = value;
            foreach (var (g, was) in tree.Where(e => e.gameObject.activeInHierarchy != e.was))
            {
                if (value) Engine.Wake(g, true);
                else foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken)) Engine.Send(b, "OnDisable");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        // Keeps the world pose, as Unity does.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var (p, r) = (position, rotation);
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                (position, rotation) = (p, r);
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);
    }

    public sealed class Coroutine
    {
        private readonly IEnumerator routine;
        private object waitingFor;
        internal bool done;

        internal Coroutine(IEnumerator routine) { this.routine = routine; }

        // Runs to the next yield; a yielded routine or coroutine is waited for until it has finished.
        internal void Step()
        {
            if (waitingFor is Coroutine c && !c.done) return;
            if (!routine.MoveNext()) { done = true; return; }
            waitingFor = routine.Current is IEnumerator inner ? Engine.StartCoroutine(inner) : routine.Current;
        }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
