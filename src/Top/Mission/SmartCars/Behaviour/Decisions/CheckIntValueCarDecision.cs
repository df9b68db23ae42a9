/*
 * Integer counterpart of the float check: it compares GetCheckValue with a serialized int using
 * strict less or greater, or exact equality.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    public abstract class CheckIntValueCarDecision : CarDecision
    {
        /// <summary>
        /// This enum is separate from the float decision's enum of the same name, so values set on
        /// one asset type do not carry over to the other.
        /// </summary>
        public enum OperationsFunc
        {
            LessThan,
            GreaterThan,
            Equal
        }

        [SerializeField] private OperationsFunc operationsFunc = OperationsFunc.GreaterThan;
        [SerializeField] private int value;

        public abstract int GetCheckValue(CarBehaviourController controller);

        public override bool GetDecision(CarBehaviourController controller)
        {
            return Check(controller);
        }

        public bool Check(CarBehaviourController controller)
        {
            var contollerValue = GetCheckValue(controller);
            // With the defaults (GreaterThan and 0), a fresh asset passes only when the value is
            // positive. For example, 2 gives true and 0 gives false.
            switch (operationsFunc)
            {
                case OperationsFunc.LessThan:
                    return contollerValue < value;
                case OperationsFunc.GreaterThan:
                    return contollerValue > value;
                case OperationsFunc.Equal:
                    return value == contollerValue;
                default:
                    return false;
            }
        }
    }
}
