// Stand-in for UnityEngine.Animator and its assets (RuntimeAnimatorController, Avatar, AnimatorStateInfo):
// parameters are held; a controller's clips play on game time at the animator's speed and send their events to the
// animator's object. A state set by Play that has no clip runs one second a loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public string[] layers = { "Base Layer" };
        internal Clip[] clips = new Clip[0];

        /// <summary>A state's clip: started by its trigger, else by its bool set to boolValue, else the layer's default;
        /// a looping clip with a bool plays while the bool holds. Length and event times in seconds.</summary>
        internal class Clip
        {
            public string state, trigger, boolName;
            public bool boolValue = true, loop;
            public int layer;
            public float length = 1f;
            public ClipEvent[] events = new ClipEvent[0];
        }

        internal class ClipEvent { public float time; public string functionName; }
    }

    public class Avatar : Object { }

    public struct AnimatorStateInfo
    {
        internal string m_LayerName, m_Name;
        public int fullPathHash;
        public float normalizedTime;
        public bool IsName(string name) => name == m_Name || name == m_LayerName + "." + m_Name;
    }

    public class Animator : Behaviour
    {
        class Playing { public string name; public RuntimeAnimatorController.Clip clip; public float t, sent; }

        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<int, Playing> states = new Dictionary<int, Playing>();
        float m_Speed = 1f;
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        static readonly List<Animator> live = new List<Animator>();

        public Animator() => live.Add(this);

        /// <summary>
        /// Unlike Unity's public Animator.StringToHash, this is private here, and it records each
        /// name so that Play(int) can turn a hash back into a name.
        /// </summary>
        static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                hashNames[h] = name;
                return h;
            }
        }

        public float speed { get => m_Speed; set => m_Speed = value; }

        string LayerName(int layer) => runtimeAnimatorController != null && layer >= 0 && layer < runtimeAnimatorController.layers.Length ? runtimeAnimatorController.layers[layer] : "Base Layer";
        public int GetLayerIndex(string layerName) => runtimeAnimatorController != null ? Array.IndexOf(runtimeAnimatorController.layers, layerName) : layerName == "Base Layer" ? 0 : -1;
        RuntimeAnimatorController.Clip[] Clips => runtimeAnimatorController != null ? runtimeAnimatorController.clips : new RuntimeAnimatorController.Clip[0];

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => ints[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => bools[name] = true;
        public void ResetTrigger(string name) => bools[name] = false;

        public void SetBool(string name, bool value)
        {
            bool changed = GetBool(name) != value;
            bools[name] = value;
            if (changed)
                foreach (var c in Clips)
                    if (string.IsNullOrEmpty(c.trigger) && c.boolName == name && c.boolValue == value) Start(c.layer, c.state, c, 0f);
        }

        void Start(int layer, string name, RuntimeAnimatorController.Clip clip, float t) =>
            states[layer] = new Playing { name = name, clip = clip, t = t, sent = t > 0f ? t : -1f };

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string last = stateName.Substring(stateName.LastIndexOf('.') + 1);
            var clip = Array.Find(Clips, c => c.state == last && (layer < 0 || c.layer == layer));
            int l = layer < 0 ? clip?.layer ?? 0 : layer;
            bool same = states.TryGetValue(l, out Playing cur) && cur.name == last;
            Start(l, last, clip, float.IsNegativeInfinity(normalizedTime) ? (same ? cur.t : 0f) : normalizedTime * (clip?.length ?? 1f));
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(hashNames.TryGetValue(stateNameHash, out string n) ? n : stateNameHash.ToString(), layer, normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            states.TryGetValue(layerIndex, out Playing s);
            string n = s?.name ?? "", ln = LayerName(layerIndex);
            // Here normalizedTime starts again from 0 on each loop, while Unity's counts the loops
            // already completed in its integer part.
            return new AnimatorStateInfo { m_LayerName = ln, m_Name = n, fullPathHash = StringToHash(ln + "." + n), normalizedTime = s == null ? 0f : s.t / (s.clip?.length ?? 1f) };
        }

        /// <summary>The engine's animation step, after Update: triggers start their clips and are used up, clips advance and send their events.</summary>
        internal static void Step(float dt)
        {
            foreach (Animator a in live.ToArray())
                if (a.destroyed) live.Remove(a);
                else if (!a.m_enabled || a.go == null || !a.go.activeInHierarchy) a.states.Clear();
                else a.Advance(dt * a.m_Speed);
        }

        void Advance(float dt)
        {
            List<string> used = new List<string>();
            foreach (var c in Clips)
                if (!string.IsNullOrEmpty(c.trigger) && GetBool(c.trigger)) { Start(c.layer, c.state, c, 0f); used.Add(c.trigger); }
            foreach (string n in used) bools[n] = false;
            foreach (int l in new List<int>(states.Keys))
            {
                Playing s = states[l];
                var c = s.clip;
                if (c == null) { s.t += dt; continue; }
                if (c.loop && !string.IsNullOrEmpty(c.boolName) && GetBool(c.boolName) != c.boolValue) { states.Remove(l); continue; }
                float t = s.t + dt;
                if (!Send(l, s, Math.Min(t, c.length))) continue;
                if (t < c.length) s.t = t;
                else if (!c.loop) states.Remove(l);
                else { s.t = t - c.length; s.sent = -1f; Send(l, s, s.t); }
            }
            foreach (var c in Clips)
                if (string.IsNullOrEmpty(c.trigger) && string.IsNullOrEmpty(c.boolName) && !states.ContainsKey(c.layer)) Start(c.layer, c.state, c, 0f);
        }

        /// <summary>Sends the events up to time t; false once the clip was left (a handler started another state or the object went away).</summary>
        bool Send(int layer, Playing s, float t)
        {
            foreach (var e in s.clip.events)
            {
                if (e.time <= s.sent || e.time > t) continue;
                s.sent = e.time;
                // An event with no handler is skipped silently here, while Unity logs an error for
                // an animation event that has no receiver.
                go.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
                if (destroyed || !go.activeInHierarchy || !states.TryGetValue(layer, out Playing cur) || cur != s) return false;
            }
            s.sent = t;
            return true;
        }
    }
}
