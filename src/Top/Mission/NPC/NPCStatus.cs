/*
 * Mutable per-NPC record of identity, info, health and death state with its time.
 */
namespace Brarorix.Top.Mission.NPC
{
    public class NPCStatus
    {
        public int NPCID;
        public NPCInfo NPCInfo;

        public float CurrentHP;
        public bool IsDead;
        public float NPCDieTime;
    }
}
