/*
 * Base class for ScriptableObject steps that act on a car through its CarBehaviourController.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Actions
{
    using UnityEngine;

    public abstract class CarAction : ScriptableObject
    {
        public abstract void DoAction(CarBehaviourController controller);
    }
}
