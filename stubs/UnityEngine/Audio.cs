// Stand-in of the Unity engine's audio: AudioClip, AudioSource and UnityEngine.Audio. No sound is
// output. A clip holds a name and a length (set through AudioClip.Create, as in Unity); a source
// holds the values set on it and a playing state: it plays from Play until Stop, or, when it does
// not loop, until its clip's length has passed. Like Unity's audio, that length runs on unscaled
// time (Time.timeScale does not slow it) and stands still while the source is paused.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length of the clip in seconds.</summary>
        public float length { get; internal set; }

        /// <summary>As in Unity: a clip of lengthSamples samples at frequency samples a second, so
        /// its length is lengthSamples / frequency seconds. The stand-in keeps no sample data.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float spatialBlend;

        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private bool paused;
        [System.NonSerialized] private float startTime;
        [System.NonSerialized] private float pauseTime;

        /// <summary>True from Play until Stop; false while paused; a source that does not loop stops
        /// once its clip's length has passed.</summary>
        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (!loop && (clip == null || Time.unscaledTime - startTime >= clip.length)) playing = false;
                return playing;
            }
        }

        /// <summary>Plays the clip from its start; with no clip nothing plays.</summary>
        public void Play()
        {
            playing = clip != null;
            paused = false;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (!playing || paused) return;
            paused = true;
            pauseTime = Time.unscaledTime;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startTime += Time.unscaledTime - pauseTime;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
