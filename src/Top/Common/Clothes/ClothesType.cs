/*
 * Distinguishes clothing items from accessories; Clothes is 0 and Accessory is 1.
 */
namespace Brarorix.Top.Common.Clothes
{
    public enum ClothesType
    {
        Clothes,
        Accessory
    }
}
