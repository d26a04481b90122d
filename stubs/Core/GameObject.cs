// Stand-in for the Unity engine (part 1, core): GameObject (components, activity, tags, lookups).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool assetRoot;
        internal bool dontDestroy;
        Transform transformField;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Array.Empty<Type>())
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            World.objects.Add(this);
            transformField = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transformField.go = this;
            this.components.Add(transformField);
            World.Added(transformField);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform => transformField;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeSelfField;
        // The active scene.
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformField; t != null; t = t.parentField)
                {
                    if (!t.go.activeSelfField)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Objects under a prefab registered by the host are assets: they get no messages and are not found.
        internal bool IsAsset => transformField.root.go.assetRoot;

        public void SetActive(bool value) => World.SetActive(this, value);

        /// <summary>
        /// This is a plain string comparison, so an undefined tag just gives false, where Unity
        /// logs an error.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transformField is RectTransform))
                {
                    var rt = new RectTransform();
                    rt.go = this;
                    rt.TakeOver(transformField);
                    components[components.IndexOf(transformField)] = rt;
                    transformField.destroyed = true;
                    transformField = rt;
                    return rt;
                }
                return null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && GetComponent(req) == null)
                    {
                        AddComponent(req);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            Serialization.FillDefaults(c);
            components.Add(c);
            c.OnStandInAdded();
            World.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        // Depth first, this object first; only active objects unless includeInactive.
        IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                yield return g;
                for (int i = g.transformField.children.Count - 1; i >= 0; i--)
                {
                    GameObject child = g.transformField.children[i].go;
                    if (includeInactive || child.activeSelfField)
                    {
                        stack.Push(child);
                    }
                }
            }
        }

        IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (Transform t = transformField; t != null; t = t.parentField)
            {
                if (includeInactive || t.go.activeInHierarchy)
                {
                    yield return t.go;
                }
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (GameObject g in Descendants(includeInactive))
            {
                T c = g.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
            => Descendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
            => Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            foreach (GameObject g in Ancestors(includeInactive))
            {
                T c = g.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
            => Ancestors(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);

        // Calls the method on every MonoBehaviour of this object (disabled ones too, as Unity does).
        public void SendMessage(string methodName, object value = null)
        {
            if (destroyed || !activeInHierarchy || IsAsset)
            {
                return;
            }
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    received |= Messages.Call(mb, methodName, value);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        static IEnumerable<GameObject> LiveObjects()
            => World.objects.ToArray().Where(g => !g.destroyed && !g.IsAsset && g.activeInHierarchy);

        // A name with '/' is a path from a root object, as in Unity.
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string path = name.TrimStart('/');
                int cut = path.IndexOf('/');
                string rootName = cut < 0 ? path : path.Substring(0, cut);
                foreach (GameObject g in LiveObjects())
                {
                    if (g.transformField.parentField == null && g.name == rootName)
                    {
                        Transform t = cut < 0 ? g.transformField : g.transformField.Find(path.Substring(cut + 1));
                        if (t != null && t.go.activeInHierarchy)
                        {
                            return t.go;
                        }
                    }
                }
                return null;
            }
            return LiveObjects().FirstOrDefault(g => g.name == name);
        }

        /// <summary>
        /// An undefined tag gives null, or an empty array from the method below, in this stub,
        /// unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => LiveObjects().FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => LiveObjects().Where(g => g.tag == tag).ToArray();
    }
}
