/*
 * NPC ranged weapon config extending the base NPC weapon info. It adds fire rate, clip and ammo
 * figures, range and scatter tuning, sound and visual effect names, an animator override for the
 * player and IK settings. Most values are serialized and read-only through properties. Ammo, sound
 * and effect names are limited to named string sets, except the sub-shoot effect name.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [Serializable]
    [CreateAssetMenu(fileName = "NewRangeNPCWeaponInfo", menuName = "Configs/NPCWeapon/RangeNPCWeaponInfo", order = 0)]
    public class RangeNPCWeaponInfo : NPCWeaponInfo, IRangeWeapon
    {
        /// <summary>
        /// Chosen from the "Ammo" set, the same set that AmmoInfo names are drawn from.
        /// </summary>
        [SelectiveString("Ammo")]
        [SerializeField] private string ammoType;
        [SerializeField] private float fireRate;
        [SerializeField] private int maxAmmo;
        [SerializeField] private float stability;
        [SerializeField] private int cartridgeClipSize;
        [SerializeField] private float reloadSpeed;
        [SerializeField] private float maxRange;
        /// <summary>
        /// Defaults to one bullet per shot.
        /// </summary>
        [SerializeField] private int bulletsCount = 1;
        /// <summary>
        /// Defaults to 5 units.
        /// </summary>
        [SerializeField] private float alarmRange = 5.0f;

        [SelectiveString("SoundTypes")]
        [SerializeField] private string shootSound;

        [SelectiveString("SoundTypes")]
        [SerializeField] private string rechargeSound;

        [SelectiveString("VisualEffect")]
        [SerializeField] private string tracerType;

        [SelectiveString("VisualEffect")]
        [SerializeField] private string muzzleFireType;

        /// <summary>
        /// Cartridge ammo is the only value with a setter; since the info is a ScriptableObject, a
        /// write changes the value for every holder of the same asset.
        /// </summary>
        [SerializeField] private int cartridgeAmmo;

        [SerializeField] private float rangeModifier;
        [SerializeField] private float startScatter;
        [SerializeField] private float scatterRecoveryTime;
        [SerializeField] private AnimatorOverrideController animatorOverrideControllerForPlayer;
        [SerializeField] private WeaponIKSettings weaponIKSettings;
        [SerializeField] private float throwUpDelay;

        /// <summary>
        /// A plain string without the SelectiveString restriction the other effect names have.
        /// </summary>
        [SerializeField] private string subShootVFXType;

        public string AmmoType { get => ammoType; }
        public float FireRate { get => fireRate; }
        public float Stability { get => stability; }
        public int CartridgeClipSize { get => cartridgeClipSize; }
        public float ReloadSpeed { get => reloadSpeed; }
        public float MaxRange { get => maxRange; }
        public string ShootSound { get => shootSound; }
        public string RechargeSound { get => rechargeSound; }
        public string TracerType => tracerType;
        public string MuzzleFireType => muzzleFireType;
        public string SubShootVFXType => subShootVFXType;

        public int CartridgeAmmo
        {
            get => cartridgeAmmo;
            set => cartridgeAmmo = value;
        }

        public float RangeModifier => rangeModifier;
        public float StartScatter => startScatter;
        public int BulletsCount => bulletsCount;
        public float ScatterRecoveryTime => scatterRecoveryTime;
        public float AlarmRange => alarmRange;
        public float ThrowUpDelay => throwUpDelay;
        public AnimatorOverrideController AnimatorOverrideControllerForPlayer => animatorOverrideControllerForPlayer;
        public WeaponIKSettings WeaponIKSettings => weaponIKSettings;
    }
}
