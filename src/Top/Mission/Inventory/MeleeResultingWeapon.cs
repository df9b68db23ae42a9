/*
 * Melee computed weapon: copies the fight-move list from a MeleeWeaponInfo, then fills the common
 * fields through the base; a non-melee info makes the cast throw.
 */
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Player;

namespace Brarorix.Top.Mission.Inventory
{
    public class MeleeResultingWeapon : ResultingWeapon
    {
        private MeleeFightMoveInfo[] meleeFightMoveInfos;
        public MeleeFightMoveInfo[] MeleeFightMoveInfos => meleeFightMoveInfos;

        public override void FillWeaponFields(WeaponInfo weaponInfo)
        {
            var meleeWeaponInfo = (MeleeWeaponInfo) weaponInfo;
            meleeFightMoveInfos = meleeWeaponInfo.MeleeFightMoveInfos;
            base.FillWeaponFields(weaponInfo);
        }
    }
}
