using System;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    /// <summary>
    /// Keeps an aim rotation within angles around the body's rotation: a yaw limit to each side
    /// and a pitch range (negative is up).
    /// </summary>
    [Serializable]
    public class RotateLimiter
    {
        public float MaxYawAngle = 60f;
        public float MinPitchAngle = -60f;
        public float MaxPitchAngle = 60f;

        public RotateLimiter Clone()
        {
            return (RotateLimiter)MemberwiseClone();
        }

        /// <summary>
        /// Clamps lookRotation, taken relative to rootRotation; needRotateRootModel is true when
        /// the limits cut it, so the body should turn after the aim.
        /// </summary>
        public void ClampRotation(Quaternion rootRotation, ref Quaternion lookRotation, out bool needRotateRootModel)
        {
            Vector3 localAngles = (Quaternion.Inverse(rootRotation) * lookRotation).eulerAngles;
            float pitch = Mathf.DeltaAngle(0f, localAngles.x);
            float yaw = Mathf.DeltaAngle(0f, localAngles.y);

            float clampedPitch = Mathf.Clamp(pitch, MinPitchAngle, MaxPitchAngle);
            float clampedYaw = Mathf.Clamp(yaw, -MaxYawAngle, MaxYawAngle);

            needRotateRootModel = clampedPitch != pitch || clampedYaw != yaw;
            if (needRotateRootModel)
            {
                lookRotation = rootRotation * Quaternion.Euler(clampedPitch, clampedYaw, 0f);
            }
        }
    }
}
