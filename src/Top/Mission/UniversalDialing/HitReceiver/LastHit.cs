/*
 * Mutable record of the most recent hit, overwritten in place by SetHit.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.UniversalDialing.HitReceiver
{
    public class LastHit
    {
        public float            Damage;
        public float            Time;
        public Vector3          HitPosition;
        public Vector3          HitDirection;
        public DamageType       DamageType;

        public LastHit()
        {
            // float.MinValue makes an unset record compare as older than any real hit time.
            Time = float.MinValue;
        }

        public void SetHit(float damage, float time, Vector3 hitPosition, Vector3 hitDirection, DamageType damageType)
        {
            Time        = time;
            HitPosition = hitPosition;
            HitDirection = hitDirection;
            DamageType  = damageType;
            Damage      = damage;
        }
    }
}
