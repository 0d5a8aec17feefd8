// Stand-in for UnityEngine.Component and Behaviour: parts of a GameObject; Behaviours can be enabled and disabled.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.m_transform;
        public string tag { get => go.tag; set => go.tag = value; }
        /// <summary>
        /// This is a plain string comparison, so a tag not defined in the project just gives false;
        /// Unity reports an error for such a tag.
        /// </summary>
        public bool CompareTag(string t) => go.tag == t;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);

        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; Engine.SyncComponent(this); }
        }
        public bool isActiveAndEnabled => m_enabled && go != null && go.activeInHierarchy;
    }
}
