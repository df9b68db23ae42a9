/*
 * Holds stat identifiers as public static strings, written as slash-separated paths. They cover
 * health, stamina, swimming, kit limits, defence per damage source, melee and steel damage, five
 * entries for each weapon class, and car control. The fields are neither const nor readonly, so
 * assigning one at runtime changes the id for every later reader.
 */
using Brarorix.Top.Common.Stats;

namespace Brarorix.Top.Common.Stats
{
    public class StatTypes
    {
        /// <summary>
        /// "Stat/None" is the identifier for no stat.
        /// </summary>
        public static string None = "Stat/None";
        public static string MaxHP = "Stat/MaxHP";
        public static string HPRegen = "Stat/HPRegen";
        public static string ArmorPower = "Stat/ArmorPower";
        public static string MaxStamina = "Stat/MaxStamina";
        public static string StaminaRegen = "Stat/StaminaRegen";
        /// <summary>
        /// Field names and values differ in places: here the value is "Stat/Swiming", and below
        /// MaxArmorKits holds "Stat/MaxArmorItems". Code that compares ids uses the string value,
        /// not the field name.
        /// </summary>
        public static string SwimmingSpeed = "Stat/Swiming";
        public static string SwimmingStaminaCost = "Stat/SwimingStaminaCost";
        public static string MaxMedKits = "Stat/MaxMedKits";
        public static string MaxArmorKits = "Stat/MaxArmorItems";
        /// <summary>
        /// Defence ids share the "Stat/Defence/" prefix and use one segment per damage source.
        /// </summary>
        public static string MeleeDefence = "Stat/Defence/Melee";
        public static string BulletsDefence = "Stat/Defence/Bullets";
        public static string ExplosionDefence = "Stat/Defence/Explosions";
        public static string FireDefence = "Stat/Defence/Fire";
        public static string ImpactDefence = "Stat/Defence/Impact";
        public static string FallDefence = "Stat/Defence/Fall";
        public static string MeleeDamage = "Stat/MeleeDamage";
        public static string SteelDamage = "Stat/SteelDamage";
        /// <summary>
        /// Each weapon class (Pistol, SMG, MachineGun, Shotgun, Rifle, Heavy, Unique) has the same
        /// five ids: Damage, ReloadSpeed, Clip, MaxAmmo and FireRate under "Stat/&lt;class&gt;/".
        /// </summary>
        public static string PistolDamage = "Stat/Pistol/Damage";
        public static string PistolReloadSpeed = "Stat/Pistol/ReloadSpeed";
        public static string PistolClip = "Stat/Pistol/Clip";
        public static string PistolMaxAmmo = "Stat/Pistol/MaxAmmo";
        public static string PistolFireRate = "Stat/Pistol/FireRate";
        public static string SMGDamage = "Stat/SMG/Damage";
        public static string SMGReloadSpeed = "Stat/SMG/ReloadSpeed";
        public static string SMGClip = "Stat/SMG/Clip";
        public static string SMGMaxAmmo = "Stat/SMG/MaxAmmo";
        public static string SMGFireRate = "Stat/SMG/FireRate";
        public static string MachineGunDamage = "Stat/MachineGun/Damage";
        public static string MachineGunReloadSpeed = "Stat/MachineGun/ReloadSpeed";
        public static string MachineGunClip = "Stat/MachineGun/Clip";
        public static string MachineGunMaxAmmo = "Stat/MachineGun/MaxAmmo";
        public static string MachineGunFireRate = "Stat/MachineGun/FireRate";
        public static string ShotgunDamage = "Stat/Shotgun/Damage";
        public static string ShotgunReloadSpeed = "Stat/Shotgun/ReloadSpeed";
        public static string ShotgunClip = "Stat/Shotgun/Clip";
        public static string ShotgunMaxAmmo = "Stat/Shotgun/MaxAmmo";
        public static string ShotgunFireRate = "Stat/Shotgun/FireRate";
        public static string RifleDamage = "Stat/Rifle/Damage";
        public static string RifleReloadSpeed = "Stat/Rifle/ReloadSpeed";
        public static string RifleClip = "Stat/Rifle/Clip";
        public static string RifleMaxAmmo = "Stat/Rifle/MaxAmmo";
        public static string RifleFireRate = "Stat/Rifle/FireRate";
        public static string HeavyDamage = "Stat/Heavy/Damage";
        public static string HeavyReloadSpeed = "Stat/Heavy/ReloadSpeed";
        public static string HeavyClip = "Stat/Heavy/Clip";
        public static string HeavyMaxAmmo = "Stat/Heavy/MaxAmmo";
        public static string HeavyFireRate = "Stat/Heavy/FireRate";
        public static string UniqueDamage = "Stat/Unique/Damage";
        public static string UniqueReloadSpeed = "Stat/Unique/ReloadSpeed";
        public static string UniqueClip = "Stat/Unique/Clip";
        public static string UniqueMaxAmmo = "Stat/Unique/MaxAmmo";
        public static string UniqueFireRate = "Stat/Unique/FireRate";
        /// <summary>
        /// Car ids sit under "Stat/CarControl/".
        /// </summary>
        public static string CarSpeed = "Stat/CarControl/Speed";
        public static string CarAcceleration = "Stat/CarControl/Acceleration";
        public static string CarHealth = "Stat/CarControl/Health";
    }
}
