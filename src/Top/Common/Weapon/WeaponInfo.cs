/*
 * Base asset type for weapons sold as shop items: a chosen weapon name, weapon type, gameplay
 * model prefab, damage amount and damage type, the stat type name tied to damage, and the slot the
 * weapon occupies. Fields are set in the inspector and exposed read-only. RangeWeaponInfo builds
 * on this with ranged settings.
 */
using System;
using Brarorix.Top.Common.Item;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [Serializable]
    [CreateAssetMenu(fileName = "NewWeaponInfo", menuName = "Configs/WeaponInfo", order = 0)]
    public class WeaponInfo : ShopItemInfo, IWeapon
    {
        [SerializeField]
        [SelectiveString("Weapon")]
        private string weaponName;

        [SerializeField] 
        private WeaponType weaponType;
        [SerializeField]
        private GameObject gameplayModelPrefab;
        [SerializeField]
        private float damage;
        [SerializeField] 
        private DamageType damageType;
        [SerializeField]
        [SelectiveString("StatType")]
        private string damageStat;
        [SerializeField] 
        private WeaponSlot weaponSlot;

        /// <summary>
        /// Supplies the selected weapon name as this shop item's name.
        /// </summary>
        public override string GetName()
        {
            return weaponName;
        }
        
        public GameObject GameplayModelPrefab => gameplayModelPrefab;
        public float Damage => damage;
        /// <summary>
        /// Exposes damageType under the name DmgType.
        /// </summary>
        public DamageType DmgType => damageType;
        public WeaponType WeaponType => weaponType;
        public string DamageStat => damageStat;
        public WeaponSlot WeaponSlot => weaponSlot;
    }
}
