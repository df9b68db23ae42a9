/*
 * Exposes shooting settings to other beans; only the dust hit effect type, as a string.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.PlayerShoot
{
    public interface IShootParametrs : IBean
    {
        string GetDustHitEffectType();
    }
}
