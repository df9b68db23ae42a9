/*
 * True when the water manager's interaction type at the car's position is one of the listed types.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using System.Collections.Generic;
    using UnityEngine;
    using WaterManager;

    [CreateAssetMenu(fileName = "IsInWater",
      menuName = "Car/Decisions/IsInWater Decision", order = 1)]
    public class IsInWater : CarDecision
    {
        /// <summary>
        /// Configured on the asset; an empty list makes the decision false at every position.
        /// </summary>
        [SerializeField] private List<WaterInteractionType> InWaterTypes;
        
        public override bool GetDecision(CarBehaviourController controller)
        {
            var type = controller.WaterMng.GetWaterInteractionType(controller.Car.Presenter.GetPosition());
            return InWaterTypes.Contains(type);
        }
    }
}
