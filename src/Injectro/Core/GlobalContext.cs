using UnityEngine;

namespace Brarorix.Injectro.Core
{
    /// <summary>
    /// The one context of the application. It starts its beans when its scene loads and then
    /// survives every later scene load, with the singleton roots it scanned.
    /// </summary>
    public class GlobalContext : BaseInjectroContext
    {
        public static GlobalContext Instance { get; private set; }

        private void Awake()
        {
            // The global scene loaded a second time brings a second copy, which is dropped.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            InitBeans();
            DontDestroyOnLoad(gameObject);
        }

        protected override void ScannedSingletonDestroyOnLoad(GameObject sceneGameObject)
        {
            DontDestroyOnLoad(sceneGameObject);
        }
    }
}
