/*
 * Every managed car lives in a CarContainer in one list, found by a linear search on its vehicle
 * id. A car is built from a CarStatus by AddCar, which pools a presenter, seats the passengers by
 * door index and starts a behaviour graph. Each frame, Update and FixedUpdate drive the behaviour
 * controllers, balloons and removal outside the active sectors. Hits first test the seated
 * passengers' cylinders and otherwise reduce car health; DamageCar at zero health kills the
 * passengers, saves the pose and hands the status to the destroyed vehicles manager.
 * RemoveVehicleControl and AddVehicleControl pass the same status out of and back into the list.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pathfinding;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.SmartCars.Behaviour;
using Brarorix.Top.Mission.TrafficManager;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Brarorix.Top.Mission.SmartCars
{
    /// <summary>
    /// Spawns smart cars with their passengers and runs one behaviour graph per car. It takes
    /// hits, explosions and collisions for its cars, hands cars to and from the player, and
    /// removes removable cars that leave the active sectors.
    /// </summary>
    [Singleton]
    public class SmartCarManager : MonoBehaviour, ISmartCarManager, IAerostatMover
    {
        /// <summary>
        /// Car behaviours; each has a graph on the manager.
        /// </summary>
        public enum CarBehaviourType
        {
            /// <summary>
            /// SetBehaviour matches these values against the Type of each entry in behaviours; a
            /// value without an entry, or with a null graph, logs an error and leaves the car's
            /// current graph as it was.
            /// </summary>
            Police,
            QuestChaseCar,
            CowardCar
        }

        /// <summary>
        /// One managed car: its status, presenter, seated passengers and controllers.
        /// </summary>
        public class CarContainer
        {
            /// <summary>
            /// The status outlives the container: RemoveVehicleControl returns it, DamageCar hands
            /// it to the destroyed vehicles manager, and GetContainer matches cars by its
            /// VehicleID.
            /// </summary>
            public CarStatus Status;
            /// <summary>
            /// A pooled instance of carPresenterPrefab; ReleaseCar sends its root object back to
            /// the pool.
            /// </summary>
            public IComplexCarPresenter Presenter;
            /// <summary>
            /// Seats by door index; a null entry is an empty seat.
            /// </summary>
            public SitNPC[] NPCSits;
            /// <summary>
            /// Seconds into the passengers' exit; below 0 no exit has started.
            /// </summary>
            public float EjectProgress = -1;
            /// <summary>
            /// Built per car in AddCar from the presenter and car info; this manager never calls it
            /// directly, but the behaviour controller receives the container that holds it.
            /// </summary>
            public CarMoveController MoveController;
            /// <summary>
            /// Created after the rest of the container, because its constructor takes the container
            /// itself; Update and FixedUpdate step it every frame.
            /// </summary>
            public CarBehaviourController BehaviourController;
        }

        /// <summary>
        /// Inspector pairing of a behaviour type with its graph; SetBehaviour takes the first entry
        /// with that type and a non-null graph.
        /// </summary>
        [Serializable]
        private class CarBehaviour
        {
            public CarBehaviourType Type;
            public CarBehaviourGraph Graph;
        }

        /// <summary>
        /// Closing speed along the contact normal above which a collision damages the car.
        /// </summary>
        private const float MinSpeedForCollisionDamage = 2f;
        /// <summary>
        /// Damage is closing speed times this value: a normal speed of 4 deals 20, and a speed of 2
        /// or less deals none.
        /// </summary>
        private const float DamagePerSpeed = 5f;

        /// <summary>
        /// Every car model shares this single prefab; AddCar sets the model up on the pooled
        /// instance.
        /// </summary>
        [SerializeField] private ComplexCarPresenter carPresenterPrefab;
        [SerializeField] private TransportNPCPresenter transportNPCPresenterPrefab;
        /// <summary>
        /// Searched in order by SetBehaviour, so of several entries with the same type only the
        /// first one with a graph is used.
        /// </summary>
        [SerializeField] private CarBehaviour[] behaviours = new CarBehaviour[0];

        /// <summary>
        /// Handed to every car and passenger presenter in Setup.
        /// </summary>
        [Inject] private InjectroContext context;
        [Inject] private IPoolManager poolManager;
        [Inject] private IDatabaseManager databaseManager;
        [Inject] private IRuntimeGeneratorID idGenerator;
        [Inject] private ISectorManager sectorManager;
        [Inject] private ISoundManager soundManager;
        [Inject] private IVFXManager vfxManager;
        [Inject] private IPlayerManager playerManager;
        [Inject] private INPCManager npcManager;
        [Inject] private IPoliceManager policeManager;
        [Inject] private IMapManager mapManager;
        [Inject] private IPathfindManager pathfindManager;
        [Inject] private ITrafficManager trafficManager;
        [Inject] private IWaterManager waterManager;
        [Inject] private IQuestManager questManager;
        [Inject] private IDestroyedVehiclesManager destroyedVehiclesManager;
        [Inject] private IAerostatManager aerostatManager;

        /// <summary>
        /// Cars are appended in spawn order; ReleaseCar removes from it, which is why the update
        /// loops walk it from the end.
        /// </summary>
        private readonly List<CarContainer> containers = new List<CarContainer>(10);
        /// <summary>
        /// One parameter object reused for every hit effect: the effect name and pose are set and
        /// then played at once.
        /// </summary>
        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();

        public void PostResolved()
        {
            // Warms the pool with the prefab's own initial count so spawns can draw from it.
            poolManager.InitPoolingPrefab(carPresenterPrefab.gameObject, carPresenterPrefab.GetInitPoolCount());
        }

        #region ISmartCarManager

        /// <summary>
        /// Each name becomes a passenger with a new id at full health, seated at the door of the
        /// same index; names past the number of doors stay in the status without a seat. Returns
        /// the new vehicle id.
        /// </summary>
        public int SpawnSmartCar(string carName, string[] npcNames, Vector3 position, Quaternion rotation)
        {
            CarStatus status = CreateStatus(carName, position, rotation);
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

            AddCar(status, false);
            return status.VehicleID;
        }

        /// <summary>
        /// The car starts with no passengers, so its seat array is empty too.
        /// </summary>
        public int SpawnSmartCarEmpty(string carName, Vector3 position, Quaternion rotation)
        {
            CarStatus status = CreateStatus(carName, position, rotation);
            status.NpcStatus = new NPCStatus[0];
            AddCar(status, false);
            return status.VehicleID;
        }

        /// <summary>
        /// An unknown id changes nothing.
        /// </summary>
        public void SetCarBehaviour(int id, CarBehaviourType behaviourType)
        {
            CarContainer car = GetContainer(id);
            if (car != null)
            {
                SetBehaviour(car, behaviourType);
            }
        }

        #endregion

        #region IVehicleManager

        /// <summary>
        /// Hands the car over: its pose is saved into the status, its sounds stop and its
        /// presenter and passengers' presenters go back to the pool. The passengers stay in the
        /// status.
        /// </summary>
        public VehicleStatus RemoveVehicleControl(int id)
        {
            CarContainer car = GetContainer(id);
            if (car == null)
            {
                return null;
            }

            // The pose is read while the presenter is still live, before ReleaseCar returns it to
            // the pool.
            car.Status.SaveData(car.Presenter);
            ReleaseCar(car);
            // The id is no longer tracked here; the caller now owns the status until it hands it
            // back.
            return car.Status;
        }

        /// <summary>
        /// Takes a car status back, restoring its saved pose and seating its living passengers.
        /// </summary>
        public void AddVehicleControl(VehicleStatus vehStatus)
        {
            // Statuses that are not car statuses are ignored.
            if (vehStatus is CarStatus carStatus)
            {
                // With restorePose set, the status's saved data is applied instead of its
                // CarPosition and CarRotation.
                AddCar(carStatus, true);
            }
        }

        public void SetCarRemovableInactiveSector(int id, bool removableInactiveSector)
        {
            CarContainer car = GetContainer(id);
            if (car != null)
            {
                // Read by FixedUpdate on every physics step.
                car.Status.RemovableInactiveSector = removableInactiveSector;
            }
        }

        /// <summary>
        /// Gives the ids of the living passengers.
        /// </summary>
        public bool GetNPCInVehicle(int id, out List<int> ids)
        {
            // The list is created even for an unknown id, which gives false and an empty list.
            ids = new List<int>();
            CarContainer car = GetContainer(id);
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
            CarContainer car = GetContainer(id);
            // An unknown id gives false and Vector3.zero.
            pos = car != null ? car.Presenter.GetPosition() : Vector3.zero;
            return car != null;
        }

        public bool IsPlayerCanGetInVehicle(int id)
        {
            CarContainer car = GetContainer(id);
            return car != null && !car.Status.IsDead;
        }

        public bool IsContainsID(int id)
        {
            return GetContainer(id) != null;
        }

        public bool GetDistance(int id, Vector3 pos, out float distance)
        {
            CarContainer car = GetContainer(id);
            // An unknown id gives false and a distance of 0.
            distance = car != null ? Vector3.Distance(car.Presenter.GetPosition(), pos) : 0;
            return car != null;
        }

        #endregion

        #region Damage

        /// <summary>
        /// A hit whose ray passes through a seated passenger's damage cylinder hurts that
        /// passenger and spares the car; any other hit damages the car. Bullets leave sparks on
        /// the car and blood on a passenger.
        /// </summary>
        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            CarContainer car = GetContainer(ownerID);
            if (car == null || car.Status.IsDead)
            {
                return;
            }

            // The passenger test runs before anything touches the car, so a hit that finds a seat
            // never lowers car health.
            int sitIndex = GetHitPassengerIndex(car.Presenter.GetVehicleDoors(), car.NPCSits, car.Status.NpcStatus, hitPos, hitDir);
            if (sitIndex >= 0)
            {
                EmitHitParticle(damageType, "Hit/Blood", hitPos, hitDir);
                HitPassenger(car, sitIndex, otherID, damage);
                return;
            }

            EmitHitParticle(damageType, "Hit/Sparks", hitPos, hitDir);
            // Only the car hit is checked as a crime here; a passenger hit is judged inside
            // HitPassenger.
            if (otherID == playerManager.GetPlayerID())
            {
                policeManager.PlayerCreateCriminal(Criminal.RangeHitCar, ownerID, playerManager.GetPlayerPosition());
            }

            DamageCar(car, otherID, damage);
        }

        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            CarContainer car = GetContainer(targetID);
            return car != null && !car.Status.IsDead;
        }

        public void HitMelee(int ownerID, int otherID, float damage, Vector3 hitPosition, Vector3 hitDirection, DamageType damageType)
        {
            // Melee never tests the passenger cylinders and never plays an effect; it always
            // damages the car.
            CarContainer car = GetContainer(ownerID);
            if (car == null || car.Status.IsDead)
            {
                return;
            }

            if (otherID == playerManager.GetPlayerID())
            {
                policeManager.PlayerCreateCriminal(Criminal.MeleeHitCar, ownerID, playerManager.GetPlayerPosition());
            }

            DamageCar(car, otherID, damage);
        }

        public void Explode(int id, Vector3 explosionDirection, float damage, DamageType damageType, float force, ForceMode applyForceMode)
        {
            CarContainer car = GetContainer(id);
            if (car == null || car.Status.IsDead)
            {
                return;
            }

            // The push is applied before DamageCar, because a lethal hit sends the presenter and
            // its rigidbody back to the pool.
            car.Presenter.GetRigidBody().AddForce(explosionDirection * force, applyForceMode);
            // No attacker is passed, so the kill crime check in DamageCar compares -1 with the
            // player ids.
            DamageCar(car, -1, damage);
        }

        /// <summary>
        /// Impact damage along the averaged contact normal; ramming a police car with the player's
        /// car is a crime.
        /// </summary>
        public void CollisionEnter(int ownerID, int otherID, Collision collision)
        {
            CarContainer car = GetContainer(ownerID);
            if (car == null || car.Status.IsDead || collision.contacts.Length == 0)
            {
                return;
            }

            // The crime is recorded whether or not the impact is strong enough to damage.
            if (playerManager.IsCarIDPlayer(otherID) && IsIDPoliceman(ownerID))
            {
                policeManager.PlayerCreateCriminal(Criminal.KnockCarOnCar, ownerID, playerManager.GetPlayerPosition());
            }

            // Example: two contacts with normal (0,0,1) sum to (0,0,2), which normalizes to
            // (0,0,1); a relative velocity of (0,0,6) gives 6, above 2, so 30 damage. Opposite
            // normals cancel to zero and give no damage.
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
        /// Living police passengers, placed at their car.
        /// </summary>
        public void GetAlivePolicemansPositions(ref List<IDPosition> positions)
        {
            // Entries are appended, never cleared, so the caller decides whether the list starts
            // empty.
            for (int i = 0; i < containers.Count; i++)
            {
                CarContainer car = containers[i];
                for (int j = 0; j < car.Status.NpcStatus.Length; j++)
                {
                    NPCStatus npc = car.Status.NpcStatus[j];
                    if (IsAlivePoliceman(npc))
                    {
                        // Every policeman in a car gets the car's position, not his own.
                        positions.Add(new IDPosition { ID = npc.NPCID, pos = car.Presenter.GetPosition() });
                    }
                }
            }
        }

        /// <summary>
        /// Switches the car that carries the policeman to the police behaviour.
        /// </summary>
        public bool MakePolicemanActive(int ID)
        {
            CarContainer car = GetContainerByPoliceman(ID);
            if (car == null)
            {
                return false;
            }

            // False when no Police graph is configured.
            return SetBehaviour(car, CarBehaviourType.Police);
        }

        /// <summary>
        /// True for a living police passenger and for a car that carries one.
        /// </summary>
        public bool IsIDPoliceman(int ID)
        {
            // The id is first taken as a car id; only living police passengers make the car count.
            CarContainer car = GetContainer(ID);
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

            // Otherwise the id is taken as a passenger id.
            return GetContainerByPoliceman(ID) != null;
        }

        #endregion

        #region Aerostat

        public void AttachAerostat(int targetID, Vector3 worldAttachPoint)
        {
            CarContainer car = GetContainer(targetID);
            // One balloon per car; a second attach while one is held is ignored.
            if (car == null || car.Status.AerostatController != null)
            {
                return;
            }

            // This manager registers as the mover, so the aerostat manager refers back to the car
            // by its vehicle id.
            Ballon ballon = aerostatManager.RegisterAerostat(targetID, this);
            car.Status.AerostatController = new AerostatController();
            car.Status.AerostatController.Init(ballon);
            // Stored in local space so the attach point keeps following the car as it moves and
            // turns.
            Vector3 localPoint = car.Presenter.GetRootGameObject().transform.InverseTransformPoint(worldAttachPoint);
            car.Status.AerostatController.Attach(car.Presenter.GetRigidBody(), localPoint);
            // Example: an attach point at y 3 sets the target height to 3 plus
            // AerostatHeights.CarHeight.
            car.Status.AerostatController.SetHeight(worldAttachPoint.y + AerostatHeights.CarHeight);
        }

        public void MoveAerostatToPoint(int attachedObjectId, Vector3 point)
        {
            CarContainer car = GetContainer(attachedObjectId);
            if (car != null && car.Status.AerostatController != null)
            {
                car.Status.AerostatController.MoveToPoint(point);
            }
        }

        public void GetAttachPoint(int attachedObjectId, out Transform attachedTransform, out Vector3 localPoint)
        {
            CarContainer car = GetContainer(attachedObjectId);
            if (car == null || car.Status.AerostatController == null)
            {
                attachedTransform = null;
                localPoint = Vector3.zero;
                return;
            }

            car.Status.AerostatController.GetAttachPoint(out attachedTransform, out localPoint);
        }

        public void BlowBallon(int attachedObjectId)
        {
            CarContainer car = GetContainer(attachedObjectId);
            if (car != null && car.Status.AerostatController != null)
            {
                // Clearing the controller lets AttachAerostat give the car a new balloon later.
                aerostatManager.RemoveBallon(car.Status.AerostatController.Ballon);
                car.Status.AerostatController = null;
            }
        }

        public void StopFollow(int attachedObjectId)
        {
            CarContainer car = GetContainer(attachedObjectId);
            if (car != null && car.Status.AerostatController != null)
            {
                car.Status.AerostatController.StopFollow();
            }
        }

        public float GetBallonHeight()
        {
            return AerostatHeights.CarHeight;
        }

        #endregion

        private void Update()
        {
            // Walks from the end so cars removed during a step do not shift unvisited ones.
            for (int i = containers.Count - 1; i >= 0; i--)
            {
                // If the list shrank during an earlier step, an index past its new end is skipped
                // instead of read.
                if (i < containers.Count)
                {
                    containers[i].BehaviourController.UpdateProcess();
                }
            }
        }

        /// <summary>
        /// Moves the cars and removes the removable ones that are outside the active sectors.
        /// </summary>
        private void FixedUpdate()
        {
            for (int i = containers.Count - 1; i >= 0; i--)
            {
                CarContainer car = containers[i];
                car.BehaviourController.FixedUpdateProcess();

                // The balloon steps with the physics, after the car's own behaviour.
                if (car.Status.AerostatController != null)
                {
                    car.Status.AerostatController.ProceedFixedUpdate();
                }

                // Only cars flagged removable are dropped; the flag is off unless
                // SetCarRemovableInactiveSector turns it on.
                if (car.Status.RemovableInactiveSector && !sectorManager.IsInActiveSector(car.Presenter.GetPosition()))
                {
                    int id = car.Status.VehicleID;
                    // The balloon is unregistered before the car goes, so none stays registered
                    // for a car that is no longer managed.
                    if (car.Status.AerostatController != null)
                    {
                        aerostatManager.RemoveBallon(car.Status.AerostatController.Ballon);
                        car.Status.AerostatController = null;
                    }

                    ReleaseCar(car);
                    // The quest manager hears of the removal after the car is out of the list.
                    questManager.VehicleRemoveFromInactiveSector(id);
                }
            }
        }

        /// <summary>
        /// A new status with a fresh id, the info's default health, a random palette and the given
        /// pose; its passengers are left to the caller.
        /// </summary>
        private CarStatus CreateStatus(string carName, Vector3 position, Quaternion rotation)
        {
            CarInfo info = databaseManager.GetInfo<CarInfo>(carName);
            return new CarStatus
            {
                VehicleID = idGenerator.GetUniqueID(),
                Info = info,
                CurrentHealth = info.DefaultHealth,
                CurrentVehiclePalette = GetPalette(info),
                CarPosition = position,
                CarRotation = rotation
            };
        }

        private VehiclePalette GetPalette(CarInfo info)
        {
            // A car info without colours, or with a colour name the database does not resolve,
            // gets the default palette.
            if (info.CarColors == null || info.CarColors.Length == 0)
            {
                return default(VehiclePalette);
            }

            // Random.Range with int bounds excludes the maximum: three colour names give an index
            // of 0, 1 or 2.
            var colorsInfo = databaseManager.GetInfo<VehicleColorsInfo>(info.CarColors[Random.Range(0, info.CarColors.Length)]);
            return colorsInfo != null ? colorsInfo.Palette : default(VehiclePalette);
        }

        /// <summary>
        /// Builds the presenter, seats the living passengers, starts the engine sound and the
        /// car's preferred behaviour.
        /// </summary>
        private void AddCar(CarStatus status, bool restorePose)
        {
            // The status's Info must be a CarInfo; the cast throws otherwise.
            CarInfo info = (CarInfo)status.Info;
            // Taken from the pool already at the status pose.
            GameObject presenterObject = poolManager.GetFromPool(carPresenterPrefab.gameObject, status.CarPosition, status.CarRotation);
            IComplexCarPresenter presenter = presenterObject.GetComponent<IComplexCarPresenter>();
            presenter.Setup(context, info.Model, status.CurrentVehiclePalette, status.VehicleID);
            if (restorePose)
            {
                status.RestoreData(presenter);
            }
            else
            {
                presenter.SetPosition(status.CarPosition);
                presenter.SetRotation(status.CarRotation);
            }

            // Mass is set on every spawn because all car models share one pooled presenter prefab.
            presenter.GetRigidBody().mass = info.Mass;

            // NPCSits has one slot per passenger, so seat index and status index always match; a
            // slot stays null for a dead passenger or one without a door.
            var car = new CarContainer
            {
                Status = status,
                Presenter = presenter,
                NPCSits = new SitNPC[status.NpcStatus.Length],
                MoveController = new CarMoveController(presenter, info)
            };

            VehicleDoor[] doors = presenter.GetVehicleDoors();
            for (int i = 0; i < status.NpcStatus.Length && i < doors.Length; i++)
            {
                NPCStatus npc = status.NpcStatus[i];
                if (npc != null && !npc.IsDead)
                {
                    car.NPCSits[i] = SeatPassenger(npc, info, doors[i]);
                }
            }

            // The sound id is kept in the status so ReleaseCar can stop it.
            status.engineSoundID = soundManager.Play(info.TrafficEngineSound, presenter.GetRootGameObject().transform, 1f);

            car.BehaviourController = new CarBehaviourController(car, this, playerManager, npcManager, poolManager,
                policeManager, mapManager, pathfindManager, trafficManager, waterManager, questManager, soundManager);
            // The car is listed before its behaviour is chosen, so a lookup by its id already
            // finds it.
            containers.Add(car);
            SetBehaviour(car, info.PreferedBehaviourType);
        }

        private SitNPC SeatPassenger(NPCStatus npc, CarInfo info, VehicleDoor door)
        {
            Transform sit = door.GetSitPosition();
            // The passenger's model is pooled separately from the presenter that drives it.
            GameObject model = poolManager.GetFromPool(npc.NPCInfo.ModelPrefab);
            model.transform.SetPositionAndRotation(sit.position, sit.rotation);

            TransportNPCPresenter npcPresenter = poolManager.GetFromPool(transportNPCPresenterPrefab.gameObject)
                .GetComponent<TransportNPCPresenter>();
            npcPresenter.Setup(context, model, npc.NPCInfo.AnimatorAvatar, npc.NPCID);
            // The animator is chosen per car info and per passenger name.
            npcPresenter.GetAnimator().runtimeAnimatorController = info.GetInCarNPCAnimator(npc.NPCInfo.GetName());
            // Parented with its world pose kept, so the passenger rides along in the seat.
            npcPresenter.transform.SetParent(sit, true);

            return new SitNPC(door.GetSitPositionEnum(), npcPresenter);
        }

        /// <summary>
        /// Stops the car's sounds, sends its passengers' presenters and models and its own
        /// presenter back to the pool and stops managing it.
        /// </summary>
        private void ReleaseCar(CarContainer car)
        {
            soundManager.Stop(car.Status.engineSoundID);
            soundManager.Stop(car.Status.specificProcessSoundID);
            // Both ids are reset to -1 after stopping, so the status carries no sound ids when it
            // is handed on.
            car.Status.engineSoundID = -1;
            car.Status.specificProcessSoundID = -1;

            for (int i = 0; i < car.NPCSits.Length; i++)
            {
                SitNPC sit = car.NPCSits[i];
                if (sit == null || sit.TransportNpcPresenter == null)
                {
                    continue;
                }

                // The model is taken before DeInit, since it is needed for the unparenting and
                // pooling that follow.
                GameObject model = sit.TransportNpcPresenter.GetModel();
                sit.TransportNpcPresenter.DeInit();
                // The model is unparented so it goes back to the pool on its own, not under the
                // seat.
                model.transform.SetParent(null);
                poolManager.ReturnToPool(sit.TransportNpcPresenter.gameObject);
                poolManager.ReturnToPool(model);
                // Clearing the slot leaves the container with no seated presenters.
                car.NPCSits[i] = null;
            }

            // Any path still being computed for this vehicle id is cancelled.
            pathfindManager.RemovePathRequest(car.Status.VehicleID);
            containers.Remove(car);
            poolManager.ReturnToPool(car.Presenter.GetRootGameObject());
        }

        private void DamageCar(CarContainer car, int otherID, float damage)
        {
            // Health is not clamped, so a lethal hit can leave it below zero in the saved status.
            car.Status.CurrentHealth -= damage;
            if (car.Status.CurrentHealth > 0)
            {
                return;
            }

            // The passengers die with the car; the wreck takes the car's pose and balloon.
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

            // The pose is saved before ReleaseCar pools the presenter, so the wreck keeps the
            // car's last pose.
            car.Status.SaveData(car.Presenter);
            ReleaseCar(car);
            destroyedVehiclesManager.DestroyVehicle(car.Status);
            questManager.VehicleWasDestroy(id);

            // The kill is a crime when the attacker is the player on foot or the player's car.
            if (otherID == playerManager.GetPlayerID() || playerManager.IsCarIDPlayer(otherID))
            {
                policeManager.PlayerCreateCriminal(Criminal.KillCar, id, playerManager.GetPlayerPosition());
            }
        }

        private void HitPassenger(CarContainer car, int sitIndex, int otherID, float damage)
        {
            // GetHitPassengerIndex only returns seats with a living passenger, so the status and
            // seat here are both set.
            NPCStatus npc = car.Status.NpcStatus[sitIndex];
            npc.CurrentHP -= damage;
            Vector3 position = car.Presenter.GetPosition();
            bool byPlayer = otherID == playerManager.GetPlayerID();

            // A survivor only reports the HP change; a death also plays the die animation.
            if (npc.CurrentHP > 0)
            {
                questManager.NPCChangeHPAction(npc.NPCID, otherID, position, npc.NPCInfo.Fraction, npc.CurrentHP, npc.NPCInfo.MaxHealth);
                if (byPlayer)
                {
                    policeManager.PlayerCreateCriminal(Criminal.RangeHitNPC, npc.NPCID, playerManager.GetPlayerPosition());
                }

                return;
            }

            // The dead passenger stays seated, and later hits pass over that seat since the
            // cylinder test skips the dead.
            npc.IsDead = true;
            npc.NPCDieTime = Time.time;
            car.NPCSits[sitIndex].TransportNpcPresenter.ApplyDieTriggerOnAnimator();
            questManager.NpcKilledAction(npc.NPCID, otherID, position, npc.NPCInfo.Fraction);
            if (byPlayer)
            {
                policeManager.PlayerCreateCriminal(Criminal.KillNPC, npc.NPCID, playerManager.GetPlayerPosition());
            }
        }

        /// <summary>
        /// The seat of the first living passenger whose damage cylinder the hit ray passes
        /// through, or -1. Traffic cars share it.
        /// </summary>
        public static int GetHitPassengerIndex(VehicleDoor[] doors, SitNPC[] sits, NPCStatus[] npcs, Vector3 hitPos, Vector3 hitDir)
        {
            // Seats, doors and passenger statuses share one index; the loop stops at whichever of
            // seats or doors ends first.
            for (int i = 0; i < sits.Length && i < doors.Length; i++)
            {
                NPCStatus npc = npcs[i];
                if (sits[i] == null || npc == null || npc.IsDead)
                {
                    continue;
                }

                // Without a dedicated damage check transform, the seat transform stands in as the
                // cylinder centre.
                Transform check = doors[i].GetDamageCheckSitPosition();
                if (check == null)
                {
                    check = doors[i].GetSitPosition();
                }

                // The cylinder's axis is the check transform's up direction.
                if (RayCrossesCylinder(hitPos, hitDir, check.position, check.up,
                    doors[i].GetDamageCheckCylinderRadius(), doors[i].GetDamageCheckCylinderHeight()))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Whether the ray comes within radius of the cylinder's axis segment (height centred on
        /// the centre point).
        /// </summary>
        private static bool RayCrossesCylinder(Vector3 origin, Vector3 direction, Vector3 center, Vector3 axis,
            float radius, float height)
        {
            Vector3 rayDir = direction.normalized;
            // A zero direction cannot cross anything.
            if (rayDir == Vector3.zero)
            {
                return false;
            }

            // The axis segment is centred on the check point: height 2 runs from one unit below it
            // to one unit above.
            Vector3 segmentStart = center - axis.normalized * (height * 0.5f);
            Vector3 segment = axis.normalized * height;
            Vector3 r = origin - segmentStart;
            // Closest points between the ray origin+rayDir*s (s at least 0) and the segment
            // segmentStart+segment*t (t in 0..1). Example: origin (0,0,-5), direction (0,0,1),
            // centre at zero, axis up, height 2, radius 0.5 give b 0, c -5, e 4, f 2, so s 5 and t
            // 0.5; both points are zero, distance 0, a hit.
            float b = Vector3.Dot(rayDir, segment);
            float c = Vector3.Dot(rayDir, r);
            float e = Vector3.Dot(segment, segment);
            float f = Vector3.Dot(segment, r);

            float s;
            float t;
            // A zero-height cylinder is a single point; s is then the origin's projection onto the
            // ray, clamped to the forward side.
            if (e <= Mathf.Epsilon)
            {
                t = 0;
                s = Mathf.Max(0, -c);
            }
            else
            {
                float denominator = e - b * b;
                // A ray parallel to the axis makes the denominator near zero, so s starts at 0 and
                // is recomputed from t.
                s = denominator > Mathf.Epsilon ? Mathf.Max(0, (b * f - c * e) / denominator) : 0;
                t = Mathf.Clamp01((b * s + f) / e);
                // s is recomputed from the clamped t so both closest points match after t is
                // clamped to the segment.
                s = Mathf.Max(0, b * t - c);
            }

            Vector3 closestOnRay = origin + rayDir * s;
            Vector3 closestOnAxis = segmentStart + segment * t;
            return Vector3.Distance(closestOnRay, closestOnAxis) <= radius;
        }

        private void EmitHitParticle(DamageType damageType, string effect, Vector3 hitPos, Vector3 hitDir)
        {
            // Only bullets leave a visible effect.
            if (damageType != DamageType.Bullet)
            {
                return;
            }

            hitVFXParams.Set(effect);
            // The effect faces back against the hit direction.
            hitVFXParams.Set(hitPos, -hitDir);
            vfxManager.PlayEffect(hitVFXParams);
        }

        /// <summary>
        /// Returns whether a graph was applied.
        /// </summary>
        private bool SetBehaviour(CarContainer car, CarBehaviourType behaviourType)
        {
            for (int i = 0; i < behaviours.Length; i++)
            {
                if (behaviours[i].Type == behaviourType && behaviours[i].Graph != null)
                {
                    car.BehaviourController.SetBehaviourGraph(behaviours[i].Graph);
                    return true;
                }
            }

            Debug.LogError("SmartCarManager: no behaviour graph for " + behaviourType);
            return false;
        }

        private static bool IsAlivePoliceman(NPCStatus npc)
        {
            // The passenger's NPCInfo must be set; its fraction decides.
            return npc != null && !npc.IsDead && npc.NPCInfo.Fraction == FractionType.Police;
        }

        private CarContainer GetContainerByPoliceman(int npcID)
        {
            for (int i = 0; i < containers.Count; i++)
            {
                NPCStatus[] npcs = containers[i].Status.NpcStatus;
                for (int j = 0; j < npcs.Length; j++)
                {
                    // Only a living police passenger matches, so a dead one or a civilian with the
                    // same id gives null.
                    if (npcs[j] != null && npcs[j].NPCID == npcID && IsAlivePoliceman(npcs[j]))
                    {
                        return containers[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search; the first container with the id wins.
        /// </summary>
        private CarContainer GetContainer(int id)
        {
            for (int i = 0; i < containers.Count; i++)
            {
                if (containers[i].Status.VehicleID == id)
                {
                    return containers[i];
                }
            }

            return null;
        }
    }
}
