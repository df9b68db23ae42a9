/*
 * Asset describing a currency. GetName returns its name, chosen from the "Currency" string set
 * that ShopItemInfo's currency name also uses. It also exposes a title key and an icon read-only.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Common.Items
{
    [CreateAssetMenu(fileName = "NewCurrencyInfo", menuName = "Configs/CurrencyInfo", order = 0)]
    public class CurrencyInfo : ScriptableObject, IInfo
    {
        [SelectiveString("Currency")] [SerializeField]
        private string currencyName;

        [SerializeField] private string titleKey;
        [SerializeField] private Sprite icon;

        public string GetName()
        {
            return currencyName;
        }

        public string TitleKey => titleKey;

        public Sprite Icon => icon;
    }
}
