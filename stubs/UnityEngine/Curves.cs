// Stand-in for UnityEngine.AnimationCurve, Keyframe, Gradient and its keys: evaluated by interpolation.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        /// <summary>
        /// Unity's Keyframe also carries in and out weights and a weighted mode; this stub has
        /// none, so every segment is evaluated as unweighted.
        /// </summary>
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
        public int length => keys.Length;
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float s = t1 != t0 ? (v1 - v0) / (t1 - t0) : 0;
            return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0));
        }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            int n = keys.Length - 1;
            if (t >= keys[n].time) return keys[n].value;
            int i = 0;
            while (keys[i + 1].time < t) i++;
            Keyframe a = keys[i], b = keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0) return b.value;
            float u = (t - a.time) / dt, u2 = u * u, u3 = u2 * u;
            // Infinite tangents are not special-cased here, so they do not give the stepped
            // segments Unity produces for them.
            return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * dt * a.outTangent
                 + (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * dt * b.inTangent;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        /// <summary>
        /// Keys are always blended; Unity's Gradient also has a fixed mode that holds each key's
        /// colour, which this stub lacks.
        /// </summary>
        public Color Evaluate(float t)
        {
            Color c = Pick(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color, t, Color.white);
            Color a = Pick(alphaKeys.Length, i => alphaKeys[i].time, i => new Color(0, 0, 0, alphaKeys[i].alpha), t, Color.white);
            c.a = a.a;
            return c;
        }
        static Color Pick(int n, Func<int, float> time, Func<int, Color> val, float t, Color none)
        {
            if (n == 0) return none;
            if (t <= time(0)) return val(0);
            for (int i = 0; i < n - 1; i++)
                if (t <= time(i + 1))
                {
                    float d = time(i + 1) - time(i);
                    return Color.Lerp(val(i), val(i + 1), d > 0 ? (t - time(i)) / d : 1);
                }
            return val(n - 1);
        }
    }
}
