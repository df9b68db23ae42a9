/*
 * Dialable manager that receives a collision between an owner id and another id, together with
 * Unity's Collision data.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;

namespace Brarorix.Top.Mission.UniversalDialing.CollisionEnter
{
	public interface ICollisionEnterManager :
		IDialableManager, 
		IBean,
		ICheckID
	{
		void CollisionEnter(int ownerID, int otherID, Collision collision);
	}
}
