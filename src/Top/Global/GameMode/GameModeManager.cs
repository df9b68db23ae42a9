/*
 * Chooses which game mode is active and loads its scenes in two steps. RunGameMode looks up the
 * mode's scene pair, loads the mission scene, and waits for its load event before loading the
 * location scene additively. PostResolved handles a mission scene that is already loaded by
 * deriving the mode from it and loading only the location scene. ContinueGame picks Tutorial on
 * the first run and GlobalGame afterwards, remembering the choice through the preference manager.
 */
using Brarorix.Top.Global.LoadScene;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.Preference;
using UnityEngine;

namespace Brarorix.Top.Global.GameMode
{
    [Singleton, PostResolveDependency(typeof(ILoadSceneManager))]
    public class GameModeManager : MonoBehaviour, IGameModeManager, IPostResolved
    {
        [SerializeField]
        private ScenesDatabase scenesDatabase = default;
        [Inject]
        private ILoadSceneManager loadSceneManager = default;
        [Inject]
        private IPreferenceManager preferenceManager = default;
        /// <summary>
        /// Holds one of the GameModeType strings. None means no mode has been started.
        /// </summary>
        private string currentGameMode = GameModeType.None;
        /// <summary>
        /// Remembered between RunGameMode and OnSceneLoad, so the load handler knows which mission
        /// scene to wait for.
        /// </summary>
        private SceneLink lastSceneLink;

        public void PostResolved()
        {
            if (loadSceneManager.IsAnyMissionSceneLoaded(out string missionScene))
            {
                currentGameMode = scenesDatabase.GetGameModeForMissionScene(missionScene);
                var sceneLink = scenesDatabase.GetScenesForGameMode(currentGameMode);
                loadSceneManager.LoadScene(sceneLink.LocationScene, UnityEngine.SceneManagement.LoadSceneMode.Additive, true);
            }
        }

        public void ContinueGame()
        {
            // Does nothing once any mode is set, so repeated calls do not reload scenes.
            if (currentGameMode == GameModeType.None)
            {
                if (preferenceManager.LoadValue("TutorialIsPassedKey", false))
                {
                    RunGameMode(GameModeType.GlobalGame);
                }
                else
                {
                    RunGameMode(GameModeType.Tutorial);
                    // Saved only after the tutorial is started, so the next fresh ContinueGame
                    // goes to GlobalGame.
                    preferenceManager.SaveValue("TutorialIsPassedKey", true);
                }
            }
        }

        public void RunGameMode(string modeType)
        {
            if (currentGameMode == modeType)
            {
                return;
            }

            // currentGameMode is assigned after the load request. A second call with the same mode
            // made before then would therefore not be skipped.
            lastSceneLink = scenesDatabase.GetScenesForGameMode(modeType);
            loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Global);
            loadSceneManager.LoadScene(lastSceneLink.MissionScene);
            currentGameMode = modeType;
        }

        private void OnSceneLoad(SceneEventParametrs sceneEvent)
        {
            // Both the scene type and the name must match, so other scenes loading in the meantime
            // do not trigger the location load.
            if (sceneEvent.SceneContainer.SceneType == SceneType.Mission && sceneEvent.Scene.name == lastSceneLink.MissionScene)
            {
                // Unsubscribes before loading the location, so the handler runs only once for each
                // RunGameMode call.
                loadSceneManager.RemoveListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Global);
                loadSceneManager.LoadScene(lastSceneLink.LocationScene, UnityEngine.SceneManagement.LoadSceneMode.Additive, true);
            }
        }

        public string CurrentGameMode()
        {
            return currentGameMode;
        }
    }
}
