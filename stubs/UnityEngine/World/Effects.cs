// Stand-in for UnityEngine.Light, LensFlare and ParticleSystem (Unity engine; Unity can't run here): they
// keep their values and play state; nothing is lit, drawn or simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    /// <summary>
    /// Light has no members in this stub, unlike Unity's, which has type, color, intensity and
    /// range.
    /// </summary>
    public class Light : Behaviour
    {
    }

    public class LensFlare : Behaviour
    {
        [field: SerializeField] public float brightness { get; set; } = 1f;
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; set; }
        public Vector3 velocity { get; set; }
    }

    public static class ParticlePhysicsExtensions
    {
        /// <summary>Particles are not simulated, so they never collide.</summary>
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            return 0;
        }
    }

    /// <summary>Play state and emitted count; the modules are views that read and write the system's fields.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private bool m_EmissionEnabled = true;

        private bool playing, paused;
        private float startTime;

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem ps) => this.ps = ps;

            public bool enabled { get => ps.m_EmissionEnabled; set => ps.m_EmissionEnabled = value; }
        }

        public EmissionModule emission => new EmissionModule(this);

        public int particleCount { get; private set; }

        private IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.playing)
                    ps.startTime = Time.time;
                ps.playing = true;
                ps.paused = false;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = ps.paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                    ps.particleCount = 0;
            }
        }

        /// <summary>
        /// Particles here are only counted, never capped by maxParticles nor expired, so
        /// particleCount grows until a clearing Stop; in Unity it falls as particles die.
        /// </summary>
        public void Emit(int count) => particleCount += Mathf.Max(0, count);
    }
}
