/*
 * Editable asset describing one NPC weapon. It holds a name from the "NPCWeapon" string set, a
 * weapon type, a gameplay model prefab, damage and damage type, and the humanoid bone used for
 * melee attacks. Subclasses extend it for melee and ranged NPC weapons.
 */
using System;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [CreateAssetMenu(fileName = "NewNPCWeaponInfo", menuName = "Configs/NPCWeapon/NPCWeaponInfo", order = 0)]
    [Serializable]
    public class NPCWeaponInfo : ScriptableObject, IInfo, IWeapon
    {
        [SelectiveString("NPCWeapon")]
        [SerializeField] private string weaponName;
        [SerializeField] private WeaponType weaponType;
        [SerializeField] private GameObject gameplayModelPrefab;
        [SerializeField] private float damage;
        [SerializeField] private DamageType damageType;
        [SerializeField] private HumanBodyBones meleeAttackBone;
        /// <summary>
        /// Unlike the fields above, icon has no SerializeField, so the asset does not store it.
        /// </summary>
        private Sprite icon;

        /// <summary>
        /// Virtual; this base version returns the serialized weaponName.
        /// </summary>
        public virtual string GetName()
        {
            return weaponName;
        }

        /// <summary>
        /// Read-only views of the serialized fields; the damage type is exposed as DmgType.
        /// </summary>
        public GameObject GameplayModelPrefab { get => gameplayModelPrefab; }
        public float Damage { get => damage; }
        public Sprite Icon { get => icon; }
        public DamageType DmgType { get => damageType; }
        public HumanBodyBones MeleeAttackBone { get => meleeAttackBone; }
        public WeaponType WeaponType { get => weaponType; }
    }
}
