/*
 * Quest step finished when no spawned quest NPCs remain: each death of a quest NPC releases it by
 * ID, and the remaining count is checked on every NPC death, including deaths of non-quest NPCs.
 */
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class KillQuestNPCTask : AbstractTask
    {
        public override void NpcKilledQuestAction(int ownerID, int otherID, Vector3 pos, FractionType fraction)
        {
            if (questReferencesContainer.questManager.IsIDQuestNPC(ownerID))
            {
                questReferencesContainer.questManager.ReleaseSpawnedQuestNPC(ownerID);
            }
            if (questReferencesContainer.questManager.GetSpawnedQuestNPCCount() == 0)
            {
                FinishTask();
            }
        }
        protected override void SetUpTask()
        {
        }
    }
}
