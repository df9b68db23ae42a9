/*
 * Drives a pooled car that has a rigidbody, doors and sensors. Setup takes a model from the pool,
 * parents it under this object, wires its colliders, collision routers, lights, doors and vehicle
 * controller to this presenter's rigidbody, and colours it. DeInit undoes the wiring and returns
 * the model, and Init checks that this happened before the presenter is reused. Between those
 * calls the presenter forwards door, light and sensor access to the model, steps door animations
 * each physics tick, and passes collisions on with the other object's ID.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.VehicleControl;
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car
{
    public class ComplexCarPresenter : MonoBehaviour, IComplexCarPresenter, ICollisionEnter
    {
        [Header("Pool Init Info")]
        [SerializeField]
        protected int initPoolCount = 30;

        /// <summary>
        /// Null whenever no model is attached, both before Setup and after DeInit. Init and
        /// FixedUpdate check it, while the door, light and vehicle accessors assume it is set.
        /// </summary>
        protected CarModelHelper CarModelInstance;
        [SerializeField]
        protected Rigidbody rigidBody;

        [SerializeField]
        private VehicleSource vehicleSource;

        [Header("Sensors")]
        [SerializeField]
        private CarSensor frontSensor;

        [SerializeField]
        private CarSensor leftSensor;

        [SerializeField]
        private CarSensor leftSideSensor;

        [SerializeField]
        private CarSensor rightSensor;

        [SerializeField]
        private CarSensor rightSideSensor;

        private int id;
        public int ID => id;

        private CollisionEnterFilter collisionEnterFilter = new CollisionEnterFilter();

        private IPoolManager poolManager;
        private IUniversalDialer universalDialer;

        /// <summary>
        /// Order matters: the pool manager is resolved before the model is fetched, the model is
        /// attached before InitialModel wires its parts, and colouring runs last. The model is
        /// parented with worldPositionStays false and a zeroed local transform, so it sits exactly
        /// on the presenter's pivot.
        /// </summary>
        public void Setup(InjectroContext context, GameObject modelPrefab, VehiclePalette vehiclePalette, int id)
        {
            this.id = id;
            vehicleSource.SetPresenter(this);

            poolManager = context.GetBean<IPoolManager>();
            universalDialer = context.GetBean<IUniversalDialer>();

            GameObject model = poolManager.GetFromPool(modelPrefab);

            model.transform.SetParent(transform, false);
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            CarModelInstance = model.GetComponent<CarModelHelper>();

            rigidBody.interpolation = RigidbodyInterpolation.None;

            // Sensors start inactive, so they raise no trigger callbacks until something enables
            // them.
            SetActiveAllSensors(false);

            InitialModel();

            CarModelInstance.ApplyColorToModel(vehiclePalette);
        }

        public bool IsBackLightActive()
        {
            return CarModelInstance.BackLights.IsActivePart();
        }

        /// <summary>
        /// Door methods index CarModelInstance.Doors directly, so an index outside the model's door
        /// array throws IndexOutOfRangeException.
        /// </summary>
        public bool IsDoorOpen(int index)
        {
            return CarModelInstance.Doors[index].IsOpen();
        }

        public void OpenDoor(int index)
        {
            CarModelInstance.Doors[index].Open(true);
        }

        public void CloseDoor(int index)
        {
            CarModelInstance.Doors[index].Close(true);
        }

        public void SetActiveBackLights(bool value)
        {
            CarModelInstance.BackLights.SetActivePart(value);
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

        public CarModelHelper GetModelHelper()
        {
            return CarModelInstance;
        }

        public VehicleParent GetVehicle()
        {
            return CarModelInstance.Vehicle;
        }

        public GameObject GetRootGameObject()
        {
            return gameObject;
        }

        public CarSensor GetFrontSensor()
        {
            return frontSensor;
        }

        public CarSensor GetLeftSensor()
        {
            return leftSensor;
        }

        public CarSensor GetLeftSideSensor()
        {
            return leftSideSensor;
        }

        public CarSensor GetRightSensor()
        {
            return rightSensor;
        }

        public CarSensor GetRightSideSensor()
        {
            return rightSideSensor;
        }

        /// <summary>
        /// Guards reuse from the pool: a presenter still holding a model was not passed through
        /// DeInit, so it throws rather than attach a second model.
        /// </summary>
        public void Init()
        {
            if (CarModelInstance != null)
            {
                throw new Exception("ComplexCarPresenter not clear after get from pool");
            }
        }

        /// <summary>
        /// Reverses InitialModel's wiring before the model goes back to the pool. The routers and
        /// the vehicle controller are detached so the pooled model keeps no link to this presenter
        /// or its rigidbody, and the reference is then cleared so Init accepts the next reuse.
        /// </summary>
        public virtual void DeInit()
        {
            SetupCollisionEnterRouters(null);

            CarModelInstance.Vehicle.SetupVehicle(null);
            poolManager.ReturnToPool(CarModelInstance.gameObject);
            CarModelInstance = null;
        }

        public Rigidbody GetRigidBody()
        {
            return rigidBody;
        }

        public VehicleDoor[] GetVehicleDoors()
        {
            return CarModelInstance.Doors;
        }

        public Transform GetOpenPosition(int index)
        {
            return CarModelInstance.Doors[index].GetOpenPosition();
        }

        public Transform GetSitPosition(int index)
        {
            return CarModelInstance.Doors[index].GetSitPosition();
        }

        public Transform GetSensorTranform()
        {
            return CarModelInstance.WayPointDetector;
        }

        /// <summary>
        /// Looks for an IWithID on the root of the other object's hierarchy and uses -1 when there
        /// is none. It then hands this car's ID, the other ID and the collision to the filter,
        /// together with the dialer resolved in Setup.
        /// </summary>
        public virtual void OnCollisionEnter(Collision collision)
        {
            IWithID idProvider = collision.transform.root.GetComponent<IWithID>();
            int collidedID = idProvider == null ? -1 : idProvider.ID;
            collisionEnterFilter.Send(id, collidedID, collision, universalDialer);
        }

        public int GetInitPoolCount()
        {
            return initPoolCount;
        }

        public void SetActiveAllSensors(bool v)
        {
            frontSensor.SetActiveSensor(v);
            leftSensor.SetActiveSensor(v);
            leftSideSensor.SetActiveSensor(v);
            rightSensor.SetActiveSensor(v);
            rightSideSensor.SetActiveSensor(v);
        }

        public bool IsDropRagdollCollider(Collider thisCollider)
        {
            return CarModelInstance.IsDropRagdollCollider(thisCollider);
        }

        /// <summary>
        /// Advances every door animation once per physics step using the fixed time step; nothing
        /// runs while no model is attached.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            if (CarModelInstance)
            {
                for (int i = 0; i < CarModelInstance.Doors.Length; i++)
                {
                    CarModelInstance.Doors[i].AnimationProcess(Time.fixedDeltaTime);
                }
            }
        }

        /// <summary>
        /// Subclasses may override this; the vehicle controller receives the rigidbody last, after
        /// colliders, routers, lights and doors are set.
        /// </summary>
        protected virtual void InitialModel()
        {
            SetupColliders();
            SetupCollisionEnterRouters(this);
            SetActiveBackLights(false);
            ResetDoors();
            CarModelInstance.Vehicle.SetupVehicle(rigidBody);
        }

        private void SetupColliders()
        {
            CarModelInstance.SimpleBody.SetActivePart(false);
            CarModelInstance.ComplexBody.SetActivePart(true);

            for (int i = 0; i < CarModelInstance.Doors.Length; i++)
            {
                CarModelInstance.Doors[i].ToggleDamageCollider(false);
            }
        }

        private void SetupCollisionEnterRouters(ICollisionEnter receiver)
        {
            for (int i = CarModelInstance.CollisionEnterRouters.Length, j = 0; j < i; j++)
            {
                CarModelInstance.CollisionEnterRouters[j].CollisionEnterReciever = receiver;
            }
        }

        /// <summary>
        /// Closes every door on the newly attached model so door state from its last use does not
        /// carry over.
        /// </summary>
        private void ResetDoors()
        {
            if (CarModelInstance)
            {
                for (int i = 0; i < CarModelInstance.Doors.Length; i++)
                {
                    CarModelInstance.Doors[i].Close(false);
                }
            }
        }
    }
}
