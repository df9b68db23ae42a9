/*
 * Common computed-weapon data copied from a WeaponInfo: type, model prefab, damage, icon and
 * damage type, exposed through the properties. Only Damage has a public setter, so
 * InventoryManager can scale it by a stat bonus after filling. Subclasses override
 * FillWeaponFields to add their own fields and call this base version.
 */
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.Inventory
{
    public class ResultingWeapon : IWeapon
    {
        public WeaponType WeaponType { get; private set; }
        public GameObject GameplayModelPrefab { get; private set; }
        private WeaponType weaponType;
        private GameObject gameplayModelPrefab;
        private float damage;
        private Sprite icon;
        private string name;

        public string GetName => name;

        public DamageType DmgType { get; private set; }
        public float Damage { get; set; }
        public Sprite Icon { get; private set; }

        public virtual void FillWeaponFields(WeaponInfo weaponInfo)
        {
            WeaponType = weaponInfo.WeaponType;
            GameplayModelPrefab = weaponInfo.GameplayModelPrefab;
            Damage = weaponInfo.Damage;
            Icon = weaponInfo.Icon;
            DmgType = weaponInfo.DmgType;
        }
    }
}
