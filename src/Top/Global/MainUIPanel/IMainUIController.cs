/*
 * Main UI controller contract with parameterless Exit and OnModelShow calls.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Global.MainUIPanel
{
    public interface IMainUIController : IUIController, IBean
    {
        void Exit();
        void OnModelShow();
    }
}
