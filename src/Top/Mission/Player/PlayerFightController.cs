/*
 * Drives the player's melee targeting and hit delivery on top of the shared humanoid fight logic.
 * SelectTarget gets the targets within chase distance from the melee target manager. It keeps a
 * held target if that target is still listed, and otherwise picks the nearest target inside a
 * forward cone. Hits go through the dialer to the hit receiver manager for the target's id. A
 * swing with no target can still strike the vehicle set by SetVehicleID.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Global.Sound;

namespace Brarorix.Top.Mission.Player{
	public class PlayerFightController : HumanoidFightController
	{
		/// <summary>
		/// Half-width in degrees of the forward cone; a target 30 degrees or more off the facing
		/// direction is picked only when no target lies inside the cone.
		/// </summary>
		private const float SelectTargetAngle = 30;
		private IMeleeTargetManager meleeTargetManager;
		private INPCManager NpcManager;
		private List<MeleeTargetnfo> selectedTargets = new List<MeleeTargetnfo>();
		/// <summary>
		/// -1 means no vehicle; any other value makes TryOtherHit send a full-damage hit to that
		/// id.
		/// </summary>
		private int lastVehicleID = -1;

		public PlayerFightController(IMeleeTargetManager meleeTargetManager,
			IUniversalDialer dialer,
			LayerMask groundLayerMask,
			ISoundManager soundManager) : base(dialer, groundLayerMask, soundManager)
		{
			this.dialer = dialer;
			this.meleeTargetManager = meleeTargetManager;
		}

		public void SetVehicleID(int vehicleID)
		{
			lastVehicleID = vehicleID;
		}

		protected override void HitTarget(bool aggroOnly = false)
		{
			// A real hit is delivered at most once while isTargetHitted stays set. An aggro-only
			// call sends zero damage and leaves the flag clear, so a later real hit still lands.
			if (currentTarget == null || isTargetHitted)
			{
				return;
			}

			isTargetHitted = !aggroOnly;

			float damage = aggroOnly ? 0 : this.curWeapon.Damage;

			Transform attackBoneTransform = modelHelper.GetBoneTransform(currentMoveInfo.GetAttackBone());

			// Turns the move's local offset into world space with the bone's rotation, then adds
			// the bone's position, giving the contact point passed to the receiver.
			Vector3 position = attackBoneTransform.rotation * currentMoveInfo.GetAttackBoneOffset() + attackBoneTransform.position;

			dialer.Dial<IMeleeHitReceiverManager>(currentTarget.id).HitMelee(currentTarget.id, id, damage, position, this.controlledTransform.forward, this.curWeapon.DmgType);

		}

		protected override Transform GetTargetTransform()
		{
			if (currentTarget != null)
			{
				return meleeTargetManager.GetTargetTransform(currentTarget.id);
			}
			return null;
		}

		protected override void TryOtherHit()
		{
			// Together with the flag set below, this plays the swing sound and sends the vehicle
			// hit only once until isTryOtherHit is cleared.
			if (isTryOtherHit)
			{
				return;
			}

			soundManager.Play("Attack/Melee", this.controlledTransform, 1);

			isTryOtherHit = true;

			if (lastVehicleID != -1)
			{
				Transform attackBoneTransform = modelHelper.GetBoneTransform(currentMoveInfo.GetAttackBone());

				float damage = this.curWeapon.Damage;

				Vector3 position = attackBoneTransform.rotation * currentMoveInfo.GetAttackBoneOffset() + attackBoneTransform.position;

				dialer.Dial<IMeleeHitReceiverManager>(lastVehicleID).HitMelee(lastVehicleID, id, damage, position, controlledTransform.forward, curWeapon.DmgType);
			}
		}

		protected override void SelectTarget()
		{
			if (meleeTargetManager == null)
			{
				currentTarget = null;
				return;
			}

			meleeTargetManager.GetTargetsInRange(controlledTransform.position, maxChaseDistance, ref targets);

			if (targets.Count == 0)
			{
				currentTarget = null;
				return;
			}

			// With a held target, the fresh entry that has the same id replaces the old one; if
			// that target has left range, selection falls back to the cone search.
			if (holdSelectedTarget && currentTarget != null)
			{
				var newSelected = targets.Find(x => x.id == currentTarget.id);
				if (newSelected != null)
				{
					currentTarget = newSelected;
				}
				else
				{
					SelectTargetInAngle();
				}

				return;
			}

			SelectTargetInAngle();
		}

		private void SelectTargetInAngle()
		{
			if (targets.Count <= 0)
			{
				currentTarget = null;
				return;
			}

			selectedTargets.Clear();

			Vector3 myForward = controlledTransform.forward;
			Vector3 myPos = controlledTransform.position;
			Vector3 tarPos;

			for (int i = 0; i < targets.Count; i++)
			{
				var t = targets[i];

				tarPos = meleeTargetManager.GetTargetTransform(t.id).position;

				// Vector3.Angle returns 0 to 180 degrees, so this keeps targets within the cone on
				// either side of forward.
				if (Vector3.Angle(myForward, (tarPos - myPos).normalized) < SelectTargetAngle)
				{
					selectedTargets.Add(t);
				}
			}

			// When nothing is inside the cone, every target in range is considered, so a target is
			// always chosen here.
			if (selectedTargets.Count <= 0)
			{
				selectedTargets.AddRange(targets);
			}

			currentTarget = selectedTargets[0];


			float dist = 0;
			tarPos = meleeTargetManager.GetTargetTransform(currentTarget.id).position;
			float curDist = Vector3.Distance(myPos, tarPos);
			// Picks the nearest candidate; the strict comparison keeps the earlier one on ties.
			// For example, targets at 20 degrees and 5 m and at 40 degrees and 2 m give the 5 m
			// one, since the closer target lies outside the cone.
			for (int i = 0; i < selectedTargets.Count; i++)
			{
				var t = selectedTargets[i];
				tarPos = meleeTargetManager.GetTargetTransform(t.id).position;
				dist = Vector3.Distance(myPos, tarPos);
				if (dist < curDist)
				{
					currentTarget = t;
					curDist = dist;
				}
			}
		}

	}
}
