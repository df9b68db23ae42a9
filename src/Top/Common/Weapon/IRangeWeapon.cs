/*
 * Range weapon contract extending IWeapon with ammo type, fire rate, stability, clip size, reload
 * speed, range, sounds, visual effect types, scatter, bullet count and animation and IK settings.
 */
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    public interface IRangeWeapon : IWeapon
    {
        string AmmoType { get; }
    
        float FireRate { get; }
        float Stability { get; }
    
        int CartridgeClipSize { get; }
        float ReloadSpeed { get;}
        float MaxRange { get;}
    
        string ShootSound { get; }
        string RechargeSound { get; }
    
        string TracerType { get; }
        string MuzzleFireType { get;}
        string SubShootVFXType { get;}
        /// <summary>
        /// The only member with a setter; every other property here is read-only.
        /// </summary>
        int CartridgeAmmo { get; set; }
        float RangeModifier { get; }
        float StartScatter { get; }
        int BulletsCount { get; }
        float ScatterRecoveryTime { get; }
        float AlarmRange { get; }
        float ThrowUpDelay { get; }
        AnimatorOverrideController AnimatorOverrideControllerForPlayer { get; }
        WeaponIKSettings WeaponIKSettings { get; }
    }
}
