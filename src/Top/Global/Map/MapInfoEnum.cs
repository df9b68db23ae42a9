/*
 * Reward kinds and map icon filter buttons; because every value is explicit, reordering members
 * keeps their numbers.
 */
namespace Brarorix.Top.Global.Map
{
    public enum MultiRewardType
    {
        Money = 0,
        Experience = 1,
    }

    public enum IconSortButtonType
    {
        BoughtProperty = 0,
        MainQuest = 1,
        AllQuests = 2,
        NotBoughtProperty = 3,
        AllMap = 4
    }    
}
