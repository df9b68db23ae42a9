/*
 * Plain data holder for a player's Level and Sp values.
 */
namespace Brarorix.Top.Mission.SkillUIPanel
{
    public class PlayerInfo
    {
        public int Level;
        public int Sp;
    }
}
