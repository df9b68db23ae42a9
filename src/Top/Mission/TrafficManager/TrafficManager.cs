using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.District;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.RoadSystem;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Mission.Vehicle.Car.Helpers;
using UnityEngine;

namespace Brarorix.Top.Mission.TrafficManager
{
    /// <summary>
    /// Singleton spawner of road traffic around the player. After a location loads it puts cars
    /// with their crews on the car map's spawner points in active sectors (a pending police car
    /// first, else the district's car) and drives each along the road links by its CarInfo,
    /// stopping while a full-stop sensor box hits something. A hit, blast or crash turns a car
    /// into a physics body (dropping its crew to ragdolls when the rules say so); with a living
    /// driver it takes the road again once it has settled. Damage, crimes, wrecks and removal
    /// outside the active sectors follow the smart cars; a car whose policeman is woken is handed
    /// to the smart car manager as a police car.
    /// </summary>
    [Singleton]
    [PostResolveDependency(typeof(ILoadSceneManager))]
    public class TrafficManager : MonoBehaviour, ITrafficManager, IPostResolved
    {
        /// <summary>
        /// Closing speed along the contact normal above which a collision damages the car.
        /// </summary>
        private const float MinSpeedForCollisionDamage = 2f;
        private const float DamagePerSpeed = 5f;

        /// <summary>
        /// Turns sharper than this (degrees towards the next node) also consult that side's
        /// full-stop sensor.
        /// </summary>
        private const float SideSensorAngle = 10f;

        /// <summary>
        /// Above this speed (m/s) a full stop plays the brake sound.
        /// </summary>
        private const float MinSpeedForBrakeSound = 2f;

        /// <summary>
        /// A bumped car takes the road again only below this speed and with its up within this
        /// dot of the world's up.
        /// </summary>
        private const float SettledSpeed = 0.5f;
        private const float UprightDot = 0.9f;

        /// <summary>
        /// Without a living driver a physics car slows at this share of its braking rate.
        /// </summary>
        private const float RollOutRate = 0.3f;

        private const int MaxSensorHits = 8;
        private const string NoneEffect = "None";

        [SerializeField] private SimpleCarPresenter simpleCarPresenterPrefab;
        [SerializeField] private PhysicsCarPresenter physicsCarPresenterPrefab;
        [SerializeField] private TransportNPCPresenter transportNPCPresenterPrefab;

        [SerializeField]
        [MinMaxRange(0, 1000)]
        private RangedFloat spawnCarRange = new RangedFloat(40f, 150f);

        [SerializeField]
        [Range(0f, 150f)]
        private float minDistanceBetweenCarSpawn = 15f;

        [SerializeField]
        private float checkSpawnCollisionRadius = 3f;

        [SerializeField]
        private int maxTrySpawnCount = 5;

        [SerializeField]
        private int maxCarCount = 10;

        [SerializeField]
        private LayerMask checkSpawnLayer;

        /// <summary>
        /// Layers the traffic sensor boxes react to (cars, people, street-light blockers).
        /// </summary>
        [SerializeField]
        private LayerMask sensorLayerMask = Physics.DefaultRaycastLayers;

        /// <summary>
        /// Seconds a car waits held by a full-stop sensor before, away from the player, it is
        /// taken off the road (a car stuck behind a wreck).
        /// </summary>
        [SerializeField]
        [MinMaxRange(0, 300)]
        private RangedFloat maxStopWaitingTime = new RangedFloat(40f, 60f);

        /// <summary>
        /// Seconds a bumped car stays a physics body before its living driver drives on.
        /// </summary>
        [SerializeField]
        [MinMaxRange(0, 60)]
        private RangedFloat maxBumpWaitingTime = new RangedFloat(2f, 4f);

        [Inject] private InjectroContext context;
        [Inject] private IDatabaseManager databaseManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private IRuntimeGeneratorID idGenerator;
        [Inject] private ISectorManager sectorManager;
        [Inject] private IRoadManager roadManager;
        [Inject] private IDistrictManager districtManager;
        [Inject] private IPoliceManager policeManager;
        [Inject] private IPlayerManager playerManager;
        [Inject] private INPCManager npcManager;
        [Inject] private ISmartCarManager smartCarManager;
        [Inject] private ISoundManager soundManager;
        [Inject] private IVFXManager vfxManager;
        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private IDestroyedVehiclesManager destroyedVehiclesManager;
        [Inject] private IQuestManager questManager;

        /// <summary>
        /// Fixed seed, so the order of spawn choices repeats from run to run.
        /// </summary>
        private static readonly System.Random random = new System.Random(1003);

        private readonly List<TrafficCar> cars = new List<TrafficCar>(20);

        /// <summary>
        /// Maps a sector index to the car spawner points in it; sectors without any have no key.
        /// </summary>
        private readonly Dictionary<int, List<RoadPoint>> sectorsToSpawnPoints = new Dictionary<int, List<RoadPoint>>();

        private readonly List<RoadPoint> inactiveSectorPoints = new List<RoadPoint>();
        private readonly RaycastHit[] sensorHits = new RaycastHit[MaxSensorHits];
        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();

        private List<int> currentActiveSectors = new List<int>();
        private int currentTrySpawn;
        private float transitionTime;
        private TrafficManagerState currentState = TrafficManagerState.Inactive;
        private TrafficManagerState nextState;

