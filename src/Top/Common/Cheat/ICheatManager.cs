/*
 * Cheat contract: toggles for HP, stamina and infinite ammo, currency grants, teleporting, quest
 * outcomes and resetting criminal points; it extends IPostResolved, which itself extends IBean.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.Cheat
{
    public interface ICheatManager : IPostResolved
    {
        void FreezeHp(bool isFreeze);
        void FreezeStamina(bool isFreeze);
        void GiveMoney();
        void GiveGems();
        void GiveSP();
        void Teleport(Vector3 position);
        void CompleteQuest();
        void FailQuest();
        void ResetCriminalPoints();
        void ToggleInfinityAmmo(bool status);
    }
}
