// Stand-in for the Unity engine, not the engine: objects, components and the scene, with only the
// members that the game's scripts, example/ and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied here, and passing a component throws
            // InvalidCastException; Unity instead copies the component's whole object and returns
            // the matching component.
            return (T)(Object)((GameObject)(Object)original).Copy();
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject copy = ((GameObject)(Object)original).Copy();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(Object)copy;
        }

        /// <summary>Takes a GameObject and its children out of the scene.</summary>
        public static void Destroy(Object obj)
        {
            // Unity destroys at the end of the frame, also accepts a component, and afterwards
            // makes the object compare equal to null. Here the tree leaves the scene at once, a
            // component throws InvalidCastException, and references still compare non-null.
            GameObject go = (GameObject)obj;
            go.transform.SetParent(null);
            foreach (GameObject g in go.Tree())
                Host.Remove(g);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        bool active = true;
        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; private set; }

        /// <summary>A RectTransform among the types replaces the plain Transform, as for UI objects.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Host.Add(this);
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in components)
                if (type != typeof(RectTransform))
                    AddComponent(type);
        }

        GameObject(GameObject original, string name)
        {
            this.name = name;
            tag = original.tag;
            layer = original.layer;
            active = original.active;
            Host.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            Attach(component);
            // Awake runs here even on an inactive object, whereas Unity waits until the object
            // first becomes active; SetActive calls nothing, unlike Unity, which calls OnEnable
            // and OnDisable.
            if (Host.loaded && component is MonoBehaviour behaviour)
                Host.Call(behaviour, "Awake");
            return component;
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is Transform t)
                transform = t;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>
        /// This object's components, then its children's, depth-first; objects that are not active
        /// in the hierarchy are left out unless includeInactive is set.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
                Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
                if (includeInactive || child.gameObject.active)
                    child.gameObject.Collect(found, includeInactive);
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag that is not defined gives an empty array here, and null from
        /// FindGameObjectWithTag, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal IEnumerable<GameObject> Tree() =>
            new[] { this }.Concat(transform.children.ToArray().SelectMany(c => c.gameObject.Tree()));

        /// <summary>
        /// Copies the object, its children and their components with their field values; references
        /// inside the copied tree point to the copies, each copy gets its own Mesh, and events start
        /// without listeners.
        /// </summary>
        internal GameObject Copy()
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CopyTree(map, name + "(Clone)");
            foreach (object c in map.Values)
                if (c is Component component)
                    Remap(component, map);
            if (Host.loaded)
                foreach (GameObject g in copy.Tree())
                    foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
                        Host.Call(b, "Awake");
            return copy;
        }

        GameObject CopyTree(Dictionary<object, object> map, string copyName)
        {
            GameObject copy = new GameObject(this, copyName);
            map[this] = copy;
            foreach (Component c in components)
            {
                Component cc = c.Clone();
                map[c] = cc;
                copy.Attach(cc);
            }
            foreach (Transform child in transform.children)
                child.gameObject.CopyTree(map, child.gameObject.name).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void Remap(Component target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Arrays of reference types and lists stay shared with the original, and their
                    // elements are not remapped. In Unity the copy gets its own arrays and lists,
                    // with references inside the tree pointing to the copies.
                    object value = f.GetValue(target);
                    if (value != null && map.TryGetValue(value, out object mapped))
                        f.SetValue(target, mapped);
                    else if (value is Mesh mesh)
                        f.SetValue(target, mesh.Copy());
                    else if (value is UnityEvent)
                        f.SetValue(target, Activator.CreateInstance(value.GetType()));
                    else if (value is Array array && array.GetType().GetElementType().IsValueType)
                        f.SetValue(target, array.Clone());
                }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>Its Awake, Start, Update and LateUpdate are called by the host (see Host).</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override Component Clone()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Clone();
            copy.started = false;
            return copy;
        }
    }

    /// <summary>position is the parent's position plus localPosition; rotation is kept as set.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Vector3 eulerAngles => rotation.eulerAngles;

        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                Vector3 p = parent == null ? Vector3.one : parent.lossyScale;
                return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
            }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
                position = world;
        }

        internal override Component Clone()
        {
            Transform copy = (Transform)base.Clone();
            copy.parentTransform = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
