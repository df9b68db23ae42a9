using Brarorix.Top.Common.Item;
using Brarorix.Top.Common.Stats;
using UnityEngine;

namespace Brarorix.Top.Common.Clothes
{
    /// <summary>
    /// A piece of clothing or an accessory: the first occupied slot shows the rigged mesh, the
    /// other slots are hidden.
    /// </summary>
    [CreateAssetMenu(fileName = "NewClothesInfo", menuName = "Configs/ClothesInfo", order = 0)]
    public class ClothesInfo : ShopItemInfo
    {
        [SelectiveString("Clothes")]
        [SerializeField] private string clothesName;
        [SerializeField] private ClothesType clothesType;
        [SerializeField] private ClothesSlot[] occupiedSlots;
        [SerializeField] private GameObject riggedModelPrefab;
        [SerializeField] private StatsUpgrade[] statsUpgrade;

        public override string GetName()
        {
            return clothesName;
        }

        public ClothesType ClothesType => clothesType;
        public ClothesSlot[] OccupiedSlots => occupiedSlots;
        public GameObject RiggedModelPrefab => riggedModelPrefab;
        public StatsUpgrade[] StatsUpgrade => statsUpgrade;
    }
}
