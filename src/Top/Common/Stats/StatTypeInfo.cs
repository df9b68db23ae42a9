/*
 * Configures one stat type as a ScriptableObject asset: a name marked with SelectiveString over
 * "StatType", a sort weight, a title key, an icon and a value curve. GetName returns the same
 * statName as StatName. The arg and value getters read the first and last keys of the curve.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Common.Stats
{
    [CreateAssetMenu(fileName = "NewStatTypeInfo",
        menuName = "Configs/StatTypeInfo", order = 0)]
    public class StatTypeInfo : ScriptableObject, IInfo
    {
        [SelectiveString(new[] { "StatType" })]
        [SerializeField] private string statName;
        [SerializeField] private int sortWeight;
        [SerializeField] private string titleKey;
        [SerializeField] private Image icon;
        [SerializeField] private AnimationCurve valueCurve;
        
        public string GetName()
        {
            return  statName;
        }

        public string TitleKey => titleKey;

        public Image Icon => icon;

        public string StatName => statName;

        public int SortWeight => sortWeight;

        public AnimationCurve ValueCurve => valueCurve;

        public float GetMaxArg()
        {
            // Unity keeps curve keys sorted by time, so the first and last keys give the time
            // range. The value getters return the values at those end keys, which need not be the
            // curve's extremes. A curve with no keys throws IndexOutOfRangeException.
            return valueCurve.keys[valueCurve.length - 1].time;
        }

        public float GetMinArg()
        {
            return valueCurve.keys[0].time;
        }

        public float GetMaxValue()
        {
            return valueCurve.keys[valueCurve.length - 1].value;
        }

        public float GetMinValue()
        {
            return valueCurve.keys[0].value;
        }
    }
}
