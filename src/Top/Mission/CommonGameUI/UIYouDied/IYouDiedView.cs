using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Mission.CommonGameUI.UIYouDied
{
    /// <summary>
    /// Screen shown while the player is dead.
    /// </summary>
    public interface IYouDiedView : IView, IBean
    {
    }
}
