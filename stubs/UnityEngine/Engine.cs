// Stand-in for the engine's player loop: life cycle calls, coroutines, invokes, messages, cloning and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static int hold;
        static bool quitSent;
        internal static event Action Resetting;

        // ---- life cycle ----
        internal static void Sync(GameObject go)
        {
            if (hold > 0 || go.destroyed) return;
            GameObject.Walk(go, g => { foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour mb) SyncBehaviour(mb); });
        }

        internal static void SyncComponent(Component c) { if (hold == 0 && c is MonoBehaviour mb) SyncBehaviour(mb); }

        static void SyncBehaviour(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go == null) return;
            if (!mb.awoken && mb.go.activeInHierarchy && !mb.dying)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Call(mb, "Awake");
            }
            bool want = mb.awoken && mb.m_enabled && !mb.dying && !mb.go.dying && mb.go.activeInHierarchy;
            if (want && !mb.enabledState) { mb.enabledState = true; Call(mb, "OnEnable"); }
            else if (!want && mb.enabledState)
            {
                mb.enabledState = false;
                Call(mb, "OnDisable");
                if (!mb.go.activeInHierarchy || mb.go.dying) StopCoroutines(mb, c => true);
            }
        }

        internal static void Awaken(ScriptableObject so) { Call(so, "Awake"); Call(so, "OnEnable"); }

        internal static void Build(Action build)
        {
            hold++;
            try { build(); }
            finally { hold--; }
            if (hold == 0) foreach (GameObject g in roots.ToArray()) Sync(g);
        }

        // ---- the frame ----
        internal static void Frame(float dt)
        {
            Input.BeginFrame();
            Time.frameCount++;
            Time.frameDelta = dt;
            Time.unscaledTime += dt;
            Time.gameTime += dt * Time.timeScale;
            // Catch-up is capped at 1000 fixed steps per frame; Unity bounds it with
            // Time.maximumDeltaTime instead, so one long frame can run far more fixed steps here.
            for (int steps = 0; Time.fixedTime + Time.fixedDeltaTime <= Time.gameTime + 1e-5f && steps < 1000; steps++)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    RunStarts();
                    ForEach("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                    Resume(c => c.waitFor is WaitForFixedUpdate);
                }
                finally { Time.inFixedStep = false; }
            }
            MouseEvents.Send();
            RunStarts();
            ForEach("Update");
            RunInvokes();
            Resume(c => c.stepFrame < Time.frameCount && (c.waitFor is WaitForSeconds ? Time.time >= c.resumeAt
                : !(c.waitFor is WaitForFixedUpdate || c.waitFor is WaitForEndOfFrame || c.waitFor is Coroutine)));
            Animator.Step(Time.deltaTime);
            ForEach("LateUpdate");
            Resume(c => c.waitFor is WaitForEndOfFrame);
            for (int i = 0; i < destroyQueue.Count; i++)
                if (destroyQueue[i].Value <= Time.time)
                {
                    Object o = destroyQueue[i].Key;
                    destroyQueue.RemoveAt(i--);
                    if (o) DestroyNow(o);
                }
            SceneManagement.SceneManager.RunPendingLoad();
            if (EngineHost.QuitRequested && !quitSent)
            {
                quitSent = true;
                foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.destroyed) Call(mb, "OnApplicationQuit");
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.enabledState && !mb.started && !mb.destroyed && !DestroyedBeforeStart(mb))
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, "Start");
                }
        }

        // An object destroyed (without delay) before its first frame never gets Start.
        static bool DestroyedBeforeStart(MonoBehaviour mb) => destroyQueue.Exists(p => p.Value <= Time.time
            && (p.Key == mb || p.Key is GameObject g && mb.transform.IsChildOf(g.transform)));

        static void ForEach(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.enabledState && !mb.destroyed && mb.started) Call(mb, message);
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.time < inv.at) continue;
                if (!inv.owner) { invokes.Remove(inv); continue; }
                if (inv.rate < 0) invokes.Remove(inv); else inv.at += Math.Max(inv.rate, 1e-4f);
                CallNamed(inv.owner, inv.method, null);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate) =>
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, rate = rate });

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.done) return;
            if (!more) { Finish(c); return; }
            object y = c.routine.Current;
            c.waitFor = y;
            c.stepFrame = Time.frameCount;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            else if (y is IEnumerator e) y = c.waitFor = StartCoroutine(c.owner, e, null);
            if (y is Coroutine child)
            {
                if (child.done) c.waitFor = null;
                else child.waiter = c;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            Coroutine w = c.waiter;
            c.waiter = null;
            if (w != null && !w.done) Step(w);
        }

        static void Resume(Predicate<Coroutine> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && ready(c)) Step(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner && !c.done && which(c))
                {
                    c.done = true;
                    coroutines.Remove(c);
                    if (c.waitFor is Coroutine child && child.waiter == c) StopCoroutines(owner, x => x == child);
                }
        }

        // ---- calls by name ----
        static MethodInfo Find(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == (withArg ? 1 : 0)) { found = m; break; }
            return methods[(type, name, withArg)] = found;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static object Call(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, false);
            return m == null ? null : Invoke(m, target, null);
        }

        internal static object CallNamed(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = value != null ? Find(target.GetType(), name, true) : null;
            if (m != null) return Invoke(m, target, new[] { value });
            m = Find(target.GetType(), name, false);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called."); return null; }
            return Invoke(m, target, null);
        }

        internal static bool Send(GameObject g, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool any = false;
            if (g.activeInHierarchy)
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    MethodInfo m = Find(c.GetType(), name, true);
                    if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                        Invoke(m, c, new[] { value });
                    else if ((m = Find(c.GetType(), name, false)) != null) Invoke(m, c, null);
                    else continue;
                    any = true;
                }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
            return any;
        }

        // ---- finding ----
        internal static IEnumerable<T> FindActive<T>() where T : Object { foreach (Object o in FindActive(typeof(T))) yield return (T)o; }

        internal static IEnumerable<Object> FindActive(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                foreach (Object o in new List<Object>(Object.all))
                    if (type.IsInstanceOfType(o) && !(o is Component) && !(o is GameObject)) yield return o;
                if (type != typeof(Object)) yield break;
            }
            List<Object> found = new List<Object>();
            foreach (GameObject root in roots.ToArray())
                GameObject.Walk(root, g =>
                {
                    if (!g.activeInHierarchy) return;
                    if (type.IsInstanceOfType(g)) found.Add(g);
                    foreach (Component c in g.components) if (type.IsInstanceOfType(c)) found.Add(c);
                });
            foreach (Object o in found) yield return o;
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object o, float t) => destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t));

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed || o.dying) return;
            if (o is GameObject g)
            {
                List<GameObject> tree = new List<GameObject>();
                GameObject.Walk(g, x => { x.dying = true; tree.Add(x); });
                foreach (GameObject x in tree)
                    foreach (Component c in x.components.ToArray())
                        if (c is MonoBehaviour mb) SyncBehaviour(mb);
                foreach (GameObject x in tree)
                    foreach (Component c in x.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                Transform t = g.transform;
                if (t.m_parent != null) t.m_parent.children.Remove(t); else roots.Remove(g);
                t.m_parent = null;
                foreach (GameObject x in tree)
                {
                    foreach (Component c in x.components) Forget(c);
                    Forget(x);
                }
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                c.dying = true;
                if (c is MonoBehaviour mb)
                {
                    SyncBehaviour(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.go.components.Remove(c);
                Forget(c);
            }
            else
            {
                if (o is ScriptableObject) { Call(o, "OnDisable"); Call(o, "OnDestroy"); }
                Forget(o);
            }
        }

        static void Forget(Object o)
        {
            o.destroyed = true;
            Object.all.Remove(o);
            if (o is MonoBehaviour mb)
            {
                mb.enabledState = false;
                behaviours.Remove(mb);
                StopCoroutines(mb, c => true);
                invokes.RemoveAll(i => i.owner == (object)mb);
            }
        }

        // ---- cloning ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)NewInstance(original.GetType());
                FillDefaults(copy);
                if (copy.InstanceId == 0) copy.Register();
                map[original] = copy;
                CopyFields(original, copy, map, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) Awaken(so);
                return copy;
            }
            hold++;
            GameObject clone;
            try
            {
                clone = CloneTree(srcGo, map);
                Dictionary<object, object> memo = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, memo);
                clone.m_name = srcGo.m_name + "(Clone)";
                Transform t = clone.transform;
                if (parent != null)
                {
                    t.m_parent = parent;
                    parent.children.Add(t);
                    if (worldStays && position == null) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
                }
                else
                {
                    roots.Add(clone);
                    t.lp = srcGo.transform.position; t.lr = srcGo.transform.rotation;
                }
                if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
            }
            finally { hold--; }
            Sync(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.m_name, false) { tag = src.tag, layer = src.layer, m_active = src.m_active };
            map[src] = g;
            Transform st = src.transform, t = g.transform;
            if (st.GetType() != typeof(Transform)) t = (Transform)g.AddComponent(st.GetType());
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            map[st] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                FillDefaults(copy);
                if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                GameObject cg = CloneTree(child.go, map);
                cg.transform.m_parent = t;
                t.children.Add(cg.transform);
            }
            return g;
        }

        static readonly Assembly engineAssembly = typeof(Object).Assembly;
        static readonly HashSet<Type> bookkeeping = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, Dictionary<object, object> memo, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (bookkeeping.Contains(t)) continue;
                bool engine = t.Assembly == engineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (engine || IsSerialized(f))
                        f.SetValue(dst, CloneValue(f.GetValue(src), map, engine ? memo : null, depth));
            }
        }

        /// <summary>Serialized fields left null get what the engine's serializer gives them: "", empty arrays and lists, new instances.</summary>
        internal static void FillDefaults(object o, int depth = 0)
        {
            for (Type t = o.GetType(); t != null && t.Assembly != engineAssembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!IsSerialized(f) || f.GetValue(o) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (depth < 7 && !ft.IsValueType && !typeof(Object).IsAssignableFrom(ft) && ft != o.GetType())
                    {
                        // This nesting stops below depth 7 and skips fields of the holder's own
                        // type, while Unity's serializer goes on down to its depth limit of 10.
                        object v = NewInstance(ft);
                        FillDefaults(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsNotSerialized
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType);

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays and lists of lists pass this check, although Unity's serializer
            // does not store such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, Dictionary<object, object> memo, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            Type t = v.GetType();
            if (v is Delegate d) return RemapDelegate(d, map);
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (memo != null && !t.IsValueType && memo.TryGetValue(v, out object seen)) return seen;
            object copy;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                if (memo != null) memo[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, memo, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                if (memo != null) memo[v] = nl;
                foreach (object item in list) nl.Add(CloneValue(item, map, memo, depth + 1));
                return nl;
            }
            if (memo != null && v is IDictionary dict)
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                memo[v] = nd;
                foreach (DictionaryEntry e in dict) nd[e.Key] = CloneValue(e.Value, map, memo, depth + 1);
                return nd;
            }
            if (memo != null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HashSet<>)) return memo[v] = Activator.CreateInstance(t, v);
            if (t.Assembly == typeof(object).Assembly || (t.IsValueType && t.Assembly == engineAssembly)) return v;
            if (memo == null && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            copy = t.IsValueType ? v : NewInstance(t);
            if (memo != null && !t.IsValueType) memo[v] = copy;
            CopyFields(v, copy, map, memo, depth + 1);
            return copy;
        }

        internal static object NewInstance(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static Delegate RemapDelegate(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
                result = Delegate.Combine(result, part.Target is Object o && map.TryGetValue(o, out Object c)
                    ? Delegate.CreateDelegate(part.GetType(), c, part.Method) : part);
            return result;
        }

        // ---- reset ----
        internal static void Reset()
        {
            foreach (Object o in new List<Object>(Object.all)) o.destroyed = true;
            Object.all.Clear();
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            hold = 0;
            quitSent = false;
            Time.Reset();
            InputFeed.Reset();
            MouseEvents.Reset();
            Resetting?.Invoke();
        }
    }
}
