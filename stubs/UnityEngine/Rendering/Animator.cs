// Stand-in for UnityEngine.Animator and its assets (RuntimeAnimatorController, AnimationClip, Avatar,
// AnimatorStateInfo): parameters and layer weights are held; the state set by Play/CrossFade runs on game
// time at the animator's speed, one clip length (1 s without a clip of that name) a loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        public string[] layers = { "Base Layer" };
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class Avatar : Object { }

    public struct AnimatorStateInfo
    {
        internal string m_Layer_Name, m_Name;
        public int fullPathHash, shortNameHash;
        public float normalizedTime, length, speed;
        public bool loop;
        public int nameHash => fullPathHash;
        public bool IsName(string name) => name == m_Name || name == m_Layer_Name + "." + m_Name;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        public bool applyRootMotion;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<int, float> weights = new Dictionary<int, float>();
        Dictionary<int, string> states = new Dictionary<int, string>();
        Dictionary<int, float> stateTime = new Dictionary<int, float>(), stateSince = new Dictionary<int, float>();
        float m_Speed = 1f;
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        public static int StringToHash(string name)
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

        string LayerName(int layer) => runtimeAnimatorController != null && layer < runtimeAnimatorController.layers.Length ? runtimeAnimatorController.layers[layer] : "Base Layer";
        public int GetLayerIndex(string layerName) => runtimeAnimatorController != null ? Array.IndexOf(runtimeAnimatorController.layers, layerName) : layerName == "Base Layer" ? 0 : -1;
        public float GetLayerWeight(int layer) => weights.TryGetValue(layer, out float w) ? w : layer == 0 ? 1f : 0f;
        public void SetLayerWeight(int layer, float weight) => weights[layer] = weight;

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => bools[name] = true;
        public void ResetTrigger(string name) => bools[name] = false;

        static string Name(int hash) => hashNames.TryGetValue(hash, out string n) ? n : hash.ToString();

        float Elapsed(int layer) =>
            (stateTime.TryGetValue(layer, out float t) ? t : 0f) + (Time.time - (stateSince.TryGetValue(layer, out float s) ? s : 0f)) * m_Speed;

        float Length(string state)
        {
            if (runtimeAnimatorController != null)
                foreach (AnimationClip c in runtimeAnimatorController.animationClips)
                    if (c != null && c.name == state) return Math.Max(c.length, 1e-3f);
            return 1f;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int l = layer < 0 ? 0 : layer;
            string last = stateName.Contains(".") ? stateName.Substring(stateName.LastIndexOf('.') + 1) : stateName;
            bool same = states.TryGetValue(l, out string cur) && cur == last;
            states[l] = last;
            stateTime[l] = float.IsNegativeInfinity(normalizedTime) ? (same ? Elapsed(l) : 0f) : normalizedTime * Length(last);
            stateSince[l] = Time.time;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(Name(stateNameHash), layer, normalizedTime);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) =>
            Play(stateName, layer, float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string n = states.TryGetValue(layerIndex, out string s) ? s : "";
            float len = Length(n);
            string ln = LayerName(layerIndex);
            return new AnimatorStateInfo
            {
                m_Layer_Name = ln, m_Name = n, fullPathHash = StringToHash(ln + "." + n), shortNameHash = StringToHash(n),
                normalizedTime = Elapsed(layerIndex) / len, length = len, speed = m_Speed, loop = true
            };
        }
    }
}
