/*
 * Values are 0, 1, 3, 4, 5 and 7. Casting 2 or 6 gives values with no name.
 */
namespace Brarorix.Top.Mission.NPC
{
    public enum NPCBehaviourType
    {
        Running,
        ChaseAndAttackPlayer,
        QwestNPC1 = 3,
        ChaseAndAttackClosestEnemy = 4,
        QuestActor1 = 5,
        ChaseAndAttackWithLauncher = 7,
    }
}
