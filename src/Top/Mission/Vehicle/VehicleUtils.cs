/*
 * Static helpers shared by vehicles. ProcessDamageEffect swaps the damage effect as health
 * changes, NeedDropToRagdoll decides whether an impact should throw occupants into ragdoll, and
 * DropAllNPCToRagdollInVehicle hands every seated NPC's model to the NPC manager as a ragdoll.
 */
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.VFX;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle
{
    public static class VehicleUtils
    {
        public static void ProcessDamageEffect(VehicleStatus vehicleStatus, ParentedVFXParameters vfxParameters, IVFXManager vfxManager, Transform particlePoint)
        {
            var effectparams = vehicleStatus.Info.DamageEffectParametrs;
            // Vehicles without damage effect parameters never show damage effects.
            if (effectparams == null)
                return;
            
            var effectName = effectparams.GetEffectForHP(
                vehicleStatus.CurrentHealth, vehicleStatus.Info.DefaultHealth);
            // Acts only when the chosen effect changes, so calling this every frame does not
            // restart a running effect; "None" means no effect, so nothing is stopped or played
            // for it.
            if (vfxParameters.Type != effectName)
            {
                if (vfxParameters.Type != "None")
                    vfxManager.StopEffect(vfxParameters);
                
                vfxParameters.Set(effectName, particlePoint);
                
                if (effectName!= "None")
                    vfxManager.PlayEffect(vfxParameters);
            }
        }
        
        public static bool NeedDropToRagdoll(Collision collision, VehicleInfo vehicleInfo, IVehiclePresenter presenter)
        {
            var impulse = collision.impulse.magnitude;
            var thresholdWithNoTag = vehicleInfo.DropRagdollImpulseThreshold;
            var thresholdWithTag = vehicleInfo.DropRagdollWithTagImpulseThreshold;

            // Both thresholds are checked independently and either one passing is enough. With
            // impulse 12, a tag threshold of 10 and a plain threshold of 20, the result is true
            // only if the first contact's collider is a drop-ragdoll collider.
            bool needToDrop = false;
            
            if (thresholdWithTag > 0f
                && collision.contactCount > 0
                && presenter.IsDropRagdollCollider(collision.contacts[0].thisCollider)
                && impulse > thresholdWithTag)
            {
                needToDrop = true;
            }
            if (thresholdWithNoTag > 0f
                && impulse > thresholdWithNoTag)
            {
                needToDrop = true;
            }

            return needToDrop;
        }
        
        /// <summary>
        /// Seat index i is also used for the door and for NpcStatus, so the three arrays must line
        /// up. The array is passed by ref so the caller's field is cleared at the end.
        /// </summary>
        public static void DropAllNPCToRagdollInVehicle(ref SitNPC[] NPCSits, CarStatus carStatus, 
            IVehiclePresenter presenter, INPCManager npcManager, IPoolManager poolManager)
        {
            if (NPCSits != null)
            {
                for (int i = 0; i < NPCSits.Length; i++)
                {
                    var npc = NPCSits[i];

                    if (npc != null)
                    {
                        presenter.GetVehicleDoors()[i].ToggleDamageCollider(false);
                            
                        var npcPresenter = npc.TransportNpcPresenter;
                        GameObject modelFromPool = npcPresenter.GetModel();
                            
                        // The bone cache is saved while the model is still attached; the model is
                        // then unparented so it survives the presenter's return to the pool.
                        npcPresenter.GetModelHelper().SaveBonesCache();
                        modelFromPool.transform.SetParent(null);
                            
                        npcPresenter.DeInit(); //вернет в пул только NPC без модели
                        poolManager.ReturnToPool(npcPresenter.gameObject);
                            
                        // The death time is stamped before the manager takes the model, and the
                        // ragdoll drop uses the NPC ID stored in the same status.
                        carStatus.NpcStatus[i].NPCDieTime = Time.time;
                        npcManager.TakeControllAboveNPC(modelFromPool, carStatus.NpcStatus[i]);
                        npcManager.DropNPCToRagdoll(carStatus.NpcStatus[i].NPCID);

                        NPCSits[i] = null;
                    }
                }

                // Both the seat array and the car's NPC status array are cleared, leaving the
                // vehicle with no occupants.
                NPCSits = null;
                carStatus.NpcStatus = null;
            }
        }
    }
}
