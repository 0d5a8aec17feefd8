// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listeners added at run time, called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Unlike Unity's UnityEventBase, there is no serialized list of persistent calls set in
        /// the Inspector to invoke alongside these, and no RemoveAllListeners.
        /// </summary>
        private List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }
        protected void RemoveCall(Delegate call) { m_Calls.RemoveAll(c => c.Equals(call)); }
        protected void InvokeAll(Action<Delegate> call)
        {
            foreach (Delegate d in m_Calls.ToArray())
                call(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokeAll(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokeAll(d => ((UnityAction<T0>)d)(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeAll(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { InvokeAll(d => ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3)); }
    }
}
