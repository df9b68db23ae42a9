/*
 * String constants naming the game modes. GameModeManager stores and compares these values, and
 * None means no mode is running.
 */
namespace Brarorix.Top.Global.GameMode
{
    public class GameModeType
    {
        public static string None = "None";
        public static string Tutorial = "Tutorial";
        public static string GlobalGame = "GlobalGame";
        public static string AssaultMission = "Mission/Assault";
    }
}
