/*
 * A task where the player collects a set number of a named pickup dropped by quest NPCs. With
 * dropItemIfDie set, a quest NPC drops one pickup when it is killed; without it, the NPC drops one
 * when its health falls to percentHPDrop percent or lower. Each drop spawns a pickup near the NPC,
 * records the pickup's ID and releases the NPC through the quest manager. Once targetPickupCount
 * matching pickups are collected, the task removes the drops still lying around and finishes. Both
 * setup and quest failure clear the dropped pickups and reset the count.
 */
using System.Collections.Generic;
using Brarorix.Top.Mission.Fraction;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class CollectItemFromCustomNPCTask : AbstractTask
    {
        [SerializeField]
        private int targetPickupCount = 1;
        
        [SerializeField]
        [SelectiveString("PickupName")]
        private string pickupName;

        [SerializeField]
        private bool dropItemIfDie = true;
        
        [SerializeField]
        [Range(0, 100)]
        private int percentHPDrop = 1;

        private int itemsCollected;
        private List<int> droppedPickupIDs = new List<int>();

        public override void NpcKilledQuestAction(int ownerID, int otherID, Vector3 pos, FractionType fraction)
        {
            if (dropItemIfDie && questReferencesContainer.questManager.IsIDQuestNPC(ownerID))
            {
                DropItem(pos, ownerID);
            }
        }

        public override void NPCChangeHPQuestAction(int ownerID, int otherID, Vector3 pos, FractionType fraction,
            float currentHP, float maxHP)
        {
            // Health becomes a rounded percentage clamped to 0–100. For example, 0.8 of 100 max
            // gives 1 and drops with the default threshold of 1, while 1.6 gives 2 and does not
            // drop.
            if (!dropItemIfDie && questReferencesContainer.questManager.IsIDQuestNPC(ownerID)
                                && Mathf.Clamp(Mathf.RoundToInt(currentHP/maxHP * 100), 0, 100)
                                            <= percentHPDrop)
            {
                DropItem(pos, ownerID);
            }
            
        }
        
        public override void PickUpTaskItemQuestAction(string pickupName, int amount)
        {
            // The amount is ignored, so each matching pickup event counts as one item.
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
            itemsCollected = 0;
        }

        protected override void SetUpTask()
        {
            DeleteDroppedPickups();
            // Resetting here as well as on failure lets a retried task start from zero with no
            // leftover drops.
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

        private void DropItem(Vector3 NPCPosition, int idNPC)
        {
            // Picks a random point within radius 1 around the NPC on the XZ plane, at the NPC's
            // height.
            var circlePoint = Random.insideUnitCircle;
            int pickupID = questReferencesContainer.pickupManager
                .CreatePickupNonConsumable(pickupName, 1, NPCPosition + new Vector3(circlePoint.x, 0,circlePoint.y), Quaternion.identity);
            droppedPickupIDs.Add(pickupID);
            
            questReferencesContainer.questManager.ReleaseSpawnedQuestNPC(idNPC);
        }
    }
}
