/*
 * Base weapon contract: type, gameplay prefab, damage amount, icon and damage type, all read-only.
 */
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    public interface IWeapon
    {
        WeaponType WeaponType { get; } 
        GameObject GameplayModelPrefab { get; }
        float Damage { get; }
        Sprite Icon { get; }
        DamageType DmgType { get; }
    }
}
