/*
 * Turns a dead vehicle into a pooled wreck, keeps each wreck for a short time, and serves balloon
 * requests that name a vehicle ID. DestroyVehicle marks the status dead, takes a presenter from
 * the pool, plays the destroy effect and explosion, moves any attached balloon onto the wreck and
 * lists the status together with its wreck. The balloon methods look up that list by vehicle ID
 * and act on the status's balloon controller. FixedUpdate steps the balloons and returns a wreck
 * to the pool when its time runs out or, if it carries a balloon, when it leaves the active
 * sector.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.AerostatAttacher;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Mission.Vehicle.Helicopter;
using Brarorix.Top.Mission.Vehicle.Tank;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle
{
    [Singleton]
    public class DestroyedVehiclesManager : MonoBehaviour, IDestroyedVehiclesManager, IHitReceiverManager, IAerostatAttacherManager, IAerostatMover, IPostResolved
    {
        /// <summary>
        /// Seconds a wreck stays after DeadTime before FixedUpdate returns it to the pool. A wreck
        /// with a balloon has DeadTime refreshed every step, so its countdown only starts once the
        /// balloon is gone.
        /// </summary>
        private const float DestroyedVehicleLifeTime = 5f;

        [SerializeField] private DestroyedCarPresenter destroyedCarPresenter;
        
        [Inject] private InjectroContext context;
        [Inject] private IPoolManager poolManager;
        [Inject] private IExplosionManager explosionManager;
        [Inject] private IAerostatManager aerostatManager;
        [Inject] private ISectorManager sectorManager;

        /// <summary>
        /// Holds one entry per wreck. Entries are found by a linear search on VehicleID that takes
        /// the first match.
        /// </summary>
        private readonly List<VehicleContainer> containers = new List<VehicleContainer>(10);

        /// <summary>
        /// Prewarms the pool with the wreck prefab so DestroyVehicle can take instances from it.
        /// </summary>
        public void PostResolved()
        {
            poolManager.InitPoolingPrefab(destroyedCarPresenter.GetRootGameObject(), destroyedCarPresenter.GetInitPoolCount());
        }

        /// <summary>
        /// The status must be a car, tank or helicopter status. Any other type throws, and by then
        /// IsDead and DeadTime are already set. Returns the root transform of the pooled wreck.
        /// </summary>
        public Transform DestroyVehicle(VehicleStatus vehicleStatus)
        {
            vehicleStatus.IsDead = true;
            vehicleStatus.DeadTime = Time.time;

            IDestroyedVehiclePresenter presenterPrefab = GetPresenterPrefab(vehicleStatus);

            if (presenterPrefab == null)
            {
                throw new Exception($"Not found destryed presenter prefab for vehicle with name '{vehicleStatus.Info.name}'");
            }

            GameObject destroyedPresenterGameObject = poolManager.GetFromPool(presenterPrefab.GetRootGameObject());
            IDestroyedVehiclePresenter destroyedPresenter = destroyedPresenterGameObject.GetComponent<IDestroyedVehiclePresenter>();

            destroyedPresenter.Setup(context, vehicleStatus.Info.DestroyedModel, vehicleStatus.CurrentVehiclePalette, vehicleStatus.VehicleID);
            vehicleStatus.RestoreData(destroyedPresenter);
            destroyedPresenter.InitDestroyEffect();

            // A balloon on the living vehicle moves to the wreck's rigidbody.
            if (vehicleStatus.AerostatController != null)
            {
                // Reuses the controller's current attach point and binds it to the wreck's
                // rigidbody.
                Vector3 attachPoint = vehicleStatus.AerostatController.GetAttachPoint();
                vehicleStatus.AerostatController.Attach(destroyedPresenter.GetRigidBody(), attachPoint);
            }

            // The model helper may be absent, and then null is passed in place of its colliders.
            explosionManager.InitExplosion(ExplosionType.Car, destroyedPresenter.GetPosition(), destroyedPresenter.GetModelHelper()?.AllColliders);

            containers.Add
            (
                new VehicleContainer
                {
                    Status = vehicleStatus,
                    Presenter = destroyedPresenter
                }
            );

            // The ID is registered with this manager once the wreck is listed, so later balloon
            // calls, and a rope bound to the vehicle, reach the wreck.
            if (vehicleStatus.AerostatController != null)
            {
                aerostatManager.RegisterAerostat(vehicleStatus.VehicleID, this);
            }

            return destroyedPresenter.GetRootGameObject().transform;
        }

        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
        }

        /// <summary>
        /// Returns false for every ID, so a wreck never counts as a live hit target.
        /// </summary>
        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            return false;
        }

        /// <summary>
        /// Uses the same search as GetContainerIndexByID, with the count read once before the loop.
        /// </summary>
        public bool IsContainsID(int id)
        {
            for(int i = containers.Count, j = 0; j < i; j++)
            {
                if(containers[j].Status.VehicleID == id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hangs a new balloon on a listed wreck. Unknown IDs are ignored, and so are wrecks that
        /// already carry a balloon. The world point is converted into the local space of the
        /// wreck's root, and the balloon's target height is that point's world y plus CarHeight.
        /// </summary>
        public void AttachAerostat(int targetID, Vector3 worldAttachPoint)
        {
            int index = GetContainerIndexByID(targetID);

            if (index == -1)
            {
                return;
            }

            VehicleContainer container = containers[index];

            if (container.Status.AerostatController != null)
            {
                return;
            }

            // Registering makes this manager the receiver for later balloon calls on targetID.
            Ballon ballon = aerostatManager.RegisterAerostat(targetID, this);

            container.Status.AerostatController = new AerostatController();
            container.Status.AerostatController.Init(ballon);

            Vector3 localPoint = container.Presenter.GetRootGameObject().transform.InverseTransformPoint(worldAttachPoint);

            container.Status.AerostatController.Attach(container.Presenter.GetRigidBody(), localPoint);
            container.Status.AerostatController.SetHeight(worldAttachPoint.y + AerostatHeights.CarHeight);
        }

        public void MoveAerostatToPoint(int attachedObjectId, Vector3 point)
        {
            // An ID that is not listed is ignored.
            int index = GetContainerIndexByID(attachedObjectId);

            if (index == -1)
            {
                return;
            }

            containers[index].Status.AerostatController.MoveToPoint(point);
        }

        /// <summary>
        /// For an unknown ID, the outputs are null and Vector3.zero.
        /// </summary>
        public void GetAttachPoint(int attachedObjectId, out Transform attachedTransform, out Vector3 localPoint)
        {
            int index = GetContainerIndexByID(attachedObjectId);

            if (index == -1)
            {
                attachedTransform = null;
                localPoint = Vector3.zero;
                return;
            }

            containers[index].Status.AerostatController.GetAttachPoint(out attachedTransform, out localPoint);
        }

        /// <summary>
        /// Removes the balloon from the aerostat manager and drops the controller. The wreck then
        /// falls back to the normal lifetime countdown, which starts from its last refreshed
        /// DeadTime.
        /// </summary>
        public void BlowBallon(int attachedObjectId)
        {
            int index = GetContainerIndexByID(attachedObjectId);

            if (index == -1)
            {
                return;
            }

            VehicleContainer container = containers[index];
            aerostatManager.RemoveBallon(container.Status.AerostatController.Ballon);
            container.Status.AerostatController = null;
        }

        public void StopFollow(int attachedObjectId)
        {
            int index = GetContainerIndexByID(attachedObjectId);

            if (index == -1)
            {
                return;
            }

            containers[index].Status.AerostatController.StopFollow();
        }

        public float GetBallonHeight()
        {
            return AerostatHeights.CarHeight;
        }

        /// <summary>
        /// Walks the list backwards because ReturnVehicleToPool removes the current entry. Example:
        /// a wreck whose balloon is popped at time 12 had DeadTime refreshed up to 12, so it is
        /// returned on the first step at or after time 17.
        /// </summary>
        private void FixedUpdate()
        {
            for(int i = containers.Count - 1; i >= 0; i--)
            {
                VehicleContainer container = containers[i];

                if(Time.time - container.Status.DeadTime >= DestroyedVehicleLifeTime)
                {
                    ReturnVehicleToPool(container);
                    continue;
                }

                if (container.Status.AerostatController != null)
                {
                    container.Status.AerostatController.ProceedFixedUpdate();
                    container.Status.DeadTime = Time.time;

                    // A wreck with a balloon that drifts out of the active sector is removed at
                    // once. The controller is cleared first, so ReturnVehicleToPool does not
                    // remove the balloon a second time.
                    if (!sectorManager.IsInActiveSector(container.Presenter.GetPosition()))
                    {
                        aerostatManager.RemoveBallon(container.Status.AerostatController.Ballon);
                        container.Status.AerostatController = null;
                        ReturnVehicleToPool(container);
                    }
                }
            }
        }

        private int GetContainerIndexByID(int id)
        {
            for(int i = 0; i < containers.Count; i++)
            {
                if(containers[i].Status.VehicleID == id)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Each of the three listed status types maps to the same car wreck prefab. Any other type
        /// yields null, which DestroyVehicle turns into an exception.
        /// </summary>
        private IDestroyedVehiclePresenter GetPresenterPrefab(VehicleStatus status)
        {
            if(status is CarStatus)
            {
                return destroyedCarPresenter;
            }
            if (status is TankStatus)
            {
                return destroyedCarPresenter;
            }
            if (status is HelicopterStatus)
            {
                return destroyedCarPresenter;
            }
            return null;
        }

        /// <summary>
        /// Removes any remaining balloon, returns the wreck object to the pool and drops the entry.
        /// Remove finds the struct by comparing both of its fields.
        /// </summary>
        private void ReturnVehicleToPool(VehicleContainer container)
        {
            if(container.Status.AerostatController != null)
            {
                aerostatManager.RemoveBallon(container.Status.AerostatController.Ballon);
            }

            poolManager.ReturnToPool(container.Presenter.GetRootGameObject());
            containers.Remove(container);
        }

        /// <summary>
        /// Copies of this struct share the same Status and Presenter references, so a change made
        /// through a copy's Status reaches the listed entry.
        /// </summary>
        private struct VehicleContainer
        {
            public VehicleStatus Status;
            public IDestroyedVehiclePresenter Presenter;
        }
    }
}
