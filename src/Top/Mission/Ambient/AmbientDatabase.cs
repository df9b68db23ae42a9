/*
 * Stores LocationAmbient records through the generic database base class, along with a serialized
 * array of sound-type strings.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Ambient
{
    public class AmbientDatabase : Database<LocationAmbient>
    {
        [SerializeField]
        [SelectiveString("SoundTypes")]
        public string[] ambientSounds;
    }
}
