/*
 * Trigger sensor that reports its configured sensor type to its presenter on every physics step
 * while a foreign, non-trigger collider overlaps it.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
	public class SmartNPCCollisionSensor : MonoBehaviour {
		[SerializeField]
		private CollisionSensorType sensorType;
		[SerializeField]
		private SmartNPCPresenter presenterReciever;
		
		void OnTriggerStay(Collider col)
		{
			// Other triggers and the NPC's own colliders, which sit under the presenter's
			// transform, never count as blocking.
			if(col.isTrigger || col.transform.IsChildOf(presenterReciever.GetTransform()))
				return;
			
			presenterReciever.SensorBlocked(sensorType);
		}
	}
}