        /// <summary>
        /// Pools the presenters and waits for location loads; a location that is already loaded
        /// starts the cycle at once.
        /// </summary>
        public void PostResolved()
        {
            poolManager.InitPoolingPrefab(simpleCarPresenterPrefab.gameObject, simpleCarPresenterPrefab.GetInitPoolCount());
            poolManager.InitPoolingPrefab(physicsCarPresenterPrefab.gameObject, physicsCarPresenterPrefab.GetInitPoolCount());

            loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Scene);

            if (loadSceneManager.IsAnyLocationSceneLoaded())
            {
                currentState = TrafficManagerState.Prepare;
            }
        }

        #region ITrafficManager

        /// <summary>
        /// A random car road point outside the active sectors, or null when there is none.
        /// </summary>
        public RoadPoint GetRandomRoadPointInactiveSector()
        {
            inactiveSectorPoints.Clear();
            for (int i = 0, count = roadManager.GetCountRoadPoints(RoadMapType.CAR); i < count; i++)
            {
                RoadPoint point = roadManager.GetRoadPoint(i, RoadMapType.CAR);
                if (!sectorManager.IsInActiveSector(point.Point))
                {
                    inactiveSectorPoints.Add(point);
                }
            }

            if (inactiveSectorPoints.Count == 0)
            {
                return null;
            }

            return inactiveSectorPoints[random.Range(0, inactiveSectorPoints.Count)];
        }

        #endregion

        #region IVehicleManager

        /// <summary>
        /// Hands the car over: its pose is saved into the status and its presenters go back to
        /// the pool. The crew stays in the status.
        /// </summary>
        public VehicleStatus RemoveVehicleControl(int id)
        {
            TrafficCar car = GetCar(id);
            if (car == null)
            {
                return null;
            }

            car.Status.SaveData(car.Presenter);
            ReleaseCar(car);
            return car.Status;
        }

        /// <summary>
        /// Takes a car back at its saved pose, with its living crew, heading for the nearest car
        /// road point ahead.
        /// </summary>
        public void AddVehicleControl(VehicleStatus vehStatus)
        {
            if (vehStatus is CarStatus carStatus)
            {
                AddCar(carStatus, true, GetNearestPointAhead(carStatus.CarPosition, carStatus.CarRotation * Vector3.forward));
            }
        }

        public void SetCarRemovableInactiveSector(int id, bool removableInactiveSector)
        {
            TrafficCar car = GetCar(id);
            if (car != null)
            {
                car.Status.RemovableInactiveSector = removableInactiveSector;
            }
        }

        /// <summary>
        /// Gives the ids of the living crew.
        /// </summary>
        public bool GetNPCInVehicle(int id, out List<int> ids)
        {
            ids = new List<int>();
            TrafficCar car = GetCar(id);
            if (car == null)
            {
                return false;
            }

            for (int i = 0; i < car.Status.NpcStatus.Length; i++)
            {
                NPCStatus npc = car.Status.NpcStatus[i];
                if (npc != null && !npc.IsDead)
                {
                    ids.Add(npc.NPCID);
                }
            }

            return true;
        }

        public bool GetVehiclePosition(int id, out Vector3 pos)
        {
            TrafficCar car = GetCar(id);
            pos = car != null ? car.Presenter.GetPosition() : Vector3.zero;
            return car != null;
        }

        public bool IsPlayerCanGetInVehicle(int id)
        {
            TrafficCar car = GetCar(id);
            return car != null && !car.Status.IsDead;
        }

        public bool IsContainsID(int id)
        {
            return GetCar(id) != null;
        }

        public bool GetDistance(int id, Vector3 pos, out float distance)
        {
            TrafficCar car = GetCar(id);
            distance = car != null ? Vector3.Distance(car.Presenter.GetPosition(), pos) : 0;
            return car != null;
        }

        #endregion

        #region Damage

        /// <summary>
        /// The car becomes a physics body. A hit whose ray passes through a seated crew member's
        /// damage cylinder hurts that person and spares the car; any other hit damages the car.
        /// Bullets leave sparks on the car and blood on a person.
        /// </summary>
        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            TrafficCar car = GetCar(ownerID);
            if (car == null || car.Status.IsDead)
            {
                return;
            }

            MakePhysics(car);

            int sitIndex = SmartCarManager.GetHitPassengerIndex(car.Presenter.GetVehicleDoors(), car.NPCSits, car.Status.NpcStatus, hitPos, hitDir);
            if (sitIndex >= 0)
            {
                EmitHitParticle(damageType, "Hit/Blood", hitPos, hitDir);
                HitPassenger(car, sitIndex, otherID, damage);
                return;
            }

            EmitHitParticle(damageType, "Hit/Sparks", hitPos, hitDir);
            if (otherID == playerManager.GetPlayerID())
            {
                policeManager.PlayerCreateCriminal(Criminal.RangeHitCar, ownerID, playerManager.GetPlayerPosition());
            }

