using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.Vehicle.Helicopter;
using Brarorix.Top.Mission.Vehicle.Tank;
using UnityEngine;

namespace Brarorix.Top.Mission.SpecialVehicle
{
    /// <summary>
    /// Keeps the tanks and helicopters that nobody drives, each on a pooled presenter of its kind.
    /// It hands a vehicle's status to the player's actor (RemoveVehicleControl) and takes it back
    /// at its saved pose (AddVehicleControl), and takes hits, melee, blasts and crashes for its
    /// vehicles until they become wrecks.
    /// </summary>
    [Singleton]
    [PostResolveDependency(typeof(IPoolManager))]
    public class SpecialVehicleManager : MonoBehaviour, ISpecialVehicleManager
    {
        /// <summary>
        /// One held vehicle: its status and the presenter that shows it.
        /// </summary>
        private class SpecialVehicleContainer
        {
            public VehicleStatus Status;
            public IVehiclePresenter Presenter;
            public Rigidbody Body;
            /// <summary>
            /// Special vehicles stay where they were left unless marked removable.
            /// </summary>
            public bool RemovableInactiveSector;
        }

        /// <summary>
        /// Closing speed along the contact normal above which a collision damages the vehicle.
        /// </summary>
        private const float MinSpeedForCollisionDamage = 2f;
        private const float DamagePerSpeed = 5f;

        [SerializeField] private ComplexTankPresenter tankPresenterPrefab;
        [SerializeField] private ComplexHelicopterPresenter helicopterPresenterPrefab;

        [Inject] private InjectroContext context;
        [Inject] private IPoolManager poolManager;
        [Inject] private IDatabaseManager databaseManager;
        [Inject] private IRuntimeGeneratorID idGenerator;
        [Inject] private ISectorManager sectorManager;
        [Inject] private IVFXManager vfxManager;
        [Inject] private IDestroyedVehiclesManager destroyedVehiclesManager;
        [Inject] private IQuestManager questManager;

        private readonly List<SpecialVehicleContainer> containers = new List<SpecialVehicleContainer>(4);
        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();

        public void PostResolved()
        {
            poolManager.InitPoolingPrefab(tankPresenterPrefab.gameObject, tankPresenterPrefab.GetInitPoolCount());
            poolManager.InitPoolingPrefab(helicopterPresenterPrefab.gameObject, helicopterPresenterPrefab.GetInitPoolCount());
        }

        #region ISpecialVehicleManager

        /// <summary>
        /// Puts the named vehicle at full health on the spawn point: a TankInfo gives a tank, a
        /// HelicopterInfo a helicopter; any other name is refused with an error.
        /// </summary>
        public void SpawnSpecialVehicle(string vehicleName, Transform spawnPoint)
        {
            VehicleInfo info = databaseManager.GetInfo<VehicleInfo>(vehicleName);

            VehicleStatus status;
            VehiclePalette palette = default(VehiclePalette);
            switch (info)
            {
                case TankInfo tankInfo:
                    status = new TankStatus();
                    palette = GetPalette(tankInfo.VehicleColors);
                    break;
                case HelicopterInfo _:
                    status = new HelicopterStatus();
                    break;
                default:
                    Debug.LogError("SpecialVehicleManager: '" + vehicleName + "' is neither a tank nor a helicopter");
                    return;
            }

            status.VehicleID = idGenerator.GetUniqueID();
            status.Info = info;
            status.CurrentHealth = info.DefaultHealth;
            status.IsDead = false;
            status.CurrentVehiclePalette = palette;

            SpecialVehicleContainer container = AddVehicle(status);
            container.Presenter.SetPosition(spawnPoint.position);
            container.Presenter.SetRotation(spawnPoint.rotation);
            // The status takes the fresh presenter's authored pose (turret, blades) at the spawn
            // point, so later restores start from it.
            status.SaveData(container.Presenter);
        }

        public VehicleStatus GetSpecialVehicleStatus(int ID)
        {
            SpecialVehicleContainer container = GetContainer(ID);
            return container != null ? container.Status : null;
        }

        /// <summary>
        /// The helicopter presenter prefab; the helicopter actor pools its own copy from it.
        /// </summary>
        public GameObject GetComplexHelicopterPresenter()
        {
            return helicopterPresenterPrefab.gameObject;
        }

        #endregion

        #region IVehicleManager

        /// <summary>
        /// Hands the vehicle over: its pose is saved into the status and its presenter goes back to
        /// the pool.
        /// </summary>
        public VehicleStatus RemoveVehicleControl(int id)
        {
            SpecialVehicleContainer container = GetContainer(id);
            if (container == null)
            {
                return null;
            }

            container.Status.SaveData(container.Presenter);
            ReleaseVehicle(container);
            return container.Status;
        }

        /// <summary>
        /// Takes a tank or helicopter status back at its saved pose; other statuses are ignored.
        /// </summary>
        public void AddVehicleControl(VehicleStatus vehStatus)
        {
            if (vehStatus is TankStatus || vehStatus is HelicopterStatus)
            {
                SpecialVehicleContainer container = AddVehicle(vehStatus);
                vehStatus.RestoreData(container.Presenter);
            }
        }

        public void SetCarRemovableInactiveSector(int id, bool removableInactiveSector)
        {
            SpecialVehicleContainer container = GetContainer(id);
            if (container != null)
            {
                container.RemovableInactiveSector = removableInactiveSector;
            }
        }

        /// <summary>
        /// Special vehicles carry no NPCs: a held vehicle gives an empty list.
        /// </summary>
        public bool GetNPCInVehicle(int id, out List<int> ids)
        {
            ids = new List<int>();
            return GetContainer(id) != null;
        }

