/*
 * A scene light component that registers itself with the light manager once its dependencies are
 * resolved. The manager then switches it on or off by hiding or showing its whole GameObject.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using UnityEngine;

namespace Brarorix.Top.Global.Light
{
    /// <summary>
    /// Names ILightManager as the dependency this component waits on before PostResolved runs.
    /// </summary>
    [PostResolveDependency(typeof(ILightManager))]
    public class LightInstance : MonoBehaviour, ILight, IPostResolved
    {
        [SerializeField]
        private LightType lightType;

        [SerializeField]
        private EventContextType contextType;

        [Inject]
        private ILightManager lightManager;

        public void PostResolved()
        {
            // The manager sets this light's on/off state right away, so the light matches the
            // current light type as soon as it is registered.
            lightManager.RegisterLight(this, contextType);
        }

        public void ToggleLight(bool status)
        {
            // Toggling works through the GameObject's active state, so child objects are switched
            // along with it.
            gameObject.SetActive(status);
        }

        public LightType GetLightType()
        {
            return lightType;
        }
    }
}
