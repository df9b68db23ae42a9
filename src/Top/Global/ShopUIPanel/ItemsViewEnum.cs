/*
 * Stat and item kinds for shop item views, with explicit values spaced by 10.
 */
namespace Brarorix.Top.Global.ShopUIPanel
{
    public enum ShopItemStatType
    {
        Damage = 0,
        Speed = 10,
        ClipSize = 20,
        MaxHealth = 30,
        HealthRegen = 40,
        PistolDamage = 50
    }

    public enum ShopItemType
    {
        Weapon = 0,
        Clothes = 10,
        Accessory = 20,
        Other = 30
    }
}
