/*
 * A gun-vehicle variant of the car camera whose rotation always comes from look input: it has no
 * activation blend, no turning with travel and no bounds aiming. Placement and obstacle handling
 * reuse the base helpers, the clearance check aims at the raised center, and when the path is
 * clear the distance is always eased toward the back offset.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class ThirdPersonTankCameraBehaviour : ThirdPersonCarCameraBehaviour
    {
        public override string GetName()
        {
            return CameraBehaviourNames.ThirdPersonVehicleWithGunCameraName;
        }

        public override CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input,
            bool useRawInput = false)
        {
            CurrTargetPosition = TargetTransform.position;
            TargetPosDiff = CurrTargetPosition - LastTargetPos;
            LastTargetPos = CurrTargetPosition;
            // Always replaced below, because the rotation is rebuilt every frame from the stored
            // pitch and yaw, even with zero input.
            var rotation = currentPosture.rotation;

            // Pitch and yaw are re-seeded from the live posture only while the flag is set;
            // clearing it lets later frames accumulate.
            if (IsNeedChangeRotationValue)
            {
                ChangeParameters(currentPosture);
            }

            IsNeedChangeRotationValue = false;
            rotation = CalculateCameraRotationByInput(input);

            var localCenter = CurrTargetPosition + GetTargetUpOffset();
            var baseOffset = rotation * Vector3.back * TargetBackOffset();
            var position = localCenter + baseOffset;
            PostureToCheck.position = position;
            PostureToCheck.rotation = rotation;
            Dummy.SetPosture(PostureToCheck);

            if (Dummy.PostureIsClear(localCenter, out ObstacleOffset))
            {
                var posOffsetNormalized = (position - localCenter).normalized;
                var posOffsetMagnitude = (position - localCenter).magnitude;
                var diff = LastBackOffset - posOffsetMagnitude;
                // Closes deltaTime of the gap to last frame's distance per frame, so distance
                // changes after an obstacle clears are gradual.
                diff = Mathf.Lerp(diff, 0, Time.deltaTime);
                position += posOffsetNormalized * diff;
            }
            else
            {
                position += rotation * Vector3.forward * ObstacleOffset;
                var dist = (position - localCenter).magnitude;
                if (dist <= TargetBackOffset())
                {
                    position += Dummy.GetLastCollisionNormal() * HalfWidth *
                                (TargetBackOffset() - dist) / TargetBackOffset();
                }
            }

            LastBackOffset = (localCenter - position).magnitude;

            PostureToCheck.position = position;
            PostureToCheck.rotation = rotation;

            return PostureToCheck;
        }
    }
}
