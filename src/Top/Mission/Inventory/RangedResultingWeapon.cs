/*
 * Ranged computed weapon holding a per-instance copy of a RangeWeaponInfo's shooting data: ammo
 * type, rates, scatter, sounds, effects, animation and IK settings. Most values are read-only
 * after FillWeaponFields. Fire rate, clip size and reload speed stay writable so InventoryManager
 * can scale them by stat bonuses, and the loaded count stays writable as rounds are spent or
 * reloaded.
 */
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.PlayerShoot;
using UnityEngine;

namespace Brarorix.Top.Mission.Inventory
{
    public class RangedResultingWeapon : ResultingWeapon, IRangeWeapon
    {
        private string ammoType;
        private float fireRate;
        private float stability;
        private int cartridgeClipSize;
        private float reloadSpeed;
        private float maxRange;
        private string shootSound;
        private string rechargeSound;
        private string tracerType;
        private string muzzleFireType;
        private int cartridgeAmmo;
        private float rangeModifier;
        private float startScatter;
        private int bulletsCount;
        private float scatterRecoveryTime;
        private float alarmRange;
        private AnimatorOverrideController animatorOverrideControllerForPlayer;
        private WeaponIKSettings weaponIkSettings;
        private float throwUpDelay;
        private string subShootVFXType;

        public string AmmoType => ammoType;
        /// <summary>
        /// Settable, like CartridgeClipSize and ReloadSpeed, so the copied value can be multiplied
        /// by a stat bonus after filling.
        /// </summary>
        public float FireRate
        {
            get => fireRate;
            set => fireRate = value;
        }

        public float Stability => stability;

        public int CartridgeClipSize
        {
            get => cartridgeClipSize;
            set => cartridgeClipSize = value;
        }

        public float ReloadSpeed
        {
            get => reloadSpeed;
            set => reloadSpeed = value;
        }

        public float MaxRange => maxRange;
        public string ShootSound => shootSound;
        public string RechargeSound => rechargeSound;
        public string TracerType => tracerType;
        public string MuzzleFireType => muzzleFireType;
        public string SubShootVFXType => subShootVFXType;
        /// <summary>
        /// Loaded rounds; InventoryManager writes here and to the matching RangeWeaponInfo
        /// together.
        /// </summary>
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

        public float AlarmRange => alarmRange;
        public AnimatorOverrideController AnimatorOverrideControllerForPlayer => animatorOverrideControllerForPlayer;

        public WeaponIKSettings WeaponIKSettings => weaponIkSettings;

        /// <summary>
        /// Copies every ranged field from the info, then lets the base copy the common ones. The
        /// cast throws InvalidCastException for an info that is not ranged, and
        /// ProjectileResultingWeapon calls this after setting its own prefab.
        /// </summary>
        public override void FillWeaponFields(WeaponInfo weaponInfo)
        {
            var rangeWeaponInfo = (RangeWeaponInfo) weaponInfo;
            ammoType = rangeWeaponInfo.AmmoType;
            fireRate = rangeWeaponInfo.FireRate;
            stability = rangeWeaponInfo.Stability;
            cartridgeClipSize = rangeWeaponInfo.CartridgeClipSize;
            reloadSpeed = rangeWeaponInfo.ReloadSpeed;
            maxRange = rangeWeaponInfo.MaxRange;
            shootSound = rangeWeaponInfo.ShootSound;
            rechargeSound = rangeWeaponInfo.RechargeSound;
            tracerType = rangeWeaponInfo.TracerType;
            muzzleFireType = rangeWeaponInfo.MuzzleFireType;
            cartridgeAmmo = rangeWeaponInfo.CartridgeAmmo;
            rangeModifier = rangeWeaponInfo.RangeModifier;
            startScatter = rangeWeaponInfo.StartScatter;
            bulletsCount = rangeWeaponInfo.BulletsCount;
            scatterRecoveryTime = rangeWeaponInfo.ScatterRecoveryTime;
            animatorOverrideControllerForPlayer = rangeWeaponInfo.AnimatorOverrideControllerForPlayer;
            weaponIkSettings = rangeWeaponInfo.WeaponIKSettings;
            alarmRange = rangeWeaponInfo.AlarmRange;
            throwUpDelay = rangeWeaponInfo.ThrowUpDelay;
            subShootVFXType = rangeWeaponInfo.SubShootVFXType;
            base.FillWeaponFields(rangeWeaponInfo);
        }
    }
}
