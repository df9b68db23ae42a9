/*
 * Base decision that compares a per-car float from GetCheckValue with a serialized threshold,
 * using the chosen operator. Subclasses supply only the value to read.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    public abstract class CheckFloatValueCarDecision : CarDecision
    {
        public enum OperationsFunc
        {
            LessThan,
            GreaterThan,
            Equal
        }

        [SerializeField] private OperationsFunc operationsFunc = OperationsFunc.GreaterThan;
        [SerializeField] private float value;

        public abstract float GetCheckValue(CarBehaviourController controller);

        public override bool GetDecision(CarBehaviourController controller)
        {
            return Check(controller);
        }

        public bool Check(CarBehaviourController controller)
        {
            var contollerValue = GetCheckValue(controller);
            // LessThan and GreaterThan are strict. With GreaterThan and a threshold of 0.5, an
            // exact 0.5 gives false. Equal uses Mathf.Approximately, so 0.9999999 counts as equal
            // to 1.
            switch (operationsFunc)
            {
                case OperationsFunc.LessThan:
                    return contollerValue < value;
                case OperationsFunc.GreaterThan:
                    return contollerValue > value;
                case OperationsFunc.Equal:
                    return Mathf.Approximately(value, contollerValue);
                default:
                    return false;
            }
        }
    }
}
