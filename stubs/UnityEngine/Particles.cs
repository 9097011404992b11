// Stand-in for the engine's ParticleSystem: no particles are drawn; a system plays from Play (or
// from its start when playOnAwake) for its main module's duration, then is no longer alive unless it
// loops. Modules keep the values set on them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The module structs are fresh views over the system's own fields, so a setting lasts only if
    /// it is stored in one of those fields. Playback is worked out from Time.time and the recorded
    /// start, not stepped each frame.
    /// </summary>
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public struct ParticleSystemMinMaxCurve
    {
        public float constant;
        public ParticleSystemMinMaxCurve(float c) { constant = c; }
        public static implicit operator ParticleSystemMinMaxCurve(float c) => new ParticleSystemMinMaxCurve(c);
    }

    public struct ParticleSystemMinMaxGradient
    {
        public Color color;
        public ParticleSystemMinMaxGradient(Color c) { color = c; }
        public static implicit operator ParticleSystemMinMaxGradient(Color c) => new ParticleSystemMinMaxGradient(c);
    }

    public class ParticleSystem : Component
    {
        internal float durationValue = 5, startDelayValue, playStart = float.NegativeInfinity;
        internal bool loopValue = true, playing, playOnAwakeValue = true, started;
        internal ParticleSystemMinMaxCurve startSizeValue = 1, startSpeedValue = 5, startLifetimeValue = 5, rateValue = 10;
        internal ParticleSystemMinMaxGradient startColorValue = Color.white;
        internal Vector3 shapeScale = Vector3.one;
        internal float shapeRadius = 1;

        public struct MainModule
        {
            internal ParticleSystem ps;
            public float duration { get => ps.durationValue; set => ps.durationValue = value; }
            public bool loop { get => ps.loopValue; set => ps.loopValue = value; }
            public bool playOnAwake { get => ps.playOnAwakeValue; set => ps.playOnAwakeValue = value; }
            public ParticleSystemMinMaxCurve startDelay { get => ps.startDelayValue; set => ps.startDelayValue = value.constant; }
            public ParticleSystemMinMaxCurve startSize { get => ps.startSizeValue; set => ps.startSizeValue = value; }
            public ParticleSystemMinMaxCurve startSpeed { get => ps.startSpeedValue; set => ps.startSpeedValue = value; }
            public ParticleSystemMinMaxCurve startLifetime { get => ps.startLifetimeValue; set => ps.startLifetimeValue = value; }
            public ParticleSystemMinMaxGradient startColor { get => ps.startColorValue; set => ps.startColorValue = value; }
            /// <summary>
            /// This value lives in the struct itself, so it is gone at the next main and reads 0.
            /// Unity keeps it on the system, where it defaults to 1.
            /// </summary>
            public float simulationSpeed { get; set; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
            public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get; set; }
            public ParticleSystemMinMaxCurve rateOverTime { get => ps.rateValue; set => ps.rateValue = value; }
        }

        public MainModule main => new MainModule { ps = this };
        public ShapeModule shape => new ShapeModule { ps = this };
        public EmissionModule emission => new EmissionModule { ps = this };

        void AutoPlay()
        {
            if (started) return;
            started = true;
            if (playOnAwakeValue) { playing = true; playStart = Time.time; }
        }

        public bool isPlaying { get { AutoPlay(); return playing && (loopValue || Time.time - playStart < durationValue + startDelayValue); } }
        public bool isStopped => !IsAlive();
        public bool isPaused => false;
        public float time => Time.time - playStart;
        public int particleCount => isPlaying ? 1 : 0;

        public void Play() => Play(true);
        public void Play(bool withChildren) { started = true; playing = true; playStart = Time.time; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        /// <summary>
        /// The behavior argument is ignored and IsAlive turns false at once. Unity with
        /// StopEmitting stays alive until the emitted particles die.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior behavior) { started = true; playing = false; }
        public void Pause() { }
        public void Clear() { }
        public void Simulate(float t) { started = true; playStart = Time.time - t; }
        public void Emit(int count) { }
        /// <summary>Alive while playing, plus the particles' lifetime after emission ends.</summary>
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            AutoPlay();
            if (playing && loopValue) return true;
            if (float.IsNegativeInfinity(playStart)) return false;
            float end = playing ? durationValue + startDelayValue + startLifetimeValue.constant : 0;
            return Time.time - playStart < end;
        }
    }
}
