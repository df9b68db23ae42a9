/*
 * Contract for managers that apply an explosion to an object addressed by int ID, with direction,
 * damage, damage type, force and a Unity ForceMode. It also inherits the dialing, bean and
 * ID-check contracts.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using UnityEngine;

namespace Brarorix.Top.Mission.Explosion
{
    public interface IExplodableManager: IDialableManager, IBean, ICheckID
    {
        void Explode(int id, Vector3 explosionDirection, float damage, Brarorix.Top.Mission.UniversalDialing.HitReceiver.DamageType damageType, float force, ForceMode applyForceMode);
    }
}
