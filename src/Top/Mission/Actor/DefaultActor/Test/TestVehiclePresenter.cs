/*
 * Vehicle presenter with the fixed ID 666, which the interact test expects to reach the go-to-car
 * actor. Init, DeInit, Setup and the position and rotation setters do nothing. The getters return
 * the origin, the identity rotation, the object's own GameObject and a pool count of 10. They also
 * return false for ragdoll colliders and null for the model helper, vehicle and doors.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Mission.VehicleControl;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.DefaultActor.Test
{
    public class TestVehiclePresenter : MonoBehaviour, IVehiclePresenter
    {
        public int ID => 666;
        public void Init()
        {
           
        }

        public void DeInit()
        {
           
        }

        public void Setup(InjectroContext context, GameObject modelPrefab, VehiclePalette vehiclePalette, int id)
        {
           
        }

        public void SetPosition(Vector3 position)
        {
           
        }

        public void SetRotation(Quaternion rotation)
        {
           
        }

        public Vector3 GetPosition()
        {
           return Vector3.zero;
        }

        public Quaternion GetRotation()
        {
            return Quaternion.identity;
        }

        public CarModelHelper GetModelHelper()
        {
            return null;
        }

        public VehicleParent GetVehicle()
        {
            return null;
        }

        public int GetInitPoolCount()
        {
            return 10;
        }

        public GameObject GetRootGameObject()
        {
            return gameObject;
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
