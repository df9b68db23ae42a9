/*
 * Builds a car shell around a pooled model. Setup fills the id, services and model before
 * InitialModel configures it; after that, door and light calls go straight to the model.
 * FixedUpdate animates doors only while a model is attached. DeInit returns the model and clears
 * CarModelInstance, which Init checks when the shell is next taken from the pool. Subclasses
 * extend InitialModel and DeInit, calling the base versions.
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
    /// <summary>
    /// Pooled traffic car shell without a rigidbody: takes a car model from the pool, shows its
    /// simple body, reports its collisions and carries the four traffic sensor points; the traffic
    /// manager moves it by its transform and hands the model back on DeInit.
    /// </summary>
    public class SimpleCarPresenter : MonoBehaviour, ISimpleCarPresenter, ICollisionEnter
    {
        /// <summary>
        /// Only read back through GetInitPoolCount.
        /// </summary>
        [Header("Pool Init Info")]
        [SerializeField]
        protected int initPoolCount = 30;

        /// <summary>
        /// Gets this presenter in Setup, before anything else reads it.
        /// </summary>
        [SerializeField]
        private VehicleSource vehicleSource;

        /// <summary>
        /// Children of this object; TrafficCar.SetupSensors places them by the car's CarInfo.
        /// </summary>
        [Header("Sensors")]
        [SerializeField]
        private Transform fullStopForwardSensor;

        [SerializeField]
        private Transform fullStopLeftSensor;

        [SerializeField]
        private Transform fullStopRightSensor;

        [SerializeField]
        private Transform decelerationForwardSensor;

        protected CarModelHelper CarModelInstance;

        /// <summary>
        /// Set in Setup and sent as the owner id with every collision this shell reports.
        /// </summary>
        private int id;
        public int ID => id;

        /// <summary>
        /// Every OnCollisionEnter goes through this filter to the dialer.
        /// </summary>
        private readonly CollisionEnterFilter collisionEnterFilter = new CollisionEnterFilter();

        /// <summary>
        /// Both services come from the context passed to Setup, so no member that uses them works
        /// before Setup.
        /// </summary>
        private IPoolManager poolManager;
        private IUniversalDialer universalDialer;

        /// <summary>
        /// The model is parented and CarModelInstance set before InitialModel and colouring, which
        /// both read it.
        /// </summary>
        public void Setup(InjectroContext context, GameObject modelPrefab, VehiclePalette vehiclePalette, int id)
        {
            this.id = id;
            vehicleSource.SetPresenter(this);

            poolManager = context.GetBean<IPoolManager>();
            universalDialer = context.GetBean<IUniversalDialer>();

            // The model comes from the same pool manager that DeInit later hands it back to.
            GameObject model = poolManager.GetFromPool(modelPrefab);

            // Parenting with worldPositionStays false and zeroing the local pose lines the model
            // up with the shell, whatever pose it had in the pool.
            model.transform.SetParent(transform, false);
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            CarModelInstance = model.GetComponent<CarModelHelper>();

            // Virtual, so a subclass's model setup also runs before the palette is applied.
            InitialModel();

            CarModelInstance.ApplyColorToModel(vehiclePalette);
        }

        public bool IsBackLightActive()
        {
            return CarModelInstance.BackLights.IsActivePart();
        }

        public void SetActiveBackLights(bool value)
        {
            CarModelInstance.BackLights.SetActivePart(value);
        }

        /// <summary>
        /// The index goes straight into the model's Doors array, so an index past its length
        /// throws.
        /// </summary>
        public bool IsDoorOpen(int index)
        {
            return CarModelInstance.Doors[index].IsOpen();
        }

        public void OpenDoor(int index)
        {
            // Passing true animates the door; the animation advances in FixedUpdate, so IsDoorOpen
            // only turns true after some physics steps.
            CarModelInstance.Doors[index].Open(true);
        }

        public void CloseDoor(int index)
        {
            CarModelInstance.Doors[index].Close(true);
        }

        public Transform GetFullStopForwardSensor()
        {
            return fullStopForwardSensor;
        }

        public Transform GetFullStopLeftSensor()
        {
            return fullStopLeftSensor;
        }

        public Transform GetFullStopRightSensor()
        {
            return fullStopRightSensor;
        }

        public Transform GetDecelerationForwardSensor()
        {
            return decelerationForwardSensor;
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

        public VehicleDoor[] GetVehicleDoors()
        {
            return CarModelInstance.Doors;
        }

        public GameObject GetRootGameObject()
        {
            return gameObject;
        }

        public bool IsDropRagdollCollider(Collider collider)
        {
            return CarModelInstance.IsDropRagdollCollider(collider);
        }

        public int GetInitPoolCount()
        {
            return initPoolCount;
        }

        /// <summary>
        /// A model still attached here means the shell went back to the pool without DeInit.
        /// </summary>
        public void Init()
        {
            if (CarModelInstance != null)
            {
                throw new Exception(GetType().Name + " not clear after get from pool");
            }
        }

        /// <summary>
        /// Unhooks the collision routers before returning the model, so the pooled model keeps no
        /// link to this shell.
        /// </summary>
        public virtual void DeInit()
        {
            SetupCollisionEnterRouters(null);

            poolManager.ReturnToPool(CarModelInstance.gameObject);
            // Clearing the field stops FixedUpdate's door loop and lets the next Init pass.
            CarModelInstance = null;
        }

        public virtual void OnCollisionEnter(Collision collision)
        {
            // The id is looked up on the root of the other object's hierarchy; -1 stands for an
            // object with no IWithID there.
            IWithID idProvider = collision.transform.root.GetComponent<IWithID>();
            int collidedID = idProvider == null ? -1 : idProvider.ID;
            collisionEnterFilter.Send(id, collidedID, collision, universalDialer);
        }

        protected virtual void FixedUpdate()
        {
            // Unity's bool conversion is false for a null or destroyed model, so the loop runs
            // only while a live model is attached.
            if (CarModelInstance)
            {
                for (int i = 0; i < CarModelInstance.Doors.Length; i++)
                {
                    // Doors step with the fixed timestep, so door animations follow physics steps,
                    // not frames.
                    CarModelInstance.Doors[i].AnimationProcess(Time.fixedDeltaTime);
                }
            }
        }

        /// <summary>
        /// Switches to the simple body, routes collisions here, turns back lights off and closes
        /// doors without animation.
        /// </summary>
        protected virtual void InitialModel()
        {
            // Collider setup runs before the routers are hooked, and doors are shut last, after
            // their damage colliders are off.
            SetupColliders();
            SetupCollisionEnterRouters(this);
            SetActiveBackLights(false);
            ResetDoors();
        }

        private void SetupColliders()
        {
            // Only one body is active at a time: the simple body on, the complex body off.
            CarModelInstance.SimpleBody.SetActivePart(true);
            CarModelInstance.ComplexBody.SetActivePart(false);

            for (int i = 0; i < CarModelInstance.Doors.Length; i++)
            {
                // Door damage colliders stay off on this shell.
                CarModelInstance.Doors[i].ToggleDamageCollider(false);
            }
        }

        private void SetupCollisionEnterRouters(ICollisionEnter receiver)
        {
            // i holds the array length and j is the index, so every router gets the same receiver;
            // null unhooks them all.
            for (int i = CarModelInstance.CollisionEnterRouters.Length, j = 0; j < i; j++)
            {
                CarModelInstance.CollisionEnterRouters[j].CollisionEnterReciever = receiver;
            }
        }

        private void ResetDoors()
        {
            for (int i = 0; i < CarModelInstance.Doors.Length; i++)
            {
                CarModelInstance.Doors[i].Close(false);
            }
        }
    }
}
