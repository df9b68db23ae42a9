/*
 * Builds and runs a helicopter's pooled model and routes its collisions. Setup pulls services from
 * the context, takes a model from the pool, places it at this object's local origin and caches its
 * blades. It then turns on the detailed collider parts and points every collision router at this
 * presenter. Routed collisions arrive in OnCollisionEnter, which pairs this ID with the other
 * root's ID and passes both to the filter and dialer. DeInit reverses the wiring and returns the
 * model. After DeInit, getters that go through modelHelper throw until Setup runs again.
 */
using UnityEngine;

using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Mission.VehicleControl;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
    public class ComplexHelicopterPresenter : MonoBehaviour, IComplexHelicopterPresenter, IVehiclePresenter, IInitable, IWithID, ICollisionEnter
    {
        /// <summary>
        /// Set in the inspector. Setup turns its interpolation off each time a model is attached.
        /// </summary>
        [SerializeField] private Rigidbody helicopterRigidbody;
        [SerializeField] private VehicleSource vehicleSource;
        /// <summary>
        /// Read by the pool through GetInitPoolCount.
        /// </summary>
        [SerializeField] private int initPoolCount = 1;
        private IPoolManager poolManager;
        private IUniversalDialer universalDialer;
        private HelicopterModelHelper modelHelper;
        /// <summary>
        /// Assigned in Setup. Other presenters read it through IWithID when their collisions find
        /// this object's root.
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// One filter per presenter, reused for every collision it sends.
        /// </summary>
        private readonly CollisionEnterFilter collisionEnterFilter = new CollisionEnterFilter();
        private Transform bigBlade;
        private Transform smallBlade;

        #region IVehiclePresenter

        public Rigidbody GetRigidBody()
        {
            return helicopterRigidbody;
        }

        public Transform GetSitPosition()
        {
            return modelHelper.GetSitPosition();
        }
        public HelicopterModelHelper GetModelHelperHel()
        {
            return modelHelper;
        }

        public Transform[] GetMachineGunFirePoints()
        {
            return modelHelper.GetMachineGunFirePoints();
        }
        
        public Transform[] GetLaunchGunFirePoints()
        {
            return modelHelper.GetLaunchGunFirePoints();
        }
        public Transform GetSmallBlade()
        {
            return smallBlade;
        }
        public Transform GetBigBlade()
        {
            return bigBlade;
        }

        /// <summary>
        /// Order matters: services and ID are set before the model is wired, and modelHelper must
        /// exist before InitialModel reads its parts and routers.
        /// </summary>
        public void Setup(InjectroContext context, GameObject modelPrefab, VehiclePalette vehiclePalette, int id)
        {
            poolManager = context.GetBean<IPoolManager>();
            universalDialer = context.GetBean<IUniversalDialer>();

            ID = id;

            vehicleSource.SetPresenter(this);

            var model = poolManager.GetFromPool(modelPrefab);

            // Passing false keeps the model's local values, so they are reset right after. This
            // puts a reused pooled model at the presenter's origin whatever pose it had before.
            model.transform.SetParent(transform, false);
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            helicopterRigidbody.interpolation = RigidbodyInterpolation.None;

            modelHelper = model.GetComponent<HelicopterModelHelper>();
            smallBlade = modelHelper.BladeSmall;
            bigBlade = modelHelper.BladeBig;

            InitialModel();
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

        public GameObject GetRootGameObject()
        {
            return gameObject;
        }

        public bool IsDropRagdollCollider(Collider collider)
        {
            return false;
        }

        #endregion

        #region IInitable

        public void Init()
        {
        }

        /// <summary>
        /// Routers are cleared before the model goes back to the pool, so a reused model no longer
        /// routes hits to this presenter.
        /// </summary>
        public void DeInit()
        {
            SetupCollisionEnterRouters(null);
            poolManager.ReturnToPool(modelHelper.gameObject);
            modelHelper = null;
        }

        public int GetInitPoolCount()
        {
            return initPoolCount;
        }

        #endregion

        #region ICollisionEnter

        /// <summary>
        /// otherID stays -1 when the hit object's root has no IWithID. The lookup uses the root, so
        /// a hit on any child collider reports the whole object's ID.
        /// </summary>
        public void OnCollisionEnter(Collision collision)
        {
            int otherID = -1;

            var withId = collision.transform.root.GetComponent<IWithID>();

            if(withId != null)
            {
                otherID = withId.ID;
            }

            collisionEnterFilter.Send(ID, otherID, collision, universalDialer);
        }

        #endregion

        private void InitialModel()
        {
            SetupColliders();
            SetupCollisionEnterRouters(this);
        }

        /// <summary>
        /// Passing null detaches every router. That is how DeInit unhooks them.
        /// </summary>
        private void SetupCollisionEnterRouters(ICollisionEnter receiver)
        {
            var routers = modelHelper.CollisionEnterRouters;
            int length = routers.Length;

            for(int i = 0; i < length; i++)
            {
                routers[i].CollisionEnterReciever = receiver;
            }
        }

        /// <summary>
        /// Only the complex body and blade parts take part, so this presenter always uses the
        /// detailed colliders.
        /// </summary>
        private void SetupColliders()
        {
            modelHelper.SimpleBody.SetActivePart(false);
            modelHelper.ComplexBody.SetActivePart(true);
            modelHelper.BladeBody.SetActivePart(true);
        }
    }
}
