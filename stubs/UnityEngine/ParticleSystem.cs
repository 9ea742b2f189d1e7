// Stand-in for UnityEngine.ParticleSystem and ParticleSystemRenderer (Unity engine): keeps its settings and play state; emits
// nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public float startDelay;
        public float startLifetime = 5f;
        public float startSpeed = 5f;
        public float startSize = 1f;
        public float startRotation;
        public Color startColor = Color.white;
        public float emissionRate = 10f;
        public bool enableEmission = true;
        public bool loop = true;
        public bool playOnAwake = true;
        public float playbackSpeed = 1f;
        public float duration = 5f;
        public float gravityModifier;
        public int maxParticles = 1000;
        public uint randomSeed;
        public ParticleSystemSimulationSpace simulationSpace;
        public float time;
        bool m_Playing, m_Paused;
        float m_StartTime;

        /// <summary>
        /// A non-looping system counts as playing for duration plus startLifetime after Play, with
        /// the defaults 5 + 5 = 10 seconds, since no particles exist to track.
        /// </summary>
        public bool isPlaying { get { return m_Playing && !m_Paused && (loop || Time.time - m_StartTime < duration + startLifetime); } }
        public bool isStopped { get { return !m_Playing; } }
        public bool isPaused { get { return m_Paused; } }
        public int particleCount { get { return 0; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            m_Playing = true; m_Paused = false; m_StartTime = Time.time;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            m_Playing = false;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Stop(false);
        }
        public void Pause() { Pause(true); }
        /// <summary>
        /// withChildren is ignored, unlike Unity, which also pauses child systems.
        /// </summary>
        public void Pause(bool withChildren) { m_Paused = true; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Emit(int count) { }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
    }

    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4 }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public float lengthScale = 2f;
        public float velocityScale;
        public float cameraVelocityScale;
        public float maxParticleSize = 0.5f;
        public Mesh mesh;
    }
}
