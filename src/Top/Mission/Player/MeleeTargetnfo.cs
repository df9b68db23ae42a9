/*
 * Single entry in a melee range query result, holding only the target's ID.
 */
namespace Brarorix.Top.Mission.Player
{
    public class MeleeTargetnfo
    {
        public int id;
    }
}
