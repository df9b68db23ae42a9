/*
 * Two float settings: a multiplier and the minimum velocity magnitude paired with it.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Common
{
    public struct ForceCheckParametrs
    {
        public float BigMassForceMultipler;
        public float MinVelocityMagForBigMassMultipler;
    }
}
