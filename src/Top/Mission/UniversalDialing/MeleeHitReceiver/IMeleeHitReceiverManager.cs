/*
 * Dialable manager for melee hits; it takes the same data as a ranged hit, but the damage type
 * comes last instead of after the damage.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver
{
	public interface IMeleeHitReceiverManager : 
		IDialableManager, 
		IBean,
		ICheckID
	{
		void HitMelee(int ownerID, int otherID, float damage, Vector3 hitPosition, Vector3 hitDirection, DamageType damageType);
	}
}
