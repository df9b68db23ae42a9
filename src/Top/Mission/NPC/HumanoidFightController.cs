/*
 * Drives melee attacks for a humanoid as a state machine that advances once per MoveProcess call,
 * using Time.deltaTime. Each cycle picks a target through a subclass hook and picks a move. The
 * NPC then closes to the move's shift distance, triggers the hit animation, and after the move's
 * hit time dials the target's melee receiver with weapon damage. Once the animation end time
 * passes, the next call starts a new cycle. SetMeleeFightMoveInfos, Init and SetWeapon must come
 * before MoveProcess. Animator parameter hashes are static and shared by every instance.
 */
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
	public class HumanoidFightController
	{
		protected const float maxChaseDistance = 5f;
		private const int StickToGroundPower = 5;
		private const float KickPositionOffset = 0.5f;
		private const float chaseTime = 1.5f;
		private const float chaseSpeed = 2f;
		private const float chaseAngleSpeed = 10;
		private const string fightAnimStateName = "Fight";
		private const string hitIDAnimStateName = "HitID";
		private const string hitAnimStateName = "Hit";
		private const string forwardAnimStateName = "Forward";
		private const string sideAnimStateName = "Side";
		private const string weaponLayerName = "Weapon Layer";

		private const string PunchOneAnimationName = "PunchStep";
		private const string PunchTwoAnimationName = "PunchStraight";
		private const string IdleAnimationName = "IdleFist";
		private const string AimStateName = "Aim";

		/// <summary>
		/// A value of -1 means InitHashes has not run yet. All the other hashes are set together
		/// with this one.
		/// </summary>
		private static int fightHash = -1;
		private static int hitIDHash;
		private static int hitHash;
		private static int aimHash;
		private static int forwardHash;
		private static int sideHash;
		/// <summary>
		/// Only X and Z rotation are frozen, so the body can slide and turn around Y while chasing.
		/// </summary>
		private const RigidbodyConstraints ZeroFrictionConstraints =
			RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

		/// <summary>
		/// A cycle passes through Chase, ChaseComplete, Idle and Kick in that order. ChaseComplete
		/// and Idle each last exactly one MoveProcess call.
		/// </summary>
		private enum PlayerState
		{
			Chase,
			ChaseComplete,
			Idle,
			Kick
		}

		protected List<MeleeTargetnfo> targets = new List<MeleeTargetnfo>();
		protected bool holdSelectedTarget = true;

		protected Transform controlledTransform;
		protected ISoundManager soundManager;
		protected IUniversalDialer dialer;
		protected IWeapon curWeapon;
        
		
		private Animator controlledAnimator;
        
		private Rigidbody controlledRigidbody;
		private MeleeFightMoveInfo[] movesFightInfos;
		private INPCManager NpcManager;

		protected MeleeFightMoveInfo currentMoveInfo;
        
		private int weaponLayerWeightIndex;
        
		/// <summary>
		/// Alternates between 0 and 1 to pick which punch override slot gets the next hit clip. It
		/// is also sent to the Animator as HitID.
		/// </summary>
		private int hitID;
		/// <summary>
		/// Kept between cycles so SelectMove can avoid picking the same move twice in a row.
		/// </summary>
		private int meleeFightMoveInfoID;
        
		private float forwardTimer;
		private float animTime;
		private float currentChaseTime;
		private float currentTime;
		/// <summary>
		/// True while a cycle is running. When it is false, the next MoveProcess starts a new
		/// cycle.
		/// </summary>
		private bool isProcessed;
		private bool canTouchTarget;
        
        
		private float speedRotate;
		private bool onGround = true;

		private LayerMask groundLayerMask;
        
		protected MeleeTargetnfo currentTarget;
		protected ModelHelper modelHelper;
		protected int id;
        
		private Transform targetTransform;
		/// <summary>
		/// Makes sure the damaging hit is dialed at most once per cycle.
		/// </summary>
		protected bool isTargetHitted;
		protected bool isTryOtherHit;

		private PlayerState currentPlayerState;

		public HumanoidFightController(
			IUniversalDialer dialer, 
			LayerMask groundLayerMask, 
			ISoundManager soundManager)
		{
			this.dialer = dialer;
			this.groundLayerMask = groundLayerMask;
			this.soundManager = soundManager;
			InitHashes();
		}
		public void SetMeleeFightMoveInfos(MeleeFightMoveInfo[] movesFightInfos)
		{
			this.movesFightInfos = movesFightInfos;
		}
		
		public void Init(Rigidbody rigidbody, Transform transform, Animator animator, int presenterID, ModelHelper modelHelper)
		{
			controlledTransform = transform;
			controlledAnimator = animator;
			controlledRigidbody = rigidbody;
			weaponLayerWeightIndex = controlledAnimator.GetLayerIndex(weaponLayerName);
			this.modelHelper = modelHelper;
			id = presenterID;
		}

		public void Reset()
		{
			isProcessed = false;
			currentTarget = null;
		}

		public void SetWeapon(IWeapon weapon)
		{
			curWeapon = weapon;
		}

		public bool IsChase()
		{
			return currentPlayerState == PlayerState.Chase;
		}

		public void MoveProcess()
		{
			if (!isProcessed)
			{
				SelectTarget();
				SelectMove();

				currentPlayerState = PlayerState.Chase;
				currentChaseTime = 0;
				isTargetHitted = false;
				canTouchTarget = false;
				isProcessed = true;
				isTryOtherHit = false;
				controlledRigidbody.constraints = ZeroFrictionConstraints;
				controlledAnimator.SetBool(aimHash, false);
			}

			else if (currentPlayerState == PlayerState.Chase)
			{
				// While ReadyToKick returns false, it also steps the NPC forward or backward
				// through the Forward parameter.
				if (ReadyToKick())
				{
					currentPlayerState = PlayerState.ChaseComplete;
					if (canTouchTarget)
					{
						// In this class the aggro-only call returns without dialing anything.
						// Overrides of HitTarget receive the flag.
						HitTarget(true);
					}
					SetupAnimator(true);
				}
			}

			else if (currentPlayerState == PlayerState.ChaseComplete)
			{
				currentPlayerState = PlayerState.Idle;
			}

			else if (currentPlayerState == PlayerState.Idle)
			{
				currentTime = 0;
				forwardTimer = 0;
				currentPlayerState = PlayerState.Kick;
				// currentTime counts from here. The cycle ends once it passes the move's end time.
				animTime = currentMoveInfo.GetAnimationEndTime();
			}

			else if (currentPlayerState == PlayerState.Kick)
			{
				currentTime += Time.deltaTime;

				controlledAnimator.applyRootMotion = true;
				
				// After the hit time the distance is checked again on every call. HitTarget's
				// isTargetHitted guard stops repeat damage.
				if (GetTargetTransform() != null && IsTimeToKick())
				{
					canTouchTarget = Vector3.Distance(GetTargetTransform().position, controlledTransform.position) <=
					                 currentMoveInfo.GetShift();
					if (canTouchTarget)
					{
						HitTarget();
					}
				}
				

				// Runs once per cycle after the hit time, whether or not the target was in reach,
				// and plays the swing sound.
				if (IsTimeToKick())
				{
					TryOtherHit();
				}

				// Clearing isProcessed makes the next call choose a new move and target.
				if (currentTime > animTime)
				{
					SetupAnimator(false);
					isProcessed = false;
				}
			}

			// Faces the target on the horizontal plane in every state. The Slerp fraction is
			// deltaTime * 10, so at 60 fps it covers about 0.17 of the remaining angle per call.
			if (GetTargetTransform() != null)
			{
				Vector3 dir = (GetTargetTransform().position - controlledTransform.position).normalized;
				controlledTransform.forward = Vector3.Slerp(controlledTransform.forward,
					new Vector3(dir.x, 0, dir.z), Time.deltaTime * chaseAngleSpeed);
			}
            
			GroundCheck();
			// The weapon layer weight is set to zero on every call while fighting.
			UpdateAnimator(0);
		}

		public bool IsProcessed()
		{
			return isProcessed;
		}

		public void Release()
		{
			if (!isProcessed)
			{
				return;
			}
            
			isProcessed = false;
			SetupAnimator(false);
		}

		public void SetTarget(MeleeTargetnfo targetInfo, Transform transform)
		{
			currentTarget = targetInfo;
			targetTransform = transform;
		}

		protected virtual Transform GetTargetTransform()
		{
			return targetTransform;
		}
		
		protected virtual void HitTarget(bool aggroOnly = false)
		{
			if (currentTarget == null || isTargetHitted)
			{
				return;
			}

			isTargetHitted = !aggroOnly;
			if (aggroOnly)
			{
				return;
			}

			Transform boneTransform = modelHelper.GetBoneTransform(currentMoveInfo.GetAttackBone());
			// The attack bone's local offset is rotated by the bone's rotation and added to its
			// world position to get the hit point.
			Vector3 boneHitPos = boneTransform.rotation * currentMoveInfo.GetAttackBoneOffset() + boneTransform.position;
            
			// Damage goes through the dialer to the receiver for the target's id. The attacker id
			// is this controller's id, and the hit direction is the NPC's forward.
			dialer.Dial<IMeleeHitReceiverManager>(currentTarget.id)
				.HitMelee(currentTarget.id, id, curWeapon.Damage, boneHitPos, controlledTransform.forward,
					curWeapon.DmgType);
		}
        
		protected virtual void SelectTarget()
		{
		}

		protected virtual void TryOtherHit()
		{
			if (isTryOtherHit)
			{
				return;
			}

			soundManager.Play("Attack/Melee", controlledTransform);
			isTryOtherHit = true;
		}
		
		private bool IsTimeToKick()
		{
			return currentTime > currentMoveInfo.GetHitTime();
		}
        
		private void GroundCheck()
		{
			onGround = false;
			RaycastHit hit;
			// The ray starts 0.1 above the pivot and reaches 0.5 down, reusing KickPositionOffset
			// as its length. Ground up to 0.4 below the pivot counts, and triggers are ignored.
			if (Physics.Raycast(
					new Ray(controlledTransform.position + Vector3.up * 0.1f, -Vector3.up),
					out hit,
					KickPositionOffset,
					groundLayerMask) && !hit.collider.isTrigger)
			{
				StickToGround(hit);
				onGround = true;
			}
			
			// Gravity is off while grounded, and StickToGround pulls the body down instead.
			controlledRigidbody.useGravity = !onGround;
		}
        
		private void StickToGround(RaycastHit hit)
		{
			// Each call moves at most deltaTime * 5, which is about 0.083 per call at 60 fps.
			controlledTransform.position = Vector3.MoveTowards(controlledTransform.position, hit.point, Time.deltaTime * StickToGroundPower);
		}

		private void SetAnimations(AnimationClip hitClip, AnimationClip IdleClip)
		{
			// The Animator's controller has to be an AnimatorOverrideController, otherwise this
			// cast throws.
			AnimatorOverrideController aoc = (AnimatorOverrideController) controlledAnimator.runtimeAnimatorController;
			aoc[IdleAnimationName] = IdleClip;
            
			// Starting from hitID 0, the clip goes into PunchStraight and hitID becomes 1. The
			// next call writes PunchStep and resets hitID to 0. SetupAnimator later sends the
			// incremented value as HitID.
			aoc[hitID > 0 ? PunchOneAnimationName : PunchTwoAnimationName] = hitClip;

			hitID++;
			if (hitID >= 2)
			{
				hitID = 0;
			}
		}
		
		private static void InitHashes()
		{
			if (fightHash != -1)
			{
				return;
			}
            
			fightHash = Animator.StringToHash(fightAnimStateName);
			hitIDHash = Animator.StringToHash(hitIDAnimStateName);
			hitHash = Animator.StringToHash(hitAnimStateName);
			forwardHash = Animator.StringToHash(forwardAnimStateName);
			sideHash = Animator.StringToHash(sideAnimStateName);
			aimHash = Animator.StringToHash(AimStateName);
		}

		private bool ReadyToKick()
		{
			// Movement parameters are zeroed on every chase call before Forward may be set again
			// below.
			controlledAnimator.SetFloat(forwardHash, 0);
			controlledAnimator.SetFloat(sideHash, 0);
			controlledAnimator.SetBool(aimHash, false);
            
			if (!onGround)
			{
				return false;
			}

			// With no target the chase ends at once and canTouchTarget stays false.
			if (currentTarget == null || GetTargetTransform() == null)
			{
				return true;
			}
            
			float distToTarget = Vector3.Distance(GetTargetTransform().position, controlledTransform.position);

			// The NPC is in range when shift - 0.5 <= distance <= shift. With shift 1.5, a
			// distance of 1.2 is in range, 1.7 moves it forward and 0.9 moves it backward.
			bool needMoveForward = distToTarget > currentMoveInfo.GetShift();
			bool needMoveBackward = distToTarget + KickPositionOffset < currentMoveInfo.GetShift();
            
			if (!needMoveForward && !needMoveBackward)
			{
				canTouchTarget = true;
				return true;
			}
            
			currentChaseTime += Time.deltaTime;
			
			// After 1.5 s of chasing the attack starts anyway, out of reach.
			if (currentChaseTime > chaseTime)
			{
				return true;
			}
            
			// forwardTimer grows by 2 per second and Lerp clamps it at 1, so full speed is reached
			// after 0.5 s. The sign is negative when backing off.
			forwardTimer += Time.deltaTime * chaseSpeed;
			controlledAnimator.SetFloat(forwardHash, Mathf.Lerp(0, 1, forwardTimer) * (needMoveForward ? 1 : -1));

			controlledAnimator.applyRootMotion = onGround;
			return false;
		}
        
        
		private void SelectMove()
		{
			// Random.Range with ints excludes the upper bound. When the draw equals the current
			// index, the index steps down by one, or becomes 1 if it was 0. With 3 moves, current
			// 0 and a draw of 0 give 1, and current 2 with a draw of 2 gives 1. The array must
			// hold at least one move.
			if (movesFightInfos.Length > 1)
			{
				int newID = Random.Range(0, movesFightInfos.Length);
				if (meleeFightMoveInfoID == newID)
				{
					if (meleeFightMoveInfoID > 0)
					{
						meleeFightMoveInfoID--;
					}
					else
					{
						meleeFightMoveInfoID = 1;
					}
				}
				else
				{
					meleeFightMoveInfoID = newID;
				}
			}
			else
			{
				meleeFightMoveInfoID = 0;
			}

			currentMoveInfo = movesFightInfos[meleeFightMoveInfoID];
			SetAnimations(currentMoveInfo.HitAnimation(), currentMoveInfo.IdleAnimation());
		}

		private void SetupAnimator(bool startMove)
		{
			// Fight is set true when a hit starts and false when the cycle ends. The Hit trigger
			// fires only on start.
			controlledAnimator.SetBool(fightHash, startMove);
			controlledAnimator.SetInteger(hitIDHash, hitID);
			if (startMove)
			{
				controlledAnimator.SetTrigger(hitHash);
			}
		}

		private void UpdateAnimator(float value)
		{
			controlledAnimator.SetLayerWeight(weaponLayerWeightIndex, value);
		}
	}
}
