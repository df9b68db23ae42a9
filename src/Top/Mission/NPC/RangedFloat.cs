using System;
using UnityEngine;

namespace Brarorix.Top.Mission
{
    /// <summary>
    /// A float range with both ends included.
    /// </summary>
    [Serializable]
    public struct RangedFloat
    {
        public float MinValue;
        public float MaxValue;

        public RangedFloat(float min, float max)
        {
            MinValue = min;
            MaxValue = max;
        }

        public bool InRange(float value)
        {
            return value >= MinValue && value <= MaxValue;
        }
    }

    /// <summary>
    /// Limits a RangedFloat field in the inspector.
    /// </summary>
    public class MinMaxRangeAttribute : PropertyAttribute
    {
        public readonly float Min;
        public readonly float Max;

        public MinMaxRangeAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
