/*
 * Drives a rigidbody swimmer once per frame from a SwimMovementInput. The horizontal target
 * velocity is built from the look direction and the inputs, and the current velocity is blended
 * toward it. The transform is then yawed toward that target, and the animator parameters are set.
 * Finally the vertical velocity is replaced by a dive term. Init must run before MoveProcess,
 * because it stores the rigidbody, transform and animator. Init also fixes the ceiling height that
 * rising dive input stops at. The animator parameter hashes are static, so they are computed once
 * and shared by every instance.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.SwimmingActor
{
    public class SwimingController
    {
        private const string SpeedAnimationStateName = "speed";
        private const string OnDeepAnimationStateName = "isDeep";
        private const string SwimAnimSpeedStateName = "SwimAnimSpeed";
        
        private const float speedUpValue = 1.5f;
        private const float swimSpeed = 2f;
        private const float divePower = 1f;
        private const float dampTime = 0.1f;
        
        private const int minExtraTurnSpeed = 180;
        private const int maxExtraTurnSpeed = 360;
        
        /// <summary>
        /// -1 marks the hashes as not yet computed, and InitHashes checks only this field before
        /// computing all three.
        /// </summary>
        private static int speedHash = -1;
        private static int isDeepHash;
        private static int swinAnimSpeedHash = -1;
        
        private Rigidbody controlledRigidbody;
        private Transform controlledTransform;
        private Animator controlledAnimator;

        /// <summary>
        /// Ceiling for upward diving, taken in Init as the higher of the starting height and the
        /// ocean level.
        /// </summary>
        private float startPosY;
        private float additionalSpeed;
        
        private WaterManager.WaterInteractionType currentInteractType;

        public SwimingController()
        {
            InitHashes();
        }
        
        public virtual void Init(Rigidbody rigidbody, Transform transform, Animator animator, float oceanLevel)
        {
            controlledRigidbody = rigidbody;
            controlledTransform = transform;
            controlledAnimator = animator;

            controlledAnimator.applyRootMotion = true;

            // Example: if the body starts at y = -3 with the ocean at 0, the ceiling is 0. If it
            // starts at y = 2, the ceiling is 2.
            startPosY = Mathf.Max(controlledTransform.position.y, oceanLevel);
        }
        
        public virtual void DeInit()
        {
            
        }

        public void MoveProcess(SwimMovementInput movementInput, WaterManager.WaterInteractionType currentInteractType)
        {
            this.currentInteractType = currentInteractType;
            var newVelocity = CalculateMoveVector(movementInput);
            // Time.deltaTime is the lerp factor, so at 60 fps the velocity closes about 1.7% of
            // the gap per frame; Vector3.Lerp clamps the factor to 1 on very long frames.
            var velocity = Vector3.Lerp(controlledRigidbody.velocity, newVelocity, Time.deltaTime);
            
            // The turn uses the unblended target vector, so the body yaws toward where the input
            // points even while the velocity is still catching up.
            ExtraTurnRotation(movementInput, newVelocity);
            UpdateAnimator(movementInput);
            // Must run after the blend because it discards the blended vertical component and
            // writes the dive speed in its place.
            DiveProcess(movementInput, ref velocity);
            
            controlledRigidbody.velocity = velocity;
        }

        public void SetAdditionalSpeed(float value)
        {
            additionalSpeed = value;
        }
        
        private Vector3 CalculateMoveVector(SwimMovementInput movementInput)
        {
            var speedUp = movementInput.SprintInput ? speedUpValue : 1f;
            var lookDir = movementInput.LookDirection.normalized;
            // With the look direction along +Z, crossing it with down gives +X, so positive
            // SideInput moves to the look direction's right.
            var sideVector = Vector3.Cross(lookDir, Vector3.down);
            
            // Example: forward 1 with sprint gives 1 * 1.5 * 2 = 3 units/s along the look
            // direction. Any vertical part of the look direction shortens the horizontal part, and
            // DiveProcess later drops the vertical speed anyway.
            return (movementInput.ForwardInput * lookDir + movementInput.SideInput * sideVector) * speedUp * swimSpeed;
        }
        
        private void ExtraTurnRotation(SwimMovementInput movementInput, Vector3 moveVector)
        {
            // Working in local space makes the angle relative to the body's current facing.
            var localMoveVector = controlledTransform.InverseTransformDirection(moveVector);

            // Atan2(x, z) is the signed angle in radians from local forward, positive to the
            // right. A zero move vector gives 0, so no turn happens.
            var angle = Mathf.Atan2(localMoveVector.x, localMoveVector.z);
            // Mathf.Lerp clamps its factor to 0..1, so moving backward uses 180 and any forward
            // component of 1 or more uses 360.
            var extraTurnSpeed = Mathf.Lerp(minExtraTurnSpeed, maxExtraTurnSpeed, localMoveVector.z);
            // Example: moving straight right gives an angle of about 1.571 and z = 0, so the speed
            // is 180. At a deltaTime of 0.02 that is about 5.65 degrees this frame.
            var extraTurn = angle * extraTurnSpeed * Time.deltaTime;
            
            controlledTransform.Rotate(0, extraTurn, 0);
        }
        
        private void DiveProcess(SwimMovementInput movementInput, ref Vector3 velocity)
        {
            velocity.y = 0;

            // The check looks one step ahead: upward input is dropped once the next step would
            // reach the ceiling. Downward input is never limited here.
            if (movementInput.DiveInput > 0f && controlledTransform.position.y + divePower * Time.deltaTime >= startPosY)
            {
                movementInput.DiveInput = 0f;
            }
            
            // Vertical speed is set directly rather than blended, so a dive starts and stops at
            // once. Example: DiveInput -1 gives -1 unit/s.
            velocity.y = divePower * movementInput.DiveInput;
        }
        
        private void UpdateAnimator(SwimMovementInput movementInput)
        {
            var speedUp = movementInput.SprintInput ? speedUpValue : 1f;
            // Taking the larger axis keeps a diagonal push at most 1. Example: forward 0.5 and
            // side -0.8 give 0.8, which is 1.2 when sprinting.
            var localPushStrength = Mathf.Max(Mathf.Abs(movementInput.ForwardInput), Mathf.Abs(movementInput.SideInput));
            
            controlledAnimator.SetFloat(speedHash, localPushStrength * speedUp, dampTime, Time.deltaTime);
            controlledAnimator.SetBool(isDeepHash, currentInteractType == WaterManager.WaterInteractionType.Underwater);
            // The stat bonus becomes a playback multiplier. Example: a bonus of 0.25 sets the
            // parameter to 1.25.
            controlledAnimator.SetFloat(swinAnimSpeedHash, 1 + additionalSpeed);
        }
        
        private static void InitHashes()
        {
            // Later instances skip the hashing, because the static fields already hold the values.
            if (speedHash != -1)
            {
                return;
            }

            speedHash = Animator.StringToHash(SpeedAnimationStateName);
            isDeepHash = Animator.StringToHash(OnDeepAnimationStateName);
            swinAnimSpeedHash = Animator.StringToHash(SwimAnimSpeedStateName);
        }
    }
}
