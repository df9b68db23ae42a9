/*
 * Helpers for character models. One copies a model's pose onto another. The other decides whether
 * a collision hits hard enough to knock a character into ragdoll. CopyModelTransforms copies the
 * root transform, then the bone locals from the source's fresh snapshot if one exists, and from
 * its live bones if not. IsEnoughForceForRagdoll scales the contact speed for direction and for
 * heavy moving bodies, then compares it to a fixed threshold.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Common
{
    public static class ModelUtils
    {
        private const float DotResultForCollisionFromBack = 0.2f;
        private const int CollisionFromBackMultipler = 2;
        private const int MinCollisionForceForRagdoll = 10;
        private const float MinMassForMultipler = 1000.0f;
        private const float MassForceMultipler = 3f;
        private const float MinBigMassObjectMagnitude = 2f;

        public static void CopyModelTransforms(ModelHelper modelHelperSource, ModelHelper modelHelperTarget)
        {
            modelHelperTarget.transform.position = modelHelperSource.transform.position;
            modelHelperTarget.transform.rotation = modelHelperSource.transform.rotation;
            modelHelperTarget.transform.localScale = modelHelperSource.transform.localScale;

            if (modelHelperSource.IsHaveActialCache())
            {
                // Uses the target's bones. A bone absent from the source cache comes back as the
                // default info (zero scale and rotation) and is left as it is.
                for (var i = 0; i < modelHelperTarget.BodyBones.Count; i++)
                {
                    var bodyBone = modelHelperTarget.BodyBones[i];
                    var cache = modelHelperSource.GetCacheBoneInfo(bodyBone.BoneType);
                    if (cache.Equals(default(CacheBoneInfo))) continue;

                    bodyBone.Transform.localPosition = cache.LocalPosition;
                    bodyBone.Transform.localRotation = cache.LocalRotation;
                    bodyBone.Transform.localScale = cache.LocalScale;
                }
            }
            else
            {
                // Falls back to the live source pose. Bones are matched by type, and source bones
                // the target lacks are skipped.
                for (var i = 0; i < modelHelperSource.BodyBones.Count; i++)
                {
                    var bodyBone = modelHelperSource.BodyBones[i];
                    var targetOtherBone = modelHelperTarget.GetBoneTransform(bodyBone.BoneType);
                    if (targetOtherBone != null)
                    {
                        targetOtherBone.localPosition = bodyBone.Transform.localPosition;
                        targetOtherBone.localRotation = bodyBone.Transform.localRotation;
                        targetOtherBone.localScale = bodyBone.Transform.localScale;
                    }
                }
            }
        }

        public static bool IsEnoughForceForRagdoll(Collision collision, Vector3 sourceForward, ForceCheckParametrs parametrs)
        {
            float relativeSpeed;
            return IsEnoughForceForRagdoll(collision, sourceForward, parametrs, out relativeSpeed);
        }

        /// <summary>
        /// Reads only the first contact, so the collision needs at least one. The score starts as
        /// the relative velocity along that contact's normal.
        /// </summary>
        public static bool IsEnoughForceForRagdoll(Collision collision, Vector3 sourceForward, ForceCheckParametrs parametrs, out float relativeSpeed)
        {
            relativeSpeed = Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal);

            // Doubled when sourceForward and the relative velocity direction have a dot product
            // above 0.2. For example, a relative velocity of (0,0,−6) with normal (0,0,−1) gives
            // 6. A forward of (0,0,−1) gives a dot of 1, so the score becomes 12 and passes the
            // threshold of 10. Without the doubling, 6 would fail.
            if (Vector3.Dot(sourceForward, collision.relativeVelocity.normalized) > DotResultForCollisionFromBack)
            {
                relativeSpeed *= CollisionFromBackMultipler;
            }

            var rigidBody = collision.collider.attachedRigidbody;
            if (rigidBody != null)
            {
                // Bodies of mass 1000 or more that move faster than the caller's limit scale the
                // score by the caller's multiplier.
                if (rigidBody.mass >= MinMassForMultipler)
                {
                    if (rigidBody.velocity.magnitude > parametrs.MinVelocityMagForBigMassMultipler)
                    {
                        relativeSpeed *= parametrs.BigMassForceMultipler;
                    }
                }
            }

            return relativeSpeed > MinCollisionForceForRagdoll;
        }
    }
}
