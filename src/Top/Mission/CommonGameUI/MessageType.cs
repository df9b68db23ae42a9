/*
 * Message kinds numbered from zero in declaration order. Undefined is 0, so it is what
 * default(MessageType) gives.
 */
namespace Brarorix.Top.Mission.CommonGameUI
{
    public enum MessageType
    {
        Undefined,
        Money,
        HealthPack,
        Item,
        Ammo,
        QuestItem,
        SitInCar,
        RadioName,
        Enegry,
        Experience,
        Gems,
        Collect,
        NegativeMoney,
        Weapon
    }
}
