using UnityEngine;

namespace Brarorix.Top.Mission.RewardUI
{
    /// <summary>
    /// One reward line shown to the player: its icon, how many, and whether it is a weapon or ammo.
    /// </summary>
    public class RewardItem
    {
        public Sprite Icon;
        public int Amount;
        public bool IsWeaponReward;
    }
}
