/*
 * Shop categories with explicit numeric values, and the preview animation modes.
 */
namespace Brarorix.Top.Global.Shop
{
    public enum ShopCategory
    {
        /// <summary>
        /// Leading zeros are decimal in C#, so Head is 10 and Shoes through Ammo take 21 to 25,
        /// between Legs at 20 and Melee at 30. Later members step by 10 up to SkillShotguns at 270,
        /// then QuestWeapon is 500, VehicleColors 600 and VehicleWeapon 1500.
        /// </summary>
        Body     = 0000,
        Head     = 0010,
        Legs     = 0020,
        Shoes    = 0021,
        Accessory= 0022,
        Items    = 0023,
        DefaultCloth = 0024,
        Ammo     = 0025,
        Melee    = 0030,
        Pistols  = 0040,
        SubMachineGun = 0050,
        MachineGun = 0060,
        Rifle    = 0070,
        ShotGun  = 0080,
        Launcher = 0090,
        Buff     = 0100,
        Stats    = 0110,
        VehicleMoto = 0120,
        VehicleCar = 0130,
        VehicleHeavy = 0140,
        SkillCommon = 0150,
        SkillPower = 0160,
        SkillDefence = 0170,
        SkillStamina = 0180,
        SkillCarControl = 0190,
        SkillMeleeWeapon = 0200,
        SkillPistols = 0210,
        SkillRifles = 0220,
        SkillSubMachineGuns = 0230,
        SkillMachineGuns = 0240,
        SkillLaunchers = 0250,
        SkillUniqeGuns = 0260,
        SkillShotguns = 0270,
        QuestWeapon = 0500,
        VehicleColors = 0600,
        VehicleWeapon= 1500
    }

    /// <summary>
    /// Implicit values: IdleAfterFinish is 0 and StayOnAnimation is 1.
    /// </summary>
    public enum ShopPreviewAnimationType {
        IdleAfterFinish,
        StayOnAnimation
    }
}
