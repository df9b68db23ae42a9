/*
 * Dialable manager that takes ranged hits with damage, damage type, point and direction, and can
 * be asked whether a target is still alive before a hit.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;

namespace Brarorix.Top.Mission.UniversalDialing.HitReceiver
{
	public interface IHitReceiverManager :
		IDialableManager, 
		IBean,
		ICheckID
	{
		void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir);
		bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir);
	}
}
