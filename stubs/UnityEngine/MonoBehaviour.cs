// Stand-in for UnityEngine.MonoBehaviour: script components with the engine's life cycle, invokes and coroutines.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledState;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Engine.CallNamed(this, methodName, value) as IEnumerator;
            return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public bool IsInvoking() => Engine.invokes.Exists(i => i.owner == this);
        public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => i.owner == this && i.method == methodName);

    }
}
