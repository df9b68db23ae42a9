using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Sound.Radio
{
    /// <summary>
    /// The car radio. The stations are the RadioStationInfo entries of the database, in its order.
    /// While the radio is on, the current station's tracks play one after another on this
    /// object's AudioSource, starting at its first track, at the radio volume of the sound manager.
    /// The station named "Turn off" plays nothing.
    /// </summary>
    [Singleton]
    [PostResolveDependency(typeof(IDatabaseManager))]
    public class RadioManager : MonoBehaviour, IRadioManager, IPostResolved
    {
        private const string TurnOffStationName = "Turn off";

        [Inject] private IDatabaseManager databaseManager;
        [Inject] private ISoundManager soundManager;

        private readonly List<AudioClip> tracks = new List<AudioClip>();
        private List<RadioStationInfo> stations = new List<RadioStationInfo>();
        private AudioSource audioSource;
        private int currentStation;
        private int currentTrack;
        private bool isActive;

        public void PostResolved()
        {
            LoadStations();
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }

            audioSource.loop = false;
        }

        /// <summary>
        /// On, it plays the current station from its first track; off, it stops.
        /// </summary>
        public void SetActiveRadio(bool status)
        {
            isActive = status;
            if (status)
            {
                PlayCurrentStation();
            }
            else
            {
                StopPlayback();
            }
        }

        /// <summary>
        /// Steps one station forward or back, wrapping around at either end. While the radio is on
        /// the new station starts playing.
        /// </summary>
        public void SwitchStation(bool nextStation)
        {
            LoadStations();
            if (stations.Count == 0)
            {
                return;
            }

            currentStation = (currentStation + (nextStation ? 1 : -1) + stations.Count) % stations.Count;
            if (isActive)
            {
                PlayCurrentStation();
            }
        }

        /// <summary>
        /// With no stations, the icon is cleared and the name left empty.
        /// </summary>
        public void FillContentForRadioView(ref Image radioIcon, ref Text radioName)
        {
            RadioStationInfo station = GetCurrentStation();
            if (radioIcon != null)
            {
                radioIcon.sprite = station != null ? station.GetLogoSprite() : null;
            }

            if (radioName != null)
            {
                radioName.text = station != null ? station.GetName() : string.Empty;
            }
        }

        /// <summary>
        /// Follows the radio volume and the sound switch, and moves on to the next track when one
        /// ends.
        /// </summary>
        private void Update()
        {
            if (!isActive || audioSource == null || tracks.Count == 0)
            {
                return;
            }

            audioSource.volume = GetVolume();
            if (!audioSource.isPlaying)
            {
                currentTrack = (currentTrack + 1) % tracks.Count;
                PlayTrack();
            }
        }

        private void PlayCurrentStation()
        {
            StopPlayback();
            RadioStationInfo station = GetCurrentStation();
            if (station == null || station.GetName() == TurnOffStationName)
            {
                return;
            }

            List<AudioClip> clips = tracks;
            station.FillAudioList(ref clips);
            tracks.RemoveAll(clip => clip == null);
            if (tracks.Count == 0)
            {
                return;
            }

            currentTrack = 0;
            PlayTrack();
        }

        private void PlayTrack()
        {
            if (audioSource == null)
            {
                return;
            }

            audioSource.clip = tracks[currentTrack];
            audioSource.volume = GetVolume();
            audioSource.Play();
        }

        private void StopPlayback()
        {
            tracks.Clear();
            if (audioSource != null)
            {
                audioSource.Stop();
                audioSource.clip = null;
            }
        }

        private float GetVolume()
        {
            return soundManager.GetEnableSoundStatus() ? soundManager.GetRadioVolume() : 0f;
        }

        private RadioStationInfo GetCurrentStation()
        {
            LoadStations();
            return stations.Count > 0 ? stations[Mathf.Clamp(currentStation, 0, stations.Count - 1)] : null;
        }

        /// <summary>
        /// Asks the database again while it has given no stations, in case its data came later.
        /// </summary>
        private void LoadStations()
        {
            if (stations.Count == 0 && databaseManager != null)
            {
                stations = databaseManager.GetAllInfoByType<RadioStationInfo>() ?? new List<RadioStationInfo>();
            }
        }
    }
}
