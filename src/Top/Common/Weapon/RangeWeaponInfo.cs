/*
 * Asset type for ranged weapons, extending WeaponInfo with ammo, firing, reload, range, scatter,
 * sound, visual effect and IK settings. Every field is set in the inspector and read through a
 * getter-only property, except CartridgeAmmo, which also has a setter. Several numbers come paired
 * with a stat type name string, such as maxAmmo with maxAmmoStat and fireRate with fireRateStat,
 * so one asset carries both a base value and the stat it is tied to.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [Serializable]
    [CreateAssetMenu(fileName = "NewWeaponInfo", menuName = "Configs/WeaponInfo/RangeWeaponInfo", order = 0)]
    public class RangeWeaponInfo : WeaponInfo, IRangeWeapon
    {
        [SerializeField][SelectiveString("Ammo")] 
        private string ammoType;
        /// <summary>
        /// Base value that pairs with the maxAmmoStat name below; fireRate, cartridgeClipSize and
        /// reloadSpeed follow the same value and stat name pattern.
        /// </summary>
        [SerializeField] 
        private int maxAmmo;
        [SerializeField][SelectiveString("StatType")] 
        private string maxAmmoStat;
        [SerializeField] 
        private float fireRate;
        [SerializeField][SelectiveString("StatType")] 
        private string fireRateStat;
        [SerializeField] 
        private float stability;
        [SerializeField] 
        private int cartridgeClipSize;
        [SerializeField][SelectiveString("StatType")] 
        private string cartridgeClipSizeStat;
        [SerializeField] 
        private float reloadSpeed;
        [SerializeField][SelectiveString("StatType")] 
        private string reloadSpeedStat;
        [SerializeField] 
        private float maxRange;
        /// <summary>
        /// Defaults to 5 when the asset never sets it.
        /// </summary>
        [SerializeField] private float alarmRange = 5;
        [SerializeField][SelectiveString("SoundTypes")] 
        private string shootSound;
        [SerializeField][SelectiveString("SoundTypes")] 
        private string rechargeSound;
        [SerializeField][SelectiveString("VisualEffect")] 
        private string tracerType;
        [SerializeField][SelectiveString("VisualEffect")] 
        private string muzzleFireType;
        [SerializeField][SelectiveString("VisualEffect")] 
        private string subShootVFXType;
        /// <summary>
        /// Backs the only writable property; writes change this asset instance, so every holder of
        /// the same asset reference sees the new value.
        /// </summary>
        [SerializeField] 
        private int cartridgeAmmo;
        [SerializeField] 
        private float rangeModifier;
        [SerializeField] 
        private float startScatter;
        /// <summary>
        /// Defaults to 1, so an asset left unset gives one bullet.
        /// </summary>
        [SerializeField] 
        private int bulletsCount = 1;
        [SerializeField] 
        private float scatterRecoveryTime;
        /// <summary>
        /// Defaults to 0.1 when left unset.
        /// </summary>
        [SerializeField] 
        private float throwUpDelay = 0.1f;
        [SerializeField] 
        private AnimatorOverrideController animatorOverrideControllerForPlayer;
        /// <summary>
        /// Holds the WeaponIKSettings block for this weapon, including the IK points prefab and
        /// rotation limiter.
        /// </summary>
        [SerializeField] 
        private WeaponIKSettings weaponIKSettings;
        
        public string AmmoType => ammoType;
        public int MaxAmmo => maxAmmo;
        public string MaxAmmoStat => maxAmmoStat;
        public float FireRate => fireRate;
        public string FireRateStat => fireRateStat;
        public float Stability => stability;
        public int CartridgeClipSize => cartridgeClipSize;
        public string CartridgeClipSizeStat => cartridgeClipSizeStat;
        public float ReloadSpeed => reloadSpeed;
        public string ReloadSpeedStat => reloadSpeedStat;
        public float MaxRange => maxRange;
        public float AlarmRange => alarmRange;
        public string ShootSound => shootSound;
        public string RechargeSound => rechargeSound;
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
        public float ThrowUpDelay => throwUpDelay;
        public AnimatorOverrideController AnimatorOverrideControllerForPlayer => animatorOverrideControllerForPlayer;
        public WeaponIKSettings WeaponIKSettings => weaponIKSettings;
    }
}
