/*
 * Armor consumable kept in storage: each use adds a share of the player's maximum armor and spends
 * one item. It can also fire by itself in the per-frame update once armor falls to a threshold.
 */
using System;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.Inventory
{
    [Serializable]
    public class UsableArmor : BaseUsableItem
    {
        /// <summary>
        /// Share of max armor restored per use, so with max 200 and 0.25 one use adds 50.
        /// </summary>
        [Range(0, 1)] [SerializeField] private float addArmorProcent;

        private IPlayerManager playerManager;
        /// <summary>
        /// -1 means not yet computed. It is set on the first eligible update to max armor times
        /// ValueProcentForAuto (200 × 0.3 = 60) and kept afterwards.
        /// </summary>
        private float minArmorToAutoUse = -1f;

        /// <summary>
        /// Requires at least one item, a living player and armor below its maximum.
        /// </summary>
        private bool CanUseArmor => ItemCount > 0 && playerManager.IsAlive() &&
                                    !(playerManager.GetPlayerArmor() == playerManager.GetPlayerMaxArmor());

        public void InitItem(IStorageManager storageManager, IPreferenceManager preferenceManager,
            ICanvasManager canvasManager, IPlayerManager playerManager, ISoundManager soundManager)
        {
            BaseInit(storageManager, preferenceManager, canvasManager, soundManager);
            this.playerManager = playerManager;
        }

        public override void UseItem()
        {
            if (!CanUseArmor) return;
            base.UseItem();
            playerManager.AddArmor(playerManager.GetPlayerMaxArmor() * addArmorProcent);
            DecreaseItemCount();
        }

        public override void ProcessUpdate()
        {
            if (!CanAutoUse || !CanUseArmor) return;
            if (minArmorToAutoUse <= -1) minArmorToAutoUse = playerManager.GetPlayerMaxArmor() * ValueProcentForAuto;
            if (playerManager.GetPlayerArmor() <= minArmorToAutoUse) UseItem();
        }
    }
}
