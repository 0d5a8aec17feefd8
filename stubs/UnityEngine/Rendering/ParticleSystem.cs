// Stand-in for UnityEngine.ParticleSystem and its main module: settings held and
// read back; playing state and time run on game time (duration, looping, particles' lifetime).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public struct MinMaxCurve
    {
        public float constantMin, constantMax;
        public float constant { get => constantMax; set => constantMax = constantMin = value; }
        public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }

    public struct MinMaxGradient
    {
        public Color colorMin, colorMax;
        public Color color { get => colorMax; set => colorMax = colorMin = value; }
        public MinMaxGradient(Color color) { colorMin = colorMax = color; }
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
    }

    public class ParticleSystem : Component
    {
        internal float m_Duration = 5f;
        internal bool m_Loop = true, m_Prewarm;
        internal MinMaxCurve m_StartLifetime = 5f;
        internal MinMaxGradient m_StartColor = Color.white;
        bool playing, emitting;
        float timeBase, since, stopAt;

        public MainModule main => new MainModule(this);

        float Elapsed => playing ? timeBase + Time.time - since : timeBase;
        // Game time at which emission ends (or ended); particles live startLifetime after it.
        float EmissionEnd => !emitting ? stopAt : m_Loop ? float.PositiveInfinity : since + m_Duration - timeBase;

        public bool isPlaying => playing && Time.time < EmissionEnd + m_StartLifetime.constantMax;

        public float time
        {
            get { float t = Elapsed; return m_Loop && m_Duration > 0 ? t % m_Duration : Mathf.Min(t, m_Duration); }
            set { timeBase = value; since = Time.time; }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.timeBase = p.emitting && p.isPlaying ? p.Elapsed : 0f;
                p.since = Time.time;
                p.playing = p.emitting = true;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (p.emitting) p.stopAt = Mathf.Min(Time.time, p.EmissionEnd);
                p.emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.playing = false;
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren)) if (!p.emitting) p.playing = false;
        }

        public struct MainModule
        {
            readonly ParticleSystem p;
            internal MainModule(ParticleSystem p) { this.p = p; }
            public float duration { get => p.m_Duration; set => p.m_Duration = value; }
            public bool loop { get => p.m_Loop; set => p.m_Loop = value; }
            /// <summary>
            /// Prewarm is only held, and Play ignores it; in Unity a prewarmed looping system
            /// starts as if one full cycle had already run.
            /// </summary>
            public bool prewarm { get => p.m_Prewarm; set => p.m_Prewarm = value; }
            public MinMaxCurve startLifetime { get => p.m_StartLifetime; set => p.m_StartLifetime = value; }
            public MinMaxGradient startColor { get => p.m_StartColor; set => p.m_StartColor = value; }
        }
    }
}
