/*
 * Reports true when the car's first NPC status is dead, and also when the status array is null,
 * empty, or has a null first entry.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "DriverIsDead",
         menuName = "Car/Decisions/DriverIsDead Decision", order = 1)]
    public class DriverIsDead : CarDecision
    {
        public override bool GetDecision(CarBehaviourController controller)
        {
            return controller.Car.Status.NpcStatus == null || controller.Car.Status.NpcStatus.Length == 0 || controller.Car.Status.NpcStatus[0] == null ||
                      controller.Car.Status.NpcStatus[0].IsDead;
        }
    }
}
