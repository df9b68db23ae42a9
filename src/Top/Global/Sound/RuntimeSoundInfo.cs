/*
 * Per-sound runtime data: a clip, a source prefab and an initial pool count.
 */
using UnityEngine;

namespace Brarorix.Top.Global.Sound
{
    public struct RuntimeSoundInfo
    {
        public AudioClip Clip;
        public AudioSource SourcePrefab;
        public int InitPoolCount;
    }
}
