/*
 * Serializable IK setup for a weapon: parent bone, rotation limiter, IK points prefab, reload and
 * scatter weight curves and a recoil shift.
 */
using System;
using System.Linq;
using Brarorix.Top.Mission.PlayerShoot;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [Serializable]
    public class WeaponIKSettings
    {
        public HumanBodyBones IKParent;
        public RotateLimiter RotationLimiter;
        public WeaponIKPoints IKPointsPrefab;
        public AnimationCurve ReloadLeftHandIKWeightCurve;
        public AnimationCurve ScatterIKWeightCurve;
        public float IKRecoilShift = 0.1f;

        /// <summary>
        /// Minus one means not yet computed.
        /// </summary>
        private float scatterIKWeightCurveLength = -1;

        /// <summary>
        /// Returns 0 for a missing or keyless curve, otherwise the last key's time; a positive
        /// result is cached, so a curve ending at time 0 is looked up again on each call.
        /// </summary>
        public float GetScatterIKWeightCurveLength()
        {
            if (ScatterIKWeightCurve == null || ScatterIKWeightCurve.keys.Length == 0)
            {
                return 0;
            }

            if (scatterIKWeightCurveLength > 0)
            {
                return scatterIKWeightCurveLength;
            }

            scatterIKWeightCurveLength = ScatterIKWeightCurve.keys.Last().time;
            return scatterIKWeightCurveLength;
        }

        public WeaponIKSettings()
        {
        }

        /// <summary>
        /// Clones the rotation limiter so the copy's limiter can change without touching the
        /// original, but shares the prefab and curve objects; the cached curve length is not copied
        /// and starts again at minus one. Needs original and its RotationLimiter to be non-null.
        /// </summary>
        public WeaponIKSettings(WeaponIKSettings original)
        {
            IKParent = original.IKParent;
            IKPointsPrefab = original.IKPointsPrefab;
            RotationLimiter = original.RotationLimiter.Clone();
            IKRecoilShift = original.IKRecoilShift;
            ReloadLeftHandIKWeightCurve = original.ReloadLeftHandIKWeightCurve;
            ScatterIKWeightCurve = original.ScatterIKWeightCurve;
        }
    }
}
