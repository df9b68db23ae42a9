/*
 * NPC weapon config that adds a serialized array of melee fight move infos, exposed read-only.
 */
using System;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [Serializable]
    [CreateAssetMenu(fileName = "NewWeaponInfo", menuName = "Configs/WeaponInfo/NPCMeleeWeaponInfo", order = 0)]
    public class NPCMeleeWeaponInfo : NPCWeaponInfo
    {

        [SerializeField] private MeleeFightMoveInfo[] meleeFightMoveInfos;

        public MeleeFightMoveInfo[] MeleeFightMoveInfos
        {
            get => meleeFightMoveInfos;
        }
    }
}
