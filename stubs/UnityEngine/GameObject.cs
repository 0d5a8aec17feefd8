// Stand-in for UnityEngine.GameObject: active flags, tag, layer, components, lookups by name and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_active = true, isAsset, dontDestroy;
        internal Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true) { foreach (Type t in components) AddComponent(t); }
        internal GameObject(string name, bool asRoot)
        {
            m_name = name;
            m_transform = new Transform();
            Attach(m_transform);
            if (asRoot) Engine.roots.Add(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// There is no range check here; Unity accepts only layers 0 to 31 and reports an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_active;
        public bool activeInHierarchy => ActiveChain && !transform.root.gameObject.isAsset;
        internal bool ActiveChain { get { for (Transform t = m_transform; t != null; t = t.m_parent) if (!t.go.m_active) return false; return true; } }
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            Engine.Sync(this);
        }

        internal void Attach(Component c) { c.go = this; components.Add(c); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_transform)) return m_transform;
                return ReplaceTransform((Transform)Activator.CreateInstance(type, true));
            }
            // [DisallowMultipleComponent] is not checked, so a second copy of such a component is
            // always added; Unity refuses to add it.
            Component c = (Component)Activator.CreateInstance(type, true);
            Engine.FillDefaults(c);
            Attach(c);
            Engine.SyncComponent(c);
            return c;
        }

        Transform ReplaceTransform(Transform t)
        {
            Transform old = m_transform;
            t.go = this;
            t.lp = old.lp; t.lr = old.lr; t.ls = old.ls;
            t.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.children[old.m_parent.children.IndexOf(old)] = t;
            t.children.AddRange(old.children);
            foreach (Transform c in t.children) c.m_parent = t;
            components[0] = t;
            m_transform = t;
            old.destroyed = true;
            all.Remove(old);
            return t;
        }

        public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() => Collect<T>(false, false, true).ToArray();
        public Component[] GetComponents(Type type) => Collect(type, false, false, true).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { foreach (T t in Collect<T>(true, false, includeInactive)) return t; return default; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(true, false, includeInactive).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) { foreach (T t in Collect<T>(false, true, includeInactive)) return t; return default; }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { foreach (Component c in Collect(type, true, false, includeInactive)) return c; return null; }
        public Component GetComponentInParent(Type type) { foreach (Component c in Collect(type, false, true, false)) return c; return null; }

        List<T> Collect<T>(bool down, bool up, bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Component c in Collect(typeof(object), down, up, includeInactive)) if (c is T t) list.Add(t);
            return list;
        }

        List<Component> Collect(Type type, bool down, bool up, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            void Add(GameObject g)
            {
                if (includeInactive || g.ActiveChain)
                    foreach (Component c in g.components) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            if (up) for (Transform t = m_transform; t != null; t = t.m_parent) Add(t.go);
            else if (down) Walk(this, Add);
            else foreach (Component c in components) if (type.IsInstanceOfType(c)) list.Add(c);
            return list;
        }

        internal static void Walk(GameObject g, Action<GameObject> act)
        {
            act(g);
            foreach (Transform c in g.m_transform.children.ToArray()) Walk(c.go, act);
        }

        public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, false, options);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Engine.Send(this, methodName, value, true, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = m_transform; t != null; t = t.m_parent) any |= Engine.Send(t.go, methodName, value, true, SendMessageOptions.DontRequireReceiver);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            Walk(this, g => any |= Engine.Send(g, methodName, value, true, SendMessageOptions.DontRequireReceiver));
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Engine.roots.ToArray())
            {
                GameObject found = null;
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    int i = path.IndexOf('/');
                    if (root.m_active && root.m_name == path.Substring(0, i)) found = root.transform.Find(path.Substring(i + 1))?.go;
                }
                else Walk(root, g => { if (found == null && g.m_name == name && g.activeInHierarchy) found = g; });
                if (found != null && found.activeInHierarchy) return found;
            }
            return null;
        }
        /// <summary>
        /// An undefined tag gives null here, and an empty array from FindGameObjectsWithTag, unlike
        /// Unity, which throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) { GameObject[] all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in Engine.roots.ToArray()) Walk(root, g => { if (g.tag == tag && g.activeInHierarchy) list.Add(g); });
            return list.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
