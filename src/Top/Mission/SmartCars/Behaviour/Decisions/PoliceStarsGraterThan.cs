/*
 * True when the current criminal stars exceed the configured count.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "PoliceStarsGraterThan",
     menuName = "Car/Decisions/PoliceStarsGraterThan Decision", order = 1)]
    public class PoliceStarsGraterThan : CarDecision
    {
        [SerializeField] private int policeStars;

        public override bool GetDecision(CarBehaviourController controller)
        {
            // Strict: with policeStars 2, three stars give true and two give false.
            return controller.PoliceMng.CurrentCriminalStars() > policeStars;
        }
    }
}
