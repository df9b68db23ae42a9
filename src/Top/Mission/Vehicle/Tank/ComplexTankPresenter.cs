/*
 * Hosts a tank model taken from the pool and ties it to this presenter's rigidbody. Setup gets the
 * pool manager and dialer from the injection context and pulls the model from the pool. It parents
 * the model at the presenter's origin, then calls InitialModel and applies the palette. DeInit
 * undoes that wiring, returns the model to the pool and clears TankModelInstance; Init checks that
 * field, so a presenter taken again from the pool must have been deinitialised. Most getters read
 * through TankModelInstance and so work only between Setup and DeInit.
 */
using System;
using Brarorix.Injectro.Core;
using Brarorix.Shaders;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.VehicleControl;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.Vehicle.Car;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Tank
{
    public class ComplexTankPresenter : MonoBehaviour, IComplexTankPresenter, IVehiclePresenter, IInitable, IWithID, ICollisionEnter
    {
        /// <summary>
        /// Set in Setup and nulled at the end of DeInit; a non-null value during Init is treated as
        /// a leftover model and throws.
        /// </summary>
        protected TankModelHelper TankModelInstance;
        
        [SerializeField] protected Rigidbody rigidBody;
        [SerializeField] private VehicleSource vehicleSource;

        /// <summary>
        /// Only returned by GetInitPoolCount; nothing in this class uses it to size a pool.
        /// </summary>
        [Header("Pool Init Info")] [SerializeField]
        private int initPoolCount = 30;
        
        /// <summary>
        /// One filter per presenter; OnCollisionEnter hands it both IDs, the collision and the
        /// dialer.
        /// </summary>
        private readonly CollisionEnterFilter collisionEnterFilter = new CollisionEnterFilter();
        private IPoolManager poolManager;
        
        private IUniversalDialer universalDialer;

        public int ID { get; private set; }

        public void Setup(InjectroContext context, GameObject modelPrefab,
                          VehiclePalette vehiclePalette, int id)
        {
            // ID is assigned first so it is already valid if a collision arrives during the rest
            // of setup.
            ID = id;
            
            // Registers this presenter on the VehicleSource component so code holding that
            // component can reach it.
            vehicleSource.SetPresenter(this);

            poolManager = context.GetBean<IPoolManager>();
            universalDialer = context.GetBean<IUniversalDialer>();
            
            //create model
            var modelFromPool = poolManager.GetFromPool(modelPrefab);
            // With worldPositionStays false the model keeps its local values; the next two lines
            // then zero them so the model sits exactly on the presenter's pivot.
            modelFromPool.transform.SetParent(transform, false);
            modelFromPool.transform.localPosition = Vector3.zero;
            modelFromPool.transform.localRotation = Quaternion.identity;
            TankModelInstance = modelFromPool.GetComponent<TankModelHelper>();
            
            //rigidBody settings
            rigidBody.interpolation = RigidbodyInterpolation.None;
            
            // Must come after TankModelInstance is assigned, because InitialModel and its
            // overrides read the model's parts.
            InitialModel();

            //Palette
            TankModelInstance.ApplyColorToModel(vehiclePalette);
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        public void SetRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        public Quaternion GetRotation()
        {
            return transform.rotation;
        }

        /// <summary>
        /// A tank has no car model helper.
        /// </summary>
        public CarModelHelper GetModelHelper()
        {
            return null;
        }

        public VehicleParent GetVehicle()
        {
            return TankModelInstance.Vehicle;
        }

        public GameObject GetRootGameObject()
        {
            return gameObject;
        }

        #region Initable

        public void Init()
        {
            if (TankModelInstance != null)
            {
                throw new Exception("ComplexTankPresenter not clear after get from pool");
            }
        }

        public virtual void DeInit()
        {
            // Teardown mirrors InitialModel: routers stop reporting here, and vehicle and turret
            // are disconnected from the rigidbody before the model goes back to the pool.
            SetupCollisionEnterRouters(null);
            TankModelInstance.Vehicle.SetupVehicle(null);
            TankModelInstance.MainGun.SetupTurret(null);
            
            // The field is cleared only after the return, so a second DeInit without a new Setup
            // would dereference null.
            poolManager.ReturnToPool(TankModelInstance.gameObject);

            TankModelInstance = null;
        }

        #endregion

        public Rigidbody GetRigidBody()
        {
            return rigidBody;
        }

        public Transform GetOpenPosition(int index)
        {
            // The index selects from the model's Doors array; a value outside it throws.
            return TankModelInstance.Doors[index].GetOpenPosition();
        }

        public Transform GetSitPosition(int index)
        {
            return TankModelInstance.Doors[index].GetSitPosition();
        }

        public virtual void OnCollisionEnter(Collision collision)
        {
            // Looks on the root of the other object, so hits on child colliders still resolve to
            // the vehicle; -1 marks a root without IWithID.
            var withID = collision.transform.root.GetComponent<IWithID>();
            int id = withID == null ? -1 : withID.ID;
            collisionEnterFilter.Send(ID, id, collision, universalDialer);
        }

        public int GetInitPoolCount()
        {
            return initPoolCount;
        }

        public VehicleTurret GetMainGun()
        {
            return TankModelInstance.MainGun;
        }

        public TracksVisualisator GetTracksVisualisator()
        {
            return TankModelInstance.TracksVisualisator;
        }

        public VehicleDoor[] GetVehicleDoors()
        {
            return TankModelInstance.Doors;
        }

        public bool IsDropRagdollCollider(Collider collider)
        {
            return false;
        }

        protected virtual void InitialModel()
        {
            // The main gun is reset to its stored start pose before the turret is hinged to the
            // rigidbody and turned non-kinematic.
            SetupCollisionEnterRouters(this);
            ResetMainGun();

            TankModelInstance.Vehicle.SetupVehicle(rigidBody);
            TankModelInstance.MainGun.SetupTurret(rigidBody);
        }

        /// <summary>
        /// Passing null detaches every router; passing this makes all of them report collisions to
        /// this presenter.
        /// </summary>
        private void SetupCollisionEnterRouters(ICollisionEnter receiver)
        {
            var routers = TankModelInstance.CollisionEnterRouters;
            var length = routers.Length;
            for (int i = 0; i < length; i++)
            {
                routers[i].CollisionEnterReciever = receiver;
            }
        }

        private void ResetMainGun()
        {
            TankModelInstance.MainGun.ResetPositionsRotations();
        }
    }
}
