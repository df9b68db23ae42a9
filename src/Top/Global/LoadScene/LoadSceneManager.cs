/*
 * Loads and unloads scenes listed in a ScenesDatabase, and remembers at most one mission scene and
 * one location scene by name. An empty string means that slot is empty. LoadScene checks that the
 * scene is known and downloaded and swaps out any other scene of the same type. It then loads the
 * scene or its bundle asynchronously behind the loading view. Unity's sceneLoaded and
 * sceneUnloaded callbacks clear the tracked names and are forwarded as LoadSceneEvent and
 * UnloadSceneEvent to listeners registered through AddListener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Loading;
using Brarorix.Top.Global.NetworkResources;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brarorix.Top.Global.LoadScene
{
    [Singleton]
    public class LoadSceneManager : MonoBehaviour, ILoadSceneManager, IPostResolved
    {
        /// <summary>
        /// A fixed list of scene names, returned as-is by GetAvailableScenes.
        /// </summary>
        static readonly string[] GameplayScenes = { "Menu", "Mission0", "Shop", "SkyscraperCity", "TutorialMission" };

        [SerializeField]
        ScenesDatabase scenesDatabase;

        [Inject]
        INetworkResourcesManager networkResourcesManager;
        
        [Inject]
        ILoadingView loadingView;

        /// <summary>
        /// Created in PostResolved, so AddListener and RemoveListener fail if they are called
        /// before injection finishes.
        /// </summary>
        EventController<SceneEvent, SceneEventParametrs> eventController;

        /// <summary>
        /// string.Empty marks that no location or mission is loaded; the Is…Loaded methods compare
        /// against it.
        /// </summary>
        string currentLoadedLocation = string.Empty;
        string currentLoadedMission = string.Empty;

        public static string[] GetAvailableScenes()
        {
            return GameplayScenes;
        }

        public void PostResolved()
        {
            // Activates the GameObject so that StartCoroutine in LoadScene can run.
            gameObject.SetActive(true);
            eventController = new EventController<SceneEvent, SceneEventParametrs>(this, false);
            eventController.SubscribeOnSceneUnload();

            // Subscribes to Unity's static scene events; OnDestroy removes these handlers.
            SceneManager.sceneLoaded += OnSceneLoad;
            SceneManager.sceneUnloaded += OnSceneUnload;

            // Records the mission scene that is active at startup. A location that is already
            // loaded is not recorded.
            Scene activeScene = SceneManager.GetActiveScene();
            SceneContainer sceneContainer = scenesDatabase.GetSceneContainerByName(activeScene.name);

            if (sceneContainer != null && sceneContainer.SceneType == SceneType.Mission)
            {
                currentLoadedMission = activeScene.name;
            }
        }

        public bool IsSceneReady(string sceneName)
        {
            SceneContainer sceneContainer = scenesDatabase.GetSceneContainerByName(sceneName);

            if (sceneContainer == null)
            {
                throw new Exception($"Not found scene with name: '{sceneName}' in database!");
            }

            // An empty BundleName means the scene needs no download; otherwise the bundle's
            // downloaded status decides.
            return sceneContainer.BundleName == string.Empty ||
                   networkResourcesManager.GetSceneBundleDownloadedStatus(sceneContainer.BundleName, true);
        }

        public bool IsAnyMissionSceneLoaded()
        {
            // Discards the name and reports only whether the mission slot is filled.
            return IsAnyMissionSceneLoaded(out string name);
        }

        public bool IsAnyMissionSceneLoaded(out string missionSceneName)
        {
            missionSceneName = currentLoadedMission;
            return currentLoadedMission != string.Empty;
        }

        public bool IsMissionSceneLoaded(string sceneName)
        {
            return currentLoadedMission == sceneName;
        }

        public bool IsLocationSceneLoaded(string sceneName)
        {
            return currentLoadedLocation == sceneName;
        }

        public bool IsAnyLocationSceneLoaded()
        {
            return currentLoadedLocation != string.Empty;
        }

        public void LoadScene(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateAfterLoad = false)
        {
            SceneContainer sceneContainer = scenesDatabase.GetSceneContainerByName(sceneName);

            if (sceneContainer == null)
            {
                throw new Exception($"Not found scene with name: '{sceneName}' in database!");
            }

            if (!IsSceneReady(sceneName))
            {
                throw new Exception("Try load not downloaded scene");
            }

            // Scene types other than Mission and Location always load and don't touch the tracked
            // names.
            bool loadable = true;

            switch (sceneContainer.SceneType)
            {
                case SceneType.Mission:
                    // Example: with Mission0 loaded, loading Mission0 again sets loadable to false
                    // and nothing loads. Loading TutorialMission first unloads Mission0 and then
                    // loads the new scene.
                    loadable = currentLoadedMission != sceneName;
                    if (loadable && currentLoadedMission != string.Empty)
                    {
                        UnloadScene(currentLoadedMission);
                    }

                    // The name is recorded before the load finishes, so the Is…Loaded checks
                    // report the new scene while it is still loading.
                    currentLoadedMission = sceneName;
                    break;

                case SceneType.Location:
                    loadable = currentLoadedLocation != sceneName;
                    if (loadable && currentLoadedLocation != string.Empty)
                    {
                        UnloadScene(currentLoadedLocation);
                    }

                    currentLoadedLocation = sceneName;
                    break;
            }

            if (loadable)
            {
                // For bundled scenes, the scene name to load comes from the network resources
                // manager rather than the database name.
                string targetScene = sceneContainer.BundleName == string.Empty ? sceneName : networkResourcesManager.GetSceneFromBundle(sceneContainer.BundleName);

                StartCoroutine(LoadingProcess(targetScene, loadMode, activateAfterLoad));
            }
        }

        public void UnloadScene(string sceneName)
        {
            // Starts an asynchronous unload; the tracked names are cleared later in OnSceneUnload,
            // and only if they still match.
            SceneManager.UnloadSceneAsync(sceneName);
        }

        public string GetCurrentLocationName()
        {
            return currentLoadedLocation;
        }

        public void AddListener<TA>(Action<SceneEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TA : SceneEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<SceneEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TR : SceneEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        void OnSceneUnload(Scene s)
        {
            SceneContainer sceneContainer = scenesDatabase.GetSceneContainerByName(s.name);

            // Every scene that unloads must be listed in the database, or sceneContainer is null
            // and this line throws.
            switch (sceneContainer.SceneType)
            {
                case SceneType.Mission:
                    // The name check keeps a newer mission, already recorded by LoadScene, from
                    // being cleared when the old one finishes unloading.
                    if (s.name == currentLoadedMission)
                    {
                        currentLoadedMission = string.Empty;
                    }

                    break;

                case SceneType.Location:
                    if (s.name == currentLoadedLocation)
                    {
                        currentLoadedLocation = string.Empty;
                    }

                    break;
            }

            // Raised after the tracked names are updated, so listeners see the state that follows
            // the unload.
            eventController.RaiseEvent<UnloadSceneEvent>(new SceneEventParametrs()
            {
                Scene = s,
                SceneContainer = sceneContainer
            });
        }

        void OnSceneLoad(Scene s, LoadSceneMode mode)
        {
            // SceneContainer is null for scenes not listed in the database.
            eventController.RaiseEvent<LoadSceneEvent>(new SceneEventParametrs()
            {
                Scene = s,
                LoadMode = mode,
                SceneContainer = scenesDatabase.GetSceneContainerByName(s.name)
            });
        }

        /// <summary>
        /// Shows the loading view and waits each frame until Unity reports the load as done; this
        /// method does not close the view.
        /// </summary>
        IEnumerator LoadingProcess(string sceneName, LoadSceneMode loadSceneMode, bool activateAfterLoad)
        {
            loadingView.Open();
            AsyncOperation loading = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
            while (!loading.isDone)
            {
                yield return null;
            }

            if (activateAfterLoad)
            {
                // Making the scene active only works once it is fully loaded, which is why this
                // comes after the wait loop.
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
            }
        }

        void OnDestroy()
        {
            // Unhooks the static Unity events so they don't call into a destroyed manager.
            SceneManager.sceneLoaded -= OnSceneLoad;
            SceneManager.sceneUnloaded -= OnSceneUnload;
        }
    }
}
