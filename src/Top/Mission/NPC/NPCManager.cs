/*
 * Owns every mission NPC from spawn to removal, keeping one NPCContainer per NPC in a list that is
 * searched by runtime ID. Each NPC moves between the Waiting, Smart, Ragdoll and Aerostat states
 * through ChangeNPCState, which swaps pooled presenters and, for ragdolls, the model itself. The
 * damage entry points (Hit, HitMelee, Explode, CollisionEnter) lower HP, trigger death and
 * ragdoll, and send effects, quest, police and experience notifications. Two slow updates run from
 * FixedUpdate: one keeps only the highest-priority MaxActiveNPC NPCs Smart, and one rebuilds the
 * shared target list that GetBestTargetForNPC scores. Path requests are queued and served by a
 * fixed pool of NavMeshAgents, and PostResolved must run before any update because it creates the
 * slow-update procs and fills that pool.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.SlowUpdate;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.NPC.NPCBehaviour;
using Brarorix.Top.Mission.Pedestrian;
using Brarorix.Top.Mission.Pickups;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Player.ExpManager;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.AerostatAttacher;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace Brarorix.Top.Mission.NPC
{
    [Singleton]
    [PostResolveDependency(
        typeof(IPoolManager))]
    public class NPCManager : MonoBehaviour, INPCManager, ICollisionEnterManager, IDialableManager,
        IHitReceiverManager, IExplodableManager, IMeleeHitReceiverManager, IAerostatAttacherManager, IAerostatMover,
        IPolicemanHolder, IPostResolved, IBattlefieldReact
    {
        /// <summary>
        /// These three prefabs are pool keys for SetNPCNewPresenter: the dummy presenter is used
        /// for Waiting, the smart presenter for Smart, and the ragdoll presenter for Ragdoll.
        /// Aerostat keeps whatever presenter the NPC already had.
        /// </summary>
        [SerializeField] private DummyNPCPresenter dummyPresenterPrefab;
        [SerializeField] private SmartNPCPresenter smartPresenterPrefab;
        [SerializeField] private RagdollNPCPresenter ragdollNPCPresenter;
        /// <summary>
        /// Applied to Smart presenters whenever NPCInfo.SmartOverrideAnimator is null.
        /// </summary>
        [SerializeField] private RuntimeAnimatorController defaultSmartAnimatorController;

        /// <summary>
        /// Lookup table from behaviour type to graph; SetBehaviourToController throws when a type
        /// has no entry here.
        /// </summary>
        [SerializeField] private NPCBehaviour[] behaviours;
        /// <summary>
        /// Lookup table from waiting type to override controller; GetWaitingAnimation throws when a
        /// type has no entry, which breaks every switch to Waiting for that NPC.
        /// </summary>
        [SerializeField] private NPCWaitingAnimators[] waitingAnimators;
        /// <summary>
        /// Not used in this class; handed out through GetHighFrictionMaterial and
        /// GetZeroFrictionMaterial.
        /// </summary>
        [SerializeField] private PhysicMaterial highFrictionMaterial;
        [SerializeField] private PhysicMaterial zeroFrictionMaterial;
        [SerializeField] private LayerMask groundLayerMask;
        /// <summary>
        /// Passed to each new NPCRagdollController; it is separate from groundLayerMask, which only
        /// GetGroundLayerMask exposes.
        /// </summary>
        [SerializeField] private LayerMask ragdollWakeUpGroundLayerMask;

        /// <summary>
        /// Fixed pool of agents used only to compute paths. Its length caps how many path
        /// computations can run at once.
        /// </summary>
        [SerializeField] private NavMeshAgent[] navMeshAgents;

        // fields below are injected
        [Inject] private IPoolManager poolManager;
        [Inject] private InjectroContext context;
        [Inject] private IDatabaseManager databaseManager;
        [Inject] private IRuntimeGeneratorID runtimeGeneratorID;
        [Inject] private IMapManager mapManager;
        [Inject] private ISectorManager sectorManager;
        [Inject] private IPoliceManager policeManager;
        [Inject] private IPlayerManager playerManager;
        [Inject] private IWaterManager waterManager;
        [Inject] private IPickupManager pickupManager;
        [Inject] private IQuestManager questManager;
        [Inject] private IVFXManager vfxManager;
        [Inject] private IMeleeTargetManager meleeTargetManager;
        [Inject] private ISoundManager soundManager;
        [Inject] private IExpManager expManager;
        [Inject] private IFractionManager fractionManager;
        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private IPedestrianManager pedestrianManager;
        [Inject] private IAerostatManager aerostatManager;
        [Inject] private IBattlefieldManager battlefieldManager;

        /// <summary>
        /// One parameter object shared by all hit effects; both emit methods overwrite its effect
        /// name and pose before each PlayEffect.
        /// </summary>
        private SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();

        /// <summary>
        /// After sorting by activate priority, only containers at indices 0 to 9 can be Smart.
        /// </summary>
        private const int MaxActiveNPC = 10;
        /// <summary>
        /// Period handed to the SlowUpdateProc that runs ProcessNPCStates.
        /// </summary>
        private const int ProcessNPCTime = 1;
        /// <summary>
        /// A dead ragdoll is removed once this many seconds have passed since NPCDieTime.
        /// KickRagdoll resets NPCDieTime on dead NPCs, so every kick restarts this countdown.
        /// </summary>
        private const float DeadRagdollLifeTime = 5;
        /// <summary>
        /// Each ranged hit on a living NPC plays the hit vocalization with this probability.
        /// </summary>
        private const float hitVocalizeChance = 0.1f;
        /// <summary>
        /// lastTauntTime is a single field for the whole manager, so across all Smart NPCs at most
        /// one taunt plays per tauntDeltaTime seconds.
        /// </summary>
        private const float tauntDeltaTime = 5;
        private const float tauntChance = 1;

        /// <summary>
        /// Holds every managed NPC. ProcessNPCStates re-sorts it, so an index is never a stable
        /// handle; lookups by ID scan it linearly.
        /// </summary>
        private List<NPCContainer> containers = new List<NPCContainer>(20);

        /// <summary>
        /// Requests waiting for a free agent, served first in, first out by ProcessPathRequests.
        /// </summary>
        private List<PathRequest> pathRequests = new List<PathRequest>(20);
        private Queue<NavMeshAgent> freeAgents = new Queue<NavMeshAgent>(20);
        /// <summary>
        /// Requests whose agent is currently computing a path.
        /// </summary>
        private List<PathRequest> requestsInWork = new List<PathRequest>(20);
        /// <summary>
        /// Holds at most one request per controller, so a newer AsyncGetPathToTarget call replaces
        /// the older one.
        /// </summary>
        private Dictionary<NPCController, PathRequest> controllerToRequest = new Dictionary<NPCController, PathRequest>(20);

        private ContainersComparer comparer = new ContainersComparer();

        private SlowUpdateProc npcStatesSlowUpdate;
        private SlowUpdateProc refreshTargetsSlowUpdate;
        /// <summary>
        /// Round-robin cursor for ProcessWater, which checks one NPC per FixedUpdate.
        /// </summary>
        private int waterCheckIndex;

        /// <summary>
        /// Cache of chosen targets keyed by NPC ID. An entry is reused for FoundTargetLifeTime
        /// seconds and then rescored.
        /// </summary>
        private Dictionary<int, NPCTarget> lastFoundTargets = new Dictionary<int, NPCTarget>();

        /// <summary>
        /// Time of the last taunt played by any NPC; see tauntDeltaTime.
        /// </summary>
        private float lastTauntTime;

        /// <summary>
        /// KickRagdoll applies force only if the stored hit is younger than this many seconds.
        /// </summary>
        private const float LastHitLiveTime = 1f;

        /// <summary>
        /// Rebuilt by RefreshNPCTargetsList every RefreshTargetsListPeriod and read by
        /// GetBestTargetForNPC. It holds the player, every living NPC and the pedestrians.
        /// </summary>
        private List<NPCTarget> npcTargets = new List<NPCTarget>(20);
        /// <summary>
        /// IDs are gathered during the Update loop, and the quest manager is told about them only
        /// after that loop ends.
        /// </summary>
        private readonly List<int> removedNPCFromInactiveSectors = new List<int>(100);

        /// <summary>
        /// Impulse magnitude KickRagdoll applies at the hit point.
        /// </summary>
        private const float RagdollKickForce = 250;
        private const float AerostatAccelerationMultiplier = 15f;
        private const float AerostatFollowAccelerationMultiplier = 1f;

        /// <summary>
        /// Thresholds handed to ModelUtils.IsEnoughForceForRagdoll in CollisionEnter.
        /// </summary>
        private static readonly ForceCheckParametrs ForceCheckParametrs = new ForceCheckParametrs
        {
            BigMassForceMultipler = 4,
            MinVelocityMagForBigMassMultipler = 0.2f,
        };

        #region Battlefield

        /// <summary>
        /// Scratch list reused by IDInBattlefield; it is cleared before each fill.
        /// </summary>
        private List<BattlefieldMemberInfo> battlefieldMemberInfos = new List<BattlefieldMemberInfo>();

        #endregion

        /// <summary>
        /// Scoring constants for GetTargetPriority. They are summed, and only a total above zero
        /// can win target selection.
        /// </summary>
        private const float RefreshTargetsListPeriod = 1.5f;
        private const float FoundTargetLifeTime = 1f;
        /// <summary>
        /// Targets farther than this get -1 at once; closer ones gain up to 1 point for proximity.
        /// </summary>
        private const float SelectTargetRange = 60f;
        private const float PriorityForTargetInFrontVision = 0.5f;
        private const float PriorityForTargetOutFrontVision = -0.5f;
        private const float PriorityForAttackerTarget = 1.5f;
        private const float PriorityForNonAttackers = -0.5f;
        private const float PriorityForPlayerTarget = 0.1f;
        private const float PriorityForHostileTarget = 1.1f;
        private const float PriorityForPassiveTarget = -0.5f;
        private const float PriorityForActiveTarget = 0.5f;
        /// <summary>
        /// Multiplied by the current star count when a police NPC scores the player.
        /// </summary>
        private const float PriorityForCriminalStar = 5f;
        private const float PriorityForBattlefieldMember = 0.5f;

        #region Battlefield

        private const float BattlefieldActualPeriod = 0.5f;

        #endregion

        /// <summary>
        /// Turns off automatic position and rotation updates and disables each agent before pooling
        /// it, so an agent only computes paths and is switched on solely while it serves a request.
        /// </summary>
        public void PostResolved()
        {
            npcStatesSlowUpdate = new SlowUpdateProc(ProcessNPCStates, ProcessNPCTime);
            refreshTargetsSlowUpdate = new SlowUpdateProc(RefreshNPCTargetsList, RefreshTargetsListPeriod);
            for (int i = 0; i < navMeshAgents.Length; i++)
            {
                var agent = navMeshAgents[i];
                agent.updatePosition = false;
                agent.updateRotation = false;
                agent.enabled = false;
                freeAgents.Enqueue(agent);
            }
        }

        /// <summary>
        /// Applies ranged, explosive or collision damage to an NPC. It subtracts HP, kills the NPC
        /// when HP reaches zero, stores the hit, kicks the ragdoll, emits effects, then notifies
        /// the quest, police and experience systems. LastHit is updated only after NPCDie, so a
        /// death that switches the NPC to Ragdoll kicks with the previous hit. The kick further
        /// down then applies this hit, because the state is Ragdoll by that point.
        /// </summary>
        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos,
            Vector3 hitDir)
        {
            // Hits on IDs this manager does not own are ignored.
            var container = GetNPCContainerByID(ownerID);
            if (container == null)
            {
                return;
            }

            // Recording the attacker gives it PriorityForAttackerTarget when this NPC next picks a
            // target.
            container.AttackedByID(otherID);

            if (!container.Status.IsDead && Random.Range(0f, 1f) <= hitVocalizeChance)
            {
                soundManager.Play(container.Status.NPCInfo.VocalizeHit, container.Presenter.GetTransform(), 1);
            }

            // HP is not clamped and can go below zero.
            container.Status.CurrentHP -= damage;

            var isDie = false;

            // Position and HP are read before NPCDie, which can swap the presenter and model.
            var bloodParticlePos = container.Presenter.GetTransform().position;
            var curHP = container.Status.CurrentHP;
            var maxHP = container.Status.NPCInfo.MaxHealth;

            // The IsDead check means repeated hits on a corpse never run the death path a second
            // time.
            if (container.Status.CurrentHP <= 0 && !container.Status.IsDead)
            {
                isDie = true;
                NPCDie(container);
            }

            container.LastHit.SetHit(damage, Time.time, hitPos, hitDir, damageType);

            // Only an NPC already in Ragdoll or Aerostat state is kicked here, and never by
            // Collision damage.
            if (IsNeedKickRagdoll(container.CurrentState, damageType))
            {
                KickRagdoll(container);
            }

            EmitHitParticle(damageType, hitPos, hitDir);

            if (isDie)
            {
                questManager.NpcKilledAction(ownerID, otherID, container.Presenter.GetTransform().position,
                    container.Status.NPCInfo.Fraction);
            }
            else
            {
                questManager.NPCChangeHPAction(ownerID, otherID, bloodParticlePos,
                    container.Status.NPCInfo.Fraction, curHP, maxHP);
            }

            // A direct hit by the player creates a criminal event for a hit or for a kill, and a
            // kill also grants experience. A hit whose source is the player's car reports only
            // kills. Explode passes -1 as the source, so it adds no criminal event unless -1
            // matches one of these IDs.
            var playerID = playerManager.GetPlayerID();

            if (otherID == playerID)
            {
                if (isDie)
                {
                    policeManager.PlayerCreateCriminal(Criminal.KillNPC, ownerID,
                        playerManager.GetPlayerPosition());

                    expManager.AddExperience(ExperienceGainEventType.KillNpc);
                }
                else
                {
                    policeManager.PlayerCreateCriminal(Criminal.RangeHitNPC, ownerID,
                        playerManager.GetPlayerPosition());
                }
            }
            else if (playerManager.IsCarIDPlayer(otherID))
            {
                if (isDie)
                {
                    policeManager.PlayerCreateCriminal(Criminal.KillNPC, ownerID,
                        playerManager.GetPlayerPosition());

                    expManager.AddExperience(ExperienceGainEventType.KillNpc);
                }
            }
        }

        /// <summary>
        /// The answer depends only on the dead flag; the hit position and direction play no part.
        /// An unknown ID returns false.
        /// </summary>
        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            var container = GetNPCContainerByID(targetID);

            if (container == null)
            {
                return false;
            }

            return !container.Status.IsDead;
        }

        /// <summary>
        /// Melee variant of Hit. A hit on a ragdoll blocks standing up, blood appears only for
        /// positive damage, and the MeleeHitted reaction fires only for a living, non-ragdoll NPC
        /// that took nonzero damage. Unlike Hit, it never kicks the ragdoll, and it ignores hits
        /// from the player's car.
        /// </summary>
        public void HitMelee(int ownerID, int otherID, float damage, Vector3 hitPos, Vector3 hitDirection,
            DamageType damageType)
        {
            var container = GetNPCContainerByID(ownerID);
            if (container == null)
            {
                return;
            }

            container.AttackedByID(otherID);

            // Keeps a knocked-down NPC on the ground while it is being beaten.
            if (container.CurrentState == NPCState.Ragdoll)
            {
                container.RagdollController.SetStandUpState(false);
            }

            container.Status.CurrentHP -= damage;
            if (damage > 0)
            {
                EmitMeleeHitParticle(hitPos, damageType, container);
            }

            var isDie = false;

            var pos = container.Presenter.GetTransform().position;
            var curHP = container.Status.CurrentHP;
            var maxHP = container.Status.NPCInfo.MaxHealth;

            if (container.Status.CurrentHP <= 0 && !container.Status.IsDead)
            {
                isDie = true;
                NPCDie(container);
            }

            // NPCDie switches a dying NPC to Ragdoll, so both the isDie and state checks keep a
            // dead NPC from playing a hit reaction.
            if (!isDie && container.CurrentState != NPCState.Ragdoll && damage != 0)
            {
                container.Controller.MeleeHitted();
            }

            if (isDie)
            {
                questManager.NpcKilledAction(ownerID, otherID, container.Presenter.GetTransform().position,
                    container.Status.NPCInfo.Fraction);
            }
            else
            {
                questManager.NPCChangeHPAction(ownerID, otherID, pos, container.Status.NPCInfo.Fraction, curHP, maxHP);
            }

            var playerID = playerManager.GetPlayerID();

            if (otherID == playerID)
            {
                if (isDie)
                {
                    policeManager.PlayerCreateCriminal(Criminal.KillNPC, ownerID,
                        playerManager.GetPlayerPosition());
                    expManager.AddExperience(ExperienceGainEventType.KillNpc);
                }
                else
                {
                    policeManager.PlayerCreateCriminal(Criminal.MeleeHitNPC, ownerID,
                        playerManager.GetPlayerPosition());
                }
            }

            // Replaces LastHit with a new object instead of calling SetHit as Hit does, and sets
            // no damage value on it.
            container.LastHit = new LastHit
            {
                Time = Time.time,
                DamageType = damageType,
                HitDirection = hitDirection,
                HitPosition = hitPos
            };
        }

        /// <summary>
        /// Clears the caller's dictionary and fills it with every living NPC keyed by ID. The
        /// presenters can be dummy, smart or ragdoll ones.
        /// </summary>
        public void GetPresenters(ref Dictionary<int, INPCPresenter> presenters)
        {
            presenters.Clear();
            for (int i = 0; i < containers.Count; i++)
            {
                if (!containers[i].Status.IsDead)
                {
                    presenters.Add(containers[i].Status.NPCID, containers[i].Presenter);
                }
            }
        }

        /// <summary>
        /// Like GetPresenters, but also leaves out NPCs hanging from a balloon. AerostatController
        /// is non-null only while in Aerostat state, because ChangeNPCState clears it on leaving
        /// that state.
        /// </summary>
        public void GetPresentersForFight(ref Dictionary<int, INPCPresenter> presenters)
        {
            presenters.Clear();
            for (int i = 0; i < containers.Count; i++)
            {
                var container = containers[i];
                if (container.Status.IsDead || container.AerostatController != null)
                {
                    continue;
                }

                presenters.Add(container.Status.NPCID, container.Presenter);
            }
        }

        /// <summary>
        /// Creates an NPC from its database entry at full health and returns the new runtime ID
        /// that every other call uses. The NPC starts in Waiting and becomes Smart only if it ranks
        /// within MaxActiveNPC in the immediate ProcessNPCStates pass.
        /// </summary>
        public int SpawnSmartNPC(string npcName, Vector3 position, Quaternion rotation)
        {
            var npcInfo = databaseManager.GetInfo<NPCInfo>(npcName);

            var npcModel = poolManager.GetFromPool(npcInfo.ModelPrefab, position, rotation);

            var status = new NPCStatus
            {
                NPCID = runtimeGeneratorID.GetUniqueID(),
                NPCInfo = npcInfo,
                CurrentHP = npcInfo.MaxHealth,
                IsDead = false
            };

            TakeControllAboveNPC(npcModel, status);

            return status.NPCID;
        }

        public void RemoveAllNotQuestActorNPC()
        {
            // Walks backwards because RemoveNPC removes entries from containers.
            for (int i = containers.Count - 1; i >= 0; i--)
            {
                var container = containers[i];
                if (container.Status.NPCInfo.PreferedBehaviour != NPCBehaviourType.QuestActor1)
                {
                    RemoveNPC(container);
                }
            }
        }

        /// <summary>
        /// Builds the weapon configs, movement controller and behaviour controller for a pooled
        /// model, then registers the container. SetBehaviourToController throws before the
        /// container is added if the behaviour type has no graph. The first ChangeNPCState call
        /// leaves the initial None state for Waiting, which attaches a dummy presenter.
        /// ProcessNPCStates then runs at once, so a high-priority NPC can become Smart in the same
        /// frame.
        /// </summary>
        public void TakeControllAboveNPC(GameObject npcModel, NPCStatus status)
        {
            var modelHelper = npcModel.GetComponent<ModelHelper>();

            var weapons = PrepareWeapons(status);

            var controller = new NPCController(context, weapons, soundManager);
            var behaviourController = new NPCBehaviourController(context, controller, status.NPCID);

            SetBehaviourToController(behaviourController, status.NPCInfo.PreferedBehaviour);

            var container = new NPCContainer(controller, status, behaviourController)
            {
                NPCModelInstance = npcModel,
                ModelHelper = modelHelper
            };

            containers.Add(container);

            questManager.ActivateSmartNPCAction(status.NPCID);

            ChangeNPCState(container, NPCState.Waiting);
            npcStatesSlowUpdate.CallTick(true);
            ProcessNPCStates();
        }

        /// <summary>
        /// If the NPC is already a ragdoll, this only blocks standing up; otherwise it drops the
        /// NPC into a ragdoll. The ID must belong to a managed NPC.
        /// </summary>
        public void DropNPCToRagdoll(int id)
        {
            var container = GetNPCContainerByID(id);

            if (container.CurrentState == NPCState.Ragdoll)
            {
                container.RagdollController.SetStandUpState(false);
            }
            else
            {
                ChangeNPCState(container, NPCState.Ragdoll);
            }
        }

        public PhysicMaterial GetHighFrictionMaterial()
        {
            return highFrictionMaterial;
        }

        public PhysicMaterial GetZeroFrictionMaterial()
        {
            return zeroFrictionMaterial;
        }

        public LayerMask GetGroundLayerMask()
        {
            return groundLayerMask;
        }

        /// <summary>
        /// Forwards a sensor event to the controller of the Smart NPC that owns the presenter,
        /// matched by reference. The first match ends the search.
        /// </summary>
        public void PresenterSensorBlocked(SmartNPCPresenter presenter, CollisionSensorType sensorType)
        {
            for (int i = 0; i < containers.Count; i++)
            {
                var container = containers[i];
                if (container.CurrentState == NPCState.Smart && container.Presenter as SmartNPCPresenter == presenter)
                {
                    container.Controller.SensorBlocked(sensorType);
                    return;
                }
            }
        }

        /// <summary>
        /// True for NPCs in Ragdoll or Aerostat state, unless the damage came from a collision.
        /// </summary>
        private bool IsNeedKickRagdoll(NPCState npcState, DamageType damageType)
        {
            return (npcState == NPCState.Ragdoll || npcState == NPCState.Aerostat) &&
                   damageType != DamageType.Collision;
        }

        /// <summary>
        /// Each frame, serves path requests, then updates Smart controllers and behaviours, updates
        /// ragdolls, and removes dead ragdolls past DeadRagdollLifeTime and NPCs outside active
        /// sectors. Removals made in the inactive-sector branch are reported to the quest manager
        /// after the loop.
        /// </summary>
        void Update()
        {
            ProcessPathRequests();

            removedNPCFromInactiveSectors.Clear();
            for (int i = 0; i < containers.Count; i++)
            {
                var container = containers[i];
                if (container.CurrentState == NPCState.Smart)
                {
                    container.Controller.ProcessUpdate();
                    container.BehaviourController.ProcessUpdate();
                    // The literal "None" in VocalizeTaunt means the NPC has no taunt sound.
                    if (container.Status.NPCInfo.VocalizeTaunt != "None")
                    {
                        var tauntSoundName = container.Status.NPCInfo.VocalizeTaunt;
                        if (Time.time - lastTauntTime > tauntDeltaTime &&
                            Random.Range(0f, 1f) < tauntChance)
                        {
                            soundManager.Play(tauntSoundName, container.Presenter.GetTransform(), 1);
                            lastTauntTime = Time.time;
                        }
                    }
                }

                if (container.CurrentState == NPCState.Ragdoll)
                {
                    container.RagdollController.ProcessUpdate();
                    if (container.Status.IsDead && Time.time - container.Status.NPCDieTime >= DeadRagdollLifeTime)
                    {
                        RemoveNPC(container);
                    }
                }

                // Only NPCs whose RemovableInactiveSector flag is set are removed for leaving the
                // active sectors; the flag is true by default.
                if (container.RemovableInactiveSector &&
                    !sectorManager.IsInActiveSector(container.Presenter.GetTransform().position))
                {
                    removedNPCFromInactiveSectors.Add(container.Status.NPCID);
                    RemoveNPC(container);
                }
            }

            for (var i = 0; i < removedNPCFromInactiveSectors.Count; i++)
            {
                questManager.NPCRemoveFromInactiveSector(removedNPCFromInactiveSectors[i]);
            }
        }

        /// <summary>
        /// Physics-rate work: Smart controllers and balloon controllers step here. The two
        /// slow-update procs advance here, and one NPC per step gets its water check.
        /// </summary>
        private void FixedUpdate()
        {
            for (int i = 0; i < containers.Count; i++)
            {
                var container = containers[i];
                if (container.CurrentState == NPCState.Smart)
                {
                    container.Controller.ProcessFixedUpdate();
                }

                if (container.CurrentState == NPCState.Aerostat)
                {
                    container.AerostatController.ProceedFixedUpdate();
                }
            }

            npcStatesSlowUpdate.ProceedOnFixedUpdate(-1f);
            refreshTargetsSlowUpdate.ProceedOnFixedUpdate(-1f);
            ProcessWater();
        }

        /// <summary>
        /// Builds one weapon config per UsedWeapons entry. A range weapon gets a full clip loaded
        /// plus a reserve of 100000 clips, so a clip size of 30 gives 30 loaded and 3,000,000 in
        /// reserve. Any other weapon gets no ammo and shoot and reload speeds of 1.
        /// </summary>
        private NPCWeaponConfig[] PrepareWeapons(NPCStatus status)
        {
            var weaponConfigs = new NPCWeaponConfig[status.NPCInfo.UsedWeapons.Length];

            for (var i = 0; i < status.NPCInfo.UsedWeapons.Length; i++)
            {
                var weaponName = status.NPCInfo.UsedWeapons[i].weaponName;
                var weaponInfo = databaseManager.GetInfo<NPCWeaponInfo>(weaponName);
                var rangeWeaponInfo = weaponInfo as IRangeWeapon;

                weaponConfigs[i] = new NPCWeaponConfig
                {
                    Weapon = weaponInfo,
                    ExistingAmmo = rangeWeaponInfo != null
                        ? rangeWeaponInfo.CartridgeClipSize * 100000
                        : 0,
                    CartridgeAmmo = rangeWeaponInfo != null ? rangeWeaponInfo.CartridgeClipSize : 0,
                    PositionOffset = status.NPCInfo.UsedWeapons[i].PositionOffset,
                    RotationOffset = status.NPCInfo.UsedWeapons[i].RotationOffset,
                    ShootSpeed = rangeWeaponInfo != null ? rangeWeaponInfo.FireRate : 1f,
                    ReloadSpeed = rangeWeaponInfo != null ? rangeWeaponInfo.ReloadSpeed : 1f
                };
            }

            return weaponConfigs;
        }

        /// <summary>
        /// Ragdoll controllers also run after animation each frame.
        /// </summary>
        void LateUpdate()
        {
            for (int i = 0; i < containers.Count; i++)
            {
                var container = containers[i];
                if (container.CurrentState == NPCState.Ragdoll)
                {
                    container.RagdollController.ProcessLateUpdate();
                }
            }
        }

        /// <summary>
        /// Checks one NPC per call and kills it if it is underwater and still alive. With 4 NPCs,
        /// each one is checked every 4th fixed step. The cursor wraps to 0 whenever it runs past
        /// the end, which also covers a list that shrank since the last call.
        /// </summary>
        private void ProcessWater()
        {
            if (containers.Count == 0)
            {
                return;
            }

            if (waterCheckIndex > containers.Count - 1)
            {
                waterCheckIndex = 0;
            }

            var container = containers[waterCheckIndex];
            if (waterManager.GetWaterInteractionType(container.Presenter.GetTransform().position) ==
                WaterInteractionType.Underwater && !container.Status.IsDead)
            {
                NPCDie(container);
            }

            waterCheckIndex++;
        }

        /// <summary>
        /// Sorts containers by descending activate priority, then promotes Waiting NPCs in the
        /// first MaxActiveNPC slots to Smart and demotes Smart NPCs beyond them to Waiting. Ragdoll
        /// and Aerostat NPCs keep their state; ragdolls score 0 and sink in the order. With 12
        /// NPCs, the two lowest-ranked Smart ones drop back to Waiting. List.Sort is unstable, so
        /// NPCs with equal priority may swap places between ticks.
        /// </summary>
        private void ProcessNPCStates()
        {
            if (containers.Count == 0)
            {
                return;
            }

            containers.Sort(comparer);

            for (int i = 0; i < containers.Count; i++)
            {
                var container = containers[i];

                if (i < MaxActiveNPC)
                {
                    if (container.CurrentState == NPCState.Waiting)
                    {
                        ChangeNPCState(container, NPCState.Smart);
                    }
                }
                else
                {
                    if (container.CurrentState == NPCState.Smart)
                    {
                        ChangeNPCState(container, NPCState.Waiting);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the state is unchanged. It tears down the old state (removing the
        /// balloon, dropping the ragdoll controller), then sets up the new one. CurrentState is
        /// assigned last on purpose, because SetNPCNewPresenter reads it as the previous state to
        /// decide whether to swap models.
        /// </summary>
        private void ChangeNPCState(NPCContainer container, NPCState newState)
        {
            if (container.CurrentState == newState)
            {
                return;
            }

            switch (container.CurrentState)
            {
                case NPCState.Aerostat:
                    aerostatManager.RemoveBallon(container.AerostatController.Ballon);
                    container.AerostatController = null;
                    break;
                case NPCState.Ragdoll:
                    container.RagdollController = null;
                    break;
            }

            switch (newState)
            {
                case NPCState.Smart:
                    ActivateNPC(container);
                    break;
                case NPCState.Waiting:
                    DeactivateNPC(container);
                    break;
                case NPCState.Ragdoll:
                    DropNPCToRagdoll(container);
                    break;
                case NPCState.Aerostat:
                    FillAerostat(container);
                    break;
            }

            container.CurrentState = newState;
        }

        /// <summary>
        /// Gives the controller the smart presenter that SetNPCNewPresenter just attached.
        /// </summary>
        private void ActivateNPC(NPCContainer container)
        {
            SetNPCNewPresenter(container, smartPresenterPrefab, NPCState.Smart);
            container.Controller.SetPresenter(container.Presenter as SmartNPCPresenter);
        }

        /// <summary>
        /// A dummy presenter plus the idle override chosen by the NPC's waiting type.
        /// </summary>
        private void DeactivateNPC(NPCContainer container)
        {
            SetNPCNewPresenter(container, dummyPresenterPrefab, NPCState.Waiting);

            var waitingAnim = GetWaitingAnimation(container.Status.NPCInfo.WaitingAnimType);
            container.Presenter.GetAnimator().runtimeAnimatorController = waitingAnim;
        }

        /// <summary>
        /// Each entry into Ragdoll creates a new ragdoll controller. That controller calls back
        /// into this manager (IsRagdollControllerCanStandUp and the stand-up or failed wake-up
        /// callbacks), which find the container by matching this instance.
        /// </summary>
        private void DropNPCToRagdoll(NPCContainer container)
        {
            SetNPCNewPresenter(container, ragdollNPCPresenter, NPCState.Ragdoll);
            var ragdollPresenter = (RagdollNPCPresenter) container.Presenter;
            container.RagdollController = new NPCRagdollController(this, ragdollPresenter.GetAnimator(),
                ragdollPresenter.GetTransform(), ragdollPresenter.GetModelHelper(), ragdollWakeUpGroundLayerMask);
        }

        /// <summary>
        /// Registers a balloon for this NPC and builds its controller. The presenter and model are
        /// not touched, so the NPC keeps the ragdoll it had when AttachAerostat moved it into
        /// Ragdoll first.
        /// </summary>
        private void FillAerostat(NPCContainer container)
        {
            var ballon = aerostatManager.RegisterAerostat(container.Status.NPCID, this);
            container.AerostatController =
                new AerostatController(AerostatAccelerationMultiplier, AerostatFollowAccelerationMultiplier);
            container.AerostatController.Init(ballon);
        }

        /// <summary>
        /// Blunt, Slice and Bullet hits spawn blood facing back along the hit direction. Blunt and
        /// Bullet also play an impact sound, and every other damage type emits nothing.
        /// </summary>
        private void EmitHitParticle(DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            switch (damageType)
            {
                case DamageType.Simple:
                    break;
                case DamageType.Blunt:
                    hitVFXParams.Set("Hit/Blood");
                    hitVFXParams.Set(hitPos, -hitDir);
                    vfxManager.PlayEffect(hitVFXParams);
                    soundManager.Play("Hit/Melee/Body", hitPos, 1);
                    break;
                case DamageType.Slice:
                    hitVFXParams.Set("Hit/Blood");
                    hitVFXParams.Set(hitPos, -hitDir);
                    vfxManager.PlayEffect(hitVFXParams);
                    break;
                case DamageType.Bullet:
                    hitVFXParams.Set("Hit/Blood");
                    hitVFXParams.Set(hitPos, -hitDir);
                    vfxManager.PlayEffect(hitVFXParams);
                    soundManager.Play("Hit/Bullet/Body", hitPos, 1);
                    break;
                case DamageType.Energy:
                    break;
                case DamageType.Water:
                    break;
                case DamageType.Collision:
                    break;
            }
        }

        /// <summary>
        /// Orients the blood against the NPC model's forward axis instead of the hit direction.
        /// Damage types without a case here, such as Bullet and Collision, emit nothing.
        /// </summary>
        private void EmitMeleeHitParticle(Vector3 hitPos, DamageType damageType, NPCContainer container)
        {
            switch (damageType)
            {
                case DamageType.Simple:
                    break;
                case DamageType.Blunt:
                    hitVFXParams.Set("Hit/Blood");
                    hitVFXParams.Set(hitPos, -container.NPCModelInstance.transform.forward);
                    vfxManager.PlayEffect(hitVFXParams);
                    soundManager.Play("Hit/Melee/Body", hitPos, 1);
                    break;
                case DamageType.Slice:
                    hitVFXParams.Set("Hit/Blood");
                    hitVFXParams.Set(hitPos, -container.NPCModelInstance.transform.forward);
                    vfxManager.PlayEffect(hitVFXParams);
                    break;
                case DamageType.Energy:
                    break;
                case DamageType.Water:
                    break;
            }
        }

        /// <summary>
        /// Swaps in a pooled presenter of the new prefab's type, unless the current one is already
        /// that type; so going from Aerostat to Ragdoll keeps the existing ragdoll. Going from
        /// Waiting or Smart to Ragdoll replaces the model with the ragdoll prefab and kicks it.
        /// Going from Ragdoll or Aerostat to anything else restores the normal model prefab. The
        /// old presenter is de-initialized and returned to the pool only after the new one has been
        /// taken.
        /// </summary>
        private void SetNPCNewPresenter(NPCContainer container, BaseNPCPresenter newPresenter, NPCState newState)
        {
            if (container.Presenter != null && container.Presenter.GetType() == newPresenter.GetType())
            {
                return;
            }

            // The model is detached from its current parent before the presenter swap.
            container.NPCModelInstance.transform.SetParent(null);

            var presenter = poolManager.GetFromPool<BaseNPCPresenter>(newPresenter);

            var lastState = container.CurrentState;

            if (lastState == NPCState.Waiting || lastState == NPCState.Smart)
            {
                if (newState == NPCState.Ragdoll)
                {
                    ChangeNPCModel(container, container.Status.NPCInfo.RagdollPrefab);
                    // The kick runs after ChangeNPCModel, so it uses the rigidbodies of the new
                    // ragdoll model.
                    KickRagdoll(container);
                }
            }
            else if (lastState == NPCState.Ragdoll || lastState == NPCState.Aerostat)
            {
                if (newState != NPCState.Ragdoll)
                {
                    ChangeNPCModel(container, container.Status.NPCInfo.ModelPrefab);
                }
            }

            if (container.Presenter != null)
            {
                container.Presenter.DeInit();
                poolManager.ReturnToPool(container.Presenter);
            }

            // Setup runs only after any model swap, so the presenter binds to the current
            // NPCModelInstance.
            presenter.Setup(context, container.NPCModelInstance, container.Status.NPCInfo.AnimatorAvatar,
                container.Status.NPCID);
            container.Presenter = presenter;

            if (newState == NPCState.Smart)
            {
                var npcAnimator = container.Status.NPCInfo.SmartOverrideAnimator;
                presenter.GetAnimator().runtimeAnimatorController =
                    npcAnimator == null ? defaultSmartAnimatorController : npcAnimator;
            }
        }

        /// <summary>
        /// Fetches the replacement model at the old model's pose and transfers the old
        /// ModelHelper's transforms while the new object is inactive, then reactivates it. The old
        /// model goes back to the pool, and the container's model and helper references are updated
        /// together.
        /// </summary>
        private void ChangeNPCModel(NPCContainer container, GameObject newModelPrefab)
        {
            var newNpcModel = poolManager.GetFromPool(
                newModelPrefab,
                container.NPCModelInstance.transform.position,
                container.NPCModelInstance.transform.rotation);

            var newModelHelper = newNpcModel.GetComponent<ModelHelper>();
            newModelHelper.gameObject.SetActive(false);
            ModelUtils.CopyModelTransforms(container.NPCModelInstance.GetComponent<ModelHelper>(),
                newModelHelper);
            newModelHelper.gameObject.SetActive(true);
            poolManager.ReturnToPool(container.NPCModelInstance);

            container.NPCModelInstance = newNpcModel;
            container.ModelHelper = newModelHelper;
        }

        /// <summary>
        /// Does nothing unless a hit younger than LastHitLiveTime is stored and the model has
        /// rigidbodies. It finds the rigidbody nearest the hit point and zeroes every body's
        /// velocity, then applies a 250 impulse along the hit direction at that point. A hit 0.4 s
        /// old is applied, while one 1.2 s old is skipped. For a dead NPC the death time is reset,
        /// so the corpse stays 5 s from the latest kick.
        /// </summary>
        private void KickRagdoll(NPCContainer container)
        {
            if (container.LastHit == null || !(Time.time - container.LastHit.Time < LastHitLiveTime) ||
                container.ModelHelper.Rigidbodies.Length == 0)
            {
                return;
            }

            var distance = Vector3.Distance(container.LastHit.HitPosition,
                container.ModelHelper.Rigidbodies[0].position);
            var forceRb = container.ModelHelper.Rigidbodies[0];

            for (var i = 0; i < container.ModelHelper.Rigidbodies.Length; i++)
            {
                var rb = container.ModelHelper.Rigidbodies[i];
                var tempDistance =
                    Vector3.Distance(container.LastHit.HitPosition, rb.position);
                if (distance > tempDistance)
                {
                    forceRb = rb;
                    distance = tempDistance;
                }

                container.ModelHelper.Rigidbodies[i].velocity = Vector3.zero;
            }

            if (container.Status.IsDead)
            {
                container.Status.NPCDieTime = Time.time;
            }

            forceRb.AddForceAtPosition(container.LastHit.HitDirection.normalized * RagdollKickForce,
                container.LastHit.HitPosition, ForceMode.Impulse);
        }

        /// <summary>
        /// First polls running requests and hands finished paths to their controllers, freeing the
        /// agents. Then it starts at most one queued request per frame, in first-in-first-out
        /// order. A request whose controller is no longer actual is discarded. The NPC position is
        /// snapped to the navmesh within 10 units before the agent is placed there, and if no point
        /// is found the request is dropped with a log message.
        /// </summary>
        private void ProcessPathRequests()
        {
            for (int i = 0; i < requestsInWork.Count; i++)
            {
                var request = requestsInWork[i];
                if (request.CheckComplete())
                {
                    RemoveRequest(request);
                }
            }

            if (pathRequests.Count > 0 && freeAgents.Count > 0)
            {
                var request = pathRequests[0];
                pathRequests.RemoveAt(0);
                if (!request.NPCController.IsActual)
                {
                    return;
                }

                NavMeshHit hit;
                if (NavMesh.SamplePosition(request.NPCController.GetNPCPosition(), out hit, 10f, NavMesh.AllAreas))
                {
                    // PathRequest is a struct, so the Agent and IsRunning values set here live
                    // only in the copy added to requestsInWork.
                    var agent = freeAgents.Dequeue();
                    request.Agent = agent;
                    request.IsRunning = true;
                    agent.transform.position = hit.position;
                    agent.enabled = true;
                    agent.SetDestination(request.TargetPoint);
                    requestsInWork.Add(request);
                }
                else
                {
                    Debug.Log("NPC placed out of navmesh!");
                }
            }
        }

        /// <summary>
        /// Because PathRequest equality compares only the controller and target point, List.Remove
        /// finds a matching copy regardless of its Agent or IsRunning values. A running request's
        /// agent is disabled and put back in the free queue.
        /// </summary>
        private void RemoveRequest(PathRequest pathRequest)
        {
            if (pathRequest.IsRunning)
            {
                requestsInWork.Remove(pathRequest);
                pathRequest.Agent.enabled = false;
                freeAgents.Enqueue(pathRequest.Agent);
            }
            else
            {
                pathRequests.Remove(pathRequest);
            }

            controllerToRequest.Remove(pathRequest.NPCController);
        }

        /// <summary>
        /// Marks the NPC dead and stamps the death time, drops loot, then makes sure it is a
        /// ragdoll that cannot stand up. Any path request for its controller is cancelled. Loot is
        /// dropped before the state change, so it appears at the presenter's position before any
        /// swap.
        /// </summary>
        private void NPCDie(NPCContainer container)
        {
            container.Status.IsDead = true;
            container.Status.NPCDieTime = Time.time;

            DropPickupOnDie(container);

            if (container.CurrentState == NPCState.Ragdoll)
            {
                container.RagdollController.SetStandUpState(false);
            }
            else
            {
                ChangeNPCState(container, NPCState.Ragdoll);
            }

            if (controllerToRequest.TryGetValue(container.Controller, out var request))
            {
                RemoveRequest(request);
            }
        }

        /// <summary>
        /// Picks one entry uniformly at random; the integer Random.Range excludes its upper bound,
        /// so with 3 entries the index is 0, 1 or 2. An empty list drops nothing.
        /// </summary>
        private void DropPickupOnDie(NPCContainer container)
        {
            var dropList = container.Status.NPCInfo.GetDropList();

            if (dropList.Length == 0)
            {
                return;
            }

            var randomDrop = dropList[Random.Range(0, dropList.Length)];

            var npcTransform = container.Presenter.GetTransform();

            pickupManager.CreatePickupNonConsumable(randomDrop.PickupName, randomDrop.Count,
                npcTransform.position, npcTransform.rotation);
        }

        /// <summary>
        /// Returns without effect if the container was already removed, which can happen when
        /// Update removes a dead ragdoll and then reaches the inactive-sector check for it.
        /// Otherwise it releases the balloon, the model, the presenter and both controllers before
        /// dropping the container.
        /// </summary>
        private void RemoveNPC(NPCContainer container)
        {
            if (!containers.Contains(container))
            {
                return;
            }

            if (container.CurrentState == NPCState.Aerostat)
            {
                aerostatManager.RemoveBallon(container.AerostatController.Ballon);
            }

            poolManager.ReturnToPool(container.Presenter.GetModel());

            container.Presenter.DeInit();
            poolManager.ReturnToPool(container.Presenter);
            container.Controller.DeInit();
            container.BehaviourController.DeInit();

            containers.Remove(container);
        }

        /// <summary>
        /// The first entry with a matching type wins; if none matches, this throws.
        /// </summary>
        private void SetBehaviourToController(NPCBehaviourController behaviourController, NPCBehaviourType behaviourType)
        {
            for (var i = 0; i < behaviours.Length; i++)
            {
                var behaviour = behaviours[i];
                if (behaviour.Type == behaviourType)
                {
                    behaviourController.SetBehaviourGraph(behaviour.Graph);
                    return;
                }
            }

            throw new Exception($"Not found behaviour graph with type '{behaviourType}'");
        }

        private AnimatorOverrideController GetWaitingAnimation(NPCWaitingType waitingType)
        {
            for (int i = 0; i < waitingAnimators.Length; i++)
            {
                var anims = waitingAnimators[i];
                if (anims.Type == waitingType)
                {
                    return anims.Animator;
                }
            }

            throw new Exception($"Not found NPC waiting animation with type: '{waitingType}'.");
        }

        /// <summary>
        /// Returns null when no NPC has this ID.
        /// </summary>
        private NPCContainer GetNPCContainerByID(int id)
        {
            for (int i = 0; i < containers.Count; i++)
            {
                var container = containers[i];
                if (container.Status.NPCID == id)
                {
                    return container;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by reference, and ChangeNPCState clears RagdollController when the NPC leaves
        /// Ragdoll. A callback from an outdated ragdoll controller therefore reaches this throw.
        /// </summary>
        private NPCContainer GetNPCContainerByRagdollController(NPCRagdollController ragdollController)
        {
            for (int i = 0; i < containers.Count; i++)
            {
                var container = containers[i];
                if (container.RagdollController == ragdollController)
                {
                    return container;
                }
            }

            throw new Exception("Not found NPC container associated with ragdoll controller.");
        }

        /// <summary>
        /// Puts the player first, always Active and in the player fraction. It then adds every
        /// living NPC, Active only while Smart and Passive otherwise, and finally lets the
        /// pedestrian manager append its own targets. The NPCs are in the list themselves;
        /// GetBestTargetForNPC skips each NPC's own ID.
        /// </summary>
        private void RefreshNPCTargetsList()
        {
            npcTargets.Clear();
            npcTargets.Add(new NPCTarget(
                playerManager.GetPlayerID(),
                playerManager.GetCurrentPlayerPresenter().GetTransform(),
                currentActorProcessor.GetNPCTargetOffset(),
                FractionType.Player,
                NPCTargetState.Active)
            );

            for (int i = 0; i < containers.Count; i++)
            {
                var container = containers[i];
                if (container.Status.IsDead)
                {
                    continue;
                }

                npcTargets.Add(new NPCTarget(
                    container.Status.NPCID,
                    container.Presenter.GetTransform(),
                    container.Status.NPCInfo.NPCShootOffset,
                    container.Status.NPCInfo.Fraction,
                    container.CurrentState == NPCState.Smart
                        ? NPCTargetState.Active
                        : NPCTargetState.Passive)
                );
            }

            pedestrianManager.FillNPCTargetsList(ref npcTargets);
        }

        /// <summary>
        /// Friendly targets and targets beyond SelectTargetRange score -1. Otherwise it sums
        /// bonuses for attacker, hostility, battlefield membership, activity and police stars; only
        /// a positive sum then gains facing, proximity and player bonuses. Example: a hostile,
        /// active, non-police attacker 15 units ahead scores 1.5 + 1.1 + 0.5 = 3.1, then 3.6 for
        /// facing, then 4.35 after adding 1 - 15/60. A neutral, passive non-attacker scores -0.5 -
        /// 0.5 = -1 and stops there.
        /// </summary>
        private float GetTargetPriority(NPCContainer container, NPCTarget target)
        {
            var relation = fractionManager.GetRelation(container.Status.NPCInfo.Fraction, target.Fraction);
            if (relation == Relation.Friendly)
            {
                return -1;
            }

            var distance = Vector3.Distance(container.Presenter.GetTransform().position, target.Transform.position);
            if (distance > SelectTargetRange)
            {
                return -1;
            }

            var priority = 0f;
            var isItPolice = container.Status.NPCInfo.Fraction == FractionType.Police;
            var isTargetPlayer = target.ID == playerManager.GetPlayerID();

            priority += container.IsWasAttackedByID(target.ID)
                ? PriorityForAttackerTarget
                : PriorityForNonAttackers;
            // Relations other than Hostile and Friendly add nothing.
            priority += relation == Relation.Hostile ? PriorityForHostileTarget : 0;
            priority += container.IsIDWasInBattlefield(target.ID)
                ? PriorityForBattlefieldMember
                : 0;
            switch (target.TargetState)
            {
                case NPCTargetState.Passive:
                    priority += PriorityForPassiveTarget;
                    break;
                case NPCTargetState.Active:
                    priority += PriorityForActiveTarget;
                    break;
            }

            // A police NPC scoring the player adds 5 per criminal star, so 2 stars add 10. With no
            // stars it subtracts 5, which usually pushes the player below zero.
            if (isItPolice && isTargetPlayer)
            {
                var criminalStars = policeManager.CurrentCriminalStars();
                if (criminalStars > 0)
                {
                    priority += PriorityForCriminalStar * criminalStars;
                }
                else
                {
                    priority -= PriorityForCriminalStar;
                }
            }

            if (priority > 0)
            {
                // In the NPC's local space, a non-negative z means the target is in front of it.
                var targetPos = container.Presenter.GetTransform().InverseTransformPoint(target.Transform.position);
                var isTargetInFrontVision = targetPos.z >= 0;
                priority += isTargetInFrontVision
                    ? PriorityForTargetInFrontVision
                    : PriorityForTargetOutFrontVision;
                priority += 1f - distance / SelectTargetRange;
                priority += priority > 0 && isTargetPlayer ? PriorityForPlayerTarget : 0;
            }

            return priority;
        }

        /// <summary>
        /// Queues a new request and cancels any earlier one from the same controller, whether it
        /// was still queued or already running. RemoveRequest also deletes the controller's
        /// dictionary entry, so the Add below cannot hit a duplicate key.
        /// </summary>
        public void AsyncGetPathToTarget(NPCController controller, Vector3 targetPoint)
        {
            var request = new PathRequest(controller, targetPoint);
            pathRequests.Add(request);

            if (controllerToRequest.TryGetValue(controller, out var existRequest))
            {
                RemoveRequest(existRequest);
            }

            controllerToRequest.Add(controller, request);
        }

        /// <summary>
        /// Called by the ragdoll controller; only a living NPC may stand up.
        /// </summary>
        public bool IsRagdollControllerCanStandUp(NPCRagdollController ragdollController)
        {
            var container = GetNPCContainerByRagdollController(ragdollController);

            return !container.Status.IsDead;
        }

        /// <summary>
        /// Standing up returns the NPC to Waiting, and the next ProcessNPCStates may promote it to
        /// Smart.
        /// </summary>
        public void RagdollControllerStandUp(NPCRagdollController ragdollController)
        {
            var container = GetNPCContainerByRagdollController(ragdollController);

            ChangeNPCState(container, NPCState.Waiting);
        }

        /// <summary>
        /// A failed wake-up attempt kills the NPC.
        /// </summary>
        public void RagdollControllerFailedWakeupAttempt(NPCRagdollController ragdollController)
        {
            var container = GetNPCContainerByRagdollController(ragdollController);

            NPCDie(container);
        }

        public bool IsContainsID(int id)
        {
            for (var i = 0; i < containers.Count; i++)
            {
                if (containers[i].Status.NPCID == id)
                {
                    return true;
                }
            }

            return false;
        }

        #region Battlefield

        /// <summary>
        /// Adds every member of battlefield bfID to this NPC's battlefield set, which gives them
        /// PriorityForBattlefieldMember in target scoring. Only objID and bfID are read.
        /// </summary>
        public void IDInBattlefield(int objID, int bfID, bool idIsMemberBf, Vector3 bfCenter, float bfRadius)
        {
            var container = GetNPCContainerByID(objID);
            if (container == null)
            {
                return;
            }

            battlefieldMemberInfos.Clear();
            battlefieldManager.GetBattlefieldMembers(bfID, ref battlefieldMemberInfos);

            for (var i = 0; i < battlefieldMemberInfos.Count; i++)
            {
                var memberInfo = battlefieldMemberInfos[i];
                container.AddBattlefieldMember(memberInfo.MemberID);
            }
        }

        #endregion

        /// <summary>
        /// Forces the NPC into Ragdoll, applies the damage through Hit with source -1 at the NPC's
        /// own position, then spreads the force evenly across its rigidbodies and blocks standing
        /// up. For example, a force of 1000 on 11 bodies gives about 90.9 each. Hit itself may also
        /// kick the ragdoll, because the NPC is a ragdoll by then.
        /// </summary>
        public void Explode(int id, Vector3 explosionDirection, float damage, DamageType damageType, float force,
            ForceMode applyForceMode)
        {
            var container = GetNPCContainerByID(id);

            if (container == null)
            {
                return;
            }

            ChangeNPCState(container, NPCState.Ragdoll);
            Hit(id, -1, damage, damageType, container.Presenter.GetTransform().position, explosionDirection);
            if (container.CurrentState == NPCState.Ragdoll)
            {
                container.RagdollController.SetStandUpState(false);
                var npcRigidbodies = container.Presenter.GetModelHelper().Rigidbodies;
                var forcePerBody = force / npcRigidbodies.Length;
                for (int i = 0; i < npcRigidbodies.Length; i++)
                {
                    npcRigidbodies[i].AddForce(explosionDirection * forcePerBody, applyForceMode);
                }
            }
        }

        /// <summary>
        /// Reacts only when ModelUtils judges the impact strong enough, which also yields the
        /// damage. A Waiting NPC sets the other rigidbody's velocity to the relative velocity. A
        /// ragdoll struck by another rigidbody is kept down, and any other non-balloon NPC is
        /// knocked into Ragdoll, with a criminal event if the player's car did it. Damage is
        /// applied with the Collision type, so Hit adds no extra kick. The first contact point is
        /// used, so the collision needs at least one contact.
        /// </summary>
        public void CollisionEnter(int ownerID, int otherID, Collision collision)
        {
            var container = GetNPCContainerByID(ownerID);
            if (container == null)
            {
                return;
            }

            if (ModelUtils.IsEnoughForceForRagdoll(collision, container.Presenter.GetTransform().forward,
                ForceCheckParametrs, out var damage))
            {
                var attachedRigidbody = collision.collider.attachedRigidbody;
                if (container.CurrentState == NPCState.Waiting && attachedRigidbody != null)
                {
                    attachedRigidbody.velocity = collision.relativeVelocity;
                }

                if (container.CurrentState == NPCState.Ragdoll && ownerID != otherID && attachedRigidbody != null)
                {
                    container.RagdollController.SetStandUpState(false);
                }
                else if (container.CurrentState != NPCState.Aerostat)
                {
                    ChangeNPCState(container, NPCState.Ragdoll);

                    if (playerManager.IsCarIDPlayer(otherID))
                    {
                        policeManager.PlayerCreateCriminal(Criminal.KnockNPCOnCar, ownerID,
                            playerManager.GetPlayerPosition());
                    }
                }

                Hit(ownerID, otherID, damage, DamageType.Collision, collision.contacts[0].point,
                    collision.relativeVelocity.normalized);
            }
        }

        /// <summary>
        /// Clears the list and adds the ID and position of each living police NPC.
        /// </summary>
        public void GetAlivePolicemansPositions(ref List<IDPosition> positions)
        {
            positions.Clear();

            var containersCount = containers.Count;
            for (int i = 0; i < containersCount; i++)
            {
                var container = containers[i];
                if (container.Status.NPCInfo.Fraction != FractionType.Police ||
                    container.Status.IsDead)
                {
                    continue;
                }

                var idPosition = new IDPosition
                {
                    ID = container.Status.NPCID,
                    pos = container.Presenter.GetTransform().position
                };
                positions.Add(idPosition);
            }
        }

        /// <summary>
        /// Always returns false; NPC police cannot be activated through this call.
        /// </summary>
        public bool MakePolicemanActive(int ID)
        {
            return false;
        }

        public bool IsIDPoliceman(int ID)
        {
            var container = GetNPCContainerByID(ID);
            if (container == null)
            {
                return false;
            }

            return container.Status.NPCID == ID && container.Status.NPCInfo.Fraction == FractionType.Police;
        }

        /// <summary>
        /// Replaces the graph of an existing NPC; an unknown ID is ignored, while an unmapped
        /// behaviour type throws.
        /// </summary>
        public void SetNPCBehaviour(int idNPC, NPCBehaviourType behaviourType)
        {
            var container = GetNPCContainerByID(idNPC);
            if (container != null)
            {
                SetBehaviourToController(container.BehaviourController, behaviourType);
            }
        }

        /// <summary>
        /// Overrides the constructor default of true, which lets Update remove the NPC once it
        /// leaves the active sectors.
        /// </summary>
        public void SetNPCRemovableInactiveSector(int idNPC, bool removableInactiveSector)
        {
            var container = GetNPCContainerByID(idNPC);
            if (container != null)
            {
                container.RemovableInactiveSector = removableInactiveSector;
            }
        }

        public Transform GetBestTargetForNPC(int idNPC)
        {
            return GetBestTargetForNPC(idNPC, out _);
        }

        /// <summary>
        /// Returns a cached target while it is younger than FoundTargetLifeTime, without rescoring.
        /// Otherwise it scores every entry in npcTargets except the NPC itself and keeps the first
        /// strictly highest score above zero. It throws for an unknown NPC. When nothing scores
        /// above zero it returns null with a zero offset and caches nothing, so the next call
        /// scores again.
        /// </summary>
        public Transform GetBestTargetForNPC(int idNPC, out Vector3 shootOffset)
        {
            shootOffset = Vector3.zero;

            if (lastFoundTargets.TryGetValue(idNPC, out var lastFoundTargetInfo))
            {
                if (Time.time - lastFoundTargetInfo.FoundTime <= FoundTargetLifeTime)
                {
                    shootOffset = lastFoundTargetInfo.ShootOffset;
                    return lastFoundTargetInfo.Transform;
                }
                else
                {
                    lastFoundTargets.Remove(idNPC);
                }
            }

            var container = GetNPCContainerByID(idNPC);

            if (container == null)
            {
                throw new Exception($"Not found NPC container with id '{idNPC}'.");
            }

            var bestTarget = new NPCTarget();
            var bestPriority = -1f;
            for (var i = 0; i < npcTargets.Count; i++)
            {
                var target = npcTargets[i];
                if (target.ID == idNPC)
                {
                    continue;
                }

                var priority = GetTargetPriority(container, target);

                if (priority > 0 && priority > bestPriority)
                {
                    bestTarget = target;
                    bestPriority = priority;
                }
            }

            if (bestTarget.Equals(default(NPCTarget)))
            {
                return null;
            }

            bestTarget.FoundTime = Time.time;
            // Any expired entry was removed above, so this Add cannot find the key already
            // present.
            lastFoundTargets.Add(idNPC, bestTarget);

            shootOffset = bestTarget.ShootOffset;
            return bestTarget.Transform;
        }

        public Transform GetTargetTransform(int id)
        {
            // Returns null for an unknown ID.
            return GetNPCContainerByID(id)?.Presenter.GetTransform();
        }

        public bool IsNPCAllRight(int id)
        {
            var container = GetNPCContainerByID(id);

            // True only for a living NPC in Waiting or Smart state. The ID must belong to a
            // managed NPC.
            return !container.Status.IsDead &&
                   (container.CurrentState == NPCState.Waiting || container.CurrentState == NPCState.Smart);
        }

        /// <summary>
        /// Hangs an NPC from a balloon. It first makes sure the NPC is a ragdoll, so ModelHelper
        /// holds the ragdoll model's rigidbodies. It then attaches to the rigidbody nearest the
        /// requested point, and every other rigidbody is set as a follower. The attach point is
        /// moved onto that body's collider surface and stored in local space. The balloon height is
        /// that point's y plus AerostatHeights.NPCHeight. Unknown IDs and NPCs already on a balloon
        /// are ignored.
        /// </summary>
        public void AttachAerostat(int targetID, Vector3 worldAttachPoint)
        {
            var container = GetNPCContainerByID(targetID);
            if (container == null || container.CurrentState == NPCState.Aerostat)
            {
                return;
            }

            if (container.CurrentState != NPCState.Ragdoll)
            {
                ChangeNPCState(container, NPCState.Ragdoll);
            }
            else
            {
                container.RagdollController.SetStandUpState(false);
            }

            var attachedRigidbody = container.ModelHelper.Rigidbodies[0];
            // Holds every rigidbody except the attached one; 11 bodies give 10 followers.
            var followRigidbodies = new Rigidbody[container.ModelHelper.Rigidbodies.Length - 1];
            followRigidbodies[0] = attachedRigidbody;

            var distance = float.MaxValue;
            int followIndex = 0;
            for (int i = 0; i < container.ModelHelper.Rigidbodies.Length; i++)
            {
                var rb = container.ModelHelper.Rigidbodies[i];
                var tempDistance = Vector3.Distance(rb.position, worldAttachPoint);
                if (tempDistance < distance)
                {
                    distance = tempDistance;
                    attachedRigidbody = rb;
                }
            }

            for (var i = 0; i < container.ModelHelper.Rigidbodies.Length; i++)
            {
                var rb = container.ModelHelper.Rigidbodies[i];
                if (attachedRigidbody == rb)
                {
                    continue;
                }

                followRigidbodies[followIndex] = rb;
                followIndex++;
            }

            worldAttachPoint = attachedRigidbody.GetComponent<Collider>().ClosestPoint(worldAttachPoint);
            var localAttachPoint = attachedRigidbody.transform.InverseTransformPoint(worldAttachPoint);

            // The Aerostat state must be entered before these calls, since FillAerostat creates
            // the AerostatController they use.
            ChangeNPCState(container, NPCState.Aerostat);

            container.AerostatController.Attach(attachedRigidbody, localAttachPoint);
            container.AerostatController.SetHeight(worldAttachPoint.y + AerostatHeights.NPCHeight);
            container.AerostatController.SetAdditionalFollowObjects(followRigidbodies);
        }

        /// <summary>
        /// The balloon methods below act only on an NPC currently in Aerostat state and quietly
        /// ignore any other.
        /// </summary>
        public void MoveAerostatToPoint(int attachedObjectId, Vector3 point)
        {
            var container = GetNPCContainerByID(attachedObjectId);
            if (container == null || container.CurrentState != NPCState.Aerostat)
            {
                return;
            }

            container.AerostatController.MoveToPoint(point);
        }

        /// <summary>
        /// Outputs null and a zero vector when the NPC is not hanging from a balloon.
        /// </summary>
        public void GetAttachPoint(int attachedObjectId, out Transform attachedTransform, out Vector3 localPoint)
        {
            var container = GetNPCContainerByID(attachedObjectId);
            if (container == null || container.CurrentState != NPCState.Aerostat)
            {
                attachedTransform = null;
                localPoint = Vector3.zero;
            }
            else
            {
                container.AerostatController.GetAttachPoint(out attachedTransform, out localPoint);
            }
        }

        /// <summary>
        /// Returns the NPC to Ragdoll; ChangeNPCState removes the balloon, and because the
        /// presenter is already a ragdoll one the body carries on falling with the same model.
        /// </summary>
        public void BlowBallon(int attachedObjectId)
        {
            var container = GetNPCContainerByID(attachedObjectId);
            if (container == null || container.CurrentState != NPCState.Aerostat)
            {
                return;
            }

            ChangeNPCState(container, NPCState.Ragdoll);
        }

        public void StopFollow(int attachedObjectId)
        {
            var container = GetNPCContainerByID(attachedObjectId);
            if (container == null || container.CurrentState != NPCState.Aerostat)
            {
                return;
            }

            container.AerostatController.StopFollow();
        }

        public float GetBallonHeight()
        {
            return AerostatHeights.NPCHeight;
        }

        /// <summary>
        /// Pairs a controller with a target point and, once started, the agent computing it.
        /// Equality uses only the controller and target point, so copies that differ in Agent or
        /// IsRunning still compare equal.
        /// </summary>
        private struct PathRequest
        {
            public NavMeshAgent Agent;
            public readonly NPCController NPCController;
            public readonly Vector3 TargetPoint;
            public bool IsRunning;

            public PathRequest(NPCController controller, Vector3 point)
            {
                NPCController = controller;
                TargetPoint = point;
                Agent = null;
                IsRunning = false;
            }

            /// <summary>
            /// Only valid once an agent is assigned. When the agent has finished path computation,
            /// the path corners are handed to the controller and true is returned.
            /// </summary>
            public bool CheckComplete()
            {
                if (!Agent.pathPending)
                {
                    NPCController.PathCalculated(Agent.path.corners);

                    return true;
                }
                else
                {
                    return false;
                }
            }

            #region Equality members

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;

                return obj is PathRequest && Equals((PathRequest) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Combines the two equality fields with the usual multiply-by-397 XOR,
                    // unchecked so the product may wrap.
                    return ((NPCController != null ? NPCController.GetHashCode() : 0) * 397) ^
                           TargetPoint.GetHashCode();
                }
            }

            private bool Equals(PathRequest other)
            {
                return Equals(NPCController, other.NPCController) && TargetPoint.Equals(other.TargetPoint);
            }

            #endregion
        }

        /// <summary>
        /// Per-NPC record that links the status, controllers, model, presenter, state and last hit.
        /// The attackers and battlefield member lists only grow, and duplicates are ignored.
        /// </summary>
        private class NPCContainer
        {
            public readonly NPCController Controller;
            public readonly NPCStatus Status;
            public readonly NPCBehaviourController BehaviourController;
            public NPCRagdollController RagdollController;
            public AerostatController AerostatController;
            public GameObject NPCModelInstance;
            public ModelHelper ModelHelper;

            public BaseNPCPresenter Presenter;
            public NPCState CurrentState;
            public LastHit LastHit = new LastHit();
            public bool RemovableInactiveSector;

            private readonly List<int> attackers;

            private readonly List<int> battlefieldMembers;

            public NPCContainer(NPCController controller, NPCStatus status, NPCBehaviourController behaviourController,
                bool removableInactiveSector = true)
            {
                Controller = controller;
                Status = status;
                BehaviourController = behaviourController;
                CurrentState = NPCState.None;
                RemovableInactiveSector = removableInactiveSector;

                attackers = new List<int>(5);

                battlefieldMembers = new List<int>(5);
            }

            /// <summary>
            /// Returns StartPriority cast to int, or 0 while the NPC is a ragdoll. A StartPriority
            /// of 7 gives 7, or 0 in Ragdoll, and any fraction is truncated.
            /// </summary>
            public int GetActivatePriority()
            {
                var priorityMult = CurrentState == NPCState.Ragdoll ? 0f : 1f;
                return (int) (Status.NPCInfo.StartPriority * priorityMult);
            }

            public void AttackedByID(int id)
            {
                if (attackers.Contains(id))
                {
                    return;
                }

                attackers.Add(id);
            }

            #region Battlefield

            public void AddBattlefieldMember(int id)
            {
                if (battlefieldMembers.Contains(id))
                {
                    return;
                }

                battlefieldMembers.Add(id);
            }

            #endregion

            public bool IsWasAttackedByID(int id)
            {
                return attackers.Contains(id);
            }

            #region Battlefield

            public bool IsIDWasInBattlefield(int id)
            {
                return battlefieldMembers.Contains(id);
            }

            #endregion
        }

        [Serializable]
        private class NPCBehaviour
        {
            public NPCBehaviourType Type;
            public NPCBehaviourGraph Graph;
        }

        [Serializable]
        private class NPCWaitingAnimators
        {
            public NPCWaitingType Type;
            public AnimatorOverrideController Animator;
        }

        private class ContainersComparer : IComparer<NPCContainer>
        {
            /// <summary>
            /// Orders by descending activate priority by comparing y with x; a null on either side
            /// counts as equal.
            /// </summary>
            public int Compare(NPCContainer x, NPCContainer y)
            {
                if (x == null || y == null)
                {
                    return 0;
                }

                var xPriority = x.GetActivatePriority();
                return y.GetActivatePriority().CompareTo(xPriority);
            }
        }

        private enum NPCState
        {
            /// <summary>
            /// State before the first ChangeNPCState call; no transition ever leads back to it.
            /// </summary>
            None,
            Waiting,
            Smart,
            Ragdoll,
            Aerostat,
        }
    }
}
