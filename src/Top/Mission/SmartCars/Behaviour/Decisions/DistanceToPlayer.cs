/*
 * True while the car is closer to the player than the configured distance.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "DistanceToPlayer",
        menuName = "Car/Decisions/DistanceToPlayer Decision", order = 1)]
    public class DistanceToPlayer : CarDecision
    {
        [SerializeField] private float distance = 20;

        public override bool GetDecision(CarBehaviourController controller)
        {
            var carPos = controller.Car.Presenter.GetPosition();
            var playerPos = controller.PlayerMng.GetPlayerPosition();
            // Strict comparison: with the default 20, a car exactly 20 units away gives false.
            return Vector3.Distance(carPos, playerPos) < distance;
        }
    }
}
