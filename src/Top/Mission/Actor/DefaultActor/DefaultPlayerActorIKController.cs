/*
 * Drives a player avatar's hand, elbow and look-at IK and the weapon animator layer from weapon,
 * shot, reload and item-use events. The event methods only record times and reshape four-key
 * AnimationCurves. ProcessUpdate then evaluates those curves against Time.time to set the weapon
 * layer weight and place a pooled IK-points object. ProcessPlayerAnimatorIK pushes the resulting
 * targets and weights into the Animator. Init must run first, and UpdateIK does nothing until
 * SetRangeWeaponConfig has supplied a weapon.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.DefaultActor
{
    public class DefaultPlayerActorIKController
    {
        /// <summary>
        /// Body share of the look-at, passed as the bodyWeight of SetLookAtWeight and scaled by
        /// ikWeight.
        /// </summary>
        private const float BodyIKWeight = 0.4f;
        private const float LookAtPointDistance = 100f;

        /// <summary>
        /// Default ramp-up and ramp-down durations, in seconds, of the trapezoid curves built by
        /// CreateCurve.
        /// </summary>
        private const float CurveUpTime = 0.15f;
        private const float CurveDownTime = 0.2f;

        private const string WeaponReloadAnimationName = "WeaponReload";
        private const string ItemUseAnimationName = "ItemUse";
        /// <summary>
        /// Fraction of the reload time used for each of the reload curve's up and down ramps.
        /// </summary>
        private const float CurveReloadUpDownTime = 0.1f;

        private readonly IPoolManager poolManager;
        private readonly IPlayerManager playerManager;
        private readonly int weaponReloadSpeedHash;

        /// <summary>
        /// Reused buffer for the weapon's clip override pairs, cleared before each fill.
        /// </summary>
        private readonly List<KeyValuePair<AnimationClip, AnimationClip>> clipOverrides =
            new List<KeyValuePair<AnimationClip, AnimationClip>>();

        private IPlayerPresenter currentPresenter;
        private Animator animator;
        private AnimatorOverrideController animatorController;
        private float ikWeight;
        private float reloadIKWeight;
        private float doActionWeight;
        private Transform ikPointsTransform;
        private Vector3 rightHandPosition;
        private Vector3 leftHandPosition;
        private Vector3 rightElbowPosition;
        private Vector3 lookPosition;
        private Quaternion rightHandRotation;
        private Quaternion leftHandRotation;
        private WeaponIKSettings weaponIKSettings;
        private Transform weaponIKPointsParent;
        private AnimationCurve weaponLayerWeightSmoothCurve;
        private AnimationCurve reloadWeightSmoothCurve;
        private AnimationCurve itemUseWeightSmoothCurve;
        private float lastShootTime;
        /// <summary>
        /// Starts at float.MaxValue so Time.time - lastRechargeTime is hugely negative. The clamped
        /// reload curve then returns its first key, 0, so reloadIKWeight stays 1 until the first
        /// reload.
        /// </summary>
        private float lastRechargeTime = float.MaxValue;
        private Vector3 lookAtDirection;
        private Vector3 lastHitPostion;
        private Vector3 lookAtDirectionOffset;
        private WeaponIKPoints ikPoints;
        private bool needRotateRootModel;
        /// <summary>
        /// Reference time from which the weapon-layer curve is evaluated; moved by
        /// UpdateLastWeaponLayerWeightTime on each shot or reload.
        /// </summary>
        private float lastUpdateweaponLayerWeightTime;
        private float weaponLayerWeight;
        /// <summary>
        /// Hold durations in seconds for the weapon-layer curve; they stay 1.0 until
        /// SetRangeWeaponConfig derives them from the weapon.
        /// </summary>
        private float weaponLayerWeightReloadTime = 1.0f;
        private float weaponLayerWeightSmoothTime = 1.0f;
        private float weaponLayerWeightShootTime = 1.0f;
        private int weaponLayerWeightIndex;
        private float itemUseWeightSmoothTime;
        private float itemUseWeightSmoothStartTime;

        public DefaultPlayerActorIKController(InjectroContext context)
        {
            poolManager = context.GetBean<IPoolManager>();
            playerManager = context.GetBean<IPlayerManager>();

            weaponReloadSpeedHash = Animator.StringToHash("WeaponReloadSpeed");
        }

        public void Init()
        {
            currentPresenter = playerManager.GetCurrentPlayerPresenter();
            animator = currentPresenter.GetAnimator();
            // Throws InvalidCastException if the runtime controller is not an
            // AnimatorOverrideController; the ItemUse and reload clips are swapped through this
            // cast.
            animatorController = (AnimatorOverrideController) animator.runtimeAnimatorController;

            weaponLayerWeightSmoothCurve = CreateCurve();
            itemUseWeightSmoothCurve = CreateCurve();
            reloadWeightSmoothCurve = CreateCurve();

            // Sizes the item-use curve to the ItemUse clip now assigned. For example, a 1.2 s clip
            // gives keys at 0, 0.15, 1.35 and 1.55, so itemUseWeightSmoothTime becomes 1.55.
            UpdateCurve(animatorController[ItemUseAnimationName].length, ref itemUseWeightSmoothCurve,
                out itemUseWeightSmoothTime);
        }

        public void DeInit()
        {
            animatorController = null;
        }

        public void SetIKWeight(float value)
        {
            ikWeight = value;
        }

        public void SetPlayerLookAtDirection(Vector3 direction)
        {
            lookAtDirection = direction;
        }

        public void SetHitPostion(Vector3 hitPosition)
        {
            lastHitPostion = hitPosition;
            if (ikPoints != null && ikPoints.WeaponPivot != null)
            {
                // Difference between the unit direction from the weapon pivot to the hit and the
                // unit look direction. After a shot, UpdateIK blends the look direction toward
                // lookAtDirection plus this offset. Skipped until a weapon has produced ikPoints.
                lookAtDirectionOffset = (lastHitPostion - ikPoints.WeaponPivot.position).normalized - lookAtDirection.normalized;
            }
        }

        public void PlayerRecharge()
        {
            // weaponLayerWeightSmoothCurve is shared with PlayerShoot, so whichever of the two
            // events came last sets its hold time.
            UpdateLastWeaponLayerWeightTime();
            lastRechargeTime = Time.time;
            UpdateCurve(weaponLayerWeightReloadTime, ref weaponLayerWeightSmoothCurve, out weaponLayerWeightSmoothTime);
        }

        public void PlayerShoot()
        {
            UpdateLastWeaponLayerWeightTime();
            lastShootTime = Time.time;
            UpdateCurve(weaponLayerWeightShootTime, ref weaponLayerWeightSmoothCurve, out weaponLayerWeightSmoothTime);
        }

        public void PlayItemUsingAnimation(AnimationClip usingAnimation)
        {
            // With a null clip, the ItemUse clip and curve are left as they are and only the start
            // time is reset, replaying the previous timing.
            if (usingAnimation != null)
            {
                animatorController[ItemUseAnimationName] = usingAnimation;
                UpdateCurve(usingAnimation.length, ref itemUseWeightSmoothCurve,
                    out itemUseWeightSmoothTime);
            }

            itemUseWeightSmoothStartTime = Time.time;
        }

        public void ProcessUpdate()
        {
            // Runs before doActionWeight is recomputed below, so the layer weight uses the
            // item-use weight from the previous ProcessUpdate.
            WeaponLayerWeightUpdate();
            UpdateIK();

            // Only while the item-use curve runs; afterwards doActionWeight is reset to 0.
            if (Time.time <= itemUseWeightSmoothStartTime + itemUseWeightSmoothTime)
            {
                doActionWeight =
                    itemUseWeightSmoothCurve.Evaluate(Time.time - itemUseWeightSmoothStartTime);
            }
            else
            {
                doActionWeight = 0.0f;
            }
        }

        public void ProcessPlayerAnimatorIK(int layerIndex)
        {
            // Clamping keeps every weight below within 0..1 whatever SetIKWeight received, since
            // each one is scaled by ikWeight and the curve values stay in 0..1.
            ikWeight = Mathf.Clamp01(ikWeight);
            // Left-hand IK is also faded out by doActionWeight so the item-use animation can move
            // that hand; the right hand and elbow are faded only by reloadIKWeight.
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, reloadIKWeight * ikWeight * (1.0f - doActionWeight));
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, reloadIKWeight * ikWeight * (1.0f - doActionWeight));

            animator.SetIKHintPositionWeight(AvatarIKHint.RightElbow, reloadIKWeight * ikWeight);
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, reloadIKWeight * ikWeight);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, reloadIKWeight * ikWeight);
            animator.SetLookAtWeight(ikWeight, BodyIKWeight * ikWeight);

            // Targets come from the last UpdateIK; the weights above decide how strongly each
            // applies.
            animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandPosition);
            animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandPosition);
            animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandRotation);
            animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandRotation);
            animator.SetIKHintPosition(AvatarIKHint.RightElbow, rightElbowPosition);
            animator.SetLookAtPosition(lookPosition);
        }

        public void SetRangeWeaponConfig(IRangeWeapon weapon)
        {
            clipOverrides.Clear();
            weapon.AnimatorOverrideControllerForPlayer.GetOverrides(clipOverrides);
            // Returns -1 if the animator has no layer of this name.
            weaponLayerWeightIndex = animator.GetLayerIndex("Weapon Layer");

            animatorController = (AnimatorOverrideController) animator.runtimeAnimatorController;
            animatorController.ApplyOverrides(clipOverrides);
            var reloadAnimationClip = animatorController[WeaponReloadAnimationName];

            // Durations are reciprocals of per-second rates: for example, ReloadSpeed 0.5 gives 2
            // s and FireRate 10 gives 0.1 s.
            weaponLayerWeightReloadTime = 1.0f / weapon.ReloadSpeed;
            weaponLayerWeightShootTime = 1.0f / weapon.FireRate;
            var allAnimTime = weaponLayerWeightReloadTime * CurveReloadUpDownTime;
            // Each ramp is 10% of the reload time and the hold is the rest. For 2 s, ramps of 0.2
            // s and a hold of 1.6 s put keys 2 and 3 at 1.8 and 2.0, so the curve ends exactly
            // when the reload does.
            UpdateCurve(weaponLayerWeightReloadTime - allAnimTime * 2.0f, ref reloadWeightSmoothCurve, allAnimTime);

            // Speed multiplier that stretches the reload clip over the reload time; for example, a
            // 3 s clip over 2 s plays at 1.5.
            animator.SetFloat(weaponReloadSpeedHash, reloadAnimationClip.length / weaponLayerWeightReloadTime);
            weaponIKSettings = weapon.WeaponIKSettings;

            // Returns the previous weapon's IK points to the pool before taking an instance of the
            // new prefab.
            if (ikPointsTransform != null)
            {
                poolManager.ReturnToPool(ikPointsTransform);
            }

            ikPointsTransform = poolManager.GetFromPool(weaponIKSettings.IKPointsPrefab).transform;
            weaponIKPointsParent = animator.GetBoneTransform(weaponIKSettings.IKParent);
            if (weaponIKPointsParent == null)
            {
                throw new Exception($"{weaponIKSettings.IKParent} not found");
            }

            ikPointsTransform.localPosition = weaponIKPointsParent.transform.position;
            ikPointsTransform.rotation = Quaternion.identity;
            ikPoints = ikPointsTransform.GetComponent<WeaponIKPoints>();
            if (ikPoints == null)
            {
                throw new Exception($"IKPoints object doesn't have WeaponIKPoints");
            }
        }

        private void UpdateIK()
        {
            // No weapon configured yet, so there are no IK points to place.
            if (weaponIKSettings == null) return;

            ikPointsTransform.position = weaponIKPointsParent.transform.position;
            // 1 outside a reload and 0 during its hold, so hand IK is released while reloading and
            // blended back over the ramps.
            reloadIKWeight = 1.0f - reloadWeightSmoothCurve.Evaluate(Time.time - lastRechargeTime);
            Quaternion lookRotation;
            // For the length of the weapon's scatter curve after a shot, the aim is blended toward
            // the hit direction and the pivot is pulled back along its forward axis by up to
            // IKRecoilShift. Both use the same curve value.
            if (Time.time - lastShootTime < weaponIKSettings.GetScatterIKWeightCurveLength())
            {
                lookRotation =
                    Quaternion.LookRotation(Vector3.Lerp(
                        lookAtDirection.normalized,
                        lookAtDirection + lookAtDirectionOffset,
                        weaponIKSettings.ScatterIKWeightCurve.Evaluate(Time.time - lastShootTime)));
                ikPoints.WeaponPivot.position = Vector3.Lerp(weaponIKPointsParent.transform.position,
                    weaponIKPointsParent.transform.position - ikPoints.WeaponPivot.forward * weaponIKSettings.IKRecoilShift,
                    weaponIKSettings.ScatterIKWeightCurve.Evaluate(Time.time - lastShootTime));
            }
            else
            {
                lookRotation = Quaternion.LookRotation(lookAtDirection);
            }

            // Limits the aim relative to the presenter's facing; the limiter also writes
            // needRotateRootModel.
            weaponIKSettings.RotationLimiter.ClampRotation(currentPresenter.GetTransform().rotation, ref lookRotation, out needRotateRootModel);

            ikPoints.WeaponPivot.rotation = lookRotation;

            // Look-at target set LookAtPointDistance along the look direction from the weapon
            // pivot, i.e. 100 units when the direction is unit length.
            lookPosition = lookAtDirection * LookAtPointDistance + ikPoints.WeaponPivot.position;
            rightHandPosition = ikPoints.RightHandPoint.position;
            leftHandPosition = ikPoints.LeftHandPoint.position;
            rightElbowPosition = ikPoints.RightElbowPoint.position;
            rightHandRotation = ikPoints.RightHandPoint.rotation;
            leftHandRotation = ikPoints.LeftHandPoint.rotation;
        }

        /// <summary>
        /// Trapezoid rising from 0 to 1 over CurveUpTime, held for 1 s, then falling to 0 over
        /// CurveDownTime. With Clamp wrap it returns 0 before the start and after the end.
        /// </summary>
        private AnimationCurve CreateCurve()
        {
            return new AnimationCurve(
                new Keyframe()
                {
                    time = 0,
                    value = 0.0f,
                },
                new Keyframe()
                {
                    time = CurveUpTime,
                    value = 1.0f
                },
                new Keyframe()
                {
                    time = 1.0f + CurveUpTime,
                    value = 1.0f
                },
                new Keyframe()
                {
                    time = 1.0f + CurveUpTime + CurveDownTime,
                    value = 0.0f
                }
            )
            {
                postWrapMode = WrapMode.Clamp,
                preWrapMode = WrapMode.Clamp,
            };
        }

        private void UpdateCurve(float stayTime, ref AnimationCurve curve, float upDownTime)
        {
            UpdateCurve(stayTime, ref curve, out _, upDownTime, upDownTime);
        }

        private void UpdateCurve(float stayTime, ref AnimationCurve curve, out float curveTime)
        {
            UpdateCurve(stayTime, ref curve, out curveTime, CurveUpTime, CurveDownTime);
        }

        private void UpdateCurve(float stayTime, ref AnimationCurve curve, out float curveTime, float curveUpTime,
            float curveDownTime)
        {
            // MoveKey re-sorts keys by time, so moving one key past the other would swap their
            // indices. To keep key 2 before key 3, key 2 moves first when the curve shrinks and
            // key 3 moves first otherwise. Only keys 2 and 3 move; key 1 keeps its time.
            var key = curve.keys[3];

            if (curveUpTime + stayTime + curveDownTime < key.time)
            {
                key = curve.keys[2];
                key.time = curveUpTime + stayTime;
                curve.MoveKey(2, key);
                key = curve.keys[3];
                key.time = curveUpTime + stayTime + curveDownTime;
                curve.MoveKey(3, key);
            }
            else
            {
                key = curve.keys[3];
                key.time = curveUpTime + stayTime + curveDownTime;
                curve.MoveKey(3, key);
                key = curve.keys[2];
                key.time = curveUpTime + stayTime;
                curve.MoveKey(2, key);
            }

            // Total length, after which the clamped curve returns 0.
            curveTime = curve.keys[3].time;
        }

        private void UpdateLastWeaponLayerWeightTime()
        {
            // If at least CurveUpTime has passed since the last reference, it is back-dated by
            // CurveUpTime so the curve is read at its full-weight key at once. A call within
            // CurveUpTime restarts the curve at time 0.
            var lastTime = Time.time - lastUpdateweaponLayerWeightTime;
            lastUpdateweaponLayerWeightTime =
                lastTime >= CurveUpTime ? Time.time - CurveUpTime : Time.time;
        }

        private void WeaponLayerWeightUpdate()
        {
            weaponLayerWeight = weaponLayerWeightSmoothCurve.Evaluate(Time.time - lastUpdateweaponLayerWeightTime);
            // doActionWeight is added so item use also raises this layer.
            animator.SetLayerWeight(weaponLayerWeightIndex, weaponLayerWeight + doActionWeight);
        }
    }
}
