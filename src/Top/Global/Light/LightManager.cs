/*
 * Keeps track of every registered light and enables only those whose type matches the current
 * light type (Menu or Location). Lights are kept in two lists: a global one that is never emptied,
 * and a local one that is filled from registrations and from the location's LocationLightsHelper.
 * The local list is cleared when a Location scene unloads. After injection it listens to scene
 * load and unload events and picks its starting type from whether a mission scene is already
 * loaded.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using UnityEngine;

namespace Brarorix.Top.Global.Light
{
    [Singleton]
    [PostResolveDependency(typeof(ILoadSceneManager))]
    public class LightManager : MonoBehaviour, ILightManager, IPostResolved
    {
        [Inject]
        private ILoadSceneManager loadSceneManager;
        
        /// <summary>
        /// Global-context lights stay registered for the manager's lifetime, because nothing
        /// removes them.
        /// </summary>
        private readonly List<ILight> globalContextLights = new List<ILight>();
        
        /// <summary>
        /// Not readonly, because it is passed by ref to LocationLightsHelper.GetLights.
        /// </summary>
        private List<ILight> localContextLights = new List<ILight>();
        /// <summary>
        /// Starts at the enum's default value until SwitchLight changes it.
        /// </summary>
        private LightType currentLightType;

        public void PostResolved()
        {
            loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Global);
            loadSceneManager.AddListener<UnloadSceneEvent>(OnSceneUnload, EventContextType.Global);
            // With a mission already loaded the lights start as Location, otherwise as Menu.
            SwitchLight(loadSceneManager.IsAnyMissionSceneLoaded() ? LightType.Location : LightType.Menu);
        }

        public void RegisterLight(ILight lightInstance, EventContextType contextType)
        {
            // A light registered later gets the current state at once, because ProcessSwitchLight
            // only visits lights that are already in the lists.
            lightInstance.ToggleLight(lightInstance.GetLightType() == currentLightType);

            // Context types other than Scene and Global are switched once here but are not stored,
            // so later switches don't reach them.
            switch (contextType)
            {
                case EventContextType.Scene:
                    localContextLights.Add(lightInstance);
                    break;

                case EventContextType.Global:
                    globalContextLights.Add(lightInstance);
                    break;
            }
        }

        public void SwitchLight(LightType lightType)
        {
            // Switching to the type already in effect does nothing, so repeated calls cost
            // nothing.
            if (currentLightType != lightType)
            {
                ProcessSwitchLight(lightType);
                currentLightType = lightType;
            }
        }

        void ProcessSwitchLight(LightType lightType)
        {
            for (int i = 0; i < globalContextLights.Count; i++)
            {
                ILight light = globalContextLights[i];
                light.ToggleLight(light.GetLightType() == lightType);
            }

            for (int i = 0; i < localContextLights.Count; i++)
            {
                ILight light = localContextLights[i];
                light.ToggleLight(light.GetLightType() == lightType);
            }
        }

        void OnSceneLoad(SceneEventParametrs sceneEvent)
        {
            // Only Location scenes bring extra lights in.
            if (sceneEvent.SceneContainer.SceneType != SceneType.Location)
            {
                return;
            }

            // Takes the first LocationLightsHelper found among loaded objects; if there is none,
            // the location adds no lights.
            LocationLightsHelper locationLightsHelper = FindObjectOfType<LocationLightsHelper>();

            if (locationLightsHelper != null)
            {
                // Appends the helper's lights to the local list, after any scene-context lights
                // already registered there.
                locationLightsHelper.GetLights(ref localContextLights);
                // Reapplies the current type so the new location lights follow it; SwitchLight
                // would skip this because the type hasn't changed.
                ProcessSwitchLight(currentLightType);
            }
        }

        void OnSceneUnload(SceneEventParametrs sceneEvent)
        {
            if (sceneEvent.SceneContainer.SceneType != SceneType.Location)
            {
                // Scene-context lights of another scene are destroyed with it.
                localContextLights.RemoveAll(light => light is Object instance && instance == null);
                return;
            }

            // Unloading a Location removes every local entry, including scene-context lights
            // registered by other scenes.
            localContextLights.Clear();
        }
    }
}
