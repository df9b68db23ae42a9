/*
 * Fist config built on the melee weapon info; it adds a read-only cooldown and a kick sound chosen
 * from the SoundTypes string set.
 */
using System;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{

    [Serializable]
    [CreateAssetMenu(fileName = "NewWeaponInfo", menuName = "Configs/WeaponInfo/FistWeaponInfo", order = 0)]
    public class FistWeaponInfo : MeleeWeaponInfo
    {
        [SerializeField] private float cooldown;

        [SelectiveString("SoundTypes")]
        [SerializeField] private string kickSound; 
        
        public float Cooldown
        {
            get => cooldown;
            
        }
    }
}
