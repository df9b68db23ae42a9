/*
 * Returns the police manager's answer to whether the player is inside its search radius, adding no
 * checks of its own.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "PlayerInPoliceSearchRadius",
        menuName = "Car/Decisions/PlayerInPoliceSearchRadius Decision", order = 1)]
    public class PlayerInPoliceSearchRadius : CarDecision
    {
        public override bool GetDecision(CarBehaviourController controller)
        {
            return controller.PoliceMng.PlayerInSearchRadius();
        }
    }
}
