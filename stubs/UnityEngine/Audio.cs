// Stand-in of the Unity engine's audio: AudioClip, AudioSource and UnityEngine.Audio. No sound is
// output; the files only hold references to clips and sources.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
