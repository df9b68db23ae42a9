/*
 * Shop item asset that describes a stat skill: it pairs a chosen stat type name with an increase
 * value and a level, all set in the inspector and exposed read-only.
 */
using Brarorix.Top.Common.Item;
using UnityEngine;

namespace Brarorix.Top.Common.Stats
{
    [CreateAssetMenu(fileName = "NewStatSkillInfo", menuName = "Configs/StatSkillInfo", order = 0)]
    [System.Serializable]
    public class StatSkillInfo : ShopItemInfo
    {
        [SerializeField]
        [SelectiveString("StatSkill")]
        private string statSkillName;
        
        [SerializeField]
        [SelectiveString("StatType")]
        private string statTypeName;
        
        [SerializeField]
        private float increaseArg;
        
        [SerializeField]
        private int statLvl;

        /// <summary>
        /// Returns the selected skill name string, not the asset's file name.
        /// </summary>
        public override string GetName()
        {
            return statSkillName;
        }

        public string StatTypeName => statTypeName;
        public float IncreaseArg => increaseArg;
        public int StatLvl => statLvl;
    }
}
