/*
 * Static helpers that tie the blade sound and the blade rotation to engine force.
 */
using Brarorix.Top.Global.Sound;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
    public static class HelicopterUtils
    {
        /// <summary>
        /// Pitch is force × 0.1 clamped to 0–1.2; for example, force 8 gives 0.8 and force 15 gives
        /// 1.2.
        /// </summary>
        private const float EnginForceToPitchProportion = 0.1f;
        
        private const float MinPitch = 0f;
        private const float MaxPitch = 1.2f;

        public static int PlayBladeSound(ISoundManager soundManager, string soundType, Transform objectTransform)
        {
            var bladeSoundID = soundManager.Play(soundType, objectTransform);
            soundManager.SetVolume(bladeSoundID, 1f);
            // Starts at the lowest pitch until SoundProcess raises it.
            soundManager.SetPitch(bladeSoundID, MinPitch);

            return bladeSoundID;
        }

        public static void SoundProcess(ISoundManager soundManager, int soundID, float engineForce)
        {
            soundManager.SetPitch(soundID, Mathf.Clamp(engineForce * EnginForceToPitchProportion, MinPitch, MaxPitch));
        }
        
        public static void StopSound(ISoundManager soundManager, int soundID)
        {
            soundManager.Stop(soundID);
        }
        
        public static void UpdateBlades(float engineForce, Transform smallBlade, Transform bigBlade, float bladesRotateSpeed)
        {
            // Rotate takes degrees; example: speed 100, force 5 and deltaTime 0.02 give 10 degrees
            // this frame. The big blade turns about local Y and the small one about local X.
            var angle = bladesRotateSpeed * engineForce * Time.deltaTime;
            bigBlade.Rotate(0f, angle, 0f, Space.Self);
            smallBlade.Rotate(angle, 0f, 0f, Space.Self);
        }
    }
}
