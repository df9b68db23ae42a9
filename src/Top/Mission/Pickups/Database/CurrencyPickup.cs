/*
 * Pickup asset that adds a currency name, marked with the Currency selective-string type, to the
 * shared pickup fields.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Pickups.Database
{
    [CreateAssetMenu(fileName = "CurrencyPickup", menuName = "Pickups/Currency/CurrencyPickup", order = 0)]
    public class CurrencyPickup : PickupInfo
    {
        [SelectiveString(SelectiveStringType.Currency)]
        [SerializeField] 
        private string currencyName;
        public string CurrencyName => currencyName;
    }
}
