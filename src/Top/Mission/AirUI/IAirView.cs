using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Mission.AirUI
{
    /// <summary>
    /// Helicopter HUD; the launch button shows only while a launch is possible.
    /// </summary>
    public interface IAirView : IView, IBean
    {
        void SetLaunchVisible(bool visible);
    }
}
