/*
 * Base presenter contract for vehicles. Setup takes the injection context, the model prefab, a
 * colour palette and the id, and the other methods read or set position and rotation and return
 * the model helper, vehicle, doors and root object. IsDropRagdollCollider tests a single collider.
 */
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Mission.VehicleControl;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.Vehicle
{
	public interface IVehiclePresenter : 
		IInitable,
		IWithID
	{
		void Setup(InjectroContext context, GameObject modelPrefab, VehiclePalette vehiclePalette, int id);
		void SetPosition(Vector3 position);
		void SetRotation(Quaternion rotation);
		Vector3 GetPosition();
		Quaternion GetRotation();
		CarModelHelper GetModelHelper();
		VehicleParent GetVehicle();
		VehicleDoor[] GetVehicleDoors();
		GameObject GetRootGameObject();
		bool IsDropRagdollCollider(Collider collider);
	}
}
