using System.Collections.Generic;
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Global.Sound.Radio
{
    /// <summary>
    /// One radio station: its name, logo and track list.
    /// </summary>
    [CreateAssetMenu(fileName = "NewRadioStationInfo", menuName = "Configs/RadioStationInfo", order = 0)]
    public class RadioStationInfo : ScriptableObject, IInfo
    {
        [SerializeField] private string stationName;
        [SerializeField] private Sprite logo;
        [SerializeField] private List<AudioClip> audioClips = new List<AudioClip>();

        public string GetName()
        {
            return stationName;
        }

        public Sprite GetLogoSprite()
        {
            return logo;
        }

        /// <summary>
        /// Clears the list and fills it with the station's tracks in order, so the caller can
        /// reuse one list for every station.
        /// </summary>
        public void FillAudioList(ref List<AudioClip> clips)
        {
            clips.Clear();
            clips.AddRange(audioClips);
        }
    }
}
