/*
 * Moves a humanoid Rigidbody through one MoveProcess call per frame. Each call builds a world move
 * vector from the look direction and the inputs, turns the body, raycasts for ground and sets
 * collider friction and constraints. It then applies ground jump or air steering to a copy of the
 * velocity, drives animator parameters and footstep sounds, and finally writes the velocity back.
 * Subclasses can override the jump and sprint conditions, the sprint and jump callbacks and
 * UpdateAnimator. Init must run before MoveProcess.
 */
using Brarorix.Top.Global.Sound;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
	public class HumanoidMovementController
	{
		private const string ForwardAnimationStateName = "Forward";
		private const string SideAnimationStateName = "Side";
		private const string OnGroundAnimationStateName = "OnGround";
		private const string JumpAnimationStateName = "Jump";
		private const string JumpLegAnimationStateName = "JumpLeg";
		private const string AimAnimationStateName = "Aim";
		/// <summary>
		/// Turn speeds are in degrees per second, blended by how far forward the move points.
		/// </summary>
		private const int MinExtraTurnSpeed = 180;
		private const int MaxExtraTurnSpeed = 360;
		private const float JumpPower = 6f;
		private const int StickToGroundPower = 10;

		/// <summary>
		/// Freezing X and Z position holds the body in place while it stands on ground without
		/// input.
		/// </summary>
		private const RigidbodyConstraints HighFrictionConstraints =
			RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ
			                                     | RigidbodyConstraints.FreezePositionX
			                                     | RigidbodyConstraints.FreezePositionZ;
		private const RigidbodyConstraints ZeroFrictionConstraints = RigidbodyConstraints.FreezeRotationX
		                                                             | RigidbodyConstraints.FreezeRotationZ;

		private const float JumpDelay = 0.25f;
		private const int AirSpeed = 6;
		private const int AirControllPower = 2;
		private const int GravityMultipler = 2;
		/// <summary>
		/// Forward input while sprinting and AdditionalSprintCondition holds. It is also the upper
		/// clamp for the animator's Forward parameter.
		/// </summary>
		private const float YInputForSprint = 1.2f;
		private const float YInputForSprintWithoutStamina = 1f;
		private const float stepLength = 0.6f;
		private const float lowInputMultiplier = 4f;
		private const float moveTreshold = 0.1f;

		/// <summary>
		/// -1 means InitHashes has not run yet.
		/// </summary>
		private static int forwardHash = -1;
		private static int sideHash;
		private static int onGroundHash;
		private static int jumpHash;
		private static int jumpLegHash;
		private static int aimHash;

		protected Animator controlledAnimator;

		private readonly PhysicMaterial highFrictionMaterial;
		private readonly PhysicMaterial zeroFrictionMaterial;
		private readonly LayerMask groundLayerMask;

		private Rigidbody controlledRigidbody;
		private Transform controlledTransform;
		private Collider mainCollider;
		private ISoundManager soundManager;

		private bool onGround;
		private bool onStickToGround;
		private float lastAirTime;
		/// <summary>
		/// Counts down between footstep sounds, and drains faster with stronger input.
		/// </summary>
		private float timeToClipEnd;

		public HumanoidMovementController(PhysicMaterial highFrictionMaterial, PhysicMaterial zeroFrictionMaterial, 
			LayerMask groundLayerMask, ISoundManager soundManager)
		{
			InitHashes();
			this.highFrictionMaterial = highFrictionMaterial;
			this.zeroFrictionMaterial = zeroFrictionMaterial;
			this.groundLayerMask = groundLayerMask;
			this.soundManager = soundManager;
		}

		public virtual void Init(Rigidbody rigidbody, Transform transform, Collider collider, Animator animator)
		{
			controlledRigidbody = rigidbody;
			controlledTransform = transform;
			mainCollider = collider;
			controlledAnimator = animator;
		}

		public virtual void DeInit()
		{
		}

		public void MoveProcess(HumanoidMovementInput movementInput)
		{
			// Read once, adjusted by the ground or air step, and assigned back at the end of the
			// call.
			Vector3 velocity = controlledRigidbody.velocity;
			// Sprint may rewrite ForwardInput, and the later steps in this call see the rewritten
			// value.
			Vector3 moveVector = CalculateMoveVector(ref movementInput);
			
			if (onGround && velocity.magnitude > moveTreshold)
			{
				// Uses onGround from the previous call, because GroundCheck runs after this.
				UpdateFootsteps(movementInput.ForwardInput, movementInput.SideInput);
			}
			
			ExtraTurnRotation(movementInput, moveVector);
			GroundCheck(velocity);
			FrictionAndConstraintsControll(moveVector);

			if (onGround)
			{
				GroundControll(movementInput, moveVector, ref velocity);
			}
			else
			{
				AirControll(moveVector, ref velocity);
			}

			UpdateAnimator(movementInput, moveVector, velocity);

			if (movementInput.SprintInput && onGround)
			{
				OnSprint();
			}
			
			// Pitch and roll are removed on every call, so the body stays upright.
			controlledTransform.rotation = Quaternion.Euler(0, controlledTransform.eulerAngles.y, 0);
			controlledRigidbody.velocity = velocity;
		}

		public bool IsOnGround()
		{
			return onGround;
		}

		private void UpdateFootsteps(float forward, float strafe)
		{
			// For forward 0.25: 0.5 is at most 0.6, so it is divided by 4 to 0.125 and a step
			// still ticks. Forward 0.2 gives 0.1, which is silent. Pure backward input gives max 0
			// and is silent too.
			float distance = 2 * Mathf.Max(forward, strafe);
			if (distance <= 0.6)
			{
				distance /= lowInputMultiplier;
			}

			if (distance <= 0.1)
			{
				return;
			}

			// A sound plays when the timer reaches 0, and the timer resets to 0.6. At distance 2
			// it then drains in 0.3 s.
			if (timeToClipEnd <= 0)
			{
				soundManager.Play("Move/Human", controlledTransform);
				timeToClipEnd = stepLength;
				return;
			}
			
			timeToClipEnd -= Time.deltaTime * distance;
		}

		protected virtual bool AdditionalJumpCondition()
		{
			return true;
		}

		protected virtual void OnJump()
		{
		}

		protected virtual bool AdditionalSprintCondition()
		{
			return true;
		}

		protected virtual void OnSprint()
		{
		}

		protected virtual void UpdateAnimator(HumanoidMovementInput movementInput, Vector3 moveVector, Vector3 velocity)
		{
			controlledAnimator.applyRootMotion = onGround;
			
			// While aiming, the raw inputs are used for strafing. Otherwise the move vector is
			// expressed in the body's local space.
			Vector3 localMoveInput = movementInput.AimInput ?
				new Vector3(movementInput.SideInput, 0, movementInput.ForwardInput) :
				controlledTransform.InverseTransformDirection(moveVector);
			
			// Forward is clamped to [-1, 1], or to [-1, 1.2] while sprinting. The damping time
			// below reuses moveTreshold, which is 0.1.
			localMoveInput.z = Mathf.Clamp(localMoveInput.z, -1, movementInput.SprintInput ? YInputForSprint : 1);
			controlledAnimator.SetFloat(forwardHash, localMoveInput.z, moveTreshold, Time.deltaTime);
			controlledAnimator.SetFloat(sideHash, localMoveInput.x, moveTreshold, Time.deltaTime);
			controlledAnimator.SetBool(onGroundHash, onGround);
			controlledAnimator.SetBool(aimHash, movementInput.AimInput);

			if (!onGround)
			{
				controlledAnimator.SetFloat(jumpHash, velocity.y);
			}

			// JumpLeg is written only on ground, so the value from takeoff stays through the air.
			float jumpLeg = CalculateJumpLeg(localMoveInput);
			if (onGround)
			{
				controlledAnimator.SetFloat(jumpLegHash, jumpLeg);
			}
		}
		
		private static void InitHashes()
		{
			if (forwardHash != -1)
			{
				return;
			}

			forwardHash = Animator.StringToHash(ForwardAnimationStateName);
			sideHash = Animator.StringToHash(SideAnimationStateName);
			onGroundHash = Animator.StringToHash(OnGroundAnimationStateName);
			jumpHash = Animator.StringToHash(JumpAnimationStateName);
			jumpLegHash = Animator.StringToHash(JumpLegAnimationStateName);
			aimHash = Animator.StringToHash(AimAnimationStateName);
		}

		private Vector3 CalculateMoveVector(ref HumanoidMovementInput movementInput)
		{
			// Sprint replaces the stick's forward value, but not while aiming.
			if (movementInput.SprintInput && !movementInput.AimInput)
			{
				if (AdditionalSprintCondition())
				{
					movementInput.ForwardInput = YInputForSprint;
				}
				else
				{
					movementInput.ForwardInput = YInputForSprintWithoutStamina;
				}
			}

			Vector3 forwardVector = Vector3.ProjectOnPlane(movementInput.LookDirection, Vector3.up).normalized;
			// Crossing forward (0,0,1) with down (0,-1,0) gives (1,0,0), the right-hand side.
			Vector3 sideVector = Vector3.Cross(forwardVector, Vector3.down);
			return movementInput.ForwardInput * forwardVector + movementInput.SideInput * sideVector;
		}

		private void ExtraTurnRotation(HumanoidMovementInput movementInput, Vector3 moveVector)
		{
			float currentTurnSpeed;
			// While aiming, the whole yaw to the look direction is applied in one call, not scaled
			// by time.
			if (movementInput.AimInput)
			{
				Vector3 localLookDirectionRemapped = controlledTransform.InverseTransformDirection(movementInput.LookDirection);
				currentTurnSpeed = Mathf.Atan2(localLookDirectionRemapped.x, localLookDirectionRemapped.z) * Mathf.Rad2Deg;
			}
			else
			{
				Vector3 localMoveVector = controlledTransform.InverseTransformDirection(moveVector);
				float turnAmount = Mathf.Atan2(localMoveVector.x, localMoveVector.z);
				// Lerp clamps t, so moves with a backward component turn at 180. For a move 90° to
				// the right, turnAmount is 1.571 at speed 180, about 4.7 degrees per call at 60
				// fps.
				float turnSpeed = Mathf.Lerp(MinExtraTurnSpeed, MaxExtraTurnSpeed, localMoveVector.z);
				currentTurnSpeed = turnAmount * turnSpeed * Time.deltaTime;
			}

			controlledTransform.Rotate(0, currentTurnSpeed, 0);
		}

		private void GroundCheck(Vector3 velocity)
		{
			// The check is skipped while rising faster than 3. Right after a jump at 6, the body
			// therefore is not grounded again straight away.
			if (velocity.y < JumpPower / 2)
			{
				onGround = false;
				RaycastHit hit;
				if (Physics.Raycast(
						new Ray(controlledTransform.position + Vector3.up * moveTreshold, -Vector3.up), 
						out hit,
						0.5f, 
						groundLayerMask) && !hit.collider.isTrigger)
				{
					StickToGround(velocity, hit);
					onGround = true;
				}

				controlledRigidbody.useGravity = !onGround;
			}

			// Stores the time of the last airborne call. GroundControll allows a jump only 0.25 s
			// after it.
			if (!onGround)
			{
				lastAirTime = Time.time;
			}
		}

		private void StickToGround(Vector3 velocity, RaycastHit hit)
		{
			// The snap closes deltaTime * 10 of the gap, which is about 1/6 of it per call at 60
			// fps. It only happens when not moving up.
			if (velocity.y <= 0)
			{
				Vector3 startPos = controlledRigidbody.position;
				controlledRigidbody.position =
					Vector3.MoveTowards(startPos, hit.point, Time.deltaTime * StickToGroundPower * 
						Vector3.Distance(hit.point, startPos));
				// Never cleared, so after the first snap the high-friction
				// branch below is no longer taken.
				onStickToGround = true;
			}
		}

		private void FrictionAndConstraintsControll(Vector3 moveVector)
		{
			if (onGround)
			{
				// With no move input and no snap yet, X/Z position is locked and the high-friction
				// material is used.
				if (moveVector.magnitude < Mathf.Epsilon && !onStickToGround)
				{
					mainCollider.material = highFrictionMaterial;
					controlledRigidbody.constraints = HighFrictionConstraints;
				}
				else
				{
					mainCollider.material = zeroFrictionMaterial;
					controlledRigidbody.constraints = ZeroFrictionConstraints;
				}
			}
			else
			{
				mainCollider.material = zeroFrictionMaterial;
				controlledRigidbody.constraints = ZeroFrictionConstraints;
			}
		}

		private void GroundControll(HumanoidMovementInput movementInput, 
			Vector3 moveVector, ref Vector3 velocity)
		{
			// Vertical velocity is zeroed on ground, and StickToGround handles height.
			velocity.y = 0;

			bool jumpDelayExpired = Time.time > lastAirTime + JumpDelay;

			// & binds tighter than &&, so AdditionalJumpCondition is called only when jump input
			// is on and the delay has passed.
			if (movementInput.JumpInput & jumpDelayExpired && AdditionalJumpCondition())
			{
				onGround = false;
				// The jump replaces velocity with the move vector * 6 and sets upward speed to 6.
				velocity = moveVector * AirSpeed;
				velocity.y = JumpPower;

				OnJump();
			}
		}

		private void AirControll(Vector3 moveVector, ref Vector3 velocity)
		{
			// Horizontal velocity eases toward move * 6 at rate deltaTime * 2, and vertical
			// velocity is kept.
			Vector3 targetAirVelocity = new Vector3(moveVector.x * AirSpeed, velocity.y, moveVector.z * AirSpeed);
			velocity = Vector3.Lerp(velocity, targetAirVelocity, Time.deltaTime * AirControllPower);

			controlledRigidbody.useGravity = true;
			// The extra force equals Physics.gravity. AddForce's default mode divides it by mass,
			// so gravity doubles only for a body of mass 1.
			Vector3 extraGravityForce = (Physics.gravity * GravityMultipler) - Physics.gravity;
			controlledRigidbody.AddForce(extraGravityForce);
		}

		private float CalculateJumpLeg(Vector3 localMoveInput)
		{
			// Layer 0's normalized time plus 0.2 is wrapped into [0, 1). Below 0.5 it gives
			// +forward and otherwise -forward. For example, 0.4 becomes 0.6, which gives -forward.
			return (Mathf.Repeat(controlledAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.2f, 1f) < 0.5f ? 1 : -1) * localMoveInput.z;
		}
	}
}
