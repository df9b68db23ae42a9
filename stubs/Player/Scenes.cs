// Stand-in of the engine's player: the build's scene table. Scene assets are not written; each
// scene's root objects are built here, in the plainest form, when the engine loads it by name.
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Global.Light;
using UnityEngine;
using static Player.SceneParts;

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
            EngineStandIn.SceneTable["Mission0"] = () => BuildSceneContext();
            EngineStandIn.SceneTable["TutorialMission"] = () => BuildSceneContext();
            EngineStandIn.SceneTable["SkyscraperCity"] = BuildLocation;
        }

        /// <summary>A scene's context, naming the global scene it needs.</summary>
        private static SceneContext BuildSceneContext()
        {
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            context.GlobalContextSceneName = GlobalScene;
            return context;
        }

        /// <summary>The location, loaded additively beside a mission: its lights and map icons.</summary>
        private static void BuildLocation()
        {
            Add<StaticMapIconsHelper>("StaticMapIconsHelper");
            var helper = Add<LocationLightsHelper>("LocationLightsHelper");
            var light = Add<Light>("Sun", helper.transform);
            var entry = Activator.CreateInstance(typeof(LocationLightsHelper).GetNestedType("LocationLight", System.Reflection.BindingFlags.NonPublic));
            Set(entry, "lightInstance", light);
            var lights = Array.CreateInstance(entry.GetType(), 1);
            lights.SetValue(entry, 0);
            Set(helper, "lights", lights);
        }
    }
}
