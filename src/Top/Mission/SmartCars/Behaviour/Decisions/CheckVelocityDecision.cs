/*
 * True while the rigidbody's speed, with direction ignored, is strictly below minVelocity. A
 * magnitude is never negative, so with the default of 0 it is never true.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    [CreateAssetMenu(fileName = "CheckVelocityDecision", menuName = "Car/Decisions/CheckVelocity Decision", order = 1)]
    public class CheckVelocityDecision: CarDecision
    {
        [SerializeField] private float minVelocity;
        
        public override bool GetDecision(CarBehaviourController controller)
        {
            return controller.Car.Presenter.GetRigidBody().velocity.magnitude < minVelocity;
        }
    }
}
