namespace Brarorix.Top.Common.Weapon
{
    /// <summary>
    /// Values step by 10, leaving room for new kinds between the existing ones.
    /// </summary>
    public enum WeaponType
    {
        Melee = 0,
        Range = 10,
        Projectile = 20
    }
}
