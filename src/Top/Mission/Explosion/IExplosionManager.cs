/*
 * Starts an explosion of a given kind at a world point. ignoredColliders is optional and defaults
 * to null.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.Explosion
{
    public enum ExplosionType
    {
        Grenade,
        Car,
        Aerostat
    }

    public interface IExplosionManager : IBean
    {
        void InitExplosion(ExplosionType explosionType, Vector3 point, Collider[] ignoredColliders = null);
    }
}
