/*
 * Serializable pair of a stat name, marked with SelectiveString over "StatType", and a float
 * modifier, both exposed read-only.
 */
using UnityEngine;

namespace Brarorix.Top.Common.Stats
{
    [System.Serializable]
    public class StatsUpgrade 
    {
        [SelectiveString(new[] { "StatType" })]
        [SerializeField] private string statName;
        [SerializeField] private float modifier;

        public string StatName => statName;
        public float Modifier => modifier;
    }
}
