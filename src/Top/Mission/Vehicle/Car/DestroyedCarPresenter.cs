/*
 * Presents a wrecked car. Setup takes a model from the pool, parents it at this object's pivot and
 * stops the rigidbody; InitDestroyEffect then throws the car upward with random spin, and DeInit
 * returns the model. It has no doors, model helper or vehicle controller, so those interface
 * members return null or false.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.VehicleControl;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car
{
    public class DestroyedCarPresenter : MonoBehaviour, IDestroyedVehiclePresenter
    {
        /// <summary>
        /// Magnitude for both the upward push and each random torque axis, applied with AddForce's
        /// default continuous force mode.
        /// </summary>
        private const float BodyForce = 250000f;

        [Header("Pool Init Info")]
        [SerializeField]
        private int initPoolCount = 30;

        [SerializeField]
        private Rigidbody rigidBody;

        private int id;
        public int ID => id;

        private GameObject carModelInstance;
        private IPoolManager poolManager;

        public void Setup(InjectroContext context, GameObject modelPrefab, VehiclePalette vehiclePalette, int id)
        {
            this.id = id;
            poolManager = context.GetBean<IPoolManager>();

            carModelInstance = poolManager.GetFromPool(modelPrefab);
            carModelInstance.transform.SetParent(transform, false);
            carModelInstance.transform.localPosition = Vector3.zero;
            carModelInstance.transform.localRotation = Quaternion.identity;

            // Clears motion left on the pooled rigidbody from its previous use before the destroy
            // effect is applied.
            rigidBody.velocity = Vector3.zero;
            rigidBody.angularVelocity = Vector3.zero;
        }

        public void InitDestroyEffect()
        {
            ApplyExplosionForces();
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

        public GameObject GetRootGameObject()
        {
            return gameObject;
        }

        public void Init()
        {
        }

        /// <summary>
        /// Returns the model to the pool and drops the reference; Setup must run again before the
        /// next use.
        /// </summary>
        public void DeInit()
        {
            poolManager.ReturnToPool(carModelInstance);
            carModelInstance = null;
        }

        public Rigidbody GetRigidBody()
        {
            return rigidBody;
        }

        public int GetInitPoolCount()
        {
            return initPoolCount;
        }

        /// <summary>
        /// Adds an upward force of 250000 and a torque whose x, y and z are each drawn from -250000
        /// to 250000, so each wreck tumbles differently.
        /// </summary>
        private void ApplyExplosionForces()
        {
            rigidBody.AddForce(Vector3.up * BodyForce);
            rigidBody.AddTorque(new Vector3(Random.Range(-BodyForce, BodyForce), Random.Range(-BodyForce, BodyForce), Random.Range(-BodyForce, BodyForce)));
        }

        public CarModelHelper GetModelHelper()
        {
            return null;
        }

        public VehicleParent GetVehicle()
        {
            return null;
        }

        public VehicleDoor[] GetVehicleDoors()
        {
            return null;
        }

        public bool IsDropRagdollCollider(Collider thisCollider)
        {
            return false;
        }
    }
}
