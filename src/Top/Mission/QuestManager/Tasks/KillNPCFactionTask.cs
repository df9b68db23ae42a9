/*
 * Quest step counting kills of NPCs in npcFraction made by the player on foot or with the player's
 * car; it finishes once targetKillCount is reached, and both setup and quest failure reset the
 * count.
 */
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class KillNPCFactionTask : AbstractTask
    {
        [SerializeField] private FractionType npcFraction;
        [SerializeField] private int targetKillCount = 1;
        private int npcKilled;

        public override void NpcKilledQuestAction(int ownerID, int otherID, Vector3 pos, FractionType fraction)
        {
            // otherID is treated as the killer: the kill counts when it equals the player's ID or
            // is a car ID the player manager reports as the player's.
            bool playerKill = false;
            var playerID = questReferencesContainer.playerManager.GetPlayerID();
            playerKill |= playerID == otherID;
            playerKill |= questReferencesContainer.playerManager.IsCarIDPlayer(otherID);
            if (fraction == npcFraction)
            {
                if (playerKill)
                {
                    npcKilled++;
                    if (npcKilled >= targetKillCount)
                    {
                        FinishTask();
                    }
                }
            }
        }

        public override void QuestFail()
        {
            npcKilled = 0;
        }

        protected override void SetUpTask()
        {
            npcKilled = 0;
        }
    }
}
