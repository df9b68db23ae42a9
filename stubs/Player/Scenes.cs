// Stand-in of the engine's player: the build's scene table. Scene assets are not written; each
// scene's root objects are built here, in the plainest form, when the engine loads it by name.
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Player
{
    public static class Scenes
    {
        public const string FirstScene = "Menu";
        public const string GlobalScene = "Global";

        public static void Register()
        {
            EngineStandIn.SceneTable[GlobalScene] = Player.GlobalScene.Build;
            EngineStandIn.SceneTable[FirstScene] = () => BuildSceneContext();
            EngineStandIn.SceneTable["Shop"] = () => BuildSceneContext();
            EngineStandIn.SceneTable["Mission0"] = MissionScene.Build;
            EngineStandIn.SceneTable["TutorialMission"] = MissionScene.Build;
            EngineStandIn.SceneTable["SkyscraperCity"] = LocationScene.Build;
        }

        /// <summary>A scene's context, naming the global scene it needs.</summary>
        private static SceneContext BuildSceneContext()
        {
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            context.GlobalContextSceneName = GlobalScene;
            return context;
        }
    }
}
