// Stand-in for the engine's ParticleSystem (UnityEngine): holds its settings and play state, emits nothing; a played system stops after its duration unless it loops.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool playing;
        bool paused;
        float playStart;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startDelay { get; set; }

        SkinnedMeshRenderer shapeRenderer;
        int shapeMaterialIndex;

        public ShapeModule shape { get { return new ShapeModule(this); } }

        // The emission shape; like the engine's modules it writes through to its system.
        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get { return system.shapeRenderer; }
                set { system.shapeRenderer = value; }
            }

            public int meshMaterialIndex
            {
                get { return system.shapeMaterialIndex; }
                set { system.shapeMaterialIndex = value; }
            }
        }
        /// <summary>
        /// Always 0 here because nothing is emitted; the engine reports the live particle count.
        /// </summary>
        public int particleCount { get { return 0; } }

        public float time
        {
            get { return playing ? Mathf.Min(Time.time - playStart, duration) : 0f; }
            set { playStart = Time.time - value; }
        }

        public bool isPlaying { get { return playing && !paused && (loop || Time.time - playStart < duration); } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !isPlaying && !paused; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            if (!playing || !isPlaying) playStart = Time.time;
            playing = true;
            paused = false;
            if (withChildren) foreach (var child in Children()) child.Play(false);
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            playing = false;
            paused = false;
            if (withChildren) foreach (var child in Children()) child.Stop(false);
        }

        public void Pause() { paused = true; }

        public void Clear() { Clear(true); }

        /// <summary>
        /// Does nothing in this stub, unlike the engine, which removes existing particles.
        /// </summary>
        public void Clear(bool withChildren) { }

        public void Simulate(float t) { Simulate(t, true, true); }

        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            playing = true;
            paused = true;
            playStart = restart ? Time.time - t : playStart - t;
        }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            if (isPlaying) return true;
            if (withChildren) foreach (var child in Children()) if (child.IsAlive(false)) return true;
            return false;
        }

        ParticleSystem[] Children()
        {
            var all = GetComponentsInChildren<ParticleSystem>(true);
            return System.Array.FindAll(all, p => p != this);
        }
    }
}
