using Brarorix.Top.Common.Weapon;

namespace Brarorix.Top.Mission.PlayerShoot
{
    /// <summary>
    /// Timings shared by the player's weapons.
    /// </summary>
    public static class ShootUtils
    {
        /// <summary>
        /// Reload duration in seconds: the reciprocal of the reload speed, as the reload animation uses it.
        /// </summary>
        public static float GetRechargeTime(IRangeWeapon weapon)
        {
            return weapon.ReloadSpeed > 0f ? 1f / weapon.ReloadSpeed : 0f;
        }
    }
}
