/*
 * Usable item that repairs the current actor's vehicle by a share of its max HP. It is used on
 * request, or automatically when vehicle HP drops to a cached threshold. InitItem subscribes to
 * player actor changes; each change checks again whether the current actor has a vehicle and
 * clears the cached threshold so it is worked out for that vehicle.
 */
using System;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Mission.Actor;
using UnityEngine;

namespace Brarorix.Top.Mission.Inventory
{
    [Serializable]
    public class UsableRepairKit : BaseUsableItem
    {
        [SerializeField] [Range(0f, 1f)] private float repairProcent;

        private ICurrentActorProcessor currentActorProcessor;
        private IPlayerActorWithVehicle playerActorWithVehicle;

        /// <summary>
        /// True when the current actor has a vehicle. Checked before anything touches
        /// playerActorWithVehicle.
        /// </summary>
        private bool isActual;
        /// <summary>
        /// The value -1 means the threshold has not been computed yet for the current vehicle.
        /// </summary>
        private float autoRepairHP = -1f;

        /// <summary>
        /// isActual comes first, so the vehicle calls are skipped when there is no vehicle. Use is
        /// blocked only at exactly max HP.
        /// </summary>
        private bool CanUseRepairKit =>
            isActual && ItemCount > 0 && playerActorWithVehicle.IsVehicleInited() && playerActorWithVehicle.IsVehicleAlive() &&
            playerActorWithVehicle.GetVehicleHP() != playerActorWithVehicle.GetVehicleMaxHP();

        public void InitItem(IStorageManager storageManager, IPreferenceManager preferenceManager,
            ICanvasManager canvasManager, ICurrentActorProcessor currentActorProcessor, ISoundManager soundManager)
        {
            BaseInit(storageManager, preferenceManager, canvasManager, soundManager);

            this.currentActorProcessor = currentActorProcessor;
            currentActorProcessor.AddListener<PlayerActorChangeEvent>(OnChangeActor, EventContextType.Scene);

            RefreshState();
        }

        public override void UseItem()
        {
            if (!CanUseRepairKit)
            {
                return;
            }

            base.UseItem();
            // Example: a max HP of 100 and a repairProcent of 0.5 repair 50; any amount above max
            // HP is left to the vehicle to cap.
            playerActorWithVehicle.RepairVehicle(playerActorWithVehicle.GetVehicleMaxHP() * repairProcent);
            DecreaseItemCount();
        }

        public override void ProcessUpdate()
        {
            if (!CanUseRepairKit || !CanAutoUse)
            {
                return;
            }

            // Computed lazily, once per vehicle, and reset by RefreshState.
            if (autoRepairHP == -1f)
            {
                autoRepairHP = playerActorWithVehicle.GetVehicleMaxHP() * ValueProcentForAuto;
            }

            if (playerActorWithVehicle.GetVehicleHP() <= autoRepairHP)
            {
                UseItem();
            }
        }

        private void OnChangeActor(PlayerActorEventParametrs playerActorChangeEvent)
        {
            RefreshState();
        }

        private void RefreshState()
        {
            // Also replaces playerActorWithVehicle with whatever the processor hands back through
            // the out argument.
            isActual = currentActorProcessor.IsCurrentActorHasVehicle(out playerActorWithVehicle);
            autoRepairHP = -1f;
        }
    }
}
