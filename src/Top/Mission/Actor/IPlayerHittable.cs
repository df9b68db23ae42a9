/*
 * Contract for taking damage: a hit with amount, type, position and direction, an explosion, and
 * death and resurrection calls.
 */
using Brarorix.Top.Mission.UniversalDialing;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor
{
    public interface IPlayerHittable
    {
        void PlayerHit(float damage, Brarorix.Top.Mission.UniversalDialing.HitReceiver.DamageType damageType, Vector3 hitPos, Vector3 hitDir);
        /// <summary>
        /// Takes a Unity ForceMode, so the caller picks how the force is applied to a Rigidbody.
        /// </summary>
        void PlayerExplode(Vector3 explosionDirection, Brarorix.Top.Mission.UniversalDialing.HitReceiver.DamageType damageType, float force, ForceMode applyForceMode);
        void PlayerDie();
        void PlayerResurrect();
    }
}
