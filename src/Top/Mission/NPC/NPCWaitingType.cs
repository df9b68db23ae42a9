/*
 * Two waiting modes with explicit values 0 and 100.
 */
namespace Brarorix.Top.Mission.NPC
{
    public enum NPCWaitingType
    {
        FightIdle = 0,
        LookAround = 100
    }
}
