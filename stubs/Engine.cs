// A stand-in for Unity, not Unity: the scene, the frame loop with its messages, and the objects that the scripts use.
// The host (example/) builds each scene through Engine.scenes, sets the pointer and the button, and runs Engine.Frame().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static Func<int, GameObject[]> scenes; // builds scene i and gives its root objects
        public static GameObject pointer;             // the object under the pointer
        public static int button = -1;                // the mouse button pressed in this frame
        public static bool quit;                      // set by Application.Quit
        internal static List<GameObject> roots = new List<GameObject>();
        internal static int next = -1;
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static GameObject over;

        public static void Frame()
        {
            if (next >= 0)
            {
                roots = scenes(next).ToList();
                next = -1;
                started.Clear();
                over = null;
            }
            List<MonoBehaviour> fresh;
            while ((fresh = All<MonoBehaviour>().Where(b => !started.Contains(b)).ToList()).Count > 0)
            {
                fresh.ForEach(b => Send(b, "Awake"));
                fresh.ForEach(b => { started.Add(b); Send(b, "Start"); });
            }
            if (over != pointer)
                Tell(over, "OnMouseExit");
            over = pointer;
            // Mouse messages go to whatever object the host names as the pointer, with no collider
            // or raycast, unlike Unity, which sends OnMouseOver only to an object whose collider
            // is under the mouse.
            Tell(pointer, "OnMouseOver");
            All<MonoBehaviour>().ToList().ForEach(b => Send(b, "Update"));
            button = -1;
        }

        static void Tell(GameObject g, string message)
        {
            if (g != null && g.activeInHierarchy)
                g.components.OfType<MonoBehaviour>().ToList().ForEach(b => Send(b, message));
        }

        // Calls a message or a button's method by its name, public or not.
        public static void Send(Component target, string method) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal static IEnumerable<T> All<T>() => roots.ToList().SelectMany(Tree).SelectMany(g => g.components).OfType<T>();

        static IEnumerable<GameObject> Tree(GameObject g) =>
            g.activeSelf ? g.transform.children.SelectMany(t => Tree(t.gameObject)).Prepend(g) : Enumerable.Empty<GameObject>();
    }

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var clone = Copy(original, map);
            foreach (var pair in map.Where(p => p.Key is Component))
                for (var t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // parts of the original point at the clone's own parts; assets are shared; lists start fresh
                        var value = f.GetValue(pair.Key);
                        if (value is Object o) f.SetValue(pair.Value, map.GetValueOrDefault(o, o));
                        else if (f.FieldType.IsValueType || value is string) f.SetValue(pair.Value, value);
                    }
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.roots.Add(clone);
            return clone;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name);
            clone.SetActive(original.activeSelf);
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (var c in original.components.Skip(1))
                map[c] = clone.Add(c.GetType());
            foreach (var child in original.transform.children)
                Copy(child.gameObject, map).transform.parent = clone.transform;
            return clone;
        }

        /// <summary>
        /// A component passed here is left alone, and a GameObject is only dropped from the roots
        /// and detached at once, unlike Unity, which destroys the object or component after the
        /// current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g)
            {
                Engine.roots.Remove(g);
                g.transform.parent = null;
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public GameObject(string name) { this.name = name; Add(typeof(Transform)); }
        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null
            ? Engine.roots.Contains(this) : transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        internal Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);
        internal readonly List<Transform> children = new List<Transform>();
        Transform up;

        public Transform parent
        {
            get => up;
            set { up?.children.Remove(this); up = value; value?.children.Add(this); }
        }
    }

    public class MonoBehaviour : Component { }

    public class Camera : Component
    {
        /// <summary>
        /// Any camera among the active objects counts here, unlike Unity, which takes the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.All<Camera>().FirstOrDefault();
    }

    public class Renderer : Component { public Material material; }
    public class Material : Object { }
    public class TextMesh : Component { public string text; }
}
