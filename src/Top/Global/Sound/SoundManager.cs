using System;
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.KeysContrainers;
using Brarorix.Top.Global.Preference;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Brarorix.Top.Global.Sound
{
    /// <summary>
    /// Plays the sounds listed in sounds by their type string. Each type has a pool of AudioSources
    /// under this manager: InitialCount are made at start-up and more when all are busy. A sound
    /// that does not loop gives its source back to the pool when its clip ends. The volume of a
    /// playback is its volume scale times the volume of its channel; channel volumes are kept in
    /// the preferences under the OptionsKeysContainer keys.
    /// </summary>
    [Singleton]
    [PostResolveDependency(typeof(IPreferenceManager))]
    public class SoundManager : MonoBehaviour, ISoundManager
    {
        /// <summary>
        /// One sound type, its clips and how it plays.
        /// </summary>
        [Serializable]
        public class SoundEntry
        {
            /// <summary>
            /// A SoundType constant, such as "Music/MenuMusic".
            /// </summary>
            public string Type;
            /// <summary>
            /// Each play picks one of these clips at random.
            /// </summary>
            public AudioClip[] Clips = new AudioClip[0];
            public SoundChannel Channel;
            /// <summary>
            /// A looping sound plays until it is stopped.
            /// </summary>
            public bool Loop;
            /// <summary>
            /// The pool's sources are copies of this prefab. Without one, a plain AudioSource is made.
            /// </summary>
            public AudioSource SourcePrefab;
            /// <summary>
            /// The number of sources made at start-up.
            /// </summary>
            public int InitialCount;
        }

        private enum Placement
        {
            Flat,
            Position,
            Follow
        }

        private class SoundPool
        {
            public SoundEntry Entry;
            public readonly List<AudioSource> FreeSources = new List<AudioSource>();
        }

        private class Playback
        {
            public int Id;
            public SoundPool Pool;
            public AudioSource Source;
            public float VolumeScale;
            public float Fade = 1f;
            public Placement Placement;
            public Transform Target;
            public Coroutine FadeRoutine;
        }

        [SerializeField] private List<SoundEntry> sounds = new List<SoundEntry>();

        [Inject] private IPreferenceManager preferenceManager;

        private readonly Dictionary<SoundChannel, float> channelVolumes = new Dictionary<SoundChannel, float>
        {
            { SoundChannel.Sound, 1f },
            { SoundChannel.Music, 1f },
            { SoundChannel.Radio, 1f },
            { SoundChannel.Voices, 1f },
            { SoundChannel.Effect, 1f }
        };

        private readonly Dictionary<int, Playback> playbacks = new Dictionary<int, Playback>();
        private readonly HashSet<int> pausedIds = new HashSet<int>();
        private readonly List<Playback> updateBuffer = new List<Playback>();
        private readonly HashSet<string> reportedTypes = new HashSet<string>();
        private Dictionary<string, SoundPool> pools;
        private bool soundEnabled = true;
        private bool isPaused;
        private int nextId = 1;

        public void PostResolved()
        {
            LoadVolume(SoundChannel.Sound, OptionsKeysContainer.SoundVolumeKey);
            LoadVolume(SoundChannel.Music, OptionsKeysContainer.MusicVolumeKey);
            LoadVolume(SoundChannel.Radio, OptionsKeysContainer.RadioVolumeKey);
            LoadVolume(SoundChannel.Voices, OptionsKeysContainer.VoicesVolumeKey);
            LoadVolume(SoundChannel.Effect, OptionsKeysContainer.EffectVolumeKey);
            CreatePools();
        }

        /// <summary>
        /// Returns 0 and plays nothing for "None", a type with no entry, or while sound is off.
        /// </summary>
        public int Play(string type, float volumeScale = 1)
        {
            return StartPlayback(type, volumeScale, Placement.Flat, Vector3.zero, null, 1f);
        }

        public int Play(string type, Vector3 position, float volumeScale = 1)
        {
            return StartPlayback(type, volumeScale, Placement.Position, position, null, 1f);
        }

        /// <summary>
        /// The sound follows targetTransform and stops when that object is destroyed. With a null
        /// transform it plays like the overload without a position.
        /// </summary>
        public int Play(string type, Transform targetTransform, float volumeScale = 1)
        {
            if (targetTransform == null)
            {
                return Play(type, volumeScale);
            }

            return StartPlayback(type, volumeScale, Placement.Follow, Vector3.zero, targetTransform, 1f);
        }

        /// <summary>
        /// The new sound keeps the old one's volume scale and place (its position or the transform
        /// it follows). With an unknown id the new sound just fades in; with a time of 0 or less the
        /// switch is immediate.
        /// </summary>
        public int CrossfadeTo(int playbackId, string type, float time)
        {
            bool fade = time > 0f && isActiveAndEnabled;
            int newId;
            if (playbacks.TryGetValue(playbackId, out Playback old))
            {
                Placement placement = old.Placement;
                if (placement == Placement.Follow && old.Target == null)
                {
                    placement = Placement.Position;
                }

                Vector3 position = old.Source != null ? old.Source.transform.position : Vector3.zero;
                newId = StartPlayback(type, old.VolumeScale, placement, position, old.Target, fade ? 0f : 1f);

                if (fade)
                {
                    StartFade(old, 0f, time, true);
                }
                else
                {
                    Stop(playbackId);
                }
            }
            else
            {
                newId = StartPlayback(type, 1f, Placement.Flat, Vector3.zero, null, fade ? 0f : 1f);
            }

            if (fade && playbacks.TryGetValue(newId, out Playback created))
            {
                StartFade(created, 1f, time, false);
            }

            return newId;
        }

        /// <summary>
        /// Ids of 0, of sounds already stopped or ended, and unknown ids are ignored.
        /// </summary>
        public void Stop(int playbackId)
        {
            if (!playbacks.TryGetValue(playbackId, out Playback playback))
            {
                return;
            }

            playbacks.Remove(playbackId);
            pausedIds.Remove(playbackId);
            if (playback.FadeRoutine != null)
            {
                StopCoroutine(playback.FadeRoutine);
                playback.FadeRoutine = null;
            }

            if (playback.Source != null)
            {
                playback.Source.Stop();
                playback.Source.clip = null;
                playback.Pool.FreeSources.Add(playback.Source);
            }
        }

        public void SetPitch(int playbackId, float pitch)
        {
            if (playbacks.TryGetValue(playbackId, out Playback playback) && playback.Source != null)
            {
                playback.Source.pitch = pitch;
            }
        }

        /// <summary>
        /// Replaces the volume scale given to Play; the channel volume still applies.
        /// </summary>
        public void SetVolume(int playbackId, float volume)
        {
            if (playbacks.TryGetValue(playbackId, out Playback playback))
            {
                playback.VolumeScale = volume;
                ApplyVolume(playback);
            }
        }

        /// <summary>
        /// Pausing holds every playing sound except those of the Music channel, so the menu music
        /// keeps playing over a paused game. Sounds started while paused play normally.
        /// </summary>
        public void SetPause(bool isPaused)
        {
            this.isPaused = isPaused;
            if (isPaused)
            {
                foreach (Playback playback in playbacks.Values)
                {
                    if (playback.Pool.Entry.Channel != SoundChannel.Music && playback.Source != null && playback.Source.isPlaying)
                    {
                        playback.Source.Pause();
                        pausedIds.Add(playback.Id);
                    }
                }
            }
            else
            {
                foreach (int id in pausedIds)
                {
                    if (playbacks.TryGetValue(id, out Playback playback) && playback.Source != null)
                    {
                        playback.Source.UnPause();
                    }
                }

                pausedIds.Clear();
            }
        }

        public float GetMusicVolume()
        {
            return channelVolumes[SoundChannel.Music];
        }

        public float GetSoundVolume()
        {
            return channelVolumes[SoundChannel.Sound];
        }

        public float GetRadioVolume()
        {
            return channelVolumes[SoundChannel.Radio];
        }

        public float GetVoicesVolume()
        {
            return channelVolumes[SoundChannel.Voices];
        }

        public float GetEffectVolume()
        {
            return channelVolumes[SoundChannel.Effect];
        }

        public bool GetEnableSoundStatus()
        {
            return soundEnabled;
        }

        public void SetMusicVolume(float volume)
        {
            SetChannelVolume(SoundChannel.Music, OptionsKeysContainer.MusicVolumeKey, volume);
        }

        public void SetSoundVolume(float volume)
        {
            SetChannelVolume(SoundChannel.Sound, OptionsKeysContainer.SoundVolumeKey, volume);
        }

        public void SetRadioVolume(float volume)
        {
            SetChannelVolume(SoundChannel.Radio, OptionsKeysContainer.RadioVolumeKey, volume);
        }

        public void SetVoicesVolume(float volume)
        {
            SetChannelVolume(SoundChannel.Voices, OptionsKeysContainer.VoicesVolumeKey, volume);
        }

        public void SetEffectVolume(float volume)
        {
            SetChannelVolume(SoundChannel.Effect, OptionsKeysContainer.EffectVolumeKey, volume);
        }

        /// <summary>
        /// While sound is off, Play returns 0 and the sounds already playing are muted; they are
        /// heard again when sound is turned back on. The status is not saved: OptionsKeysContainer
        /// has no key for it.
        /// </summary>
        public void SetEnableSoundsStatus(bool status)
        {
            soundEnabled = status;
            foreach (Playback playback in playbacks.Values)
            {
                ApplyVolume(playback);
            }
        }

        /// <summary>
        /// Moves sounds after the transforms they follow and frees the sources of sounds that have
        /// ended.
        /// </summary>
        private void LateUpdate()
        {
            updateBuffer.Clear();
            updateBuffer.AddRange(playbacks.Values);
            foreach (Playback playback in updateBuffer)
            {
                if (playback.Source == null)
                {
                    // The source was destroyed from outside, so there is nothing to give back.
                    playbacks.Remove(playback.Id);
                    pausedIds.Remove(playback.Id);
                    continue;
                }

                if (playback.Placement == Placement.Follow)
                {
                    if (playback.Target == null)
                    {
                        Stop(playback.Id);
                        continue;
                    }

                    playback.Source.transform.position = playback.Target.position;
                }

                if (!pausedIds.Contains(playback.Id) && !playback.Source.isPlaying)
                {
                    Stop(playback.Id);
                }
            }
        }

        private int StartPlayback(string type, float volumeScale, Placement placement, Vector3 position, Transform target, float fade)
        {
            if (!soundEnabled || string.IsNullOrEmpty(type) || type == SoundType.None)
            {
                return 0;
            }

            CreatePools();
            if (!pools.TryGetValue(type, out SoundPool pool))
            {
                if (reportedTypes.Add(type))
                {
                    Debug.LogWarning("SoundManager: no sound entry for type \"" + type + "\".");
                }

                return 0;
            }

            AudioClip clip = PickClip(pool.Entry);
            if (clip == null)
            {
                if (reportedTypes.Add(type))
                {
                    Debug.LogWarning("SoundManager: the sound entry \"" + type + "\" has no clips.");
                }

                return 0;
            }

            AudioSource source = TakeSource(pool);
            AudioSource prefab = pool.Entry.SourcePrefab;
            switch (placement)
            {
                case Placement.Flat:
                    source.transform.localPosition = Vector3.zero;
                    source.spatialBlend = 0f;
                    break;
                case Placement.Position:
                    source.transform.position = position;
                    source.spatialBlend = prefab != null ? prefab.spatialBlend : 1f;
                    break;
                case Placement.Follow:
                    source.transform.position = target.position;
                    source.spatialBlend = prefab != null ? prefab.spatialBlend : 1f;
                    break;
            }

            source.clip = clip;
            source.loop = pool.Entry.Loop;
            source.pitch = prefab != null ? prefab.pitch : 1f;

            var playback = new Playback
            {
                Id = NextId(),
                Pool = pool,
                Source = source,
                VolumeScale = volumeScale,
                Fade = fade,
                Placement = placement,
                Target = placement == Placement.Follow ? target : null
            };
            playbacks.Add(playback.Id, playback);
            ApplyVolume(playback);
            source.Play();
            return playback.Id;
        }

        private int NextId()
        {
            int id = nextId;
            nextId = nextId == int.MaxValue ? 1 : nextId + 1;
            return id;
        }

        private static AudioClip PickClip(SoundEntry entry)
        {
            if (entry.Clips == null || entry.Clips.Length == 0)
            {
                return null;
            }

            AudioClip clip = entry.Clips[Random.Range(0, entry.Clips.Length)];
            if (clip != null)
            {
                return clip;
            }

            // A hole in the list falls back to the first clip that is set.
            foreach (AudioClip candidate in entry.Clips)
            {
                if (candidate != null)
                {
                    return candidate;
                }
            }

            return null;
        }

        private AudioSource TakeSource(SoundPool pool)
        {
            List<AudioSource> free = pool.FreeSources;
            while (free.Count > 0)
            {
                AudioSource source = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                if (source != null)
                {
                    return source;
                }
            }

            return CreateSource(pool.Entry);
        }

        private AudioSource CreateSource(SoundEntry entry)
        {
            if (entry.SourcePrefab != null)
            {
                return Instantiate(entry.SourcePrefab, transform);
            }

            var sourceObject = new GameObject(entry.Type);
            sourceObject.transform.SetParent(transform, false);
            return sourceObject.AddComponent<AudioSource>();
        }

        private void CreatePools()
        {
            if (pools != null)
            {
                return;
            }

            pools = new Dictionary<string, SoundPool>();
            foreach (SoundEntry entry in sounds)
            {
                if (entry == null || string.IsNullOrEmpty(entry.Type))
                {
                    continue;
                }

                if (pools.ContainsKey(entry.Type))
                {
                    Debug.LogWarning("SoundManager: the sound type \"" + entry.Type + "\" is listed twice; the first entry is used.");
                    continue;
                }

                var pool = new SoundPool { Entry = entry };
                for (int i = 0; i < entry.InitialCount; i++)
                {
                    pool.FreeSources.Add(CreateSource(entry));
                }

                pools.Add(entry.Type, pool);
            }
        }

        private void StartFade(Playback playback, float to, float time, bool stopAtEnd)
        {
            if (playback.FadeRoutine != null)
            {
                StopCoroutine(playback.FadeRoutine);
            }

            playback.FadeRoutine = StartCoroutine(FadeRoutine(playback, playback.Fade, to, time, stopAtEnd));
        }

        /// <summary>
        /// Runs on unscaled time, as audio does, and holds while the playback is paused.
        /// </summary>
        private IEnumerator FadeRoutine(Playback playback, float from, float to, float time, bool stopAtEnd)
        {
            float elapsed = 0f;
            while (elapsed < time)
            {
                playback.Fade = Mathf.Lerp(from, to, elapsed / time);
                ApplyVolume(playback);
                yield return null;
                if (!pausedIds.Contains(playback.Id))
                {
                    elapsed += Time.unscaledDeltaTime;
                }
            }

            playback.Fade = to;
            ApplyVolume(playback);
            playback.FadeRoutine = null;
            if (stopAtEnd)
            {
                Stop(playback.Id);
            }
        }

        private void ApplyVolume(Playback playback)
        {
            if (playback.Source == null)
            {
                return;
            }

            float channelVolume = channelVolumes[playback.Pool.Entry.Channel];
            playback.Source.volume = soundEnabled ? playback.VolumeScale * playback.Fade * channelVolume : 0f;
        }

        private void SetChannelVolume(SoundChannel channel, string key, float volume)
        {
            volume = Mathf.Clamp01(volume);
            channelVolumes[channel] = volume;
            preferenceManager?.SaveValue(key, volume);
            foreach (Playback playback in playbacks.Values)
            {
                if (playback.Pool.Entry.Channel == channel)
                {
                    ApplyVolume(playback);
                }
            }
        }

        private void LoadVolume(SoundChannel channel, string key)
        {
            if (preferenceManager != null)
            {
                channelVolumes[channel] = Mathf.Clamp01(preferenceManager.LoadValue(key, 1f));
            }
        }
    }
}
