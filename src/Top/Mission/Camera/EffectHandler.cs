using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{

    /// <summary>
    /// Runs one effect at a time. GetCameraParameters advances the timers by Time.deltaTime, so it
    /// should be called once per frame.
    /// </summary>
    public class EffectHandler
    {
		private const float maxHitEffectDuration = 0.5f;
		private const float defaultFOV = 60f;
		private const float runEffectSpeedParameter = 3.3f;
		private const float hitEffectShakeCount = 3f;
		private const float hitEffectShakeAmplitude = 1f;
        private const float runEffectShakeAmplitude = 0.5f;
        private const float runEffectBeginShakeParameter = 0.3f;
		private const float hitEffectDeltaFOV = 2f;
		private const float hitEffectXYShiftAmplitude = 5f;

		private float curHitEffectTime = 0f;
		private float runEffectTime = 0f;
		private Vector2 randomAngles;

		private CameraEffect curEffect = CameraEffect.None;

		/// <summary>
		/// Start camera effect
		/// </summary>
		/// <param name="effect"></param>
		public void StartCameraEffect(CameraEffect effect)
		{
			// Switching effects resets the old one. Restarting the same effect skips the reset.
			if(this.curEffect != effect)
			{
				StopCameraEffect();
			}

			this.curEffect = effect;
			switch(this.curEffect)
			{
				case CameraEffect.Hit:
					// A new shake direction is drawn only when no hit is running. Repeated hits
					// extend the effect but keep its direction, and the offset is always 5 degrees
					// long.
					if(this.curHitEffectTime <= 0f)
					{
						randomAngles = UnityEngine.Random.insideUnitCircle.normalized * hitEffectXYShiftAmplitude;
					}

					this.curHitEffectTime = maxHitEffectDuration;
					break;
				case CameraEffect.Run:
					// Restarting the run effect restarts its ramp-up.
					this.runEffectTime = 0f;
					break;
				case CameraEffect.None:

					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Stop current camera effect
		/// </summary>
		public void StopCameraEffect()
		{
			switch (this.curEffect)
			{
				case CameraEffect.Hit:
					this.curHitEffectTime = 0f;
					break;
				case CameraEffect.Run:
					this.runEffectTime = 0f;
					break;
				case CameraEffect.None:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			curEffect = CameraEffect.None;
		}

		/// <summary>
		/// Get additional parameters from effect calculation
		/// </summary>
		/// <param name="additionalRotation">Additional rotation of camera</param>
		/// <param name="fov">Field of view of camera</param>
		public void GetCameraParameters(out Quaternion additionalRotation, out float fov)
		{
			switch(this.curEffect)
			{
				case CameraEffect.None:
					additionalRotation = Quaternion.identity;
					fov = defaultFOV;
					break;
				case CameraEffect.Hit:
					HandleHitEffect(out additionalRotation, out fov);
					break;
				case CameraEffect.Run:
					HandleRunEffect(out additionalRotation);
					fov = defaultFOV;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void HandleHitEffect(out Quaternion additionalRotation, out float fov)
		{
			// Decrease the current hit effect time timer
			this.curHitEffectTime -= Time.deltaTime;

			// If the hit effect time is up - stop the hit effect
			if(this.curHitEffectTime <= 0f)
			{
				fov = defaultFOV;
				additionalRotation = Quaternion.identity;
				// A finished hit clears itself without going through StopCameraEffect.
				this.curEffect = CameraEffect.None;
				return;
			}

			// Calculating hit effect progress: 1f is hit effect begin, 0f is hit effect end
			var progress = this.curHitEffectTime / maxHitEffectDuration;

			// FOV narrows to 58 at the moment of the hit and eases back to 60.
			fov = Mathf.SmoothStep(defaultFOV, defaultFOV - hitEffectDeltaFOV, progress);

			// For a better effect, interpolating the effect coefficient from 0 to 1
			additionalRotation = Quaternion.Euler(
				Mathf.SmoothStep(0f, randomAngles.x, progress),
				Mathf.SmoothStep(0f, randomAngles.y, progress),
				Mathf.SmoothStep(-hitEffectShakeAmplitude * progress, hitEffectShakeAmplitude * progress, Mathf.PingPong((progress * hitEffectShakeCount - 0.5f), 1f)));
		}

        private void HandleRunEffect(out Quaternion additionalRotation)
        {
            // Increase run effect time
			this.runEffectTime += Time.deltaTime;
			
			// To perform smooth shakes, interpolation should occur from 0 to shake amplitude, so we calculate a term responsible for this.
			var acceleration = Mathf.Clamp01(this.runEffectTime * runEffectBeginShakeParameter);

            // Add some effect
            additionalRotation = Quaternion.Euler(0f, 0f,
            Mathf.SmoothStep(-runEffectShakeAmplitude * acceleration, runEffectShakeAmplitude * acceleration, Mathf.PingPong(this.runEffectTime * runEffectSpeedParameter, 1f)));
        }
    }
}
