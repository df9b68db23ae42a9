/*
 * Drives a humanoid ragdoll through knockdown and getting back up. It moves through three states:
 * Ragdoll, BlendToAnim and Anim. ProcessUpdate waits until the body has settled and there is room
 * above the hips, then starts a stand-up animation. ProcessLateUpdate moves and turns the root
 * under the stored ragdoll pose, then blends bone rotations, and the hips position, from that pose
 * to the animated one. Once the animation has played for its length, the animator is turned off
 * and the subclass's EndStandUp runs. Subclasses also provide an extra stand-up condition and a
 * hook for failed attempts, and may raise the root with GetUpOffset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.Common
{
    public abstract class BaseRagdollController
    {
        private const string StandUpStateName = "StandUp";
        private const string StandUpFromChestStateName = "StandUpFromChest";
        private const string ResetStateName = "Reset";

        private const float StandUpTransitionTime = 0.1f;
        private const float BlendTime = 0.5f;
        private const float MinVelocityForStandUp = 0.1f;
        private const int MinTimeInRagdollState = 1;
        private const float StandUpFromBackAnimationLength = 1.25f;
        private const float StandUpFromChestAnimationLength = 1.25f;

        private const int BoxCastLength = 2;
        private const float RayCastLength = 5.0f;
        private static readonly Vector3 BoxCastSize = new Vector3(0.2f, 0.1f, 0.1f);

        /// <summary>
        /// Rigidbodies on these bones are sampled to decide whether the body has come to rest.
        /// </summary>
        private static readonly HumanBodyBones[] BonesForCheckVelocity = new[]
        {
            HumanBodyBones.Chest,
            HumanBodyBones.Hips,
            HumanBodyBones.LeftUpperLeg,
            HumanBodyBones.RightUpperLeg
        };

        /// <summary>
        /// Animator parameter hashes are shared by all instances. The value -1 marks them as not
        /// yet computed.
        /// </summary>
        private static int standUpHash = -1;
        private static int standUpFromChestHash = -1;
        private static int resetHash = -1;

        protected readonly Transform rootTransform;

        /// <summary>
        /// Fixed buffer for the box cast that checks for room to stand, so no array is allocated
        /// per check. At most 15 hits are read.
        /// </summary>
        private readonly RaycastHit[] castResults = new RaycastHit[15];
        private readonly List<BodyPart> bodyParts = new List<BodyPart>();
        private readonly List<Rigidbody> rBodiesForCheckVelocity = new List<Rigidbody>();
        private readonly Animator controlledAnimator;
        private readonly ModelHelper helper;

        private float knockdownTime;
        private float standUpStartTime;
        private float enterInAnimStateTime;
        private bool standUpFromChest;

        protected RagdollState currentState;

        private LayerMask layerMask = -1;
        private Vector3 rdFeetPosition;
        private Vector3 rdHeadPosition;
        private Vector3 rdHipsPosition;

        /// <summary>
        /// Starts in Ragdoll with the animator turned off and the knockdown timer set to now, so
        /// the first stand-up can come no sooner than one second later. The model helper must list
        /// every bone used later (toes, feet, head and hips), or GetBoneTransform will throw.
        /// </summary>
        protected BaseRagdollController(Animator animator, Transform transform, ModelHelper modelHelper, LayerMask groundedLayerMask)
        {
            InitHashes();

            controlledAnimator = animator;
            controlledAnimator.enabled = false;

            rootTransform = transform;
            helper = modelHelper;

            rBodiesForCheckVelocity.Clear();
            InitBones();

            knockdownTime = Time.time;
            currentState = RagdollState.Ragdoll; // so it's the default mode.

            layerMask = groundedLayerMask;
        }

        /// <summary>
        /// Passing true only acts from Ragdoll. Passing false only acts from Anim or BlendToAnim,
        /// and it drops back to Ragdoll with a fresh knockdown time. Any other call does nothing.
        /// </summary>
        public void SetStandUpState(bool standUp)
        {
            if (standUp)
            {
                if (currentState == RagdollState.Ragdoll)
                {
                    standUpStartTime = Time.time;
                    controlledAnimator.enabled = true;
                    currentState = RagdollState.BlendToAnim;

                    // Stores the ragdoll pose of every bone. The blend starts from this pose.
                    for (var i = 0; i < bodyParts.Count; i++)
                    {
                        var part = bodyParts[i];
                        part.StoredPoistion = part.Bone.Transform.position;
                        part.StoredRotation = part.Bone.Transform.rotation;
                    }

                    rdFeetPosition = 0.5f * (GetBoneTransform(HumanBodyBones.LeftToes).position + GetBoneTransform(HumanBodyBones.RightToes).position);
                    rdHeadPosition = GetBoneTransform(HumanBodyBones.Head).position;
                    var rdHipsTransform = GetBoneTransform(HumanBodyBones.Hips);
                    rdHipsPosition = rdHipsTransform.position;

                    // A hips forward vector with y at or below zero means the body lies face down,
                    // so the chest variant of the stand-up animation is chosen.
                    standUpFromChest = rdHipsTransform.forward.y <= 0;
                    controlledAnimator.SetBool(standUpFromChestHash, standUpFromChest);
                    controlledAnimator.SetTrigger(standUpHash);
                }
            }
            else if (currentState == RagdollState.Anim || currentState == RagdollState.BlendToAnim)
            {
                controlledAnimator.SetTrigger(resetHash);
                controlledAnimator.enabled = false;
                knockdownTime = Time.time;
                currentState = RagdollState.Ragdoll;
            }
        }

        /// <summary>
        /// A failed room check restarts the knockdown timer, so the next try waits at least another
        /// second.
        /// </summary>
        public void ProcessUpdate()
        {
            if (CheckStandUpAbility() && AdditionalStandUpCondition())
            {
                if (IsHaveSpaceForStandUp())
                {
                    SetStandUpState(true);
                }
                else
                {
                    OnFailWakeupAttempt();
                    knockdownTime = Time.time;
                }
            }

            StandUpAnimProcess();
        }

        public virtual void ProcessLateUpdate()
        {
            BlendToAnimProcess();
        }

        protected virtual float GetUpOffset()
        {
            return 0f;
        }

        /// <summary>
        /// Linear search over the body parts. It throws when the bone is not mapped.
        /// </summary>
        protected Transform GetBoneTransform(HumanBodyBones boneType)
        {
            for (var i = 0; i < bodyParts.Count; i++)
            {
                var part = bodyParts[i];
                if (part.Bone.BoneType == boneType) return part.Bone.Transform;
            }
            throw new Exception($"Can't found bone transform with type {boneType}.");
        }

        protected abstract void OnFailWakeupAttempt();

        protected abstract bool AdditionalStandUpCondition();

        protected abstract void EndStandUp();

        private static void InitHashes()
        {
            if (standUpHash != -1) return;

            standUpHash = Animator.StringToHash(StandUpStateName);
            standUpFromChestHash = Animator.StringToHash(StandUpFromChestStateName);
            resetHash = Animator.StringToHash(ResetStateName);
        }

        /// <summary>
        /// Builds one BodyPart per helper bone and collects the rigidbodies of the velocity-check
        /// bones. Collection stops once all four are found. A velocity-check bone with no Rigidbody
        /// throws.
        /// </summary>
        private void InitBones()
        {
            for (var i = 0; i < helper.BodyBones.Count; i++)
            {
                var bodyBone = helper.BodyBones[i];
                bodyParts.Add(new BodyPart
                {
                    Bone = bodyBone
                });

                if (rBodiesForCheckVelocity.Count != BonesForCheckVelocity.Length)
                {
                    for (var j = 0; j < BonesForCheckVelocity.Length; j++)
                    {
                        var bodyType = BonesForCheckVelocity[j];
                        if (bodyType != bodyBone.BoneType) continue;

                        var body = bodyBone.Transform.GetComponent<Rigidbody>();
                        if (body != null)
                        {
                            rBodiesForCheckVelocity.Add(body);
                            break;
                        }
                        throw new Exception($"Not found rigidbody on ragdoll bone '{bodyType}'.");
                    }
                }
            }
        }

        /// <summary>
        /// For the first 0.1 s, each call moves the root so that the animated toe midpoint sits
        /// where the ragdoll's toes were. It snaps that point to ground found by a ray cast down
        /// from one unit above (five units long, on the grounded layers). It also turns the root
        /// about the vertical axis, so the flat head-to-feet direction of the animated pose matches
        /// the one stored from the ragdoll.
        /// </summary>
        private void BlendToAnimProcess()
        {
            if (currentState != RagdollState.BlendToAnim) return;

            if (Time.time <= standUpStartTime + StandUpTransitionTime)
            {
                var feetFromSkeleton = rdFeetPosition - 0.5f *
                                       (
                                           GetBoneTransform(HumanBodyBones.LeftToes).position +
                                           GetBoneTransform(HumanBodyBones.RightToes).position
                                       );

                var target = rootTransform.position + feetFromSkeleton;
                var raycastHit = new RaycastHit();
                if (Physics.Raycast(target + Vector3.up, Vector3.down, out raycastHit, RayCastLength, layerMask))
                {
                    target = raycastHit.point;
                }
                rootTransform.position = target + Vector3.up * GetUpOffset();

                var headPosition = GetBoneTransform(HumanBodyBones.Head).position;
                Vector3 headFeetDelta = rdHeadPosition - rdFeetPosition;
                headFeetDelta.y = 0;
                var footCenter = 0.5f * (GetBoneTransform(HumanBodyBones.LeftFoot).position + GetBoneTransform(HumanBodyBones.RightFoot).position);
                var headFootDelta = headPosition - footCenter;
                headFootDelta.y = 0;

                rootTransform.rotation *= Quaternion.FromToRotation(headFootDelta.normalized, headFeetDelta.normalized);
            }

            // The blend weight is 1 until the transition time ends, then falls to 0 over
            // BlendTime. From a start of t0, at t0 + 0.35 it is 1 − 0.25 / 0.5 = 0.5, and from t0
            // + 0.6 onward it is 0. A weight of 1 keeps the stored ragdoll pose, and a weight of 0
            // leaves the animator's pose.
            var blendAmount = 1.0f - (Time.time - standUpStartTime - StandUpTransitionTime) / BlendTime;
            blendAmount = Mathf.Clamp01(blendAmount);

            for (var i = 0; i < bodyParts.Count; i++)
            {
                var part = bodyParts[i];
                // Only the hips position is blended. Other bones blend rotation alone.
                if (part.Bone.BoneType == HumanBodyBones.Hips)
                {
                    part.Bone.Transform.position = Vector3.Lerp(part.Bone.Transform.position, part.StoredPoistion, blendAmount);
                }

                part.Bone.Transform.rotation = Quaternion.Slerp(part.Bone.Transform.rotation, part.StoredRotation, blendAmount);
            }

            if (blendAmount == 0) // 0 mean that blend take full time.
            {
                // Keeps only the yaw, so the root stands upright for the rest of the animation.
                rootTransform.eulerAngles = new Vector3(0, rootTransform.eulerAngles.y, 0);

                controlledAnimator.ResetTrigger(standUpHash);
                enterInAnimStateTime = Time.time;
                currentState = RagdollState.Anim;
            }
        }

        /// <summary>
        /// True once at least one second has passed since the knockdown and every sampled rigidbody
        /// moves no faster than 0.1. If no rigidbodies were collected, only the time check applies.
        /// </summary>
        private bool CheckStandUpAbility()
        {
            if (Time.time - knockdownTime < MinTimeInRagdollState)
            {
                return false;
            }

            for (var i = 0; i < rBodiesForCheckVelocity.Count; i++)
            {
                if (rBodiesForCheckVelocity[i].velocity.magnitude > MinVelocityForStandUp)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Casts a box 0.2 above the hips, turned with the hips, two units straight up. Any hit
        /// that is neither a trigger nor part of this character blocks standing.
        /// </summary>
        private bool IsHaveSpaceForStandUp()
        {
            var freePlace = true;
            var hipsTransform = GetBoneTransform(HumanBodyBones.Hips);
            var hitNumber = Physics.BoxCastNonAlloc(hipsTransform.position + Vector3.up * 0.2f, BoxCastSize, Vector3.up, castResults,
                                                    hipsTransform.rotation, BoxCastLength);
            if (hitNumber > castResults.Length)
            {
                Debug.Log("Contacts count greater than results array length!");
                hitNumber = castResults.Length;
            }
            for (var i = 0; i < hitNumber; i++)
            {
                var hit = castResults[i];
                if (hit.collider.isTrigger ||
                    hit.collider.transform.IsChildOf(rootTransform))
                {
                    continue;
                }
                freePlace = false;
            }
            return freePlace;
        }

        /// <summary>
        /// After 1.25 s in Anim, it turns the animator off and hands over to the subclass. The
        /// state is not changed here.
        /// </summary>
        private void StandUpAnimProcess()
        {
            if (currentState != RagdollState.Anim) return;

            var animationLength = standUpFromChest ? StandUpFromChestAnimationLength : StandUpFromBackAnimationLength;
            if (Time.time - enterInAnimStateTime > animationLength)
            {
                controlledAnimator.enabled = false;
                EndStandUp();
            }
        }

        protected enum RagdollState
        {
            Ragdoll,
            BlendToAnim,
            Anim
        }

        /// <summary>
        /// Ties a bone to the world pose stored when the stand-up began.
        /// </summary>
        private class BodyPart
        {
            public BodyBone Bone;
            public Vector3 StoredPoistion;
            public Quaternion StoredRotation;
        }
    }
}
