/*
 * Declares the smart car manager. It is a vehicle manager that also receives ranged hits, melee
 * hits, explosions and collisions, holds policemen, and accepts aerostat attachments. It spawns
 * cars either with NPCs named by an array or empty, returning an int, and sets a car's behaviour
 * type by id.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.AerostatAttacher;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using Brarorix.Top.Mission.Vehicle;
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars
{
	public interface ISmartCarManager : 
		IVehicleManager, 
		IPostResolved,
		IHitReceiverManager, 
		IExplodableManager, 
		IPolicemanHolder,
		IMeleeHitReceiverManager,
		ICollisionEnterManager,
		IAerostatAttacherManager
	{
		int SpawnSmartCar(string carName, string[] npcNames, Vector3 position, Quaternion rotation);
		int SpawnSmartCarEmpty(string carName, Vector3 position, Quaternion rotation);
		void SetCarBehaviour(int id, SmartCarManager.CarBehaviourType behaviourType);
	}
}
