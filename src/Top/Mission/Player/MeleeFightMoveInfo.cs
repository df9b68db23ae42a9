/*
 * Editor-created asset that holds the tuning of one melee move: its shift distance, angle and time
 * range, its hit and idle clips, and the bone and offset used for the attack. The hit and end
 * times are fractions of the hit clip's length, so a 1.2 second clip with the defaults 0.5 and 0.9
 * gives a hit at 0.6 seconds and an end at 1.08 seconds.
 */
using System;
using Brarorix.Top.Mission.Common.Utils;
using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    [Serializable]
    [CreateAssetMenu(fileName = "NewFightMoveInfo", menuName = "Configs/FightMoveInfo", order = 0)]
    public class MeleeFightMoveInfo : ScriptableObject
    {
        /// <summary>
        /// Both fractions are limited to 0..1 by the inspector slider only; the code does not clamp
        /// them.
        /// </summary>
        [Range(0, 1)] [SerializeField] private float hitTimePercent = 0.5f;
        [Range(0, 1)] [SerializeField] private float animationTimePercent = 0.9f;
        /// <summary>
        /// Minimum and maximum shift duration, returned unchanged by the two getters below.
        /// </summary>
        [SerializeField] private MinMaxPair moveTimeInterval;
        [SerializeField] private float moveShift;
        [SerializeField] private float moveAngle;
        [SerializeField] private AnimationClip hitAnimation;
        [SerializeField] private AnimationClip idleAnimation;
        [SerializeField] private HumanBodyBones attackBone;
        [SerializeField] private Vector3 attackBoneOffset;

        public float GetMinShiftTime()
        {
            return moveTimeInterval.Min;
        }
        
        public float GetMaxShiftTime()
        {
            return moveTimeInterval.Max;
        }

        public float GetShift()
        {
            return moveShift;
        }

        public float GetAngle()
        {
            return moveAngle;
        }

        public float GetAnimationEndTime()
        {
            if (hitAnimation == null)
            {
                // The error includes the asset name, so the move without a clip can be found.
                Debug.LogError("HitAnimation not set!!! :"+name);
            }

            return hitAnimation.length * animationTimePercent;
        }

        public float GetHitTime()
        {
            if (hitAnimation == null)
            {
                Debug.LogError("HitAnimation not set!!! :"+name);
            }

            return hitAnimation.length * hitTimePercent;
        }

        public float GetHitTimePercent()
        {
            return hitTimePercent;
        }

        public AnimationClip HitAnimation()
        {
            return hitAnimation;
        }

        public AnimationClip IdleAnimation()
        {
            return idleAnimation;
        }

        public HumanBodyBones GetAttackBone()
        {
            return attackBone;
        }

        public Vector3 GetAttackBoneOffset()
        {
            return attackBoneOffset;
        }
    }
}
