/*
 * Lights implement ILight so they can be toggled and report their LightType. The manager registers
 * each light under an EventContextType and switches lights by type.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.Light
{
    public interface ILight
    {
        void ToggleLight(bool status);
        LightType GetLightType();
    }

    public interface ILightManager : IBean
    {
        void RegisterLight(ILight lightInstance, EventContextType contextType);
        void SwitchLight(LightType lightType);
    }
}
