// Stand-in for UnityEngine.ParticleSystem, its module structs and ParticleSystemRenderer: settings held and
// read back; playing state and time run on game time (duration, looping, emitted particles' lifetime).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Circle = 10, Edge = 12 }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }

    public struct MinMaxCurve
    {
        public ParticleSystemCurveMode mode;
        public float constantMin, constantMax, curveMultiplier;
        public float constant { get => constantMax; set { constantMax = value; constantMin = value; mode = ParticleSystemCurveMode.Constant; } }
        public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curveMultiplier = 1; }
        public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1; }
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }

    public struct MinMaxGradient
    {
        public ParticleSystemGradientMode mode;
        public Color colorMin, colorMax;
        public Color color { get => colorMax; set { colorMax = value; colorMin = value; mode = ParticleSystemGradientMode.Color; } }
        public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
        public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
    }

    public class ParticleSystem : Component
    {
        internal float m_Duration = 5f, m_StartDelay, m_GravityModifier, m_SimulationSpeed = 1f, m_Rate = 10f, m_Radius = 1f, m_Angle = 25f;
        internal bool m_Loop = true, m_Prewarm, m_PlayOnAwake = true, m_Emission = true, m_Shape = true;
        internal int m_MaxParticles = 1000;
        internal MinMaxCurve m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f, m_StartRotation = 0f;
        internal MinMaxGradient m_StartColor = Color.white;
        internal ParticleSystemSimulationSpace m_Space;
        internal ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        bool playing, paused, emitting;
        float timeBase, since, stopAt, clearAt, emitFrom;
        List<float> deaths = new List<float>();

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        float Elapsed => paused || !playing ? timeBase : timeBase + (Time.time - since) * m_SimulationSpeed;
        float Life => m_StartLifetime.constantMax;
        // Game time at which emission ends (or ended).
        float EmissionEnd => !emitting ? stopAt : m_Loop ? float.PositiveInfinity : since + (m_Duration - timeBase) / Mathf.Max(m_SimulationSpeed, 1e-6f);

        public float time
        {
            get { float t = Elapsed; return m_Loop && m_Duration > 0 ? t % m_Duration : Mathf.Min(t, m_Duration); }
            set { timeBase = value; since = Time.time; }
        }

        public int particleCount
        {
            get
            {
                deaths.RemoveAll(d => d <= Time.time);
                float now = Time.time, from = Mathf.Max(Mathf.Max(emitFrom, clearAt), now - Life);
                int byRate = playing && !paused && m_Emission ? (int)(Mathf.Max(0, Mathf.Min(now, EmissionEnd) - from) * m_Rate) : 0;
                return Mathf.Min(m_MaxParticles, deaths.Count + byRate);
            }
        }

        public bool isPlaying => playing && !paused && (Time.time < EmissionEnd + Life || particleCount > 0);
        public bool isEmitting => isPlaying && emitting && Time.time < EmissionEnd;
        public bool isPaused => paused;
        public bool isStopped => !isPlaying && !paused;

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (p.paused) p.paused = false;
                else if (!p.isEmitting) p.timeBase = 0;
                else p.timeBase = p.Elapsed;
                if (!p.isEmitting) p.emitFrom = Time.time - (p.m_Prewarm && p.m_Loop ? p.Life : 0f);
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
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.Clear(false);
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren)) if (p.playing && !p.paused) { p.timeBase = p.Elapsed; p.paused = true; }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.deaths.Clear();
                p.clearAt = Time.time;
                if (!p.emitting) p.playing = false;
            }
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count && deaths.Count < m_MaxParticles; i++) deaths.Add(Time.time + Life);
        }

        public struct MainModule
        {
            readonly ParticleSystem p;
            internal MainModule(ParticleSystem p) { this.p = p; }
            public float duration { get => p.m_Duration; set => p.m_Duration = value; }
            public bool loop { get => p.m_Loop; set => p.m_Loop = value; }
            public bool prewarm { get => p.m_Prewarm; set => p.m_Prewarm = value; }
            public bool playOnAwake { get => p.m_PlayOnAwake; set => p.m_PlayOnAwake = value; }
            public MinMaxCurve startLifetime { get => p.m_StartLifetime; set => p.m_StartLifetime = value; }
            public MinMaxCurve startSpeed { get => p.m_StartSpeed; set => p.m_StartSpeed = value; }
            public MinMaxCurve startSize { get => p.m_StartSize; set => p.m_StartSize = value; }
            public MinMaxCurve startRotation { get => p.m_StartRotation; set => p.m_StartRotation = value; }
            public MinMaxGradient startColor { get => p.m_StartColor; set => p.m_StartColor = value; }
            public float startDelay { get => p.m_StartDelay; set => p.m_StartDelay = value; }
            public float gravityModifier { get => p.m_GravityModifier; set => p.m_GravityModifier = value; }
            public float simulationSpeed { get => p.m_SimulationSpeed; set => p.m_SimulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => p.m_Space; set => p.m_Space = value; }
            public int maxParticles { get => p.m_MaxParticles; set => p.m_MaxParticles = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem p;
            internal EmissionModule(ParticleSystem p) { this.p = p; }
            public bool enabled { get => p.m_Emission; set => p.m_Emission = value; }
            public MinMaxCurve rateOverTime { get => p.m_Rate; set => p.m_Rate = value.constantMax; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem p;
            internal ShapeModule(ParticleSystem p) { this.p = p; }
            public bool enabled { get => p.m_Shape; set => p.m_Shape = value; }
            public ParticleSystemShapeType shapeType { get => p.m_ShapeType; set => p.m_ShapeType = value; }
            public float radius { get => p.m_Radius; set => p.m_Radius = value; }
            public float angle { get => p.m_Angle; set => p.m_Angle = value; }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public Mesh mesh;
    }
}
