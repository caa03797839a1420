// Stand-in for Unity's ParticleSystem: play state, time and module settings are held and advanced; no particles are drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Behaviour
    {
        float duration = 5f, lifetime = 5f, simulationSpeed = 1f, rate = 10f, radius = 1f;
        bool loop = true, playOnAwake = true, emissionEnabled = true;
        [NonSerialized] bool playing;
        [NonSerialized] float playTime;
        [NonSerialized] List<(int count, float until)> emitted = new List<(int, float)>();

        public bool isPlaying => playing;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (!ps.isActiveAndEnabled) continue;
                if (!ps.playing) ps.playTime = 0f;
                ps.playing = true;
            }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.playing = false;
                ps.playTime = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.Emitted().Clear();
            }
        }

        public void Emit(int count)
        {
            if (count > 0) Emitted().Add((count, Now() + lifetime));
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        List<(int count, float until)> Emitted()
        {
            emitted ??= new List<(int, float)>();
            emitted.RemoveAll(e => e.until <= Now());
            return emitted;
        }

        float Now() => Time.time;

        void Advance(float dt)
        {
            playTime += dt * simulationSpeed;
            if (!loop && playTime >= duration) { playing = false; playTime = duration; }
            else if (loop && duration > 0f) playTime %= duration;
        }

        void OnEnable()
        {
            if (playOnAwake) Play(false);
        }

        void OnDisable() => Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);

        /// <summary>
        /// In this stub a playing system only moves its play clock, and neither emission.enabled
        /// nor rateOverTimeMultiplier is ever read, so particles arise only from Emit. Unity
        /// instead spawns particles each second at the emission rate while playing with emission
        /// enabled.
        /// </summary>
        void Update()
        {
            if (playing) Advance(Time.deltaTime);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public float rateOverTimeMultiplier { get => ps.rate; set => ps.rate = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float radius { get => ps.radius; set => ps.radius = value; }
        }
    }
}
