using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.MenuUI.Options.Common;

namespace Brarorix.Top.Mission.TankUI
{
    /// <summary>
    /// The tank screen switches its layout to match the vehicle control type chosen in options.
    /// </summary>
    public partial interface ITankUIController : IUIController, IBean
    {
    }
}
