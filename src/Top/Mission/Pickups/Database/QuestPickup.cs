/*
 * Pickup asset for quest items that adds an icon sprite and a title key string to the shared
 * pickup fields.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Brarorix.Top.Mission.Pickups.Database
{
    [CreateAssetMenu(fileName = "QuestPickup", menuName = "Pickups/Quest/QuestPickup", order = 0)]
    public class QuestPickup : PickupInfo
    {
        [SerializeField] private Sprite icon;
        [SerializeField] private string titleKey;

        public Sprite Icon => icon;

        public string TitleKey => titleKey;
    }
}
