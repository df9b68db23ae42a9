/*
 * Shop asset for a buff. It adds a buff name, chosen from the "Buff" string set and returned by
 * GetName, and a duration exposed read-only.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Stats;
using UnityEngine;

namespace Brarorix.Top.Common.Item
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "NewBuffInfo", menuName = "Configs/BuffInfo", order = 0)]
    public class BuffInfo : ShopItemInfo
    {
        [SelectiveString("Buff")] [SerializeField]
        private string buffName;

        [SerializeField] private float duration;

        public override string GetName()
        {
            return buffName;
        }

        public float Duration => duration;
    }
}
