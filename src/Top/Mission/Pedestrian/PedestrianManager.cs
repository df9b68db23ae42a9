/*
 * Keeps a pool-backed crowd of lightweight pedestrians and stationary guards around the player,
 * and hands any of them to the NPC manager once something needs full NPC behaviour. A small state
 * machine, advanced one step per Update, does the work in this order: bucket spawner road points
 * by sector, read the active sectors, try to spawn a guard, try to spawn a walker, drop at most
 * one pedestrian that left the active sectors, wait one second, then read sectors again. Each
 * managed pedestrian is one container holding its status, pooled presenter, model and movement
 * controller in a shared list. Damage, explosion, collision, aerostat, battlefield and police
 * calls look the ID up in that list, detach the pedestrian, give it to the NPC manager, and
 * forward the same event there.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.DangerArea;
using Brarorix.Top.Mission.District;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.RoadSystem;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing.AerostatAttacher;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.Pedestrian
{
    [Brarorix.Injectro.Core.Singleton]
    [PostResolveDependency(typeof(ILoadSceneManager))]
    public class PedestrianManager : MonoBehaviour, IPedestrianManager
    {
        [Inject]
        private InjectroContext context;

        [Inject]
        private IDatabaseManager dataBase;

        [Inject]
        private IPoolManager poolManager;

        [Inject]
        private IRuntimeGeneratorID idGenerator;

        [Inject]
        private ISectorManager sectorManager;

        [Inject]
        private IRoadManager roadManager;

        [Inject]
        private INPCManager npcManager;

        [Inject]
        private IPlayerManager playerManager;

        [Inject]
        private ISoundManager soundManager;

        [Inject]
        private IPoliceManager policeManager;

        [Inject]
        private IBattlefieldManager battlefieldManager;

        [Inject]
        private IDangerAreaManager dangerAreaManager;

        [Inject]
        private ILoadSceneManager loadSceneManager;

        [Inject]
        private IDistrictManager districtManager;


        /// <summary>
        /// Accepted player-to-spawn-point distance for any new spawn, checked in AvailableSpawn.
        /// </summary>
        [SerializeField]
        [MinMaxRange(0, 1000)]
        private RangedFloat spawnNPCRange = new RangedFloat(30f, 150f);

        /// <summary>
        /// Smallest allowed gap between a walker spawn point and every managed pedestrian; guard
        /// points skip this test.
        /// </summary>
        [SerializeField]
        [Range(0f, 150f)]
        private float minDistanceBetweenNPCSpawn = 15f;

        /// <summary>
        /// Radius of the physics sphere that must be free of checkSpawnLayer colliders at a spawn
        /// point.
        /// </summary>
        [SerializeField]
        private float checkSpawnCollisionRadius = 2f;

        /// <summary>
        /// Consecutive failed attempts allowed in one spawn phase before it gives up for this
        /// cycle; one attempt is made per frame.
        /// </summary>
        [SerializeField]
        private int maxTrySpawnCount = 5;

        /// <summary>
        /// Cap on non-guard pedestrians only; guards are counted against maxGuardsCount.
        /// </summary>
        [SerializeField]
        private int maxPedestrianCount = 25;

        /// <summary>
        /// Cap on guards, including those added through SpawnGuardNPCOnPoint.
        /// </summary>
        [SerializeField]
        private int maxGuardsCount = 10;

        [SerializeField]
        private LayerMask groundLayerMask;

        [SerializeField]
        private LayerMask obstacleLayerMask;

        /// <summary>
        /// Layers that block a spawn in the CheckSphere test.
        /// </summary>
        [SerializeField]
        private LayerMask checkSpawnLayer;

        /// <summary>
        /// Walking speed given to walkers; guards get 0.
        /// </summary>
        [SerializeField]
        [Range(1.0f, 2.0f)]
        private float moveSpeed = 2f;

        /// <summary>
        /// Pooled prefab that must carry a DummyNPCPresenter; one instance wraps each pedestrian
        /// model.
        /// </summary>
        [SerializeField]
        private GameObject dummyNPCPresenterPrefab;

        /// <summary>
        /// Override controller assigned to every pedestrian's animator in CreatePedestrian.
        /// </summary>
        [SerializeField]
        private AnimatorOverrideController pedestrianAnimator;

        [SerializeField]
        private bool useRootMotionForMovePedestrian = false;

        [SerializeField]
        private AnimatorUpdateMode animatorUpdateModeForPedestrians;

        /// <summary>
        /// Number of sectors, read in Prepare and used only as the initial capacity of
        /// currentActiveSectors.
        /// </summary>
        private int sectorTotalCount;

        private int pointsTotalCount;

        /// <summary>
        /// Filled by the sector manager in ReadSectors; stays null until Prepare allocates it, so
        /// Prepare must run first.
        /// </summary>
        private List<int> currentActiveSectors;

        private int currentActiveSectorsCount;

        /// <summary>
        /// Failed-attempt counter shared by the guard and walker phases; reset on success and
        /// whenever a phase ends.
        /// </summary>
        private int currentTrySpawn;

        private float deltaTime;

        /// <summary>
        /// Starts at Inactive (the enum's first value), so nothing spawns until PostResolved or
        /// OnSceneLoad sets Prepare.
        /// </summary>
        private PedestrianManagerState currentState;

        private float transitionTime;

        private PedestrianManagerState nextState;

        /// <summary>
        /// Static generator with a fixed seed, so sector, point and type picks follow the same
        /// sequence each time the type is loaded.
        /// </summary>
        private static readonly System.Random random = new System.Random(1002);

        /// <summary>
        /// Every pedestrian under this manager's control; all ID lookups scan it linearly.
        /// </summary>
        private readonly List<PedestrianContainer> managedPedestrians = new List<PedestrianContainer>(100);

        /// <summary>
        /// Buffer of IDs chosen by FindOldPedestrian and consumed by RemoveOldPedestrian in the
        /// next step.
        /// </summary>
        private readonly List<int> removeIdPedestrians = new List<int>(100);

        /// <summary>
        /// Guard spawner points grouped by the sector they fall in; built in Prepare.
        /// </summary>
        private readonly Dictionary<int, List<RoadPoint>> sectorsToSpawnGuardPoints = new Dictionary<int, List<RoadPoint>>();

        /// <summary>
        /// Walker spawner points grouped by sector; built in Prepare.
        /// </summary>
        private readonly Dictionary<int, List<RoadPoint>> sectorsToSpawnMovedPoints = new Dictionary<int, List<RoadPoint>>();


        /// <summary>
        /// Thresholds passed to ModelUtils.IsEnoughForceForRagdoll when a collision decides whether
        /// a pedestrian becomes a ragdoll NPC.
        /// </summary>
        private static readonly ForceCheckParametrs ForceCheckParametrs = new ForceCheckParametrs()
        {
            BigMassForceMultipler = 4f,
            MinVelocityMagForBigMassMultipler = 0.2f
        };

        /// <summary>
        /// Reused buffer filled by the battlefield manager on each IDInBattlefield call.
        /// </summary>
        private List<BattlefieldMemberInfo> battlefieldMembers = new List<BattlefieldMemberInfo>();

        public LayerMask GroundLayerMask => groundLayerMask;

        public LayerMask ObstacleLayerMask => obstacleLayerMask;

        /// <summary>
        /// If a location scene is already loaded, starts the state machine at once. Otherwise it
        /// waits for the load event through OnSceneLoad.
        /// </summary>
        public void PostResolved()
        {
            if (loadSceneManager.IsAnyLocationSceneLoaded())
            {
                currentState = PedestrianManagerState.Prepare;
                return;
            }

            // Subscribed globally; OnSceneLoad removes this listener after the first Location
            // scene, so Prepare runs once per subscription.
            loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Global);
        }




        /// <summary>
        /// Places a guard of the named database type at an exact pose without AvailableSpawn
        /// checks. It gets a new unique ID and speed 0, and no road point is set. The new ID is
        /// returned so the caller can address it later.
        /// </summary>
        public int SpawnGuardNPCOnPoint(string npcName, Vector3 position, Quaternion rotation)
        {
            NPCInfo npcInfo = dataBase.GetInfo<NPCInfo>(npcName);
            NPCStatus status = new NPCStatus()
            {
                CurrentHP = npcInfo.MaxHealth,
                IsDead = false,
                NPCID = idGenerator.GetUniqueID(),
                NPCInfo = npcInfo
            };

            GameObject npcModel = poolManager.GetFromPool(npcInfo.ModelPrefab);
            npcModel.transform.position = position;
            npcModel.transform.rotation = rotation;

            PedestrianContainer pedestrian = CreatePedestrian(status, npcModel);
            pedestrian.Controller.MoveSpeed = 0f;
            pedestrian.IsGuard = true;

            managedPedestrians.Add(pedestrian);

            return status.NPCID;
        }

        /// <summary>
        /// Detaches a pedestrian and returns its status and model, or null with a null model when
        /// the ID is not managed. The controller is deinitialised, the presenter is deinitialised
        /// and returned to the pool, and the model is unparented. Ownership of the model passes to
        /// the caller, who must either pool it or hand it to the NPC manager.
        /// </summary>
        public NPCStatus RemovePedestrianControl(int id, out GameObject npcModel)
        {
            int foundIndex = GetIndexPedestrianById(id);
            if (foundIndex == -1)
            {
                npcModel = null;
                return null;
            }

            PedestrianContainer result = managedPedestrians[foundIndex];
            managedPedestrians.RemoveAt(foundIndex);

            result.Controller.Deinit();
            result.Controller = null;

            NPCStatus status = result.Status;
            result.Status = null;

            GameObject model = result.NPCModelInstance;
            // Unparenting first keeps the model out of the pool when the presenter object is
            // returned.
            model.transform.SetParent(null);

            result.Presenter.DeInit();
            poolManager.ReturnToPool(result.Presenter.GetTransform().gameObject);
            result.Presenter = null;

            result.Status = null;
            result = null;

            npcModel = model;
            return status;
        }

        /// <summary>
        /// Takes a model and its status back as a walker heading for the nearest pedestrian road
        /// point.
        /// </summary>
        public void AddPedestrianControl(NPCStatus status, GameObject npcModel)
        {
            PedestrianContainer pedestrian = CreatePedestrian(status, npcModel);
            pedestrian.Controller.MoveSpeed = moveSpeed;

            // The nearest point is found by squared distance, which keeps the same order as real
            // distance without a square root; with no pedestrian points, NextRoadPoint stays null.
            RoadPoint nearestPoint = null;
            float nearestDistance = float.MaxValue;
            for (int i = 0, count = roadManager.GetCountRoadPoints(RoadMapType.Pedestrian); i < count; i++)
            {
                RoadPoint point = roadManager.GetRoadPoint(i, RoadMapType.Pedestrian);
                float distance = (point.Point - npcModel.transform.position).sqrMagnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearestPoint = point;
                }
            }

            pedestrian.Controller.NextRoadPoint = nearestPoint;
            managedPedestrians.Add(pedestrian);
        }

        public bool IsContainsID(int id)
        {
            for (int pedestrianIndex = 0, count = managedPedestrians.Count; pedestrianIndex < count; pedestrianIndex++)
            {
                if (managedPedestrians[pedestrianIndex].Status.NPCID == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether a pedestrian caught in a battlefield turns into a full NPC. If the
        /// battlefield's only member comes from the player being in a danger area, only pedestrians
        /// of that area's fraction are handed over, and never when that fraction is Player. Any
        /// other membership hands the pedestrian over.
        /// </summary>
        public void IDInBattlefield(int objID, int bfID, bool idIsMemberBf, Vector3 bfCenter, float bfRadius)
        {
            int foundIndex = GetIndexPedestrianById(objID);
            if (foundIndex == -1)
            {
                return;
            }

            PedestrianContainer result = managedPedestrians[foundIndex];

            //handling fight between npcs
            bool needRemoveFromPedestrians = false;

            battlefieldMembers.Clear();
            battlefieldManager.GetBattlefieldMembers(bfID, ref battlefieldMembers);
            if (battlefieldMembers.Count == 1 && battlefieldMembers[0].SourceType == BfSourceType.PlayerInDangerArea)
            {
                FractionType dangerFraction = dangerAreaManager.GetActiveDangerAreaFraction();
                if (dangerFraction != FractionType.Player)
                {
                    if (dangerFraction == result.Status.NPCInfo.Fraction)
                    {
                        needRemoveFromPedestrians = true;
                    }                    
                }
            }
            else
            {
                needRemoveFromPedestrians = true;
            }

            if (needRemoveFromPedestrians)
            {
                // Removal must come before TakeControllAboveNPC, because it returns the status and
                // model the NPC manager needs.
                NPCStatus npcStatus = RemovePedestrianControl(objID, out GameObject model);
                npcManager.TakeControllAboveNPC(model, npcStatus);
            }
        }

        /// <summary>
        /// Explosions always turn a managed pedestrian into an NPC. The explosion is then replayed
        /// on the NPC manager under the same ID, which now refers to the handed-over NPC.
        /// </summary>
        public void Explode(int id, Vector3 explosionDirection, float damage, DamageType damageType, float force,
            ForceMode applyForceMode)
        {
            int foundIndex = GetIndexPedestrianById(id);
            if (foundIndex == -1)
            {
                return;
            }

            NPCStatus npcStatus = RemovePedestrianControl(id, out GameObject model);
            npcManager.TakeControllAboveNPC(model, npcStatus);

            npcManager.Explode(id, explosionDirection, damage, damageType, force, applyForceMode);
        }

        /// <summary>
        /// A collision matters only when ModelUtils judges the impact strong enough against the
        /// pedestrian's facing. In that case the bone cache is saved while the presenter still
        /// exists, the pedestrian is handed over, and the collision is replayed on the NPC manager.
        /// </summary>
        public void CollisionEnter(int ownerID, int otherID, Collision collision)
        {
            int foundIndex = GetIndexPedestrianById(ownerID);
            if (foundIndex == -1)
            {
                return;
            }

            PedestrianContainer result = managedPedestrians[foundIndex];
            if (ModelUtils.IsEnoughForceForRagdoll(collision, result.Presenter.GetTransform().forward, ForceCheckParametrs))
            {
                result.Presenter.GetModelHelper().SaveBonesCache();
                NPCStatus npcStatus = RemovePedestrianControl(ownerID, out GameObject model);
                npcManager.TakeControllAboveNPC(model, npcStatus);

                npcManager.CollisionEnter(ownerID, otherID, collision);

                Rigidbody otherRB = collision.collider.attachedRigidbody;
                if (otherRB != null)
                {
                    // Sets the other body's velocity to the collision's relative velocity after
                    // the handoff.
                    otherRB.velocity = collision.relativeVelocity;
                }
            }
        }

        /// <summary>
        /// Unlike collisions, any ranged hit hands the pedestrian over without a force test, then
        /// forwards the hit. The status is read before removal because RemovePedestrianControl
        /// clears it from the container.
        /// </summary>
        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos,
            Vector3 hitDir)
        {
            int foundIndex = GetIndexPedestrianById(ownerID);
            if (foundIndex == -1)
            {
                return;
            }

            PedestrianContainer pedestrianContainer = managedPedestrians[foundIndex];

            NPCStatus status = pedestrianContainer.Status;
            pedestrianContainer.Presenter.GetModelHelper().SaveBonesCache();
            RemovePedestrianControl(pedestrianContainer.Status.NPCID, out GameObject model);
            npcManager.TakeControllAboveNPC(model, status);

            npcManager.Hit(ownerID, otherID, damage, damageType, hitPos, hitDir);
        }

        /// <summary>
        /// False both for unknown IDs and for pedestrians whose status is marked dead.
        /// </summary>
        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            int foundIndex = GetIndexPedestrianById(targetID);
            if (foundIndex == -1)
            {
                return false;
            }

            return !managedPedestrians[foundIndex].Status.IsDead;
        }

        /// <summary>
        /// Same handoff order as Hit: save the bone cache, remove, give to the NPC manager, then
        /// forward the melee hit under the same ID.
        /// </summary>
        public void HitMelee(int ownerID, int otherID, float damage, Vector3 hitPosition, Vector3 hitDirection, DamageType damageType)
        {
            int foundIndex = GetIndexPedestrianById(ownerID);
            if (foundIndex == -1)
            {
                return;
            }

            PedestrianContainer pedestrianContainer = managedPedestrians[foundIndex];

            NPCStatus status = pedestrianContainer.Status;
            pedestrianContainer.Presenter.GetModelHelper().SaveBonesCache();
            RemovePedestrianControl(pedestrianContainer.Status.NPCID, out GameObject model);
            npcManager.TakeControllAboveNPC(model, status);

            npcManager.HitMelee(ownerID, otherID, damage, hitPosition, hitDirection, damageType);
        }

        /// <summary>
        /// Clears the dictionary and adds each living pedestrian's presenter under its ID;
        /// Dictionary.Add throws if two containers share an ID.
        /// </summary>
        public void GetPresenters(ref Dictionary<int, INPCPresenter> presenters)
        {
            presenters.Clear();

            for (int i = 0; i < managedPedestrians.Count; i++)
            {
                if (managedPedestrians[i].Status.IsDead)
                {
                    continue;
                }

                presenters.Add(managedPedestrians[i].Status.NPCID, managedPedestrians[i].Presenter);
            }
        }

        /// <summary>
        /// Appends to the list without clearing it and includes dead pedestrians; every entry is
        /// marked Passive with the NPC type's shoot offset and fraction.
        /// </summary>
        public void FillNPCTargetsList(ref List<NPCTarget> targetsList)
        {
            for (int i = 0; i < managedPedestrians.Count; i++)
            {
                PedestrianContainer item = managedPedestrians[i];
                targetsList.Add(new NPCTarget(item.Status.NPCID, item.Presenter.GetTransform(), item.Status.NPCInfo.NPCShootOffset,
                    item.Status.NPCInfo.Fraction, NPCTargetState.Passive));
            }
        }

        public Transform GetTargetTransform(int id)
        {
            int foundIndex = GetIndexPedestrianById(id);
            if (foundIndex == -1)
            {
                return null;
            }

            // Uses the presenter component's own transform, not GetTransform.
            return managedPedestrians[foundIndex].Presenter.transform;
        }

        /// <summary>
        /// Clears the list, then adds the ID and current presenter position of each managed
        /// pedestrian whose fraction is Police.
        /// </summary>
        public void GetAlivePolicemansPositions(ref List<IDPosition> positions)
        {
            positions.Clear();
            for (int i = managedPedestrians.Count, pedestrianIndex = 0; pedestrianIndex < i; pedestrianIndex++)
            {
                PedestrianContainer container = managedPedestrians[pedestrianIndex];
                if (container.Status.NPCInfo.Fraction == FractionType.Police)
                {
                    IDPosition idPosition = new IDPosition()
                    {
                        ID = container.Status.NPCID,
                        pos = container.Presenter.GetTransform().position
                    };

                    positions.Add(idPosition);
                }
            }
        }

        /// <summary>
        /// True only when the ID is a managed Police pedestrian that was detached and given to the
        /// NPC manager; any other ID leaves everything as it was.
        /// </summary>
        public bool MakePolicemanActive(int ID)
        {
            int foundIndex = GetIndexPedestrianById(ID);
            if (foundIndex == -1)
            {
                return false;
            }


            bool isIDPoliceman = managedPedestrians[foundIndex].Status.NPCInfo.Fraction == FractionType.Police;
            if (!isIDPoliceman)
            {
                return false;
            }

            NPCStatus status = RemovePedestrianControl(ID, out GameObject model);
            if (status == null || model == null)
            {
                return false;
            }
            npcManager.TakeControllAboveNPC(model, status);

            return true;
        }

        public bool IsIDPoliceman(int ID)
        {
            int foundIndex = GetIndexPedestrianById(ID);
            if (foundIndex == -1)
            {
                return false;
            }

            PedestrianContainer pedestrianContainer = managedPedestrians[foundIndex];
            return pedestrianContainer.Status.NPCID == ID && pedestrianContainer.Status.NPCInfo.Fraction == FractionType.Police;
        }

        /// <summary>
        /// Saves the bone cache, hands the pedestrian over, then forwards the attach so the NPC
        /// manager handles the aerostat.
        /// </summary>
        public void AttachAerostat(int targetID, Vector3 worldAttachPoint)
        {
            int foundIndex = GetIndexPedestrianById(targetID);
            if (foundIndex == -1)
            {
                return;
            }

            managedPedestrians[foundIndex].Presenter.GetModelHelper().SaveBonesCache();
            NPCStatus npcStatus = RemovePedestrianControl(targetID, out GameObject model);
            npcManager.TakeControllAboveNPC(model, npcStatus);

            npcManager.AttachAerostat(targetID, worldAttachPoint);
        }

        /// <summary>
        /// Returns the index of the first container with this ID, or -1; callers use -1 to ignore
        /// IDs they do not manage.
        /// </summary>
        private int GetIndexPedestrianById(int id)
        {
            for (int pedestrianIndex = 0, count = managedPedestrians.Count;
                pedestrianIndex < count; pedestrianIndex++)
            {
                if (managedPedestrians[pedestrianIndex].Status.NPCID == id)
                {
                    return pedestrianIndex;
                }
            }

            // Nothing Found
            return -1;
        }

        /// <summary>
        /// The state step runs before movement, so a pedestrian spawned this frame also gets its
        /// first controller update this frame.
        /// </summary>
        private void Update()
        {
            deltaTime = Time.deltaTime;

            HandleStateMachine();
            UpdateMove();
        }

        /// <summary>
        /// Only one state's work runs per frame. For example, a walker spawn needs at least
        /// ReadSectors, SpawnGuard and SpawnPedestrian on three separate frames.
        /// </summary>
        private void HandleStateMachine()
        {
            switch (currentState)
            {
                case PedestrianManagerState.Inactive:
                    break;
                case PedestrianManagerState.TimedTransition:
                    TimedTransition();
                    break;
                case PedestrianManagerState.Prepare:
                    Prepare();
                    break;
                case PedestrianManagerState.ReadSectors:
                    ReadSectors();
                    break;
                case PedestrianManagerState.SpawnGuard:
                    ProcessSpawnGuard();
                    break;
                case PedestrianManagerState.SpawnPedestrian:
                    SpawnPedestrian();
                    break;
                case PedestrianManagerState.FindOldPedestrian:
                    FindOldPedestrian();
                    break;
                case PedestrianManagerState.RemoveOldPedestrian:
                    RemoveOldPedestrian();
                    break;
            }
        }
        /// <summary>
        /// Reacts only to Location scenes; other scene types leave the manager idle and still
        /// subscribed.
        /// </summary>
        private void OnSceneLoad(SceneEventParametrs e)
        {

            if (e.SceneContainer.SceneType == SceneType.Location)
            {
                currentState = PedestrianManagerState.Prepare;
                loadSceneManager.RemoveListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Global);
            }

        }

        /// <summary>
        /// Queues at most one pedestrian per cycle because of the break: the first one, in list
        /// order, whose presenter is outside every active sector. Guards are included.
        /// </summary>
        private void FindOldPedestrian()
        {
            removeIdPedestrians.Clear();
            for (int i = managedPedestrians.Count, index = 0; index < i; index++)
            {
                var item = managedPedestrians[index];

                if (!sectorManager.IsInActiveSector(item.Presenter.GetTransform().position))
                {
                    removeIdPedestrians.Add(item.Status.NPCID);
                    break;
                }
            }

            currentState = PedestrianManagerState.RemoveOldPedestrian;
        }

        /// <summary>
        /// Each queued pedestrian is detached and its model returned to the pool, then the machine
        /// waits one second before reading sectors again.
        /// </summary>
        private void RemoveOldPedestrian()
        {
            for (int i = removeIdPedestrians.Count, index = 0; index < i; index++)
            {
                int id = removeIdPedestrians[index];

                RemovePedestrianControl(id, out GameObject npcModel);
                poolManager.ReturnToPool(npcModel);
            }

            SetTimedTransition(PedestrianManagerState.ReadSectors, 1f);
        }

        /// <summary>
        /// Tries one guard spawn per frame while under maxGuardsCount, with active sectors and
        /// tries left. A random active sector with no guard points, or a point rejected by
        /// AvailableSpawn, counts as a failed try and the phase repeats next frame. A success
        /// resets the tries and jumps to FindOldPedestrian, skipping the walker phase for this
        /// cycle. Running out of conditions moves on to SpawnPedestrian.
        /// </summary>
        private void ProcessSpawnGuard()
        {
            if (GetCountPedestrian(true) < maxGuardsCount
                && currentActiveSectorsCount > 0 && currentTrySpawn < maxTrySpawnCount)
            {
                // Picks a random index into the active sectors; assumes random.Range stays below
                // its upper bound.
                int sector = currentActiveSectors[random.Range(0, currentActiveSectorsCount)];
                if (sectorsToSpawnGuardPoints.ContainsKey(sector))
                {
                    List<RoadPoint> points = sectorsToSpawnGuardPoints[sector];
                    RoadPoint randomPoint = points[random.Range(0, points.Count)];
                    if (AvailableSpawn(randomPoint))
                    {
                        NPCInfo info = GetRandomNPCInfoForGuard(randomPoint.NPCsTypes);

                        // AddNewPedestrian gives it moveSpeed and a road point, and those are
                        // overridden right after so it stands still.
                        PedestrianContainer pedestrian = AddNewPedestrian(randomPoint, info);
                        pedestrian.Controller.MoveSpeed = 0f;
                        pedestrian.IsGuard = true;
                        managedPedestrians.Add(pedestrian);

                        currentTrySpawn = 0;
                        currentState = PedestrianManagerState.FindOldPedestrian;
                    }
                    else
                    {
                        currentTrySpawn++;
                        currentState = PedestrianManagerState.SpawnGuard;
                    }
                }
                else
                {
                    currentTrySpawn++;
                    currentState = PedestrianManagerState.SpawnGuard;
                }
            }
            else
            {
                currentTrySpawn = 0;
                currentState = PedestrianManagerState.SpawnPedestrian;
            }
        }

        /// <summary>
        /// Mirrors the guard phase for walkers, with maxPedestrianCount and the walker point
        /// buckets. For example, with maxTrySpawnCount 5 and no acceptable point, five frames of
        /// failed tries pass before it moves to FindOldPedestrian.
        /// </summary>
        private void SpawnPedestrian()
        {
            if (GetCountPedestrian(false) < maxPedestrianCount
                && currentActiveSectorsCount > 0 && currentTrySpawn < maxTrySpawnCount)
            {
                int sector = currentActiveSectors[random.Range(0, currentActiveSectorsCount)];
                if (sectorsToSpawnMovedPoints.ContainsKey(sector))
                {
                    List<RoadPoint> points = sectorsToSpawnMovedPoints[sector];
                    RoadPoint randomPoint = points[random.Range(0, points.Count)];
                    if (AvailableSpawn(randomPoint))
                    {
                        NPCInfo info = GetRandomNPCInfo(sector);

                        PedestrianContainer pedestrian = AddNewPedestrian(randomPoint, info);
                        managedPedestrians.Add(pedestrian);
                        currentTrySpawn = 0;
                        currentState = PedestrianManagerState.FindOldPedestrian;
                    }
                    else
                    {
                        currentTrySpawn++;
                        currentState = PedestrianManagerState.SpawnPedestrian;
                    }
                }
                else
                {
                    currentTrySpawn++;
                    currentState = PedestrianManagerState.SpawnPedestrian;
                }
            }
            else
            {
                currentTrySpawn = 0;
                currentState = PedestrianManagerState.FindOldPedestrian;
            }
        }

        /// <summary>
        /// Builds a walker-ready pedestrian from a spawn point. A new status at full health with a
        /// fresh ID is combined with a pooled model placed on the point. The spawn point itself
        /// becomes the controller's first target. The caller adds it to the managed list.
        /// </summary>
        private PedestrianContainer AddNewPedestrian(RoadPoint randomPoint, NPCInfo info)
        {
            Vector3 position = randomPoint.Point;
            NPCStatus status = new NPCStatus()
            {
                CurrentHP = info.MaxHealth,
                IsDead = false,
                NPCID = idGenerator.GetUniqueID(),
                NPCInfo = info
            };

            GameObject npcModel = poolManager.GetFromPool(info.ModelPrefab);
            RoadPoint nextPoint = GetNextPoint(randomPoint);
            npcModel.transform.position = randomPoint.Point;
            // The model faces the first linked point when there is one; otherwise it gets the
            // identity rotation.
            if (nextPoint != null)
            {
                npcModel.transform.forward = nextPoint.Point - npcModel.transform.position;
            }
            else
            {
                npcModel.transform.rotation = Quaternion.identity;
            }
            PedestrianContainer pedestrian = CreatePedestrian(status, npcModel);
            pedestrian.Controller.NextRoadPoint = randomPoint;
            pedestrian.Controller.MoveSpeed = moveSpeed;
            return pedestrian;
        }

        /// <summary>
        /// Follows only the first linked index of the point; null when the list is null or empty.
        /// </summary>
        private RoadPoint GetNextPoint(RoadPoint point)
        {
            if (point.LinkedPointIndexes == null)
            {
                return null;
            }

            if (point.LinkedPointIndexes.Count > 0)
            {
                return roadManager.GetRoadPoint(point.LinkedPointIndexes[0], RoadMapType.Pedestrian);
            }

            return null;
        }

        /// <summary>
        /// Wraps a model in a pooled presenter and a new controller. The presenter is set up with
        /// the model, the avatar and the ID, the traffic sensor is moved to the type's offset,
        /// every model collider is enabled, and the shared animator override is assigned. Each
        /// animation set ID of the NPC type is resolved from the database. The container is not
        /// added to managedPedestrians here.
        /// </summary>
        private PedestrianContainer CreatePedestrian(NPCStatus status, GameObject npcModel)
        {
            NPCInfo npcInfo = status.NPCInfo;

            DummyNPCPresenter presenter = poolManager.GetFromPool(dummyNPCPresenterPrefab)
                .GetComponent<DummyNPCPresenter>();
            presenter.Setup(context, npcModel, status.NPCInfo.AnimatorAvatar, status.NPCID);
            Transform forwardTrafficSensor = presenter.GetForwardTrafficSensor();
            forwardTrafficSensor.localPosition = npcInfo.ForwardSensorOffset;

            var modelHelper = npcModel.GetComponent<ModelHelper>();
            for (int i = 0, count = modelHelper.Colliders.Length; i < count; i++)
            {
                modelHelper.Colliders[i].enabled = true;
            }

            presenter.GetAnimator().runtimeAnimatorController = pedestrianAnimator;

            List<PedestrianAnimationSetInfo> animationSetInfos = new List<PedestrianAnimationSetInfo>();
            if (npcInfo.AnimationSetIdList != null)
            {
                for (int i = 0; i < npcInfo.AnimationSetIdList.Length; i++)
                {
                    animationSetInfos.Add(dataBase.GetInfo<PedestrianAnimationSetInfo>(npcInfo.AnimationSetIdList[i]));
                }
            }
            // The controller receives this manager and the road manager, and uses the sensor
            // half-extents from the NPC type.
            PedestrianController controller = new PedestrianController(npcInfo.SensorHalfExtends, presenter.GetTransform(), forwardTrafficSensor, presenter.GetAnimator(), roadManager, this, animationSetInfos, useRootMotionForMovePedestrian, animatorUpdateModeForPedestrians);

            return new PedestrianContainer()
            {
                Controller = controller,
                NPCModelInstance = npcModel,
                Presenter = presenter,
                Status = status
            };
        }

        /// <summary>
        /// Picks one of the point's listed type names at random and loads its NPCInfo.
        /// </summary>
        private NPCInfo GetRandomNPCInfoForGuard(List<string> guardsTypes)
        {
            return dataBase.GetInfo<NPCInfo>(guardsTypes[random.Range(0, guardsTypes.Count)]);
        }

        /// <summary>
        /// A police spawn requested by the police manager takes priority; otherwise the district
        /// manager supplies the pedestrian type for the sector.
        /// </summary>
        private NPCInfo GetRandomNPCInfo(int sector)
        {
            if (policeManager.NeedSpawnPolicePedestrian(out var ID))
            {
                return dataBase.GetInfo<NPCInfo>(ID);
            }

            return dataBase.GetInfo<NPCInfo>(districtManager.GetPedestrianForSector(sector));
        }

        /// <summary>
        /// Refreshes the active sector list in place and starts a new spawn cycle with the guard
        /// phase.
        /// </summary>
        private void ReadSectors()
        {
            sectorManager.GetAllActiveSectors(ref currentActiveSectors);
            currentActiveSectorsCount = currentActiveSectors.Count;
            currentState = PedestrianManagerState.SpawnGuard;
        }

        /// <summary>
        /// One-time indexing of pedestrian road points. Each spawner point goes into the guard or
        /// walker bucket of the sector containing its position, and non-spawner points are ignored.
        /// Both buckets are cleared first, so running Prepare again rebuilds them rather than
        /// doubling entries.
        /// </summary>
        private void Prepare()
        {
            sectorTotalCount = sectorManager.GetSectorCount();
            pointsTotalCount = roadManager.GetCountRoadPoints(RoadMapType.Pedestrian);

            sectorsToSpawnMovedPoints.Clear();
            sectorsToSpawnGuardPoints.Clear();

            currentActiveSectors = new List<int>(sectorTotalCount);

            for (int pointIndex = 0; pointIndex < pointsTotalCount; pointIndex++)
            {
                RoadPoint point = roadManager.GetRoadPoint(pointIndex, RoadMapType.Pedestrian);
                int pointSector = sectorManager.GetSector(point.Point);
                if (point.Spawner)
                {
                    var sectorContainer = point.IsGuard? sectorsToSpawnGuardPoints: sectorsToSpawnMovedPoints;
                    if (!sectorContainer.ContainsKey(pointSector))
                    {
                        sectorContainer.Add(pointSector, new List<RoadPoint>());
                    }

                    sectorContainer[pointSector].Add(point);
                }
            }

            currentState = PedestrianManagerState.ReadSectors;
        }

        /// <summary>
        /// Advances every controller each frame, and plays the human step sound at the reported
        /// position whenever a controller's step timer fires.
        /// </summary>
        private void UpdateMove()
        {
            for (int i = managedPedestrians.Count, index = 0; index < i; index++)
            {
                PedestrianController currentController = managedPedestrians[index].Controller;
                currentController.UpdateProcess();
                if (currentController.UpdateStepTimer(Time.deltaTime, out var stepPosition))
                {
                    soundManager.Play("Move/Human", stepPosition);
                }


            }
        }

        /// <summary>
        /// Tests a spawn point in three steps. Its distance to the player must be inside
        /// spawnNPCRange. For walker points, no managed pedestrian may be closer than
        /// minDistanceBetweenNPCSpawn; with the default 15, one pedestrian 10 units away rejects
        /// the point. Finally, no non-trigger collider on checkSpawnLayer may lie within
        /// checkSpawnCollisionRadius.
        /// </summary>
        private bool AvailableSpawn(RoadPoint point)
        {
            float distance = Vector3.Distance(playerManager.GetPlayerPosition(), point.Point);
            if (!spawnNPCRange.InRange(distance))
            {
                return false;
            }

            if (!point.IsGuard)
            {
                for (int i = 0; i < managedPedestrians.Count; i++)
                {
                    if (Vector3.Distance(managedPedestrians[i].Presenter.GetTransform().position, point.Point) < minDistanceBetweenNPCSpawn)
                    {
                        return false;
                    }
                }
            }


            if (Physics.CheckSphere(point.Point, checkSpawnCollisionRadius, checkSpawnLayer.value,QueryTriggerInteraction.Ignore))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the target state and wait time; TimedTransition then counts down once per frame.
        /// </summary>
        private void SetTimedTransition(PedestrianManagerState next, float time)
        {
            nextState = next;
            transitionTime = time;

            currentState = PedestrianManagerState.TimedTransition;
        }

        /// <summary>
        /// Subtracts frame time until the wait reaches zero. A 1 second wait at 60 frames per
        /// second switches state after about 60 frames.
        /// </summary>
        private void TimedTransition()
        {
            transitionTime -= Time.deltaTime;

            if (transitionTime <= 0f) currentState = nextState;
        }

        /// <summary>
        /// Counts guards when the flag is true and walkers when it is false, so the two caps are
        /// checked separately.
        /// </summary>
        private int GetCountPedestrian(bool isGuardsCount)
        {
            int count = 0;
            for (int i = managedPedestrians.Count, index = 0; index < i; index++)
            {
                PedestrianContainer item = managedPedestrians[index];
                if (isGuardsCount == item.IsGuard)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Serializable holder for one NPC name picked in the inspector, defaulting to
        /// "DefaultNPC".
        /// </summary>
        [Serializable]
        internal class PedestrianForSpawn
        {
            public string NPCName => npcName;

            [SelectiveString("NPC")]
            [SerializeField]
            private string npcName = "DefaultNPC";
        }

        /// <summary>
        /// Per-pedestrian record in managedPedestrians; RemovePedestrianControl nulls its
        /// controller, status and presenter when the pedestrian leaves.
        /// </summary>
        internal class PedestrianContainer
        {
            public NPCStatus Status;
            public DummyNPCPresenter Presenter;
            public GameObject NPCModelInstance;
            public PedestrianController Controller;
            public bool IsGuard;
        }

        /// <summary>
        /// Steps of the spawn cycle run by HandleStateMachine; Inactive is the default and does
        /// nothing.
        /// </summary>
        private enum PedestrianManagerState
        {
            Inactive,
            TimedTransition,
            Prepare,
            ReadSectors,
            SpawnPedestrian,
            FindOldPedestrian,
            RemoveOldPedestrian,
            SpawnGuard,
        }
    }
}
