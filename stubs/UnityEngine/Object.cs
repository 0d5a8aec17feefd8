// Stand-in for UnityEngine.Object: engine objects that compare equal to null once destroyed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly HashSet<Object> all = new HashSet<Object>();
        static int nextId;
        internal bool destroyed, dying;
        int id;
        internal string m_name = "";

        public Object() { Register(); }
        internal void Register() { id = ++nextId; all.Add(this); }

        public string name
        {
            get => this is Component c && c.go != null ? c.go.m_name : m_name;
            set { if (this is Component c && c.go != null) c.go.m_name = value; else m_name = value; }
        }
        internal int InstanceId => id;

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) Engine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For an object that is not a root, this marks its root's GameObject. Unity instead
            // logs a warning that DontDestroyOnLoad works only for root GameObjects.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { foreach (T t in Engine.FindActive<T>()) return t; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object => new List<T>(Engine.FindActive<T>()).ToArray();
        public static Object FindObjectOfType(Type type) { foreach (Object o in Engine.FindActive(type)) return o; return null; }
        public static Object[] FindObjectsOfType(Type type) => new List<Object>(Engine.FindActive(type)).ToArray();
    }
}
