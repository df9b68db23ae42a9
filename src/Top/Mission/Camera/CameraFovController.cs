using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    /// <summary>
    /// FOV by target speed: the multiplier grows from 1 at MinSpeed to MaxFovMultiplier at MaxSpeed.
    /// Speeds are distances moved per fixed step.
    /// </summary>
    [Serializable]
    public class CameraFovControllerSettings
    {
        public float MinSpeed = 0.1f;
        public float MaxSpeed = 1f;
        public float MaxFovMultiplier = 1.2f;
        public float SmoothTime = 0.5f;
    }

    /// <summary>
    /// Turns the speed of the camera target into a smoothed multiplier of the base FOV.
    /// </summary>
    public class CameraFovController
    {
        private readonly CameraFovControllerSettings settings;
        private float currentMultiplier = 1f;
        private float velocity;

        public CameraFovController(CameraFovControllerSettings settings)
        {
            this.settings = settings;
        }

        public float GetFOV(float targetMovePerFixedStep)
        {
            if (settings == null)
            {
                return 1f;
            }

            var target = Mathf.Lerp(1f, settings.MaxFovMultiplier,
                Mathf.InverseLerp(settings.MinSpeed, settings.MaxSpeed, targetMovePerFixedStep));
            currentMultiplier = Mathf.SmoothDamp(currentMultiplier, target, ref velocity, settings.SmoothTime);
            return currentMultiplier;
        }
    }
}
