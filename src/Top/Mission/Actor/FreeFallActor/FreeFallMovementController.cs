/*
 * Glides and steers a player's rigidbody while it falls, and reports when it has landed. The
 * constructor fixes the ground layers, Init hands over the body, transform, collider and animator,
 * and DeInit releases them. MoveProcess does nothing until Init has run and nothing after DeInit.
 * Each call steers the velocity, turns the body and feeds the animator, then re-probes the ground.
 * IsOnGround reports the result of the last probe.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.FreeFallActor
{
    /// <summary>
    /// Drives a falling player rigidbody: a steady forward glide along the camera's heading, steered
    /// by the input, with a capped fall speed and a ground probe against the grounded layers.
    /// </summary>
    public class FreeFallMovementController
    {
        private const string ForwardAnimationStateName = "Forward";
        private const string SideAnimationStateName = "Side";
        private const float GlideSpeed = 4f;
        private const float ForwardBoostSpeed = 6f;
        private const float SideSpeed = 5f;
        private const float MaxFallSpeed = 20f;
        private const float AirControllPower = 2f;
        private const float TurnSpeed = 180f;
        private const float GroundProbeOffset = 0.1f;
        private const float GroundProbeDistance = 0.5f;
        private const float AnimatorDampTime = 0.1f;

        private static readonly int ForwardHash = Animator.StringToHash(ForwardAnimationStateName);
        private static readonly int SideHash = Animator.StringToHash(SideAnimationStateName);

        private readonly LayerMask groundLayerMask;

        private Rigidbody controlledRigidbody;
        private Transform controlledTransform;
        private Collider mainCollider;
        private Animator controlledAnimator;
        private bool onGround;

        public FreeFallMovementController(LayerMask groundLayerMask)
        {
            this.groundLayerMask = groundLayerMask;
        }

        public void Init(Rigidbody rigidbody, Transform transform, Collider collider, Animator animator)
        {
            controlledRigidbody = rigidbody;
            controlledTransform = transform;
            mainCollider = collider;
            controlledAnimator = animator;
            // Clears any landing left from an earlier fall, so IsOnGround stays false until a
            // probe after this Init finds ground.
            onGround = false;

            // Physics moves the body from here on: gravity gives the fall, and root motion would
            // fight the velocities set each frame.
            controlledRigidbody.useGravity = true;
            controlledRigidbody.isKinematic = false;
            controlledAnimator.applyRootMotion = false;
        }

        public void DeInit()
        {
            controlledRigidbody = null;
            controlledTransform = null;
            mainCollider = null;
            controlledAnimator = null;
        }

        public void MoveProcess(FreeFallMovementInput movementInput)
        {
            if (controlledRigidbody == null)
            {
                return;
            }

            Vector3 forwardVector = Vector3.ProjectOnPlane(movementInput.LookDirection, Vector3.up).normalized;
            // A look direction that is vertical or zero projects to nothing, so the body's own
            // flat heading is used instead.
            if (forwardVector.sqrMagnitude < Mathf.Epsilon)
            {
                forwardVector = Vector3.ProjectOnPlane(controlledTransform.forward, Vector3.up).normalized;
            }

            // Cross with down gives the right-hand side of the heading.
            Vector3 sideVector = Vector3.Cross(forwardVector, Vector3.down);
            // Only forward input speeds the glide; backward input is ignored, so speed stays
            // between 4 (no input) and 10 (full forward).
            float forwardSpeed = GlideSpeed + Mathf.Max(0f, movementInput.ForwardInput) * ForwardBoostSpeed;
            Vector3 targetVelocity = forwardVector * forwardSpeed + sideVector * (movementInput.SideInput * SideSpeed);

            Vector3 velocity = controlledRigidbody.velocity;
            // Eases the horizontal velocity toward the target by deltaTime × 2 per call, e.g. 4%
            // of the gap in a 0.02 s frame, so steering feels gradual.
            Vector3 horizontal = Vector3.Lerp(new Vector3(velocity.x, 0f, velocity.z), targetVelocity,
                Time.deltaTime * AirControllPower);
            velocity.x = horizontal.x;
            velocity.z = horizontal.z;
            // Caps only downward speed: -25 becomes -20, while rising or slower falls are left
            // alone.
            velocity.y = Mathf.Max(velocity.y, -MaxFallSpeed);
            controlledRigidbody.velocity = velocity;

            Quaternion targetRotation = Quaternion.LookRotation(forwardVector, Vector3.up);
            // Turns at most 180 degrees per second, so a full reversal takes about a second.
            controlledTransform.rotation = Quaternion.RotateTowards(controlledTransform.rotation, targetRotation,
                TurnSpeed * Time.deltaTime);

            // The raw inputs are passed on, negatives included, damped over 0.1 s.
            controlledAnimator.SetFloat(ForwardHash, movementInput.ForwardInput, AnimatorDampTime, Time.deltaTime);
            controlledAnimator.SetFloat(SideHash, movementInput.SideInput, AnimatorDampTime, Time.deltaTime);

            GroundCheck(velocity);
        }

        public bool IsOnGround()
        {
            return onGround;
        }

        private void GroundCheck(Vector3 velocity)
        {
            // Cleared first, so a rising body or a missed probe reports no ground.
            onGround = false;
            if (velocity.y > 0f)
            {
                return;
            }

            RaycastHit hit;
            // Starts the ray 0.1 above the pivot, so it reaches 0.4 below it and ignores triggers
            // and the player's own collider.
            Vector3 origin = controlledTransform.position + Vector3.up * GroundProbeOffset;
            if (Physics.Raycast(new Ray(origin, Vector3.down), out hit, GroundProbeDistance, groundLayerMask)
                && !hit.collider.isTrigger && hit.collider != mainCollider)
            {
                onGround = true;
            }
        }
    }
}
