// Stand-in for UnityEngine.Animator and its assets (RuntimeAnimatorController, Avatar, AnimatorStateInfo):
// parameters are held; the state set by Play runs on game time at the animator's speed, one second a loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public string[] layers = { "Base Layer" };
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
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<int, string> states = new Dictionary<int, string>();
        Dictionary<int, float> stateTime = new Dictionary<int, float>(), stateSince = new Dictionary<int, float>();
        float m_Speed = 1f;
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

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

        public float speed
        {
            get => m_Speed;
            set
            {
                foreach (int l in new List<int>(states.Keys)) { stateTime[l] = Elapsed(l); stateSince[l] = Time.time; }
                m_Speed = value;
            }
        }

        string LayerName(int layer) => runtimeAnimatorController != null && layer >= 0 && layer < runtimeAnimatorController.layers.Length ? runtimeAnimatorController.layers[layer] : "Base Layer";
        public int GetLayerIndex(string layerName) => runtimeAnimatorController != null ? Array.IndexOf(runtimeAnimatorController.layers, layerName) : layerName == "Base Layer" ? 0 : -1;

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => ints[name] = value;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => bools[name] = true;
        public void ResetTrigger(string name) => bools[name] = false;

        float Elapsed(int layer) =>
            (stateTime.TryGetValue(layer, out float t) ? t : 0f) + (Time.time - (stateSince.TryGetValue(layer, out float s) ? s : 0f)) * m_Speed;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int l = layer < 0 ? 0 : layer;
            string last = stateName.Substring(stateName.LastIndexOf('.') + 1);
            bool same = states.TryGetValue(l, out string cur) && cur == last;
            states[l] = last;
            stateTime[l] = float.IsNegativeInfinity(normalizedTime) ? (same ? Elapsed(l) : 0f) : normalizedTime;
            stateSince[l] = Time.time;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(hashNames.TryGetValue(stateNameHash, out string n) ? n : stateNameHash.ToString(), layer, normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string n = states.TryGetValue(layerIndex, out string s) ? s : "", ln = LayerName(layerIndex);
            return new AnimatorStateInfo { m_LayerName = ln, m_Name = n, fullPathHash = StringToHash(ln + "." + n), normalizedTime = Elapsed(layerIndex) };
        }
    }
}
