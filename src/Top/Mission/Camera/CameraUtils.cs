/*
 * Static helpers that turn look input into a camera rotation. Directions are converted to yaw and
 * pitch in radians, adjusted by speed curves, clamped, and converted back.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    public class CameraUtils
	{
		public static Vector3 RotatedDir(Vector3 dir, float angleAlpha, float angleBeta, float angleTetta = 0)
		{
			var quat = Quaternion.Euler(angleAlpha, angleBeta, angleTetta);
			return quat * dir;
		}
		/// <summary>
		/// Yaw is measured about Y from +Z toward +X, and pitch up from the horizontal plane; e.g.
		/// (1,0,1) gives yaw π/4 and pitch 0. ToCartesian is the inverse for unit vectors.
		/// </summary>
		public static void ToSpherical(Vector3 dir, out float rotX, out float rotZ)
		{
			float dirXZ = Mathf.Sqrt(Mathf.Pow(dir.x, 2) + Mathf.Pow(dir.z, 2));
			rotX = Mathf.Atan2(dir.x, dir.z);
			rotZ = Mathf.Atan2(dir.y, dirXZ);
		}
		public static void ToCartesian(float rotX, float rotZ, out Vector3 dir)
		{
			var sinRotZ = Mathf.Sin(rotZ);
			var cosRotZ = Mathf.Cos(rotZ);
			var sinRotX = Mathf.Sin(rotX);
			var cosRotX = Mathf.Cos(rotX);
			
			dir.x = sinRotX * cosRotZ;
			dir.y = sinRotZ;
			dir.z = cosRotX * cosRotZ;
		}

		public static Quaternion CalculateCameraRotationByInput(Quaternion currentRotation, Vector2 input, RotationByInputParams parameters)
		{
			ToSpherical(currentRotation * Vector3.forward, out var yaw, out var pitch);

			// Curves are sampled with the input magnitude and the sign is reapplied negated;
			// Mathf.Sign returns 1 for zero, so zero input still adds -Evaluate(0) times
			// SpeedMult.
			var yawEvaluateMultiplier = Mathf.Sign(input.x);
			var pitchEvaluateMultiplier = Mathf.Sign(input.y);
			var yawEvaluateParameter = input.x * yawEvaluateMultiplier;      
			var pitchEvaluateParameter = input.y * pitchEvaluateMultiplier;


			yaw += parameters.XSpeed.Evaluate(yawEvaluateParameter) * -yawEvaluateMultiplier * parameters.SpeedMult;
			pitch += parameters.YSpeed.Evaluate(pitchEvaluateParameter) * -pitchEvaluateMultiplier * parameters.SpeedMult;

			// Limits are compared in degrees against the negated pitch, so positive limits mean
			// looking down; e.g. YLimitMax 60 and a pitch of -1.2 rad (68.8°) clamps pitch to -60°
			// expressed in radians.
			var pitchInDegrees = -pitch * Mathf.Rad2Deg;

			if (pitchInDegrees > parameters.YLimitMax)
				pitch = -parameters.YLimitMax * Mathf.Deg2Rad;
			if (pitchInDegrees < parameters.YLimitMin)
				pitch = -parameters.YLimitMin * Mathf.Deg2Rad;

			ToCartesian(yaw, pitch, out var direction);
			return Quaternion.LookRotation(direction);
		}
    }

    public class RotationByInputParams
    {
	    public AnimationCurve XSpeed;
	    public AnimationCurve YSpeed;
	    public float SpeedMult = 1f;
	    public float YLimitMax;
	    public float YLimitMin;


	    public RotationByInputParams(AnimationCurve xSpeed, AnimationCurve ySpeed, float speedMult, float yLimitMax, float yLimitMin)
	    {
		    XSpeed = xSpeed;
		    YSpeed = ySpeed;
		    SpeedMult = speedMult;
		    YLimitMax = yLimitMax;
		    YLimitMin = yLimitMin;
	    }
    }
}
