/*
 * Quest step completed by entering the car the quest manager spawned: setup highlights that car,
 * and entering the car with its ID removes the highlight and finishes; other vehicles are ignored.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class GetIntoSpawnedCarTask : AbstractTask
    {
        public override void PlayerGetInVehicleQuestAction(int idCar, string carName)
        {
            if (questReferencesContainer.questManager.GetIDSpawnedQuestCar() == idCar)
            {
                questReferencesContainer.questManager.HighlightPlayerQuestCar(false);
                FinishTask();
            }
        }
        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.HighlightPlayerQuestCar(true);
        }
    }
}
