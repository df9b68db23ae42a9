/*
 * Serializable ambient data for one location: its name, which GetName returns as the database key,
 * a list of axis-aligned boxes that each carry a sound, and a list of positioned point sounds.
 */
using System;
using System.Collections.Generic;
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Ambient
{
    [Serializable]
    public class LocationAmbient : IInfo
    {
        [SelectiveString("LocationSceneNames")]
        public string LocationName;
        public List<BoundSound> BoundSoundList;
        public List<PointSound> PointSoundList;

        public string GetName()
        {
            return LocationName;
        }
    }

    [Serializable]
    public class PointSound
    {
        public Vector3 Position;
        [SelectiveString("SoundTypes")]
        public string SoundString;
    }

    [Serializable]
    public class BoundSound
    {
        [SelectiveString("SoundTypes")]
        public string SoundString;
        public Vector3 Min;
        public Vector3 Max;

        public Vector3 GetCenter()
        {
            return (Max + Min) / 2f;
        }

        /// <summary>
        /// Returns half the size on each axis: Min (0,0,0) and Max (4,2,2) give (2,1,1).
        /// </summary>
        public Vector3 GetExtends()
        {
            return (Max - Min) / 2f;
        }
    }
}
