/*
 * Writable static heights for car, PDO and NPC aerostats.
 */
namespace Brarorix.Top.Mission.Aerostat
{
    public static class AerostatHeights
    {
        public static float CarHeight = 10;
        public static float PDOHeight = 7;
        public static float NPCHeight = 7;
    }
}
