/*
 * Lifts and steers a rigidbody with a balloon. Attach picks the target and its local attach point,
 * and swaps the target's drag for fixed aerostat values. Init ties a Ballon to this controller.
 * ProceedFixedUpdate, run each physics step, nudges the balloon's LiftForce toward holding the
 * target at LiftHeight. After MoveToPoint it also pushes the target, and any extra follow bodies,
 * horizontally toward followPoint, then places the balloon and its rope above the attach point.
 * Saved drag values are restored on re-attach, when the extra bodies are replaced, and in OnBlow.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Aerostat
{
    public class AerostatController : IBollonBlow
    {
        private const float AerostatAngularDrag = 1f;
        private const float AerostatDrag = 1f;
        /// <summary>
        /// Horizontal gap, in world units, at or under which ProceedFixedUpdate stops pushing
        /// toward followPoint.
        /// </summary>
        private const float FollowDistance = 1f;

        private Rigidbody target;
        private Vector3 localAttachPoint;

        private Ballon ballon;
        private Vector3 followPoint;
        
        private float pullForce;
        /// <summary>
        /// Scales both the starting lift force in Init and every per-step lift change in
        /// ProceedFixedUpdate.
        /// </summary>
        private float accelerationMultiplier = 1f;
        private float followAccelerationMultiplier = 1f;

        /// <summary>
        /// Time accumulated since Init; lift and follow logic wait until it reaches the balloon's
        /// BlowAnimationTime.
        /// </summary>
        private float timer;

        private AdditionalFollowObject[] additionalFollowObjects;
        /// <summary>
        /// The target's own drag values from Attach, written back by ResetTargetDrags.
        /// </summary>
        private float targetAngularDrag;
        private float targetDrag;

        private bool isFollow;
        
        public Ballon Ballon => ballon;

        public AerostatController()
        {
            
        }

        public AerostatController(float accelerationMultiplier, float followAccelerationMultiplier)
        {
            this.accelerationMultiplier = accelerationMultiplier;
            this.followAccelerationMultiplier = followAccelerationMultiplier;
        }

        /// <summary>
        /// Restores the drags of the previous set before replacing it. Each new body gets the
        /// aerostat drags and receives the same follow impulse as the target.
        /// </summary>
        public void SetAdditionalFollowObjects(Rigidbody[] objects)
        {
            ResetAdditionalFollowObjectsDrags();
            additionalFollowObjects = new AdditionalFollowObject[objects.Length];
            for (var i = 0; i < additionalFollowObjects.Length; i++)
            {
                additionalFollowObjects[i] = new AdditionalFollowObject(objects[i], AerostatDrag, AerostatAngularDrag);
            }
        }

        /// <summary>
        /// Restores the old target's drag and hands its velocity to the new target, so the motion
        /// carries over. The follow point starts at the current attach point and following is off
        /// until MoveToPoint.
        /// </summary>
        public void Attach(Rigidbody attachTarget, Vector3 attachPoint)
        {
            ResetTargetDrags();
            
            if (target != null)
            {
                attachTarget.velocity = target.velocity;
            }

            localAttachPoint = attachPoint;
            target = attachTarget;
            targetAngularDrag = target.angularDrag;
            targetDrag = target.drag;
            target.angularDrag = AerostatAngularDrag;
            target.drag = AerostatDrag;
            isFollow = false;
            followPoint = target.transform.TransformPoint(localAttachPoint);
        }

        /// <summary>
        /// The point's y becomes the lift height. Init must have run first, since ballon is
        /// dereferenced.
        /// </summary>
        public void MoveToPoint(Vector3 point)
        {
            followPoint = point;
            ballon.LiftHeight = point.y;
            isFollow = true;
        }

        public void SetHeight(float height)
        {
            ballon.LiftHeight = height;
        }

        public Vector3 GetAttachPoint()
        {
            return localAttachPoint;
        }

        /// <summary>
        /// Needs a prior Attach, because target is dereferenced.
        /// </summary>
        public void GetAttachPoint(out Transform attachedTransform, out Vector3 localPoint)
        {
            attachedTransform = target.transform;
            localPoint = localAttachPoint;
        }

        public void StopFollow()
        {
            isFollow = false;
        }

        /// <summary>
        /// FillBallon resets LiftForce to the balloon's start value before it is scaled here. The
        /// timer reset delays forces until the blow-in animation time passes.
        /// </summary>
        public void Init(Ballon ballon)
        {
            this.ballon = ballon;
            ballon.FillBallon(this);
            ballon.LiftForce *= accelerationMultiplier;
            timer = 0;
        }
        
        public void ProceedFixedUpdate()
        {
            if (ballon == null || target == null)
            {
                return;
            }

            timer += Time.deltaTime;
            if (timer < ballon.BlowAnimationTime)
            {
                return;
            }
            
            // Example: Acceleration 1, deltaTime 0.02 and multiplier 2 give 0.04 of lift change
            // per step.
            var accelerationDelta = ballon.Acceleration * Time.deltaTime * accelerationMultiplier;
            var position = target.transform.TransformPoint(localAttachPoint);

            // Only the horizontal (x, z) gap between the attach point and followPoint counts.
            var distance = Vector3.Distance(new Vector3(position.x, 0, position.z), new Vector3(followPoint.x, 0, followPoint.z));
            // Compares the rigidbody's own y, not the attach point's. An exactly equal height
            // leaves LiftForce unchanged.
            if (target.position.y < ballon.LiftHeight)
            {
                ballon.LiftForce += accelerationDelta;
            }
            else if (target.position.y > ballon.LiftHeight)
            {
                ballon.LiftForce -= accelerationDelta;
            }
            // Clamped at zero, so the balloon never pulls the target down.
            ballon.LiftForce = Mathf.Max(ballon.LiftForce, 0);

            if (isFollow && distance > FollowDistance)
            {
                // The push grows with the horizontal offset. An offset of 5, deltaTime 0.02 and
                // multiplier 1 add 0.1 of velocity per step. It is applied at the attach point, so
                // it can also add spin.
                var forceDistance = (new Vector3(followPoint.x, 0, followPoint.z) - new Vector3(position.x, 0, position.z));
                var forceFollow = forceDistance * Time.deltaTime * followAccelerationMultiplier;
                target.AddForceAtPosition(forceFollow, position, ForceMode.VelocityChange);
                if (additionalFollowObjects != null)
                {
                    foreach (var additionalFollowObject in additionalFollowObjects)
                    {
                        additionalFollowObject.ObjectRigidbody.AddForceAtPosition(forceFollow, position, ForceMode.VelocityChange);
                    }
                }
            }

            // Above the lift height the factor is 1. Below it, the factor is the gap, but at least
            // 1: LiftHeight 10 with y 4 gives 6, and y 9.5 gives 1.
            var liftMultiplier = target.position.y > ballon.LiftHeight
                ? 1
                : Mathf.Max(1, Mathf.Abs(ballon.LiftHeight - target.position.y));
            var force = Vector3.up * ballon.LiftForce * liftMultiplier;
            // ForceMode.Acceleration ignores the target's mass.
            target.AddForceAtPosition(force, position, ForceMode.Acceleration);
            
            // The balloon sits RopeLenght above the attach point, with the rope drawn between
            // them.
            ballon.transform.position = position + Vector3.up * ballon.RopeLenght;
            ballon.RopeRenderer.SetPosition(0, ballon.transform.position);
            ballon.RopeRenderer.SetPosition(1, position);
        }

        /// <summary>
        /// Called by Ballon when its blow countdown ends. It restores all saved drags and collapses
        /// the rope to the origin.
        /// </summary>
        public void OnBlow(Ballon ballon)
        {
            ResetAdditionalFollowObjectsDrags();
            ResetTargetDrags();
            ballon.RopeRenderer.SetPosition(0, Vector3.zero);
            ballon.RopeRenderer.SetPosition(1, Vector3.zero);
        }

        /// <summary>
        /// Drops the array after restoring, so a second call does nothing.
        /// </summary>
        private void ResetAdditionalFollowObjectsDrags()
        {
            if (additionalFollowObjects != null)
            {
                for (var i = 0; i < additionalFollowObjects.Length; i++)
                {
                    additionalFollowObjects[i].ResetDrags();
                }
                additionalFollowObjects = null;
            }
        }

        private void ResetTargetDrags()
        {
            if (target != null)
            {
                target.angularDrag = targetAngularDrag;
                target.drag = targetDrag;
            }
        }

        /// <summary>
        /// Saves a body's own drags and replaces them with the class constants AerostatDrag and
        /// AerostatAngularDrag until ResetDrags.
        /// </summary>
        private class AdditionalFollowObject
        {
            public Rigidbody ObjectRigidbody;
            private float objectAngularDrag;
            private float objectDrag;

            public AdditionalFollowObject(Rigidbody rBody, float drag, float angularDrag)
            {
                ObjectRigidbody = rBody;
                objectDrag = rBody.drag;
                objectAngularDrag = rBody.angularDrag;
                ObjectRigidbody.drag = AerostatDrag;
                ObjectRigidbody.angularDrag = AerostatAngularDrag;
            }

            public void ResetDrags()
            {
                ObjectRigidbody.drag = objectDrag;
                ObjectRigidbody.angularDrag = objectAngularDrag;
            }
        }
    }
}
