// Stand-in of the engine's player: registers the build's scenes, loads the first one and runs
// frames until Application.Quit() or, when given, a number of seconds of game time.
// Usage: Player [seconds]. Exits 1 when an error was logged.
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.PositiveInfinity;
            float end = Time.unscaledTime + seconds;
            int errors = 0;
            Application.logMessageReceived += (condition, stackTrace, type) =>
            {
                if (type != LogType.Log && type != LogType.Warning) errors++;
            };

            Scenes.Register();
            SceneManager.LoadScene(Scenes.FirstScene);
            while (!Application.QuitRequested && Time.unscaledTime < end)
            {
                EngineStandIn.RunFrame();
                // Without a time limit the player keeps the frame rate of a device.
                if (float.IsPositiveInfinity(seconds)) Thread.Sleep((int)(EngineStandIn.FrameStep * 1000));
            }
            EngineStandIn.EndApplication();
            return errors == 0 ? 0 : 1;
        }
    }
}
