/*
 * Drives every ParticleSystem on this object and its children by manual simulation, so the effect
 * can be paused, sped up and seeked. Rebind stores each system's start delay, then sets that delay
 * to zero and turns off play-on-awake. LateUpdate advances a shared clock by deltaTime times
 * speed. Once the clock passes a system's stored delay, LateUpdate restarts that system at that
 * offset and after that steps it by each frame's delta.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belretec.Common
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleRunner : MonoBehaviour
    {
        /// <summary>
        /// Maps each driven system to the start delay it had before Rebind set it to zero; the keys
        /// are the set of driven systems.
        /// </summary>
        private Dictionary<ParticleSystem, float> defaultStartDelays = new Dictionary<ParticleSystem, float>();
        private ICollection<ParticleSystem> Particles { get { return defaultStartDelays.Keys; } }
        /// <summary>
        /// Scaled seconds since Play; it is compared with each system's stored delay.
        /// </summary>
        [System.NonSerialized] public float time = 0;
        [SerializeField] public float speed = 1;
        private float deltaTime = 0;
        public bool IsPlaying { get; protected set; }
        public bool IsPaused { get; set; }
        public bool PlayOnAwake { get; protected set; }
        /// <summary>
        /// Systems already started at their offset; these only get incremental steps.
        /// </summary>
        private HashSet<ParticleSystem> awakedParticles = new HashSet<ParticleSystem>();
        /// <summary>
        /// Longest delay plus start lifetime plus duration across the systems, or -1 when there are
        /// none.
        /// </summary>
        float lifeTime = -1;

        void Awake()
        {
            IsPlaying = false;
        }

        void Start()
        {
            Rebind();
            PlayOnEnable();
        }

        public void Rebind()
        {
            defaultStartDelays.Clear();
            awakedParticles.Clear();

            // The true argument includes inactive children. The root's own required ParticleSystem
            // comes first, so its play-on-awake setting decides whether the whole set plays
            // automatically.
            var particleSystems = transform.GetComponentsInChildren(typeof(ParticleSystem), true);
            PlayOnAwake = (particleSystems.First() as ParticleSystem).playOnAwake;

            foreach (ParticleSystem partcilSys in particleSystems)
            {
                defaultStartDelays.Add(partcilSys, partcilSys.startDelay);
                // The delay is set to zero so that Simulate with restart starts at once; the
                // stored delay is honoured instead by waiting until time reaches it.
                partcilSys.startDelay = 0;
                partcilSys.playOnAwake = false;
            }
            if (particleSystems.Length > 0) {
                // For example, a system with delay 0.5, start lifetime 2 and duration 1 gives 3.5.
                lifeTime = Particles.Max((particle) => defaultStartDelays[particle] + particle.startLifetime + particle.duration);
            } else {
                lifeTime = -1;
            }
        }

        void PlayOnEnable()
        {
            if (PlayOnAwake)
            {
                Play();
            }
        }

        void OnEnable()
        {
            // On the first enable this runs before Start has called Rebind, so PlayOnAwake is
            // still false and playback begins from Start.
            deltaTime = 0;
            time = 0;
            PlayOnEnable();
        }

        void OnDisable()
        {
            foreach (ParticleSystem partcilSys in Particles)
            {
                partcilSys.Clear();
                IsPlaying = false;
            }
            awakedParticles.Clear();
        }

        void LateUpdate()
        {
            UpdateTime();
            UpdateParticles();
        }

        void UpdateTime()
        {
            if (IsPaused)
            {
                deltaTime = 0;
                return;
            }
            deltaTime = Time.deltaTime * speed;
            time += deltaTime;
        }

        void UpdateParticles()
        {
            if (false == IsPlaying)
            {
                return;
            }

            foreach (ParticleSystem particle in Particles)
            {
                // Inactive systems do not advance. One not yet started will still start later at
                // its offset from the shared clock.
                if (!particle.gameObject.activeInHierarchy) continue;

                if (awakedParticles.Contains(particle))
                {
                    // Advances by this frame's scaled delta only, which is 0 while paused, so
                    // paused systems hold still.
                    particle.Simulate(deltaTime, withChildren: false, restart: false);
                    continue;
                }

                // Example: time 1.2 with delay 0.5 gives 0.7, so the system restarts already 0.7
                // seconds in; with delay 1.5 it keeps waiting.
                var particleTime = time - defaultStartDelays[particle];
                if (particleTime >= 0)
                {
                    particle.Simulate(particleTime, withChildren: false, restart: true);
                    awakedParticles.Add(particle);
                }
            }
        }

        /// <summary>
        /// Play does not clear IsPaused. Passing awake false lets already-started systems keep
        /// stepping from where they are instead of restarting at the new time.
        /// </summary>
        public void Play(float time = 0, bool awake = true)
        {
            this.deltaTime = 0;
            this.time = time;
            this.IsPlaying = true;
            if (awake) {
                this.awakedParticles.Clear();
            }
        }

        /// <summary>
        /// Only moves the clock. Systems already started keep their state, so Seek affects only
        /// systems not yet started unless Play is called too.
        /// </summary>
        public void Seek(float time)
        {
            this.deltaTime = 0;
            this.time = time;
        }

        public void Stop()
        {
            if (!IsPlaying)
            {
                return;
            }
            foreach (ParticleSystem particle in Particles)
            {
                particle.Clear();
            }
            // Deactivating the object triggers OnDisable, which clears the systems again and
            // empties the started set.
            gameObject.SetActive(false);
        }

        public void Pause()
        {
            IsPaused = true;
        }
    }
}
