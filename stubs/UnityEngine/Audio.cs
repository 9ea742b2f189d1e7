// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity engine): silent; they keep their settings and a
// source reports isPlaying until its clip's length has passed (always when looping).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length;
        public int samples;
        public int channels = 1;
        public int frequency = 44100;
        public bool isReadyToPlay { get { return true; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name; c.samples = lengthSamples; c.channels = channels; c.frequency = frequency;
            c.length = frequency > 0 ? lengthSamples / (float)frequency : 0f;
            return c;
        }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, false, stream);
        }
        /// <summary>
        /// Returns true without writing into data, whereas Unity fills the array with the clip's
        /// samples.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples) { return true; }
        public bool SetData(float[] data, int offsetSamples) { return true; }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool ignoreListenerVolume;
        public bool ignoreListenerPause;
        public bool bypassEffects;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float panLevel = 1f;
        public float pan;
        public float spread;
        public float dopplerLevel = 1f;
        public float spatialBlend;
        public int priority = 128;
        public AudioRolloffMode rolloffMode;
        float m_StartTime = -1f;
        bool m_Playing;
        bool m_Paused;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (loop) return true;
                float len = clip != null ? clip.length : 0f;
                return Time.time - m_StartTime < len;
            }
        }

        public float time { get { return m_Playing ? Time.time - m_StartTime : 0f; } set { m_StartTime = Time.time - value; } }
        /// <summary>
        /// A plain stored value here, not linked to time or playback as in Unity.
        /// </summary>
        public int timeSamples { get; set; }

        public void Play() { m_Playing = true; m_Paused = false; m_StartTime = Time.time; }
        /// <summary>
        /// The delay is ignored and playback counts from now; Unity delays the start by that many
        /// samples.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { m_Playing = true; m_Paused = false; m_StartTime = Time.time + delay; }
        /// <summary>
        /// The time is ignored and playback counts from now; Unity starts at that audio DSP time.
        /// </summary>
        public void PlayScheduled(double time) { Play(); }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_Playing = false; m_Paused = false; }
        /// <summary>
        /// The clock keeps running while paused, so after UnPause the paused span counts as played;
        /// Unity resumes where it paused.
        /// </summary>
        public void Pause() { m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
        public void GetOutputData(float[] samples, int channel) { }
        public void GetSpectrumData(float[] samples, int channel, int window) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
