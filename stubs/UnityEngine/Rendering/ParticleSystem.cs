// Stand-in for Unity's UnityEngine.ParticleSystem (main, emission and colour-over-lifetime modules, particles): a simple simulation in game time - emission at rateOverTime, particles living startLifetime; a non-looping system stops startLifetime after its duration, a stopped one startLifetime after Stop.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

    public class ParticleSystem : Behaviour
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
            /// <summary>
            /// time is ignored and the curve modes give constantMax, as no curves are kept; Unity
            /// evaluates the curve at that time.
            /// </summary>
            public float Evaluate(float time, float lerpFactor) { return mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, lerpFactor) : constantMax; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public Color color { get { return colorMax; } set { colorMin = colorMax = value; } }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
            /// <summary>
            /// Always the start colour; colour over lifetime is not applied here, unlike Unity.
            /// </summary>
            public Color32 GetCurrentColor(ParticleSystem system) { return startColor; }
        }

        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem system) { s = system; }
            public float duration { get { return s.m_Duration; } set { s.m_Duration = value; } }
            public bool loop { get { return s.m_Loop; } set { s.m_Loop = value; } }
            public bool playOnAwake { get { return s.m_PlayOnAwake; } set { s.m_PlayOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return s.m_StartLifetime; } set { s.m_StartLifetime = value; } }
            public MinMaxCurve startSize { get { return s.m_StartSize; } set { s.m_StartSize = value; } }
            public MinMaxGradient startColor { get { return s.m_StartColor; } set { s.m_StartColor = value; } }
            public int maxParticles { get { return s.m_MaxParticles; } set { s.m_MaxParticles = Math.Max(0, value); } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem system) { s = system; }
            public bool enabled { get { return s.m_EmissionEnabled; } set { s.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return s.m_RateOverTime; } set { s.m_RateOverTime = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem s;
            internal ColorOverLifetimeModule(ParticleSystem system) { s = system; }
            public bool enabled { get { return s.m_ColorOverLifetimeEnabled; } set { s.m_ColorOverLifetimeEnabled = value; } }
            public MinMaxGradient color { get { return s.m_ColorOverLifetime; } set { s.m_ColorOverLifetime = value; } }
        }

        float m_Duration = 5f, m_SimulationSpeed = 1f;
        bool m_Loop = true, m_PlayOnAwake = true, m_EmissionEnabled = true, m_ColorOverLifetimeEnabled;
        MinMaxCurve m_StartDelay = 0f, m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f, m_RateOverTime = 10f;
        MinMaxGradient m_StartColor = Color.white, m_ColorOverLifetime = Color.white;
        int m_MaxParticles = 1000;
        ParticleSystemSimulationSpace m_SimulationSpace;

        enum State { Stopped, Playing, Paused }
        [NonSerialized] State m_State;
        [NonSerialized] bool m_Emitting;
        [NonSerialized] float m_Time, m_EmitEnd, m_Accum;
        [NonSerialized] readonly List<Particle> m_Particles = new List<Particle>();
        /// <summary>
        /// One generator seeded with 1 serves every system, so runs repeat; Unity seeds each system
        /// randomly by default.
        /// </summary>
        static readonly System.Random s_Random = new System.Random(1);

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public bool isPlaying { get { return m_State == State.Playing; } }
        public bool isStopped { get { return m_State == State.Stopped; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public bool IsAlive(bool withChildren = true) { return Systems(withChildren).Any(s => !s.isStopped || s.m_Particles.Count > 0); }

        IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public void Play(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren))
            {
                if (s.m_State == State.Paused) { s.m_State = State.Playing; continue; }
                if (s.m_State == State.Stopped || !s.m_Emitting) { s.m_Time = 0f; s.m_Accum = 0f; }
                s.m_State = State.Playing; s.m_Emitting = true;
            }
        }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var s in Systems(withChildren))
            {
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear || s.m_State != State.Playing) { s.m_Particles.Clear(); s.m_State = State.Stopped; s.m_Emitting = false; }
                else if (s.m_Emitting) { s.m_Emitting = false; s.m_EmitEnd = s.m_Time; }
            }
        }
        public void Pause(bool withChildren = true) { foreach (var s in Systems(withChildren)) if (s.m_State == State.Playing) s.m_State = State.Paused; }
        public void Clear(bool withChildren = true) { foreach (var s in Systems(withChildren)) s.m_Particles.Clear(); }

        public void Emit(int count)
        {
            bool world = m_SimulationSpace == ParticleSystemSimulationSpace.World;
            for (int i = 0; i < count && m_Particles.Count < m_MaxParticles; i++)
            {
                // All particles leave one point straight along forward, as there is no shape
                // module; Unity's default cone scatters their directions.
                float life = m_StartLifetime.Evaluate(0f, (float)s_Random.NextDouble());
                m_Particles.Add(new Particle
                {
                    position = world ? transform.position : Vector3.zero,
                    velocity = (world ? transform.forward : Vector3.forward) * m_StartSpeed.Evaluate(0f, (float)s_Random.NextDouble()),
                    startLifetime = life, remainingLifetime = life,
                    startSize = m_StartSize.Evaluate(0f, (float)s_Random.NextDouble()),
                    startColor = m_StartColor.mode == ParticleSystemGradientMode.TwoColors ? Color.Lerp(m_StartColor.colorMin, m_StartColor.colorMax, (float)s_Random.NextDouble()) : m_StartColor.color,
                });
            }
        }
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            m_Particles.AddRange(particles.Take(Math.Min(size, particles.Length)));
        }

        void OnEnable() { if (m_PlayOnAwake && m_State == State.Stopped) Play(false); }

        void Update()
        {
            if (m_State != State.Playing) return;
            float dt = Time.deltaTime * m_SimulationSpeed;
            m_Time += dt;
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                var p = m_Particles[i];
                p.remainingLifetime -= dt;
                p.position += p.velocity * dt;
                if (p.remainingLifetime <= 0f) m_Particles.RemoveAt(i); else m_Particles[i] = p;
            }
            if (m_Emitting)
            {
                float delay = m_StartDelay.constant;
                if (m_Time - delay >= m_Duration)
                {
                    if (m_Loop) m_Time -= m_Duration;
                    else { m_Emitting = false; m_EmitEnd = m_Time; }
                }
                if (m_Emitting && m_EmissionEnabled && m_Time >= delay)
                {
                    // Only constantMax of the rate is used, so a TwoConstants rate never varies.
                    m_Accum += m_RateOverTime.constant * dt;
                    int n = (int)m_Accum;
                    m_Accum -= n;
                    Emit(n);
                }
            }
            // Stopping goes by time, not by particles: with duration 5, no loop and lifetime 2 to
            // 3, emission ends at time 5 and the system stops at 8, clearing any particles left;
            // Unity stops once no particles remain.
            if (!m_Emitting && m_Time - m_EmitEnd >= Math.Max(m_StartLifetime.constantMin, m_StartLifetime.constantMax))
            {
                m_State = State.Stopped;
                m_Particles.Clear();
            }
        }
    }
}
