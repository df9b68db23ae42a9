/*
 * Drives one NPC every frame. It turns a movement point, a waypoint path, a shoot target and
 * collision sensor flags into a HumanoidMovementInput. That input goes either to a movement
 * controller or to a melee fight controller, and the class also fires the shoot, reload and hit
 * animations. The constructor takes its managers from the InjectroContext and builds both
 * sub-controllers, and SetPresenter must be called before any per-frame or weapon method, because
 * it supplies the transform, animator and rigidbody those methods use. Path requests go out
 * through the NPC manager and come back through PathCalculated, while sensor flags set by
 * SensorBlocked last for a single ProcessUpdate.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Mission.NPC.NPCShoot;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Brarorix.Top.Mission.NPC
{
	[Serializable]
	public class NPCController
	{
		/// <summary>
		/// Animator parameter ids are hashed once and shared by every instance, so per-frame
		/// SetFloat, SetTrigger and SetBool calls avoid string lookups.
		/// </summary>
		private static readonly int ShootSpeedHash = Animator.StringToHash("ShootSpeed");
	    private static readonly int WeaponReloadSpeedHash = Animator.StringToHash("WeaponReloadSpeed");
        private static readonly int ShootHash = Animator.StringToHash("Shoot");
	    private static readonly int RechargeHash = Animator.StringToHash("Recharge");
	    private static readonly int MeleeHittedHash = Animator.StringToHash("MeleeHitted");
	    private static readonly int MeleeHittedTypeHash = Animator.StringToHash("MeleeHittedType");
	    private static readonly int InHittedStateHash = Animator.StringToHash("InHittedState");

        private const string ShootAnimationStateName = "Shoot";
	    private const string RechargeAnimationStateName = "Recharge";
	    private const string MeleeHittedAnimationStateName = "MeleeHitted";
	    private const string MeleeHittedTypeAnimationStateName = "MeleeHittedType";
	    private const string InHittedStateAnimationStateName = "InHittedState";
	    private const string ShootSpeedAnimationStateName = "ShootSpeed";
	    private const string ReloadSpeedAnimationStateName = "WeaponReloadSpeed";
		
        private const string weaponLayerName = "Weapon Layer";	
        /// <summary>
        /// Random.Range with ints excludes its upper bound, so the chosen hit animation type is 0
        /// or 1.
        /// </summary>
        private const int MeleeHittedAnimationCount = 2;
        
        /// <summary>
        /// Seconds after the last frame with a blocked front sensor before the avoidance angle is
        /// reset.
        /// </summary>
        private const int AvoidObstacleTime = 1;
        /// <summary>
        /// Degrees added to or taken from the avoidance angle on each change.
        /// </summary>
        private const int AvoidAnglePerTick = 10;
        /// <summary>
        /// If the rotated input direction is within this many degrees of the current forward, the
        /// avoidance angle is changed again.
        /// </summary>
        private const int MinDiffForAvoidTick = 3;
        /// <summary>
        /// A waypoint counts as reached once the NPC is closer than this many units to it.
        /// </summary>
        private const int DistanceForNextWaypoint = 1;
        /// <summary>
        /// A new movement point triggers a fresh path request only if it lies more than this many
        /// units from the last requested point; the same value is the near-point range in
        /// ObstacleAvoidance.
        /// </summary>
        private const int PathActualRange = 2;
        /// <summary>
        /// Seconds after a path arrives before CalculateMovementPoint requests a replacement.
        /// </summary>
        private const float PathLifeTime = 5f;
        private const int IgnoreSensorDistanceWhenNavmesh = 2;
        private const string HittedStateAnimationTag = "Hitted";
        /// <summary>
        /// Move inputs and obstacle avoidance run only while the NPC is more than this many units
        /// from the last point a path was requested for.
        /// </summary>
        private const float StopDistance = 1.5f;
        /// <summary>
        /// Roll threshold used by MeleeHitted: a roll from 0 to 99 above 50 skips the stagger, so a
        /// non-ranged weapon staggers on 51 of 100 rolls.
        /// </summary>
        private const int HitStanInMeleeFightProbability = 50;
	    /// <summary>
	    /// Seconds a vision check result stays cached for the same target.
	    /// </summary>
	    private const float CheckVisionValidResultPeriod = 0.8f;
        /// <summary>
        /// Scales forward input while the front sensor is blocked; the same 0.2 is also compared as
        /// a horizontal distance in CalculateLookDirection and as seconds in ObstacleAvoidance.
        /// </summary>
        private const float SpeedMultiplerOnBlockedForward = 0.2f;
        /// <summary>
        /// Landing with a vertical velocity below this value counts as a hard landing in OnLanding.
        /// </summary>
        private const float MinVelocityToHardLanding = -9f;

		private readonly INPCManager npcManager;
		private readonly INPCShootManager npcShootManager;
		private readonly NPCWeaponConfig[] npcWeaponsConfig;

	    private Transform controlledTransform;
        private Animator controlledAnimator;
		private SmartNPCPresenter presenter;
		private HumanoidMovementController movementController;
		private HumanoidFightController humanoidFightController;
        
		private Transform shootTarget;
        /// <summary>
        /// Target position stored on each ProcessFixedUpdate; PerformProjectileShoot subtracts it
        /// from the current position to get the target's recent displacement.
        /// </summary>
        private Vector3 lastTargetPosition;
		private MeleeTargetnfo meleeFightTarget;
		/// <summary>
		/// Added to the target's position for both aiming and vision checks.
		/// </summary>
		private Vector3 targetOffset;
       
		/// <summary>
		/// Set by SensorBlocked during a frame and cleared at the end of every ProcessUpdate, so
		/// each frame sees only the collisions reported since the last update.
		/// </summary>
		private bool frontBlocked;
		private bool rightBlocked;
		private bool leftBlocked;
		/// <summary>
		/// Refreshed on every frame the front is blocked, so the one-second reset in
		/// ObstacleAvoidance counts from the last blocked frame.
		/// </summary>
		private float avoidStartTime;
		private float lastChangeAvoidAngleTime;
		
        private NPCWeaponConfig currentWeaponConfig;

		/// <summary>
		/// Mirrors whether animator layer 0 is in a state tagged "Hitted". While true, shooting is
		/// skipped and the movement controller keeps control.
		/// </summary>
		private bool inHittedState;
        /// <summary>
        /// Set by MeleeFight and cleared by SetMovementPoint; while set, ProcessUpdate lets the
        /// fight controller drive the NPC unless it is hit-stunned.
        /// </summary>
        private bool inFightState;

		private IUniversalDialer universalDialer;

		private int weaponLayerWeightIndex;

        /// <summary>
        /// Cache for IsTargetInVision, keyed by target transform and check time.
        /// </summary>
        private float lastCheckVisionTime;
        private Transform lastCheckVisionTransform;
        private bool lastCheckVisionResult;

        /// <summary>
        /// The context must provide INPCManager, INPCShootManager and IUniversalDialer. Ground
        /// layer and friction materials come from the NPC manager and are shared by both
        /// sub-controllers.
        /// </summary>
        public NPCController(InjectroContext context, NPCWeaponConfig[] usedWeapons,
		    ISoundManager soundManager)
		{
			npcManager = context.GetBean<INPCManager>();
			npcWeaponsConfig = usedWeapons;
			npcShootManager = context.GetBean<INPCShootManager>();
            universalDialer = context.GetBean<IUniversalDialer>();
            var highFrictionMaterial = npcManager.GetHighFrictionMaterial();
			var zeroFrictionMaterial = npcManager.GetZeroFrictionMaterial();
			var groundLayer = npcManager.GetGroundLayerMask();
			movementController = new HumanoidMovementController(highFrictionMaterial, zeroFrictionMaterial, 
                groundLayer, soundManager);
			humanoidFightController = new HumanoidFightController(universalDialer, groundLayer, soundManager);
			IsActual = true;
		}

        /// <summary>
        /// Path from the NPC manager. An empty list means the NPC heads straight for movementPoint.
        /// </summary>
        private readonly List<Vector3> waypointsToTarget = new List<Vector3>();
        /// <summary>
        /// Vector3.zero here and in lastPointForPath means "no point set", so a real point exactly
        /// at the world origin cannot be targeted.
        /// </summary>
        private Vector3 movementPoint = Vector3.zero;
        private Vector3 lastPointForPath = Vector3.zero;
        /// <summary>
        /// -1 means no avoidance is active. The value is also the starting angle, so from -1 a
        /// right-only block gives -11 and a left-only block gives 9.
        /// </summary>
        private float currentAvoidAngle = -1f;
        /// <summary>
        /// -1 means no path is active; ObstacleAvoidance uses that to treat the NPC as far from its
        /// point.
        /// </summary>
        private int currentWaypointIndex = -1;

		public bool LastWaypointReached { get; private set; }
        /// <summary>
        /// Time the current path arrived, or -1 once a refresh request has been sent and no new
        /// path has come back yet.
        /// </summary>
        private float getPathTime = -1f;

        #region Weapons

	    private int currentWeaponIndex = -1;

        #endregion

        public bool IsActual { get; private set; }

        /// <summary>
        /// Forward input used when not aiming. Steering then comes only from the look direction.
        /// </summary>
        public float ForwardInputWithoutAim = 1f;

        /// <summary>
        /// Ties the controller to a scene presenter and initializes both sub-controllers with its
        /// components. With no weapon yet, slot 0 is equipped, which throws if the weapon array is
        /// empty. Otherwise the existing weapon is placed again on the new model without going
        /// through ChangeWeapon, so the weapon-change timer is not restarted.
        /// </summary>
        public void SetPresenter(SmartNPCPresenter newPresenter)
        {
	        presenter = newPresenter;
			controlledTransform = presenter.GetTransform();
			controlledAnimator = presenter.GetAnimator();
			movementController.Init(presenter.GetRigidbody(), presenter.GetTransform(), 
				presenter.GetMainCollider(), presenter.GetAnimator());
			humanoidFightController.Init(presenter.GetRigidbody(), presenter.GetTransform(), presenter.GetAnimator(), 
				presenter.ID, presenter.GetModelHelper());
			weaponLayerWeightIndex = controlledAnimator.GetLayerIndex(weaponLayerName);
	        if (currentWeaponConfig == null)
	        {
				ChangeWeapon(0);
			}				                
            else
	        {
				presenter.PlaceWeaponInHand(currentWeaponConfig);
				SetAnimatorMultipiers(currentWeaponConfig);
				InitMeleeWeapon(currentWeaponConfig);
	        }
        }

        /// <summary>
        /// Drops references to the presenter and its components and clears IsActual. Per-frame
        /// methods depend on these references, so they must not be called afterwards.
        /// </summary>
        public void DeInit()
        {
	        movementController.DeInit();
            movementController = null;
            controlledTransform = null;
            controlledAnimator = null;
	        presenter = null;
			IsActual = false;
        }

		/// <summary>
		/// Weapon change by type.
		/// </summary>
		/// <param name="weaponType"></param>
		/// <exception cref="Exception">If NPC don'n have requirement weapon type.</exception>
	    public void ChangeWeapon(WeaponType weaponType)
	    {
		    // Switching to the type already held does nothing. Otherwise the first config with
		    // that type is chosen by a linear scan.
		    if (currentWeaponConfig != null && currentWeaponConfig.Weapon.WeaponType == weaponType)
		    {
			    return;
		    }			    

		    var configIndex = -1;
		    for (var index = 0; index < npcWeaponsConfig.Length; index++)
		    {
			    var config = npcWeaponsConfig[index];
			    if (config.Weapon.WeaponType == weaponType)
			    {
				    configIndex = index;
				    break;
			    }
		    }

		    if (configIndex == -1)
		    {
			    // The message reads presenter.name, so SetPresenter must have been called first.
			    throw new Exception($"NPC '{presenter.name}' doesn't have requirement weapon with type: " +
			                        $"'{weaponType}'");
		    }

			ChangeWeapon(configIndex);
	    }

		/// <summary>
		/// Weapon change by index.
		/// </summary>
		/// <param name="weaponIndex"></param>
	    public void ChangeWeapon(int weaponIndex)
	    {
		    // No bounds check is made: an index outside npcWeaponsConfig throws, and repeating the
		    // current index does nothing.
		    if (currentWeaponIndex == weaponIndex)
		    {
			    return;
		    }

			currentWeaponConfig = npcWeaponsConfig[weaponIndex];
		    currentWeaponIndex = weaponIndex;
			presenter.PlaceWeaponInHand(currentWeaponConfig);
			SetAnimatorMultipiers(currentWeaponConfig);
			InitMeleeWeapon(currentWeaponConfig);
			
			// The change flag and start time live on the config object. A weapon whose change is
			// still in progress keeps its original start time when equipped again, and a None-type
			// weapon never starts one.
			if (!currentWeaponConfig.ChangeWeaponInProgress && currentWeaponConfig.Weapon.WeaponType != WeaponType.None)
			{
				currentWeaponConfig.ChangeWeaponInProgress = true;
				currentWeaponConfig.ChangeWeaponStartTime = Time.time;
			}
	    }

	    /// <summary>
	    /// Pushes the weapon's shoot and reload speeds into animator floats, which the shoot and
	    /// reload animations can use as speed multipliers.
	    /// </summary>
	    private void SetAnimatorMultipiers(NPCWeaponConfig config)
	    {
		    controlledAnimator.SetFloat(ShootSpeedHash, config.ShootSpeed);
		    controlledAnimator.SetFloat(WeaponReloadSpeedHash, config.ReloadSpeed);
	    }

		/// <summary>
		/// Only acts when the equipped weapon is melee. A melee config whose Weapon is not an
		/// NPCMeleeWeaponInfo logs an error and leaves the fight controller's weapon unchanged.
		/// </summary>
		private void InitMeleeWeapon(NPCWeaponConfig meleeWeaponInfo)
		{
			if (currentWeaponConfig.Weapon.WeaponType != WeaponType.Melee)
			{
				return;
			}

			if (!(meleeWeaponInfo.Weapon is NPCMeleeWeaponInfo meleeHandler))
			{
				Debug.LogError("currentWeaponConfig not cast to NPCMeleeWeaponInfo: " + 
				               presenter.name);
				return;
			}
			
			humanoidFightController.SetMeleeFightMoveInfos(meleeHandler.MeleeFightMoveInfos);			
			humanoidFightController.SetWeapon(meleeHandler);
		}

        /// <summary>
        /// Callback for AsyncGetPathToTarget, which receives this controller. With two or more
        /// waypoints, following starts at index 1 and the first point is skipped. An empty array
        /// leaves the list empty, so the NPC heads straight for movementPoint.
        /// </summary>
        public void PathCalculated(Vector3[] waypoints)
        {
            waypointsToTarget.Clear();
            waypointsToTarget.AddRange(waypoints);
            currentWaypointIndex = waypoints.Length > 1 ? 1 : 0;
            getPathTime = Time.time;
            LastWaypointReached = false;
        }

        /// <summary>
        /// Any new movement point ends the melee fight state. Vector3.zero drops the current path
        /// but keeps lastPointForPath. A path is requested again only for the first point or a
        /// point more than 2 units from the last request; a point 1.5 units away reuses the old
        /// path.
        /// </summary>
        public void SetMovementPoint(Vector3 point)
        {
            inFightState = false;
            movementPoint = point;
            if (point == Vector3.zero)
            {
                waypointsToTarget.Clear();
                return;
            }

            if (lastPointForPath == Vector3.zero 
                || Vector3.Distance(point, lastPointForPath) > PathActualRange)
            {
                npcManager.AsyncGetPathToTarget(this, movementPoint);
                lastPointForPath = movementPoint;
            }
        }

        public Vector3 GetMovementPoint()
        {
            return movementPoint;
        }

        public Transform GetShootTarget()
        {
            return shootTarget;
        }

	    public void SetMeleeTarget(MeleeTargetnfo target, Transform targetTransform)
        {
			meleeFightTarget = target;
			humanoidFightController.SetTarget(meleeFightTarget, targetTransform);
        }

        public void SetShootTarget(Transform target, Vector3 offset)
        {
            shootTarget = target;
	        targetOffset = offset;
        }

        public Vector3 GetNPCPosition()
        {
            return controlledTransform.transform.position;
        }

        public Quaternion GetNPCRotation()
        {
            return controlledTransform.transform.rotation;
        }

		/// <summary>
		/// A ranged weapon always plays a hit reaction. Any other weapon plays one only when the
		/// roll is 50 or lower. One of the two reaction types is picked at random before the
		/// trigger fires.
		/// </summary>
		public void MeleeHitted()
		{
			var rangeValue = Random.Range(0, 100);
		    if (!CurrentWeaponIsRanged() && rangeValue > HitStanInMeleeFightProbability)
		    {
			    return;
		    }
			    
		    var animationIndex = Random.Range(0, MeleeHittedAnimationCount);		    
		    controlledAnimator.SetInteger(MeleeHittedTypeHash, animationIndex);
		    controlledAnimator.SetTrigger(MeleeHittedHash);
		}

        /// <summary>
        /// Sensor types other than front, right and left are ignored. Flags only ever get set here;
        /// clearing happens in DropSensorsStatus.
        /// </summary>
        public void SensorBlocked(CollisionSensorType sensorType)
	    {
		    switch (sensorType)
		    {
			    case CollisionSensorType.Front:
					frontBlocked = true;
				    break;
			    case CollisionSensorType.Right:
				    rightBlocked = true;
				    break;
			    case CollisionSensorType.Left:
				    leftBlocked = true;
				    break;
		    }
	    }

		/// <summary>
		/// The per-frame step. It picks the current movement point, derives look and move inputs,
		/// applies obstacle avoidance, runs either movement or melee, then checks for landing and
		/// refreshes hit state. Sensor flags are cleared last, so they must be reported before this
		/// call.
		/// </summary>
		public void ProcessUpdate()
        {
            var movementInput = new HumanoidMovementInput()
            {
	            SideInput = 0f, ForwardInput = 0f, LookDirection = controlledTransform.forward, 
	            AimInput = false, JumpInput = false, SprintInput = false
            };
            
            // Called first because it can advance or clear the waypoint list and set
            // LastWaypointReached.
            var currentMovementPoint = CalculateMovementPoint();
            movementInput.AimInput = shootTarget != null;
			movementInput.LookDirection = CalculateLookDirection(movementInput, currentMovementPoint);

	        // Distance is measured to the last point a path was requested for, not to the current
	        // waypoint. Within 1.5 units the forward and side inputs stay 0, so the NPC only
	        // turns.
	        if (Vector3.Distance(controlledTransform.position, lastPointForPath) > StopDistance)
            {
				CalculateMoveInputs(currentMovementPoint, ref movementInput);
                ObstacleAvoidance(ref movementInput, currentMovementPoint);
            }

			// Ground contact and vertical velocity are sampled before moving, so a change from
			// airborne to grounded during this frame can be detected as a landing.
			var onGroundBeforeProcess = movementController.IsOnGround();
			var yVelocityBeforeProcess = presenter.GetRigidbody().velocity.y;
			
	        // Ordinary movement runs when the NPC is hit-stunned, or when it is neither told to
	        // fight nor already mid-attack. Each such frame resets the fight controller and sets
	        // the weapon layer to full weight.
	        if (inHittedState || (!inFightState && !humanoidFightController.IsProcessed()))
	        {
				movementController.MoveProcess(movementInput);
				humanoidFightController.Reset();
		        controlledAnimator.SetLayerWeight(weaponLayerWeightIndex, 1f);
            }
	        else
	        {
		        humanoidFightController.MoveProcess();
	        }

			if (!onGroundBeforeProcess && movementController.IsOnGround())
			{
				OnLanding(yVelocityBeforeProcess);
			}

			// Reads the animator after movement so the next frame's shooting and control choices
			// see the current hit state.
			UpdateHittedState();
            DropSensorsStatus();
        }

	    /// <summary>
	    /// Results are cached per target for 0.8 seconds. For example, after a check at t=10.0, a
	    /// call at 10.5 for the same target returns the cached value, while one at 10.9 or after a
	    /// target change runs a new check.
	    /// </summary>
	    public bool IsTargetInVision()
	    {
	        if (shootTarget == null)
	        {
	            return false;
	        }

            if (lastCheckVisionTransform == shootTarget &&
                Time.time - lastCheckVisionTime <= CheckVisionValidResultPeriod)
            {
	            return lastCheckVisionResult;
            }

	        lastCheckVisionTransform = shootTarget;
	        lastCheckVisionTime = Time.time;
	        lastCheckVisionResult =
                npcShootManager.TargetInVision(presenter.GetMuzzleProjection(), shootTarget, targetOffset);
	        return lastCheckVisionResult;
	    }

		/// <summary>
		/// Both type checks read currentWeaponConfig, which is only set once SetPresenter or
		/// ChangeWeapon has run.
		/// </summary>
		public bool CurrentWeaponIsRanged()
		{
			return currentWeaponConfig.Weapon.WeaponType == WeaponType.Range;
		}

		public bool CurrentWeaponIsProjectile()
		{
			return currentWeaponConfig.Weapon.WeaponType == WeaponType.Projectile;
		}

	    public bool IsHaveWeaponWithType(WeaponType weaponType)
	    {
		    for (var index = 0; index < npcWeaponsConfig.Length; index++)
		    {
			    var config = npcWeaponsConfig[index];
			    if (config.Weapon.WeaponType == weaponType)
			    {
				    return true;
			    }
		    }

		    return false;
	    }

	    /// <summary>
	    /// Hands control to the fight controller on following updates until SetMovementPoint is
	    /// called.
	    /// </summary>
	    public void MeleeFight()
	    {
		    inFightState = true;
	    }

	    /// <summary>
	    /// Skipped with no target or while hit-stunned. When the shoot manager refuses, the reload
	    /// animation is triggered at most once per reload: only once RechargeStartTime is no longer
	    /// -1, and only while RechargeInProgress is false.
	    /// </summary>
	    public void ShootInTarget()
	    {
			if (shootTarget == null || inHittedState)
            {
                return;
            }
			
            if (npcShootManager.IsAvailableToShoot(currentWeaponConfig))
            {
				if (CurrentWeaponIsProjectile())
				{
					PerformProjectileShoot();
				}
	        	else
		        {
			        PerformRegularShoot();
		        }
            }
            else
            {
	            if (currentWeaponConfig.RechargeStartTime != -1f && !currentWeaponConfig.RechargeInProgress)
	            {
					controlledAnimator.SetTrigger(RechargeHash);            
		            currentWeaponConfig.RechargeInProgress = true;
	            }		            	
            }	        
	    }

	    /// <summary>
	    /// Fires from the muzzle projection along the normalized direction to the target position
	    /// plus offset.
	    /// </summary>
	    private void PerformRegularShoot()
        {
            controlledAnimator.SetTrigger(ShootHash);            
            var targetPos = shootTarget.position + targetOffset;
	        var weaponMuzzlePos = presenter.GetMuzzleProjection();
	        var weaponMuzzleDir = (targetPos - weaponMuzzlePos).normalized;
            npcShootManager.NPCShoot(presenter.ID, currentWeaponConfig, presenter.GetWeaponMuzzle(), 
				presenter.GetMuzzleProjection(), weaponMuzzleDir);
        } 

		private void PerformProjectileShoot()
		{
			controlledAnimator.SetTrigger(ShootHash);
			
			var targetPos = shootTarget.position + targetOffset;
			// Uses the raw target position, without the offset, compared with the last
			// ProcessFixedUpdate snapshot; the shoot manager receives this displacement as well as
			// the aim point.
			var posDiff = shootTarget.position - lastTargetPosition;
			npcShootManager.ShootProjectile(presenter.ID, currentWeaponConfig, presenter.GetWeaponMuzzle(), 
				presenter.GetMuzzleProjection(), targetPos, posDiff);			
		}

        /// <summary>
        /// No input for the zero "no point" value. When aiming, the direction to the point in local
        /// space becomes strafe inputs, so a point directly to the right gives side 1 and forward
        /// 0. Without aiming, the NPC always walks forward and steering comes from the look
        /// direction.
        /// </summary>
        private void CalculateMoveInputs(Vector3 targetPoint, ref HumanoidMovementInput movementInput)
        {
	        if (targetPoint == Vector3.zero)
	        {
		        return;
	        }
	        
            if (movementInput.AimInput)
            {
                var targetDir = (targetPoint - controlledTransform.position).normalized;
                targetDir = controlledTransform.InverseTransformDirection(targetDir);
                movementInput.ForwardInput = targetDir.z;
                movementInput.SideInput = targetDir.x;
                return;
            }

            movementInput.ForwardInput = ForwardInputWithoutAim;
        }

	    public void ProcessFixedUpdate()
	    {
		    if (null != shootTarget)
		    {
				lastTargetPosition = shootTarget.position;
		    }
		}

        /// <summary>
        /// Without a path the raw movement point is returned. A waypoint closer than 1 unit
        /// advances the index, and reaching index Count-1 clears the path. With 4 waypoints,
        /// following runs 1 then 2; leaving 2 hits index 3, clears the list and sets
        /// LastWaypointReached, so later frames head for movementPoint directly.
        /// </summary>
        private Vector3 CalculateMovementPoint()
        {
            Vector3 result;
            if (waypointsToTarget.Count == 0)
            {
                result = movementPoint;
            }
            else
            {
                result = waypointsToTarget[currentWaypointIndex];
                if (Vector3.Distance(result, controlledTransform.position) < DistanceForNextWaypoint)
                {
                    currentWaypointIndex++;
                    if (currentWaypointIndex >= waypointsToTarget.Count - 1)
                    {
                        currentWaypointIndex = -1;
                        waypointsToTarget.Clear();
						LastWaypointReached = true;
                    }
                }

                // After 5 seconds a replacement path is requested once. Setting getPathTime to -1
                // stops repeat requests until PathCalculated stores a new time.
                if (getPathTime != -1f && Time.time - getPathTime >= PathLifeTime)
                {
                    npcManager.AsyncGetPathToTarget(this, movementPoint);
                    getPathTime = -1f;
                }
            }

            return result;
        }

        /// <summary>
        /// When aiming, the NPC faces the target in 3D, vertical difference included, but only if
        /// the horizontal distance is over 0.2 units; otherwise it keeps its current forward. When
        /// not aiming, it faces the current movement point.
        /// </summary>
        private Vector3 CalculateLookDirection(HumanoidMovementInput movementInput, Vector3 currentMovementPoint)
        {
            if (movementInput.AimInput)
            {
	            var currentPosition = controlledTransform.position;
	            var shootTargetPosition = shootTarget.position;	            
				currentPosition.y = 0f;
	            shootTargetPosition.y = 0f;
                if (Vector3.Distance(currentPosition, shootTargetPosition) > SpeedMultiplerOnBlockedForward)
                {
                    return (shootTarget.position - controlledTransform.position).normalized;
                }                
            }
            else
            {
                return (currentMovementPoint - controlledTransform.position).normalized;
            }

            return controlledTransform.forward;
        }

        /// <summary>
        /// While the front is blocked, the avoidance angle changes in 10-degree steps. It changes
        /// when avoidance is not active, when the rotated input is within 3 degrees of forward, or
        /// when more than 0.2 seconds have passed since the last change. The angle rotates the look
        /// direction until 1 second passes without a front block.
        /// </summary>
        private void ObstacleAvoidance(ref HumanoidMovementInput movementInput, Vector3 movePoint)
        {
            if (movePoint == Vector3.zero)
            {
                return;
            }

            if (frontBlocked)
            {
                var currentLookDirection = Vector3.ProjectOnPlane(movementInput.LookDirection,Vector3.up).normalized;
                // Crossing a flat forward with down gives the NPC's right; for forward (0,0,1) the
                // result is (1,0,0).
                var rightDir = Vector3.Cross(currentLookDirection, Vector3.down);
                var inputDir = (currentLookDirection * movementInput.ForwardInput + 
                                rightDir * movementInput.SideInput).normalized;
                inputDir = Quaternion.AngleAxis(currentAvoidAngle, Vector3.up) * inputDir;
                if (Mathf.Approximately(currentAvoidAngle, -1f) || Vector3.Angle(controlledTransform.forward, inputDir) < MinDiffForAvoidTick ||
                    (!Mathf.Approximately(lastChangeAvoidAngleTime, -1f) && Time.time - lastChangeAvoidAngleTime > SpeedMultiplerOnBlockedForward))
                {
                    // A positive angle about up turns right, so a right-only block steps left and
                    // a left-only block steps right. With both sides blocked the angle keeps
                    // growing in its current direction, and with neither it stays unchanged while
                    // the change time still updates.
                    if (rightBlocked && !leftBlocked)
                    {
                        currentAvoidAngle -= AvoidAnglePerTick;
                    }
                    else if (leftBlocked && !rightBlocked)
                    {
                        currentAvoidAngle += AvoidAnglePerTick;
                    }
                    else if (rightBlocked && leftBlocked)
                    {
                        currentAvoidAngle += Mathf.Sign(currentAvoidAngle) * AvoidAnglePerTick;
                    }

                    lastChangeAvoidAngleTime = Time.time;
                }

                avoidStartTime = Time.time;
            }

	        // Avoidance is not applied within 2 units of the point while a path is active.
	        var farFromPoint = currentWaypointIndex == -1 || Vector3.Distance(controlledTransform.position, movePoint) > PathActualRange;
            if (!Mathf.Approximately(currentAvoidAngle, -1f) && farFromPoint)
            {
                movementInput.LookDirection = Quaternion.AngleAxis(currentAvoidAngle, Vector3.up) * movementInput.LookDirection;
                if (movementInput.AimInput)
                {
                    // While aiming, the body does not turn toward its movement, so the rotated
                    // look direction is converted back into local forward and side inputs.
                    var nextDir = controlledTransform.InverseTransformDirection(movementInput.LookDirection).normalized;
                    movementInput.ForwardInput = nextDir.z;
	                movementInput.SideInput = nextDir.x;
                }

	            if (frontBlocked)
	            {
		            movementInput.ForwardInput *= SpeedMultiplerOnBlockedForward;
	            }
                // Both values go back to the -1 sentinels, which ends avoidance until the front is
                // blocked again.
                if (Time.time - avoidStartTime > AvoidObstacleTime)
                {
                    currentAvoidAngle = -1f;
                    lastChangeAvoidAngleTime = -1f;
                }
            }
        }

        private void DropSensorsStatus()
        {
            frontBlocked = false;
            rightBlocked = false;
            leftBlocked = false;
        }

        private void UpdateHittedState()
		{
			// Only layer 0 is checked. The result is written back to an animator bool so
			// transitions can use it too.
			inHittedState = controlledAnimator.GetCurrentAnimatorStateInfo(0).IsTag(HittedStateAnimationTag);
			controlledAnimator.SetBool(InHittedStateHash, inHittedState);
		}

		/// <summary>
		/// Vertical velocity below -9 counts as a hard landing. It deals twice the fall speed as
		/// damage with -1 as the attacker id, then switches the NPC to ragdoll. For example, -12
		/// deals 24 damage, while exactly -9 does nothing.
		/// </summary>
		private void OnLanding(float yVelocity)
		{
			if (yVelocity < MinVelocityToHardLanding)
			{
				var damage = -yVelocity * 2f;
				npcManager.Hit(presenter.ID, -1, damage, UniversalDialing.HitReceiver.DamageType.Simple, GetNPCPosition(),
					Vector3.down);
				npcManager.DropNPCToRagdoll(presenter.ID);
				return;
			}
		}
	}
}
