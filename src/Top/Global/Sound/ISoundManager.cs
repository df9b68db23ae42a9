/*
 * Sound contract. Each Play overload takes a sound type string, optionally a position or a
 * Transform to follow, and a volume scale of 1 when omitted. It returns an int playback id, the
 * same kind of int that CrossfadeTo, Stop, SetPitch and SetVolume take. Separate getters and
 * setters cover the music, sound, radio, voice and effect volumes and an enable flag.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Global.Sound
{
    public interface ISoundManager : IBean, IPostResolved
    {
        int Play(string  type, float volumeScale = 1);
        int Play(string type, Vector3 position, float volumeScale = 1);
        int Play(string type, Transform targetTransform, float volumeScale = 1);

        int CrossfadeTo(int playbackId, string type, float time);
        void Stop(int playbackId);

        void SetPitch(int playbackId, float pitch);
        void SetVolume(int playbackId, float volume);
        
        void SetPause(bool isPaused);

        float GetMusicVolume();
        float GetSoundVolume();
        float GetRadioVolume();
        float GetVoicesVolume();
        float GetEffectVolume();

        bool GetEnableSoundStatus();
        
        void SetMusicVolume(float volume);
        void SetSoundVolume(float volume);
        void SetRadioVolume(float volume);
        void SetVoicesVolume(float volume);
        void SetEffectVolume(float volume);
        void SetEnableSoundsStatus(bool status);
    }
}
