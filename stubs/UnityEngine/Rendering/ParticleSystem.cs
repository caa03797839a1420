// Stand-in for Unity's ParticleSystem: play state, time and module settings are held and advanced; no particles are drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Behaviour
    {
        float duration = 5f, lifetime = 5f, simulationSpeed = 1f, rate = 10f, radius = 1f;
        bool loop = true, playOnAwake = true, unscaled, emissionEnabled = true, shapeEnabled = true;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float playTime;
        [NonSerialized] List<(int count, float until)> emitted = new List<(int, float)>();

        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public bool isStopped => !playing && !paused;
        public bool isEmitting => isPlaying && emissionEnabled;
        public float time { get => playTime; set => playTime = Mathf.Max(0f, value); }
        public int particleCount { get { int n = 0; foreach (var e in Emitted()) n += e.count; return n; } }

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
                ps.paused = false;
            }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.playing = ps.paused = false;
                ps.playTime = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.Emitted().Clear();
            }
        }

        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) if (ps.playing) ps.paused = true;
        }

        public void Clear() => Clear(true);
        public void Clear(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) ps.Emitted().Clear();
        }

        public void Emit(int count)
        {
            if (count > 0) Emitted().Add((count, Now() + lifetime));
        }

        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) if (ps.playing || ps.particleCount > 0) return true;
            return false;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        List<(int count, float until)> Emitted()
        {
            emitted ??= new List<(int, float)>();
            emitted.RemoveAll(e => e.until <= Now());
            return emitted;
        }

        float Now() => unscaled ? Time.unscaledTime : Time.time;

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

        void Update()
        {
            if (playing && !paused) Advance(unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
            public float startLifetimeMultiplier { get => ps.lifetime; set => ps.lifetime = value; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
            public bool useUnscaledTime { get => ps.unscaled; set => ps.unscaled = value; }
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
            public bool enabled { get => ps.shapeEnabled; set => ps.shapeEnabled = value; }
            public float radius { get => ps.radius; set => ps.radius = value; }
        }
    }
}
