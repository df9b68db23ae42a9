/*
 * Matches Unity's OnCollisionEnter signature, taking the Collision data.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.UniversalDialing.CollisionEnter
{
	public interface ICollisionEnter
	{
		void OnCollisionEnter(Collision collision);
	}
}
