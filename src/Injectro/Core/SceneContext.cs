using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brarorix.Injectro.Core
{
    /// <summary>
    /// The context of one scene. When no GlobalContext exists yet it loads the scene named by
    /// GlobalContextSceneName first; the global singletons are then handed on, so scene beans
    /// resolve global ones, and the scene's beans start.
    /// </summary>
    public class SceneContext : BaseInjectroContext
    {
        public static SceneContext Instance { get; private set; }

        public string GlobalContextSceneName;

        private void Awake()
        {
            Instance = this;

            if (GlobalContext.Instance == null && !string.IsNullOrEmpty(GlobalContextSceneName))
            {
                SceneManager.sceneLoaded += OnGlobalContextSceneLoaded;
                SceneManager.LoadScene(GlobalContextSceneName, LoadSceneMode.Additive);
            }
            else
            {
                Init();
            }
        }

        private void OnGlobalContextSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name != GlobalContextSceneName)
            {
                return;
            }

            SceneManager.sceneLoaded -= OnGlobalContextSceneLoaded;
            Init();
        }

        private void Init()
        {
            if (GlobalContext.Instance != null)
            {
                SetGlobalContext(GlobalContext.Instance.SingletonContext);
            }

            InitBeans();
        }
    }
}
