/*
 * An inspector attribute that carries a min–max range, and a serializable pair of floats with
 * clamping and random sampling between its bounds.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Common.Utils
{
    public class MinMaxAttribute : PropertyAttribute
    {
        public float Min;

        public float Max;

        public MinMaxAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
	
    [Serializable]
    public struct MinMaxPair
    {
        public float Min;

        public float Max;

        public MinMaxPair(float min, float max)
        {
            Min = min;
            Max = max;
        }

        public float Clamp(float value)
        {
            return Mathf.Clamp(value, Min, Max);
        }

        /// <summary>
        /// Unity's float Random.Range, returning a new value inside the pair's bounds on each read.
        /// </summary>
        public float RandomValue => UnityEngine.Random.Range(Min, Max);
    }
}
