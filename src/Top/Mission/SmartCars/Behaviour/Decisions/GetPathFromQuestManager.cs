/*
 * Copies the quest manager's waypoints into the car's move controller.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "GetPathFromQuestManager",
         menuName = "Car/Decisions/GetPathFromQuestManager Decision", order = 1)]
    public class GetPathFromQuestManager : CarDecision
    {
        public override bool GetDecision(CarBehaviourController controller)
        {
            controller.Car.MoveController.SetWayPoints(controller.QuestMng.GetQuestWayPoints());
            // Always true, whatever waypoints were returned.
            return true;
        }
    }
}