            DamageCar(car, otherID, damage);
        }

        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            TrafficCar car = GetCar(targetID);
            return car != null && !car.Status.IsDead;
        }

        public void HitMelee(int ownerID, int otherID, float damage, Vector3 hitPosition, Vector3 hitDirection, DamageType damageType)
        {
            TrafficCar car = GetCar(ownerID);
            if (car == null || car.Status.IsDead)
            {
                return;
            }

            MakePhysics(car);

            if (otherID == playerManager.GetPlayerID())
            {
                policeManager.PlayerCreateCriminal(Criminal.MeleeHitCar, ownerID, playerManager.GetPlayerPosition());
            }

            DamageCar(car, otherID, damage);
        }

        /// <summary>
        /// The blast pushes the car as a physics body and throws its crew out as ragdolls.
        /// </summary>
        public void Explode(int id, Vector3 explosionDirection, float damage, DamageType damageType, float force, ForceMode applyForceMode)
        {
            TrafficCar car = GetCar(id);
            if (car == null || car.Status.IsDead)
            {
                return;
            }

            MakePhysics(car);
            ((IPhysicsCarPresenter)car.Presenter).GetRigidBody().AddForce(explosionDirection * force, applyForceMode);
            DropCrewToRagdoll(car);
            DamageCar(car, -1, damage);
        }

        /// <summary>
        /// The car becomes a physics body; a hard enough impact drops its crew to ragdolls, and
        /// impact damage follows the averaged contact normal. Ramming a police car with the
        /// player's car is a crime.
        /// </summary>
        public void CollisionEnter(int ownerID, int otherID, Collision collision)
        {
            TrafficCar car = GetCar(ownerID);
            if (car == null || car.Status.IsDead || collision.contacts.Length == 0)
            {
                return;
            }

            if (playerManager.IsCarIDPlayer(otherID) && IsIDPoliceman(ownerID))
            {
                policeManager.PlayerCreateCriminal(Criminal.KnockCarOnCar, ownerID, playerManager.GetPlayerPosition());
            }

            MakePhysics(car);

            if (VehicleUtils.NeedDropToRagdoll(collision, car.Info, car.Presenter))
            {
                DropCrewToRagdoll(car);
            }

            Vector3 normalSum = Vector3.zero;
            for (int i = 0; i < collision.contacts.Length; i++)
            {
                normalSum += collision.contacts[i].normal;
            }

            float normalVelocity = Vector3.Dot(collision.relativeVelocity, normalSum.normalized);
            if (normalVelocity > MinSpeedForCollisionDamage)
            {
                DamageCar(car, otherID, normalVelocity * DamagePerSpeed);
            }
        }

        #endregion

        #region IPolicemanHolder

        /// <summary>
        /// Living police crew members, placed at their car.
        /// </summary>
        public void GetAlivePolicemansPositions(ref List<IDPosition> positions)
        {
            for (int i = 0; i < cars.Count; i++)
            {
                TrafficCar car = cars[i];
                for (int j = 0; j < car.Status.NpcStatus.Length; j++)
                {
                    NPCStatus npc = car.Status.NpcStatus[j];
                    if (IsAlivePoliceman(npc))
                    {
                        positions.Add(new IDPosition { ID = npc.NPCID, pos = car.Presenter.GetPosition() });
                    }
                }
            }
        }

        /// <summary>
        /// Hands the car that carries the policeman, with its crew and pose, to the smart car
        /// manager as a police car.
        /// </summary>
        public bool MakePolicemanActive(int ID)
        {
            TrafficCar car = GetCarByPoliceman(ID);
            if (car == null)
            {
                return false;
            }

            CarStatus status = car.Status;
            status.SaveData(car.Presenter);
            ReleaseCar(car);

            smartCarManager.AddVehicleControl(status);
            smartCarManager.SetCarBehaviour(status.VehicleID, SmartCarManager.CarBehaviourType.Police);
            return true;
        }

        /// <summary>
        /// True for a living police crew member and for a car that carries one.
        /// </summary>
        public bool IsIDPoliceman(int ID)
        {
            TrafficCar car = GetCar(ID);
            if (car != null)
            {
                for (int i = 0; i < car.Status.NpcStatus.Length; i++)
                {
                    if (IsAlivePoliceman(car.Status.NpcStatus[i]))
                    {
                        return true;
                    }
                }

                return false;
            }

            return GetCarByPoliceman(ID) != null;
        }

        #endregion

        /// <summary>
        /// The spawn cycle advances one step per frame.
        /// </summary>
        private void Update()
        {
            HandleStateMachine();
        }

        /// <summary>
        /// Drives the road cars, settles the bumped ones and removes the removable cars that are
        /// outside the active sectors.
        /// </summary>
        private void FixedUpdate()
        {
            float deltaTime = Time.fixedDeltaTime;
            for (int i = cars.Count - 1; i >= 0; i--)
            {
                TrafficCar car = cars[i];
                if (car.Status.RemovableInactiveSector && !sectorManager.IsInActiveSector(car.Presenter.GetPosition()))
                {
                    int id = car.Status.VehicleID;
                    ReleaseCar(car);
                    questManager.VehicleRemoveFromInactiveSector(id);
                    continue;
                }

                if (car.CurrentState == TrafficCar.State.Simple)
                {
                    Drive(car, deltaTime);
                    ProcessStuck(car);
                }
                else
                {
                    ProcessBump(car, deltaTime);
                }
            }
        }

        /// <summary>
        /// Normal cycle: Prepare, ReadSectors, SpawnCar, then a 1 second wait and back to
        /// ReadSectors.
        /// </summary>
        private void HandleStateMachine()
        {
            switch (currentState)
            {
                case TrafficManagerState.Inactive:
                    break;
                case TrafficManagerState.TimedTransition:
                    TimedTransition();
                    break;
                case TrafficManagerState.Prepare:
                    Prepare();
                    break;
                case TrafficManagerState.ReadSectors:
                    ReadSectors();
                    break;
                case TrafficManagerState.SpawnCar:
                    SpawnCar();
                    break;
            }
        }

        /// <summary>
        /// Each location load rebuilds the spawn points; the cycle then runs from the next frame,
        /// after the road maps of that location are built.
        /// </summary>
        private void OnSceneLoad(SceneEventParametrs e)
        {
            if (e.SceneContainer != null && e.SceneContainer.SceneType == SceneType.Location)
            {
                currentState = TrafficManagerState.Prepare;
            }
        }

        /// <summary>
        /// Builds the per-sector lookup of the car map's spawner points.
        /// </summary>
        private void Prepare()
        {
            sectorsToSpawnPoints.Clear();
            currentActiveSectors = new List<int>(sectorManager.GetSectorCount());

            for (int i = 0, count = roadManager.GetCountRoadPoints(RoadMapType.CAR); i < count; i++)
            {
                RoadPoint point = roadManager.GetRoadPoint(i, RoadMapType.CAR);
                if (!point.Spawner)
                {
                    continue;
                }

                int sector = sectorManager.GetSector(point.Point);
                if (!sectorsToSpawnPoints.TryGetValue(sector, out List<RoadPoint> points))
                {
                    points = new List<RoadPoint>();
                    sectorsToSpawnPoints.Add(sector, points);
                }

                points.Add(point);
            }

            currentState = TrafficManagerState.ReadSectors;
        }

        private void ReadSectors()
        {
            sectorManager.GetAllActiveSectors(ref currentActiveSectors);
            currentTrySpawn = 0;
            currentState = TrafficManagerState.SpawnCar;
        }

        /// <summary>
        /// One spawn attempt per frame, at most maxTrySpawnCount failed attempts per cycle; a
        /// successful spawn tries again on the next frame until the car limit is reached.
        /// </summary>
        private void SpawnCar()
        {
            if (cars.Count >= maxCarCount || currentActiveSectors.Count == 0 || currentTrySpawn >= maxTrySpawnCount)
            {
                SetTimedTransition(TrafficManagerState.ReadSectors, 1f);
                return;
            }

            int sector = currentActiveSectors[random.Range(0, currentActiveSectors.Count)];
            if (sectorsToSpawnPoints.TryGetValue(sector, out List<RoadPoint> points))
            {
                RoadPoint point = points[random.Range(0, points.Count)];
                // The car is chosen only after the point passes its checks, so a failed attempt
                // never consumes a police car request.
                if (AvailableSpawn(point) && SpawnCarOnPoint(point, sector))
                {
                    currentTrySpawn = 0;
                    return;
                }
            }

            currentTrySpawn++;
        }

        /// <summary>
        /// A pending police car takes priority over the district's car for this sector. The car
        /// faces its first next node and carries the listed crew, one per seat.
        /// </summary>
        private bool SpawnCarOnPoint(RoadPoint point, int sector)
        {
            CarForSpawn carForSpawn;
            if (!policeManager.NeedSpawnPoliceCar(out carForSpawn))
            {
                carForSpawn = districtManager.GetCarForSector(sector);
            }

            CarInfo info = carForSpawn != null ? databaseManager.GetInfo<CarInfo>(carForSpawn.VehicleName) : null;
            if (info == null)
            {
                return false;
            }

            RoadPoint nextNode = ChooseNextNode(point, info);
            Quaternion rotation = point.Rotation;
            if (nextNode != null)
            {
                Vector3 direction = Flat(nextNode.Point - point.Point);
                if (direction != Vector3.zero)
                {
                    rotation = Quaternion.LookRotation(direction, Vector3.up);
                }
            }

            CarStatus status = new CarStatus
            {
                VehicleID = idGenerator.GetUniqueID(),
                Info = info,
                CurrentHealth = info.DefaultHealth,
                CurrentVehiclePalette = GetPalette(info),
                CarPosition = point.Point,
                CarRotation = rotation
            };

            string[] npcNames = carForSpawn.NPCName ?? new string[0];
            status.NpcStatus = new NPCStatus[npcNames.Length];
            for (int i = 0; i < npcNames.Length; i++)
            {
                NPCInfo npcInfo = databaseManager.GetInfo<NPCInfo>(npcNames[i]);
                status.NpcStatus[i] = new NPCStatus
                {
                    NPCID = idGenerator.GetUniqueID(),
                    NPCInfo = npcInfo,
                    CurrentHP = npcInfo.MaxHealth,
                    IsDead = false
                };
            }

            AddCar(status, false, nextNode);
            return true;
        }

        /// <summary>
        /// A point is usable when the player's distance to it lies in spawnCarRange, it is at least
        /// minDistanceBetweenCarSpawn from every traffic car, and no collider of checkSpawnLayer
        /// overlaps the sphere (triggers ignored).
        /// </summary>
        private bool AvailableSpawn(RoadPoint point)
        {
            float distance = Vector3.Distance(playerManager.GetPlayerPosition(), point.Point);
            if (!spawnCarRange.InRange(distance))
            {
                return false;
            }

            for (int i = 0; i < cars.Count; i++)
            {
                if (Vector3.Distance(cars[i].Presenter.GetPosition(), point.Point) < minDistanceBetweenCarSpawn)
                {
                    return false;
                }
            }

            return !Physics.CheckSphere(point.Point, checkSpawnCollisionRadius, checkSpawnLayer.value, QueryTriggerInteraction.Ignore);
        }

        private void SetTimedTransition(TrafficManagerState next, float time)
        {
            nextState = next;
            transitionTime = time;
            currentState = TrafficManagerState.TimedTransition;
        }

        private void TimedTransition()
        {
            transitionTime -= Time.deltaTime;
            if (transitionTime <= 0f)
            {
                currentState = nextState;
            }
        }

        /// <summary>
        /// Puts the car on a pooled simple presenter with its sensors and living crew, starts its
        /// engine sound and its road speed.
        /// </summary>
        private void AddCar(CarStatus status, bool restorePose, RoadPoint nextNode)
        {
            CarInfo info = (CarInfo)status.Info;
            if (status.NpcStatus == null)
            {
                status.NpcStatus = new NPCStatus[0];
            }

            TrafficCar car = new TrafficCar
            {
                Status = status,
                Info = info,
                NextNode = nextNode,
                Velocity = 0f,
                VelocityMax = random.Range(info.velocityTrafficMin, info.velocityTrafficMax),
                Accelerate = true,
                MaxStopWaitingTime = random.Range(maxStopWaitingTime.MinValue, maxStopWaitingTime.MaxValue),
                MaxBumpWaitingTime = random.Range(maxBumpWaitingTime.MinValue, maxBumpWaitingTime.MaxValue),
                CurrentState = TrafficCar.State.Simple,
                NPCSits = new SitNPC[status.NpcStatus.Length]
            };

            ISimpleCarPresenter presenter = CreatePresenter(simpleCarPresenterPrefab.gameObject, status);
            if (restorePose)
            {
                status.RestoreData(presenter);
            }
            else
            {
                presenter.SetPosition(status.CarPosition);
                presenter.SetRotation(status.CarRotation);
            }

            car.Presenter = presenter;
            car.SetupSensors();

            VehicleDoor[] doors = presenter.GetVehicleDoors();
            for (int i = 0; i < status.NpcStatus.Length && i < doors.Length; i++)
            {
                NPCStatus npc = status.NpcStatus[i];
                if (npc != null && !npc.IsDead)
                {
                    car.NPCSits[i] = SeatPassenger(npc, info, doors[i]);
                }
            }

            car.LastPosition = presenter.GetPosition();
            car.LastRotation = presenter.GetRotation();
            PlayEngineSound(car);
            cars.Add(car);
        }

        private ISimpleCarPresenter CreatePresenter(GameObject prefab, CarStatus status)
        {
            ISimpleCarPresenter presenter = poolManager.GetFromPool(prefab, status.CarPosition, status.CarRotation)
                .GetComponent<ISimpleCarPresenter>();
            presenter.Setup(context, status.Info.Model, status.CurrentVehiclePalette, status.VehicleID);
            return presenter;
        }

        private SitNPC SeatPassenger(NPCStatus npc, CarInfo info, VehicleDoor door)
        {
            Transform sit = door.GetSitPosition();
            GameObject model = poolManager.GetFromPool(npc.NPCInfo.ModelPrefab);
            model.transform.SetPositionAndRotation(sit.position, sit.rotation);

            TransportNPCPresenter npcPresenter = poolManager.GetFromPool(transportNPCPresenterPrefab.gameObject)
                .GetComponent<TransportNPCPresenter>();
            npcPresenter.Setup(context, model, npc.NPCInfo.AnimatorAvatar, npc.NPCID);
            npcPresenter.GetAnimator().runtimeAnimatorController = info.GetInCarNPCAnimator(npc.NPCInfo.GetName());
            npcPresenter.transform.SetParent(sit, true);

            return new SitNPC(door.GetSitPositionEnum(), npcPresenter);
        }

        /// <summary>
        /// Swaps the car's presenter for a pooled one of the other kind at the same pose; the
        /// seated crew, the engine sound and the damage smoke move over to it.
        /// </summary>
        private void SwapPresenter(TrafficCar car, GameObject prefab)
        {
            ISimpleCarPresenter oldPresenter = car.Presenter;
            car.Status.SaveData(oldPresenter);

            ISimpleCarPresenter newPresenter = CreatePresenter(prefab, car.Status);
            car.Status.RestoreData(newPresenter);
            car.Presenter = newPresenter;
            car.SetupSensors();
            newPresenter.SetActiveBackLights(oldPresenter.IsBackLightActive());

            // The crew is moved before the old presenter goes back to the pool, or it would be
            // pooled along with the old model.
            VehicleDoor[] doors = newPresenter.GetVehicleDoors();
            for (int i = 0; car.NPCSits != null && i < car.NPCSits.Length; i++)
            {
                SitNPC sit = car.NPCSits[i];
                if (sit != null && i < doors.Length)
                {
                    Transform sitTransform = doors[i].GetSitPosition();
                    sit.TransportNpcPresenter.transform.SetParent(sitTransform, false);
                    sit.TransportNpcPresenter.transform.localPosition = Vector3.zero;
                    sit.TransportNpcPresenter.transform.localRotation = Quaternion.identity;
                }
            }

            StopCarEffects(car);
            poolManager.ReturnToPool(oldPresenter.GetRootGameObject());

            PlayEngineSound(car);
            VehicleUtils.ProcessDamageEffect(car.Status, car.DamageVFXParameters, vfxManager, newPresenter.GetModelHelper().DamageParticlePoint);
        }

        /// <summary>
        /// A road car becomes a physics body that keeps its road velocity; nothing happens to a
        /// car that already is one.
        /// </summary>
        private void MakePhysics(TrafficCar car)
        {
            if (car.CurrentState == TrafficCar.State.Physics)
            {
                return;
            }

            Vector3 velocity = Flat(car.Presenter.GetRootGameObject().transform.forward) * car.Velocity;
            SwapPresenter(car, physicsCarPresenterPrefab.gameObject);

            Rigidbody body = ((IPhysicsCarPresenter)car.Presenter).GetRigidBody();
            body.mass = car.Info.Mass;
            body.velocity = velocity;

            car.CurrentState = TrafficCar.State.Physics;
            car.BumpWaitingTime = 0f;
            car.StopWaitingTime = float.MaxValue;
        }

        /// <summary>
        /// A settled physics car goes back on the road upright at its pose, heading for its next
        /// node (or the nearest one ahead).
        /// </summary>
        private void MakeSimple(TrafficCar car)
        {
            Transform presenterTransform = car.Presenter.GetRootGameObject().transform;
            Vector3 forward = Flat(presenterTransform.forward);
            if (forward == Vector3.zero)
            {
                forward = Vector3.forward;
            }

            SwapPresenter(car, simpleCarPresenterPrefab.gameObject);
            car.Presenter.SetRotation(Quaternion.LookRotation(forward, Vector3.up));

            if (car.NextNode == null)
            {
                car.NextNode = GetNearestPointAhead(car.Presenter.GetPosition(), forward);
            }

            car.CurrentState = TrafficCar.State.Simple;
            car.Velocity = 0f;
            car.BumpWaitingTime = float.MaxValue;
        }

        /// <summary>
        /// Road driving on the transform: the car turns from its rear axle towards the next node,
        /// speeds up to its own top speed (within the node's limit), slows while the deceleration
        /// sensor hits and stops while a full-stop sensor hits; back lights show the braking.
        /// </summary>
        private void Drive(TrafficCar car, float deltaTime)
        {
            CarInfo info = car.Info;
            Transform carTransform = car.Presenter.GetRootGameObject().transform;
            Vector3 position = carTransform.position;

            if (car.NextNode != null && Flat(car.NextNode.Point - position).magnitude <= info.checkPointDetectionRadius)
            {
                car.NextNode = ChooseNextNode(car.NextNode, info);
            }

            bool hasDriver = HasDriver(car);
            Vector3 forward = Flat(carTransform.forward);
            float turnAngle = 0f;
            if (car.NextNode != null && hasDriver && forward != Vector3.zero)
            {
                Vector3 rear = position - forward * info.rearOffset;
                Vector3 direction = Flat(car.NextNode.Point - rear);
                if (direction != Vector3.zero)
                {
                    turnAngle = Vector3.SignedAngle(forward, direction, Vector3.up);
                    Quaternion targetRotation = Quaternion.LookRotation(direction, Vector3.up);
                    carTransform.rotation = Quaternion.Slerp(carTransform.rotation, targetRotation, info.rotationSpeed * deltaTime);
                }
            }

            bool fullStop = IsSensorBlocked(car, car.Presenter.GetFullStopForwardSensor(), info.fullStopForwardSensorHalfExtends)
                || (turnAngle < -SideSensorAngle && IsSensorBlocked(car, car.Presenter.GetFullStopLeftSensor(), info.fullStopLeftSensorHalfExtends))
                || (turnAngle > SideSensorAngle && IsSensorBlocked(car, car.Presenter.GetFullStopRightSensor(), info.fullStopRightSensorHalfExtends));
            bool slowDown = !fullStop && IsSensorBlocked(car, car.Presenter.GetDecelerationForwardSensor(), info.decelerationForwardSensorHalfExtends);

            float targetSpeed = car.VelocityMax;
            if (car.NextNode == null || !hasDriver || fullStop)
            {
                targetSpeed = 0f;
            }
            else if (slowDown)
            {
                targetSpeed = Mathf.Min(info.velocityTrafficMin, car.VelocityMax);
            }

            if (car.NextNode != null && car.NextNode.SpeedLimit > 0f)
            {
                targetSpeed = Mathf.Min(targetSpeed, car.NextNode.SpeedLimit);
            }

            float previousVelocity = car.Velocity;
            car.Accelerate = targetSpeed > car.Velocity;
            car.Velocity = Mathf.MoveTowards(car.Velocity, targetSpeed, (car.Accelerate ? info.accelerationRate : info.decelerationRate) * deltaTime);

            if (fullStop)
            {
                if (car.StopWaitingTime == float.MaxValue)
                {
                    car.StopWaitingTime = 0f;
                    if (previousVelocity > MinSpeedForBrakeSound)
                    {
                        soundManager.Play(info.BrakeSound, carTransform);
                    }
                }

                car.StopWaitingTime += deltaTime;
            }
            else
            {
                car.StopWaitingTime = float.MaxValue;
            }

            bool braking = fullStop || car.Velocity < previousVelocity;
            if (car.Presenter.IsBackLightActive() != braking)
            {
                car.Presenter.SetActiveBackLights(braking);
            }

            // Moves along the (new) heading, climbing towards the node's height in proportion to
            // the distance covered.
            float step = car.Velocity * deltaTime;
            Vector3 newPosition = position + Flat(carTransform.forward) * step;
            if (car.NextNode != null)
            {
                float distance = Flat(car.NextNode.Point - position).magnitude;
                newPosition.y = distance > step && distance > 0f
                    ? position.y + (car.NextNode.Point.y - position.y) * step / distance
                    : car.NextNode.Point.y;
            }

            carTransform.position = newPosition;
            car.LastPosition = newPosition;
            car.LastRotation = carTransform.rotation;
        }

        /// <summary>
        /// A car held longer than its MaxStopWaitingTime (behind a wreck, say) is taken off the
        /// road, unless the player is near enough to see it go.
        /// </summary>
        private void ProcessStuck(TrafficCar car)
        {
            if (car.StopWaitingTime == float.MaxValue || car.StopWaitingTime < car.MaxStopWaitingTime
                || !car.Status.RemovableInactiveSector)
            {
                return;
            }

            if (Vector3.Distance(playerManager.GetPlayerPosition(), car.Presenter.GetPosition()) >= spawnCarRange.MinValue)
            {
                int id = car.Status.VehicleID;
                ReleaseCar(car);
                questManager.VehicleRemoveFromInactiveSector(id);
            }
        }

        /// <summary>
        /// A bumped car brakes (or rolls out without a driver); once its MaxBumpWaitingTime has
        /// passed and it stands still and upright, a living driver takes the road again.
        /// </summary>
        private void ProcessBump(TrafficCar car, float deltaTime)
        {
            Rigidbody body = ((IPhysicsCarPresenter)car.Presenter).GetRigidBody();
            bool hasDriver = HasDriver(car);

            Vector3 velocity = body.velocity;
            Vector3 planar = Vector3.MoveTowards(Flat(velocity), Vector3.zero,
                car.Info.decelerationRate * (hasDriver ? 1f : RollOutRate) * deltaTime);
            body.velocity = new Vector3(planar.x, velocity.y, planar.z);

            car.BumpWaitingTime += deltaTime;
            car.LastPosition = body.position;
            car.LastRotation = body.rotation;

            if (hasDriver && car.BumpWaitingTime >= car.MaxBumpWaitingTime
                && body.velocity.magnitude < SettledSpeed
                && Vector3.Dot(car.Presenter.GetRootGameObject().transform.up, Vector3.up) > UprightDot)
            {
                MakeSimple(car);
            }
        }

        /// <summary>
        /// Whether the sensor's box (half extents from CarInfo) overlaps a collider of another
        /// object; the car's own colliders and triggers do not count.
        /// </summary>
        private bool IsSensorBlocked(TrafficCar car, Transform sensor, Vector3 halfExtents)
        {
            if (sensor == null)
            {
                return false;
            }

            int count = Physics.BoxCastNonAlloc(sensor.position, halfExtents, sensor.forward, sensorHits, sensor.rotation, 0f,
                sensorLayerMask.value, QueryTriggerInteraction.Ignore);
            Transform carRoot = car.Presenter.GetRootGameObject().transform;
            for (int i = 0; i < count; i++)
            {
                Collider hitCollider = sensorHits[i].collider;
                if (hitCollider != null && hitCollider.transform.root != carRoot)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The first link keeps the lane; with CarInfo.randomLaneChange probability another link
        /// is taken. Null at a node without links.
        /// </summary>
        private RoadPoint ChooseNextNode(RoadPoint node, CarInfo info)
        {
            List<int> links = node.LinkedPointIndexes;
            if (links == null || links.Count == 0)
            {
                return null;
            }

            int index = 0;
            if (links.Count > 1 && random.NextDouble() < info.randomLaneChange)
            {
                index = random.Range(1, links.Count);
            }

            return roadManager.GetRoadPoint(links[index], RoadMapType.CAR);
        }

        /// <summary>
        /// The nearest car road point in front of the position, else the nearest one at all.
        /// </summary>
        private RoadPoint GetNearestPointAhead(Vector3 position, Vector3 forward)
        {
            RoadPoint nearestAhead = null;
            RoadPoint nearest = null;
            float nearestAheadDistance = float.MaxValue;
            float nearestDistance = float.MaxValue;
            forward = Flat(forward);

            for (int i = 0, count = roadManager.GetCountRoadPoints(RoadMapType.CAR); i < count; i++)
            {
                RoadPoint point = roadManager.GetRoadPoint(i, RoadMapType.CAR);
                Vector3 offset = Flat(point.Point - position);
                float distance = offset.sqrMagnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = point;
                }

                if (Vector3.Dot(offset, forward) > 0f && distance < nearestAheadDistance)
                {
                    nearestAheadDistance = distance;
                    nearestAhead = point;
                }
            }

            return nearestAhead ?? nearest;
        }

        /// <summary>
        /// The driver's seat holds a living crew member.
        /// </summary>
        private static bool HasDriver(TrafficCar car)
        {
            int driver = (int)SitPosition.Driver;
            return car.NPCSits != null && car.NPCSits.Length > driver && car.NPCSits[driver] != null
                && car.Status.NpcStatus.Length > driver && !car.Status.NpcStatus[driver].IsDead;
        }

        /// <summary>
        /// Hands every seated crew member, dead or alive, to the NPC manager as a ragdoll.
        /// </summary>
        private void DropCrewToRagdoll(TrafficCar car)
        {
            if (car.NPCSits == null || car.NPCSits.Length == 0)
            {
                return;
            }

            VehicleUtils.DropAllNPCToRagdollInVehicle(ref car.NPCSits, car.Status, car.Presenter, npcManager, poolManager);

            // The helper clears both arrays; empty ones keep the crew lookups simple.
            car.NPCSits = new SitNPC[0];
            car.Status.NpcStatus = new NPCStatus[0];
        }

        /// <summary>
        /// Stops the car's sounds and smoke, sends its crew's presenters and models and its own
        /// presenter back to the pool and stops managing it.
        /// </summary>
        private void ReleaseCar(TrafficCar car)
        {
            StopCarEffects(car);
            soundManager.Stop(car.Status.specificProcessSoundID);
            car.Status.specificProcessSoundID = -1;

            for (int i = 0; car.NPCSits != null && i < car.NPCSits.Length; i++)
            {
                SitNPC sit = car.NPCSits[i];
                if (sit == null || sit.TransportNpcPresenter == null)
                {
                    continue;
                }

                GameObject model = sit.TransportNpcPresenter.GetModel();
                sit.TransportNpcPresenter.DeInit();
                model.transform.SetParent(null);
                poolManager.ReturnToPool(sit.TransportNpcPresenter.gameObject);
                poolManager.ReturnToPool(model);
                car.NPCSits[i] = null;
            }

            cars.Remove(car);
            poolManager.ReturnToPool(car.Presenter.GetRootGameObject());
        }

        private void PlayEngineSound(TrafficCar car)
        {
            car.Status.engineSoundID = soundManager.Play(car.Info.TrafficEngineSound, car.Presenter.GetRootGameObject().transform, 1f);
        }

        private void StopCarEffects(TrafficCar car)
        {
            soundManager.Stop(car.Status.engineSoundID);
            car.Status.engineSoundID = -1;

            if (car.DamageVFXParameters.Type != NoneEffect)
            {
                vfxManager.StopEffect(car.DamageVFXParameters);
                car.DamageVFXParameters.Set(NoneEffect);
            }
        }

        private void DamageCar(TrafficCar car, int otherID, float damage)
        {
            car.Status.CurrentHealth -= damage;
            if (car.Status.CurrentHealth > 0)
            {
                VehicleUtils.ProcessDamageEffect(car.Status, car.DamageVFXParameters, vfxManager, car.Presenter.GetModelHelper().DamageParticlePoint);
                return;
            }

            // The crew dies with the car; the wreck takes the car's pose.
            int id = car.Status.VehicleID;
            for (int i = 0; i < car.Status.NpcStatus.Length; i++)
            {
                NPCStatus npc = car.Status.NpcStatus[i];
                if (npc != null && !npc.IsDead)
                {
                    npc.CurrentHP = 0;
                    npc.IsDead = true;
                    npc.NPCDieTime = Time.time;
                }
            }

            car.Status.SaveData(car.Presenter);
            ReleaseCar(car);
            destroyedVehiclesManager.DestroyVehicle(car.Status);
            questManager.VehicleWasDestroy(id);

            if (otherID == playerManager.GetPlayerID() || playerManager.IsCarIDPlayer(otherID))
            {
                policeManager.PlayerCreateCriminal(Criminal.KillCar, id, playerManager.GetPlayerPosition());
            }
        }

        /// <summary>
        /// A crew member killed in a car whose CarInfo asks for it drops the whole crew to
        /// ragdolls.
        /// </summary>
        private void HitPassenger(TrafficCar car, int sitIndex, int otherID, float damage)
        {
            NPCStatus npc = car.Status.NpcStatus[sitIndex];
            npc.CurrentHP -= damage;
            Vector3 position = car.Presenter.GetPosition();
            bool byPlayer = otherID == playerManager.GetPlayerID();

            if (npc.CurrentHP > 0)
            {
                questManager.NPCChangeHPAction(npc.NPCID, otherID, position, npc.NPCInfo.Fraction, npc.CurrentHP, npc.NPCInfo.MaxHealth);
                if (byPlayer)
                {
                    policeManager.PlayerCreateCriminal(Criminal.RangeHitNPC, npc.NPCID, playerManager.GetPlayerPosition());
                }

                return;
            }

            npc.IsDead = true;
            npc.NPCDieTime = Time.time;
            car.NPCSits[sitIndex].TransportNpcPresenter.ApplyDieTriggerOnAnimator();
            questManager.NpcKilledAction(npc.NPCID, otherID, position, npc.NPCInfo.Fraction);
            if (byPlayer)
            {
                policeManager.PlayerCreateCriminal(Criminal.KillNPC, npc.NPCID, playerManager.GetPlayerPosition());
            }

            if (car.Info.DropRagdollNPCIfDie)
            {
                DropCrewToRagdoll(car);
            }
        }

        private void EmitHitParticle(DamageType damageType, string effect, Vector3 hitPos, Vector3 hitDir)
        {
            if (damageType != DamageType.Bullet)
            {
                return;
            }

            hitVFXParams.Set(effect);
            hitVFXParams.Set(hitPos, -hitDir);
            vfxManager.PlayEffect(hitVFXParams);
        }

        private VehiclePalette GetPalette(CarInfo info)
        {
            if (info.CarColors == null || info.CarColors.Length == 0)
            {
                return default(VehiclePalette);
            }

            var colorsInfo = databaseManager.GetInfo<VehicleColorsInfo>(info.CarColors[random.Range(0, info.CarColors.Length)]);
            return colorsInfo != null ? colorsInfo.Palette : default(VehiclePalette);
        }

        private static bool IsAlivePoliceman(NPCStatus npc)
        {
            return npc != null && !npc.IsDead && npc.NPCInfo.Fraction == FractionType.Police;
        }

        private TrafficCar GetCarByPoliceman(int npcID)
        {
            for (int i = 0; i < cars.Count; i++)
            {
                NPCStatus[] npcs = cars[i].Status.NpcStatus;
                for (int j = 0; j < npcs.Length; j++)
                {
                    if (npcs[j] != null && npcs[j].NPCID == npcID && IsAlivePoliceman(npcs[j]))
                    {
                        return cars[i];
                    }
                }
            }

            return null;
        }

        private TrafficCar GetCar(int id)
        {
            for (int i = 0; i < cars.Count; i++)
            {
                if (cars[i].Status.VehicleID == id)
                {
                    return cars[i];
                }
            }

            return null;
        }

        private static Vector3 Flat(Vector3 vector)
        {
            vector.y = 0f;
            return vector;
        }

        private enum TrafficManagerState
        {
            Inactive,
            TimedTransition,
            Prepare,
            ReadSectors,
            SpawnCar
        }
    }
}
