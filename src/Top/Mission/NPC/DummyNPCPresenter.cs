/*
 * Adds a serialized forward sensor transform to the base presenter and exposes it through a
 * getter.
 */
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
	public class DummyNPCPresenter : BaseNPCPresenter
	{
		[SerializeField] private Transform sensorForward;

		public Transform GetForwardTrafficSensor()
		{
			return sensorForward;
		}
	}
}
