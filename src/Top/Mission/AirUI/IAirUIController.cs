using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Mission.AirUI
{
    /// <summary>
    /// Controller of the helicopter HUD.
    /// </summary>
    public interface IAirUIController : IUIController, IBean
    {
    }
}
