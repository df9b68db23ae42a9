/*
 * Presenter for a smart NPC that exposes its rigidbody, relays blocked-sensor reports to the NPC
 * manager and computes an aim point in front of its model. Its collision sensors are switched on
 * in Setup and off in DeInit, so they report only while the presenter is in use. Setup fetches the
 * manager that SensorBlocked calls, so it has to run before any sensor report arrives.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
	public class SmartNPCPresenter : BaseNPCPresenter {
		[SerializeField]
		private Rigidbody npcRigidbody;
		[SerializeField]
		private SmartNPCCollisionSensor[] collisionSensors;

		private INPCManager npcManager;

		public override void Setup(InjectroContext context, GameObject npcModel, Avatar modelAvatar, int npcId)
		{
			base.Setup(context, npcModel, modelAvatar, npcId);

			npcManager = context.GetBean<INPCManager>();

			for (int i = 0; i < collisionSensors.Length; i++)
			{
				collisionSensors[i].gameObject.SetActive(true);
			}
		}

		public override void DeInit()
		{
			base.DeInit();
			
			for (int i = 0; i < collisionSensors.Length; i++)
			{
				collisionSensors[i].gameObject.SetActive(false);
			}
		}
		
		public Rigidbody GetRigidbody()
		{
			return npcRigidbody;
		}

		public void SensorBlocked(CollisionSensorType sensorType)
		{
			npcManager.PresenterSensorBlocked(this, sensorType);
		}
		
		/// <summary>
		/// Keeps only the muzzle's height: in model space x becomes 0 and z becomes 0.2, so local
		/// (0.3, 1.4, 0.6) turns into (0, 1.4, 0.2) before being mapped back to world space.
		/// </summary>
		public Vector3 GetMuzzleProjection()
		{
			Vector3 point = MuzzlePoint.position;
			
			point = ModelInstance.transform.InverseTransformPoint(point);
			point.z = 0.2f;
			point.x = 0;
			point = ModelInstance.transform.TransformPoint(point);
			
			return point;
		}

	}
}
