/*
 * Abstract asset base for shop entries. It holds inspector-set data: a shop category, a preview
 * model and animation, description and title keys, an icon, a price in a named currency, and a
 * required level. These are exposed read-only, except Icon, which can also be set at runtime.
 * Subclasses supply GetName.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Global.Shop;
using UnityEngine;

namespace Brarorix.Top.Common.Item
{
    public abstract class ShopItemInfo : ScriptableObject, IInfo
    {
        [SerializeField] private ShopCategory shopCategory;
        [SerializeField] private GameObject shopModel;
        [SerializeField] private string descriptionKey;
        [SerializeField] private string titleKey;
        [SerializeField] private Sprite icon;
        [SelectiveString("ShopPreviewAnim")]
        [SerializeField] private string shopPreviewAnim;
        [SelectiveString("Currency")]
        [SerializeField] private string currencyName = "Currency/Money";
        [SerializeField] private int currencyPrice;
        [SerializeField] private int lvlRequier;
        public abstract string GetName();
        public ShopCategory ShopCategory => shopCategory;
        public GameObject ShopModel => shopModel;
        public string DescriptionKey => descriptionKey;
        public string TitleKey => titleKey;
        public string CurrencyName => currencyName;
        public int CurrencyPrice => currencyPrice;
        public Sprite Icon
        {
            get => icon;
            // The setter changes the ScriptableObject itself, so every holder of this asset sees
            // the new icon.
            set => icon = value;
        }
        public string ShopPreviewAnim => shopPreviewAnim;
        public int LvlRequier => lvlRequier;
    }
}
