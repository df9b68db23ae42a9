/*
 * Shop item asset that pairs a chosen colour scheme name with a VehiclePalette, both set in the
 * inspector.
 */
using Brarorix.Top.Common.Item;
using UnityEngine;

namespace Brarorix.Top.Common.VehicleColors
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "VehicleColorsInfo", menuName = "Configs/VehicleColorsInfo", order = 0)]
    public class VehicleColorsInfo : ShopItemInfo
    {
        [SerializeField]
        [SelectiveString("VehicleColorsName")] 
        private string vehicleColorsName;

        [SerializeField] 
        private VehiclePalette palette;

        /// <summary>
        /// Supplies the selected colour scheme name as this shop item's name.
        /// </summary>
        public override string GetName()
        {
            return vehicleColorsName;
        }

        public VehiclePalette Palette => palette;
    }
}
