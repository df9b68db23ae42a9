/*
 * Scene component that holds the range weapon asset the inventory tests equip and change.
 */
using Brarorix.Top.Common.Weapon;
using UnityEngine;

namespace Brarorix.Top.Mission.Inventory.Test
{
    public class StuffRangeWeapon : MonoBehaviour
    {
        public RangeWeaponInfo TestRangeWeapon;
        public WeaponInfo[] WeaponInfos;
    }
}
