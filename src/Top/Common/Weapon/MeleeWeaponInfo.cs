/*
 * Weapon config for melee weapons that exposes, read-only, the serialized array of fight move
 * infos.
 */
using System;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{

    [Serializable]
    [CreateAssetMenu(fileName = "NewWeaponInfo", menuName = "Configs/WeaponInfo/MeleeWeaponInfo", order = 0)]
    public class MeleeWeaponInfo : WeaponInfo
    {
        [SerializeField] private MeleeFightMoveInfo[] meleeFightMoveInfos;

        public MeleeFightMoveInfo[] MeleeFightMoveInfos
        {
            get => meleeFightMoveInfos;
        }
    }
}
