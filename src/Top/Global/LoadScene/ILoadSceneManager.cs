/*
 * Scene loading and query contract over Unity scenes. Scenes are named by string, loaded with a
 * LoadSceneMode and an activation flag, and unloaded by name. Changes are published through
 * SceneEvent, which carries the Unity Scene, its SceneContainer and the mode that was used.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using UnityEngine.SceneManagement;

namespace Brarorix.Top.Global.LoadScene
{
    public struct SceneEventParametrs
    {
        public Scene             Scene;
        public SceneContainer    SceneContainer;
        public LoadSceneMode     LoadMode;
    }
    
    public interface ILoadSceneManager : IBean, IEventController<SceneEvent, SceneEventParametrs>
    {
        bool IsSceneReady(string sceneName);
        bool IsAnyMissionSceneLoaded();
        bool IsAnyMissionSceneLoaded(out string missionSceneName);
        bool IsMissionSceneLoaded(string sceneName);
        bool IsLocationSceneLoaded(string sceneName);
        bool IsAnyLocationSceneLoaded();
        
        /// <summary>
        /// Loading defaults to LoadSceneMode.Single, which in Unity closes the scenes already
        /// loaded; activateAfterLoad defaults to false.
        /// </summary>
        void LoadScene(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateAfterLoad = false);
        void UnloadScene(string sceneName);

        string GetCurrentLocationName();
    }
}