        public bool GetVehiclePosition(int id, out Vector3 pos)
        {
            SpecialVehicleContainer container = GetContainer(id);
            pos = container != null ? container.Presenter.GetPosition() : Vector3.zero;
            return container != null;
        }

        public bool IsPlayerCanGetInVehicle(int id)
        {
            SpecialVehicleContainer container = GetContainer(id);
            return container != null && !container.Status.IsDead;
        }

        public bool IsContainsID(int id)
        {
            return GetContainer(id) != null;
        }

        public bool GetDistance(int id, Vector3 pos, out float distance)
        {
            SpecialVehicleContainer container = GetContainer(id);
            distance = container != null ? Vector3.Distance(container.Presenter.GetPosition(), pos) : 0f;
            return container != null;
        }

        #endregion

        #region Damage

        /// <summary>
        /// Bullets leave sparks; the damage comes off the vehicle's health.
        /// </summary>
        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            SpecialVehicleContainer container = GetContainer(ownerID);
            if (container == null || container.Status.IsDead)
            {
                return;
            }

            if (damageType == DamageType.Bullet)
            {
                hitVFXParams.Set("Hit/Sparks");
                hitVFXParams.Set(hitPos, -hitDir);
                vfxManager.PlayEffect(hitVFXParams);
            }

            DamageVehicle(container, damage);
        }

        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            SpecialVehicleContainer container = GetContainer(targetID);
            return container != null && !container.Status.IsDead;
        }

        public void HitMelee(int ownerID, int otherID, float damage, Vector3 hitPosition, Vector3 hitDirection, DamageType damageType)
        {
            SpecialVehicleContainer container = GetContainer(ownerID);
            if (container == null || container.Status.IsDead)
            {
                return;
            }

            DamageVehicle(container, damage);
        }

        public void Explode(int id, Vector3 explosionDirection, float damage, DamageType damageType, float force, ForceMode applyForceMode)
        {
            SpecialVehicleContainer container = GetContainer(id);
            if (container == null || container.Status.IsDead)
            {
                return;
            }

            container.Body.AddForce(explosionDirection * force, applyForceMode);
            DamageVehicle(container, damage);
        }

        /// <summary>
        /// Impact damage along the averaged contact normal.
        /// </summary>
        public void CollisionEnter(int ownerID, int otherID, Collision collision)
        {
            SpecialVehicleContainer container = GetContainer(ownerID);
            if (container == null || container.Status.IsDead || collision.contacts.Length == 0)
            {
                return;
            }

            Vector3 normalSum = Vector3.zero;
            for (int i = 0; i < collision.contacts.Length; i++)
            {
                normalSum += collision.contacts[i].normal;
            }

            float normalVelocity = Vector3.Dot(collision.relativeVelocity, normalSum.normalized);
            if (normalVelocity > MinSpeedForCollisionDamage)
            {
                DamageVehicle(container, normalVelocity * DamagePerSpeed);
            }
        }

        #endregion

        /// <summary>
        /// Removes the removable vehicles that are outside the active sectors.
        /// </summary>
        private void FixedUpdate()
        {
            for (int i = containers.Count - 1; i >= 0; i--)
            {
                SpecialVehicleContainer container = containers[i];
                if (container.RemovableInactiveSector && !sectorManager.IsInActiveSector(container.Presenter.GetPosition()))
                {
                    int id = container.Status.VehicleID;
                    ReleaseVehicle(container);
                    questManager.VehicleRemoveFromInactiveSector(id);
                }
            }
        }

        /// <summary>
        /// Builds the presenter of the status's kind from the pool and starts holding the vehicle;
        /// the caller places it.
        /// </summary>
        private SpecialVehicleContainer AddVehicle(VehicleStatus status)
        {
            GameObject prefab = status is TankStatus ? tankPresenterPrefab.gameObject : helicopterPresenterPrefab.gameObject;
            IVehiclePresenter presenter = poolManager.GetFromPool(prefab).GetComponent<IVehiclePresenter>();
            presenter.Setup(context, status.Info.Model, status.CurrentVehiclePalette, status.VehicleID);

            Rigidbody body;
            if (presenter is IComplexTankPresenter tankPresenter)
            {
                body = tankPresenter.GetRigidBody();
                body.mass = ((TankInfo)status.Info).Mass;
            }
            else
            {
                body = ((IComplexHelicopterPresenter)presenter).GetRigidBody();
                body.mass = ((HelicopterInfo)status.Info).Mass;
            }

            var container = new SpecialVehicleContainer
            {
                Status = status,
                Presenter = presenter,
                Body = body
            };
            containers.Add(container);
            return container;
        }

        private void ReleaseVehicle(SpecialVehicleContainer container)
        {
            containers.Remove(container);
            poolManager.ReturnToPool(container.Presenter.GetRootGameObject());
        }

        /// <summary>
        /// At zero health the vehicle becomes a wreck at its pose.
        /// </summary>
        private void DamageVehicle(SpecialVehicleContainer container, float damage)
        {
            container.Status.CurrentHealth -= damage;
            if (container.Status.CurrentHealth > 0f)
            {
                return;
            }

            int id = container.Status.VehicleID;
            container.Status.SaveData(container.Presenter);
            ReleaseVehicle(container);
            destroyedVehiclesManager.DestroyVehicle(container.Status);
            questManager.VehicleWasDestroy(id);
        }

        private VehiclePalette GetPalette(string[] colors)
        {
            if (colors == null || colors.Length == 0)
            {
                return default(VehiclePalette);
            }

            var colorsInfo = databaseManager.GetInfo<VehicleColorsInfo>(colors[Random.Range(0, colors.Length)]);
            return colorsInfo != null ? colorsInfo.Palette : default(VehiclePalette);
        }

        private SpecialVehicleContainer GetContainer(int id)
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
