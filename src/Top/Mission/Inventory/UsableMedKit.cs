/*
 * Usable item that heals the player by a fixed share of max HP. It is used on request, or from
 * ProcessUpdate when auto-use is on and HP falls to the auto threshold. InitItem must run before
 * either path, because playerManager is unset until then.
 */
using System;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.Inventory
{
    [Serializable]
    public class UsableMedKit : BaseUsableItem
    {
        [Range(0f, 1f)] [SerializeField] private float restoreHPProcent;
        
        private IPlayerManager playerManager;
        private float minHPForAuto;
        /// <summary>
        /// Requires a kit, a living player and missing HP, so using the kit at full HP does nothing
        /// and consumes nothing.
        /// </summary>
        private bool CanUseMedKit => ItemCount > 0 && playerManager.IsAlive() &&
                                     playerManager.GetPlayerHP() < playerManager.GetPlayerMaxHP();

        public void InitItem(IStorageManager storageManager, IPreferenceManager preferenceManager,
                             ICanvasManager canvasManager, IPlayerManager playerManager, ISoundManager soundManager)
        {
            BaseInit(storageManager, preferenceManager, canvasManager, soundManager);
            
            this.playerManager = playerManager;
        }

        public override void UseItem()
        {
            if (!CanUseMedKit)
            {
                return;
            }

            base.UseItem();
            // Example: a max HP of 200 and a restoreHPProcent of 0.25 heal 50.
            playerManager.HealPlayer(playerManager.GetPlayerMaxHP() * restoreHPProcent);
            DecreaseItemCount();
        }

        public override void ProcessUpdate()
        {
            if (!CanAutoUse || !CanUseMedKit)
            {
                return;
            }

            // The threshold is recomputed on every update. Example: a max HP of 100 and a
            // ValueProcentForAuto of 0.3 trigger a heal at 30 HP or below.
            if (playerManager.GetPlayerHP() <= playerManager.GetPlayerMaxHP() * ValueProcentForAuto)
            {
                UseItem();
            }
        }
    }
}
