/*
 * Weapon categories; None is -1, and the others step by ten from Melee at 0.
 */
namespace Brarorix.Top.Common.Weapon
{
    public enum WeaponType
    {
        None = -1,
        Melee = 0,
        Range = 10,
        Projectile = 20,
        Grenade = 30
    }
}
