/*
 * Game mode contract in which a mode is a string, both when it is run and when it is reported.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Global.GameMode
{
    public interface IGameModeManager : IBean
    {
        void ContinueGame();
        void RunGameMode(string modeType);
        string CurrentGameMode();
    }
}
