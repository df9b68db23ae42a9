/*
 * A task where the player collects pickups dropped by NPCs of one configured faction, but only
 * when the player (or a car the player manager marks as the player's) did the killing or damage.
 * In kill mode each qualifying kill drops one pickup. In health mode an NPC drops once its health
 * percentage falls to percentHPDrop or below, and its ID is remembered so it drops at most once.
 * Collection counting and cleanup match the custom-NPC variant: reaching targetPickupCount removes
 * the remaining drops and finishes, while setup and quest failure clear everything.
 */
using System.Collections.Generic;
using Brarorix.Top.Mission.Fraction;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class CollectItemFromNPCFactionTask : AbstractTask
    {
        [SerializeField]
        private int targetPickupCount = 1;
        
        [SerializeField]
        [SelectiveString("PickupName")]
        private string pickupName;

        [SerializeField]
        private FractionType npcFraction;
        
        [SerializeField]
        private bool dropItemIfDie = true;
        
        [SerializeField]
        [Range(0, 100)]
        private int percentHPDrop = 1;

        private int itemsCollected;
        private List<int> droppedPickupIDs = new List<int>();
        /// <summary>
        /// IDs of NPCs that have already dropped in health mode. The list is cleared at setup and
        /// on quest failure, so the same NPC can drop again in a new attempt.
        /// </summary>
        private List<int> NPCAlreadyDrop = new List<int>();

        public override void NpcKilledQuestAction(int ownerID, int otherID, Vector3 pos, FractionType fraction)
        {
            // The killer counts as the player if the other ID equals the player's own ID or
            // belongs to a car the player manager recognises as the player's.
            bool isKilledByPlayer = false;
            var playerIDMine = questReferencesContainer.playerManager.GetPlayerID();
            isKilledByPlayer |= playerIDMine == otherID;
            isKilledByPlayer |= questReferencesContainer.playerManager.IsCarIDPlayer(otherID);
            
            // Kill mode keeps no per-NPC record, so every qualifying kill event creates one
            // pickup.
            if (fraction == npcFraction && dropItemIfDie)
            {
                if (isKilledByPlayer)
                {
                    DropItem(pos);
                }
            }
        }

        public override void NPCChangeHPQuestAction(int ownerID, int otherID, Vector3 pos,  FractionType fraction,
            float currentHP, float maxHP)
        {
            bool isDamagedByPlayer = false;
            var playerIDMine = questReferencesContainer.playerManager.GetPlayerID();
            isDamagedByPlayer |= playerIDMine == otherID;
            isDamagedByPlayer |= questReferencesContainer.playerManager.IsCarIDPlayer(otherID);

            // For example, 2 of 200 max HP is 1%, which drops with the default of 1. After that,
            // NPCAlreadyDrop stops further hits on the same NPC from dropping again.
            if (fraction == npcFraction && !dropItemIfDie 
                                        && !NPCAlreadyDrop.Contains(ownerID)
                                        && isDamagedByPlayer
                                        && Mathf.Clamp(Mathf.RoundToInt(currentHP/maxHP * 100), 0, 100)
                                            <= percentHPDrop)
            {
                NPCAlreadyDrop.Add(ownerID);
                DropItem(pos);
            }
        }
        
        public override void PickUpTaskItemQuestAction(string pickupName, int amount)
        {
            // The amount is ignored; each matching pickup event adds exactly one to the count.
            if (this.pickupName.Equals(pickupName))
            {
                itemsCollected++;
                if (itemsCollected >= targetPickupCount)
                {
                    DeleteDroppedPickups();
                    FinishTask();
                }
            }
        }

        public override void QuestFail()
        {
            DeleteDroppedPickups();
            NPCAlreadyDrop.Clear();
            itemsCollected = 0;
        }

        protected override void SetUpTask()
        {
            DeleteDroppedPickups();
            // The drop record is cleared at setup so NPCs from an earlier attempt can drop again.
            NPCAlreadyDrop.Clear();
            itemsCollected = 0;
        }

        private void DeleteDroppedPickups()
        {
            foreach (var id in droppedPickupIDs)
            {
                questReferencesContainer.pickupManager.RemovePickup(id);
            }
            
            droppedPickupIDs.Clear();
        }

        private void DropItem(Vector3 NPCPosition)
        {
            // The pickup is scattered within radius 1 of the NPC on the XZ plane.
            var circlePoint = Random.insideUnitCircle;
            int pickupID = questReferencesContainer.pickupManager
                .CreatePickupNonConsumable(pickupName, 1, NPCPosition + new Vector3(circlePoint.x, 0,circlePoint.y), Quaternion.identity);
            droppedPickupIDs.Add(pickupID);
        }
    }
}
