/*
 * Storage key strings for bought items and equipped items, with separate keys for equipped
 * weapons, clothes and skills.
 */
namespace Brarorix.Top.Common.KeysContrainers
{
    public static class StorageKeysContainer
    {
        public const string BoughtItems = "BoughtItems";
        public const string EquippedItems = "EquippedItems";
        
        public const string EquippedWeapons = "EquippedWeapons";
        public const string EquippedClothes = "EquippedClothes";
        public const string EquippedSkills = "EquippedSkills";
    }
}
