using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car
{
    /// <summary>
    /// The simple traffic car with its own rigidbody, used once a traffic car is hit, blasted or
    /// crashed into: the body is handed to the model's vehicle and takes the car's momentum.
    /// </summary>
    public class PhysicsCarPresenter : SimpleCarPresenter, IPhysicsCarPresenter
    {
        [SerializeField]
        private Rigidbody rigidBody;

        public Rigidbody GetRigidBody()
        {
            return rigidBody;
        }

        /// <summary>
        /// The body is stilled before the presenter goes back to the pool, so the next car does not
        /// start with this one's momentum.
        /// </summary>
        public override void DeInit()
        {
            CarModelInstance.Vehicle.SetupVehicle(null);
            rigidBody.velocity = Vector3.zero;
            rigidBody.angularVelocity = Vector3.zero;

            base.DeInit();
        }

        protected override void InitialModel()
        {
            base.InitialModel();

            rigidBody.interpolation = RigidbodyInterpolation.None;
            CarModelInstance.Vehicle.SetupVehicle(rigidBody);
        }
    }
}
